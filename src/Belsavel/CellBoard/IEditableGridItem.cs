/*
 * Combines the editable-item and grid-object contracts and adds no members of its own.
 */
namespace Belsavel.CellBoard
{
	public interface IEditableGridItem : IEditableItem, IGridObject
	{
	}
}
