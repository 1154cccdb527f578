/*
 * Reward that unlocks one expansion: Apply looks up the expansion by its stored id in the shared
 * expansion list and unlocks that expansion's key for the user. The display members show a fixed
 * expansion icon and the raw id as text.
 */
using System;

using Belsavel.Core;
using Belsavel.CellBoard;

namespace Belsavel.Rewards {
  public class UnlockExpansionReward : IReward {
    private int _expansionId;

    public UnlockExpansionReward(int expansionId) {
      _expansionId = expansionId;
    }

    public void Apply() {
      var expansion = SharedExpansionList.Instance.GetExpansionById(_expansionId);
      // If the id is not found in the list, Apply does nothing instead of dereferencing null.
      if (expansion != null) {
        UserInfo.Instance.UnlockItem(expansion.BaseExpansion.ExpansionKey);
      }
    }

    public string DisplaySpriteName() {
      return Belsavel.Core.AppConstants.SharedConstants.Instance.QuestRewardIconExpansion;
    }

    public string DisplaySpriteNameLarge { get; set; }

    public string DisplayInteractiveSpriteName() {
      return DisplaySpriteName();
    }

    public string DisplayText() {
      return String.Format("{0}", _expansionId);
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
