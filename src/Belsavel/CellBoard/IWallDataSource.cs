/*
 * Decides whether a wall tile may switch ids and supplies the item instantiator.
 */
using Belsavel.Items;

namespace Belsavel.CellBoard
{
	public interface IWallDataSource
	{
		bool CanSwitchWallTile(int tileId, int originalTileId);
		ItemInstantiator GetItemInstantiator();
	}
}
