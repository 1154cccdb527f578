/*
 * Callbacks for when a ground block's tile switches or is stored.
 */
namespace Belsavel.CellBoard
{
	public interface IGroundListener
	{
		void GroundTileSwitched(GroundBlock block);
		void StoredGroundBlock(GroundBlock block);
	}
}
