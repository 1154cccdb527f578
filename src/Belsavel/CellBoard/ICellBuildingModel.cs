/*
 * Read model of a cell building's item, timing values and fertilize cost, plus one action that
 * fertilizes the building and returns whether it did.
 */
namespace Belsavel.CellBoard
{
	public interface ICellBuildingModel
	{
		ICellMessage CellMessage { get; }
		Belsavel.Items.ICellBoardItemMessage ItemMessage { get; }
		string BuildingItemName { get; }
		string BuildingItemImageName { get; }
		long MatureTime { get; }
		long BuildStartTime { get; }
		long TimeLeft { get; }
		long Maturity { get; }
		long TimeElapsed { get; }
		int FertilizeCost { get; }
		int FertilizeCurrencyMissing { get; }
		bool IsBuilding { get; }

		bool FertilizeBuilding();
	}
}
