/*
 * Item categories, with NONE as the zero default and one ingredient category.
 */
namespace Belsavel.Items
{
	public enum ItemCategory
	{
		NONE = 0,
		INGREDIENTS = 1
	}
}
