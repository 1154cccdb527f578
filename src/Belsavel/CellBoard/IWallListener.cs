/*
 * Told when a wall tile is swapped and when a wall deco is added or removed.
 */
namespace Belsavel.CellBoard
{
	public interface IWallListener
	{
		void WallTileSwitched(WallBlock oldBlock, WallBlock newBlock);
		void WallDecoAdded(IEditableGridItem deco);
		void WallDecoRemoved(IEditableGridItem deco);
	}
}
