namespace Belsavel.Items
{
	public interface ICellBoardItemMessage : IItemMessage
	{
		CellBoardItemMessage CellBoardItem { get; }
		bool IsUnlocked { get; }
	}
}
