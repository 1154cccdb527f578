/*
 * Decides whether a ground tile may switch ids and supplies the item instantiator.
 */
using Belsavel.Items;

namespace Belsavel.CellBoard
{
	public interface IGroundDataSource
	{
		bool CanSwitchGroundTile(int tileId, int originalTileId);
		ItemInstantiator GetItemInstantiator();
	}
}
