/*
 * Craft lookup over the loaded game-context dictionary, keyed by craft id.
 */
using System.Collections;
using Belsavel.Core;

namespace Belsavel.Crafting
{
	public class CraftList : GameContextModel<CraftDictionaryMessage, CraftList>
	{
		public ICraftMessage this[int craftId]
		{
			// The stored value is cast straight to ICraftMessage with no presence check; LoadById
			// checks first.
			get { return (ICraftMessage)Data.data[craftId]; }
		}

		public bool ContainsKey(int craftId)
		{
			// False when data is not yet loaded, as well as when the id is absent.
			return Data != null && Data.data != null && Data.data.ContainsKey(craftId);
		}

		public ICraftMessage LoadById(int craftId)
		{
			if (!ContainsKey(craftId))
			{
				return null;
			}

			return this[craftId];
		}

		public ICollection Crafts
		{
			get { return Data.data.Values; }
		}
	}
}
