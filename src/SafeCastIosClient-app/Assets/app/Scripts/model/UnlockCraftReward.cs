/*
 * Reward that unlocks one craft and lets outside code react through two static hooks. Apply
 * unlocks the craft's key when the craft is found, then invokes UnlockCraftRewardHook whether or
 * not it was found. The icon is the thumbnail of the craft's product item, resolved through the
 * craft list and then the cell board item list, and displaySpriteNameHook decides the final value.
 */
using System;

using Belsavel.Core;
using Belsavel.Crafting;
using Belsavel.Items;
using Belsavel.Questing;

namespace Belsavel.Rewards {
  public class UnlockCraftReward : IReward {
    /// <summary>
    /// Starts as an empty delegate, so Apply can invoke it without a null check.
    /// </summary>
    static public Action<UnlockCraftReward> UnlockCraftRewardHook = delegate {};
    static public IHook<UnlockCraftReward, string> displaySpriteNameHook = new NullHook<UnlockCraftReward, string>();

    private int _craftId;

    public UnlockCraftReward(int craftId) {
      _craftId = craftId;
    }

    public int CraftId {
      get {
        return _craftId;
      }
    }

    public void Apply() {
      var craftMessage = CraftList.Instance.LoadById(_craftId);
      if (craftMessage != null) {
        UserInfo.Instance.UnlockItem(craftMessage.BaseCraft.CraftKey);
      }
      UnlockCraftRewardHook(this);
    }

    public string DisplaySpriteName() {
      string result = string.Empty;
      var craftMessage = CraftList.Instance.LoadById(_craftId);
      if (craftMessage != null) {
        var product = craftMessage.BaseCraft.product;
        if (product != null) {
          var itemId = product.itemId;
          var itemMessage = CellBoardItemList.Instance.LoadById(itemId);
          if (itemMessage != null) {
            result = itemMessage.CellBoardItem.thumbnail;
          }
        }
      }
      // The hook receives this reward and the thumbnail that was found. If the craft, its product
      // or the product item is missing, it receives an empty string instead.
      return displaySpriteNameHook.GetValue(this, result);
    }

    public string DisplaySpriteNameLarge { get; set; }

    public string DisplayInteractiveSpriteName() {
      return DisplaySpriteName();
    }

    public string DisplayText() {
      var craftMessage = CraftList.Instance.LoadById(_craftId);
      if (craftMessage != null) {
        return string.Format("{0}", craftMessage.BaseCraft.name);
      } else {
        return string.Empty;
      }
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
