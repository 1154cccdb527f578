using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Items;

namespace Belsavel.CellBoard
{
  public class BoardStorageTypeMap : GameContextModel<StringToIntDictionaryMessage, BoardStorageTypeMap>
  {
    /// <summary>
    /// Tries "category-subCategory" first, then "category-0" as the category default. For example,
    /// category 3 with subcategory 7 tries "3-7", then "3-0", and returns 0 if neither exists.
    /// </summary>
    public int StorageTypeForItem(ICellBoardItemMessage item)
    {
      // Try to find by category - subcategory mapping
      string subCategoryKey = string.Format("{0}-{1}", item.CellBoardItem.category, item.CellBoardItem.subCategory);
      if (Data.data.ContainsKey(subCategoryKey))
      {
        return Data.data[subCategoryKey];
      }

      // Try to find a default mapping within the category
      string categoryKey = string.Format("{0}-0", item.CellBoardItem.category);
      if (Data.data.ContainsKey(categoryKey))
      {
        return Data.data[categoryKey];
      }

      return 0;
    }
  }
}
