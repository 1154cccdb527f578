/*
 * Reward that places a quantity of one board item into board storage and announces the gain with a
 * GainItemEvent. The icons come from the item's entry in the cell board item list, and the name in
 * the text comes from its entry in the item list, so the same id is looked up in two separate
 * lists. When a lookup finds nothing, the method returns an empty string instead of an icon or
 * text.
 */
using System;

using Belsavel.Core;
using Belsavel.Events;
using Belsavel.CellBoard;
using Belsavel.Items;

namespace Belsavel.Rewards {
  public class ItemReward : IReward {
    private int _itemId;
    private int _itemQuantity;
    private bool _applyItemReward;
    private bool _checkStorageCapacity;

    /// <summary>
    /// The single-argument form gives a quantity of 1 with both flags on.
    /// </summary>
    public ItemReward(int itemId) : this(itemId, 1, true, true) {}

    public ItemReward(int itemId, int quantity, bool applyItemReward = true, bool checkStorageCapacity = true) {
      _itemId = itemId;
      _itemQuantity = quantity;
      _applyItemReward = applyItemReward;
      _checkStorageCapacity = checkStorageCapacity;
    }

    public void Apply() {
      // With the apply flag off, Apply stores nothing and broadcasts no event, but the reward
      // still displays and counts as usual.
      if (_applyItemReward) {
        BoardStorageManager.Instance.StoreBoardItem(_itemId, _itemQuantity, _checkStorageCapacity);

        EventManager.BroadcastEvent(new GainItemEvent(_itemId, _itemQuantity));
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
      ICellBoardItemMessage message = CellBoardItemList.Instance.LoadById(_itemId);
      if (message != null)
        return message.CellBoardItem.interactiveThumbnail != null ? message.CellBoardItem.interactiveThumbnail : DisplaySpriteName();
      else
        return string.Empty;
    }

    public string DisplayText() {
      IItemMessage itemMessage = ItemList.Instance.LoadById(_itemId);
      if (itemMessage != null)
        return String.Format("{0}: {1}", itemMessage.BaseItem.name, _itemQuantity);
      else
        return string.Empty;
    }

    public int Count() {
      return _itemQuantity;
    }

    public string InteractiveSoundName { get; set; }

    public int RewardPositionCategory() {
      return 3;
    }
  }
}
