/*
 * A cell whose building-state prefab is the same for every item.
 */
namespace Belsavel.CellBoard
{
	public class AppCell : Cell
	{
		public const string kBuildingStatePrefabName = "cell_construction";

		public override string DefaultBuildingStatePrefabName(int itemId)
		{
			return kBuildingStatePrefabName;
		}
	}
}
