/*
 * Reward that unlocks one item for the user. Apply resolves the id in the item list and unlocks
 * that item's key. The icon comes from the cell board item list entry for the same id, and the
 * text is the item name alone.
 */
using System;

using Belsavel.Core;
using Belsavel.Items;

namespace Belsavel.Rewards {
  public class UnlockItemReward : IReward {
    private int _itemId;

    public UnlockItemReward(int itemId) {
      _itemId = itemId;
    }

    public void Apply() {
      IItemMessage itemMessage = ItemList.Instance.LoadById(_itemId);
      // An unknown id turns Apply into a no-op, and the display methods return an empty string for
      // it.
      if (itemMessage != null) {
        UserInfo.Instance.UnlockItem(itemMessage.BaseItem.ItemKey);
      }
    }

    public string DisplaySpriteName() {
      ICellBoardItemMessage message = CellBoardItemList.Instance.LoadById(_itemId);
      if (message != null)
        return message.CellBoardItem.thumbnail;
      else
        return string.Empty;
    }

    public string DisplaySpriteNameLarge { get; set; }

    public string DisplayInteractiveSpriteName() {
      return DisplaySpriteName();
    }

    public string DisplayText() {
      IItemMessage itemMessage = ItemList.Instance.LoadById(_itemId);
      if (itemMessage != null)
        return String.Format("{0}", itemMessage.BaseItem.name);
      else
        return string.Empty;
    }

    public int Count() {
      return 1;
    }

    public string InteractiveSoundName { get; set; }

    public int RewardPositionCategory() {
      return 0;
    }
  }
}
