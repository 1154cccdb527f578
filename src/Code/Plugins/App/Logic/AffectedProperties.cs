/*
 * Gathers the properties an action touches: a lazily created list of slot properties, one optional
 * primary tile property and a lazily created list of secondary properties.
 */
using System.Collections.Generic;


namespace Belsavel.Game {
	public class AffectedProperties {
		public List<TileSlotProperty> slotProperties = null;
		public ITilePrimaryProperty tilePrimaryProperty = null;
		public List<ITileSecondaryProperty> tileSecondaryProperties = null;

		/// <summary>
		/// True when nothing was recorded; a null list and an allocated but empty list count the
		/// same.
		/// </summary>
		public bool Empty(){
			return (slotProperties == null || slotProperties.Count == 0) && tilePrimaryProperty == null && (tileSecondaryProperties == null || tileSecondaryProperties.Count == 0);
		}
		public void AddSlotProperty(TileSlotProperty property){
			if (slotProperties == null) {
				slotProperties = new List<TileSlotProperty> ();
			}
			slotProperties.Add (property);
		}
		public void AddTileSecondaryProperty(ITileSecondaryProperty secondaryProperty){
			if (tileSecondaryProperties == null) {
				tileSecondaryProperties = new List<ITileSecondaryProperty> ();
			}
			tileSecondaryProperties.Add (secondaryProperty);
		}
	}
}
