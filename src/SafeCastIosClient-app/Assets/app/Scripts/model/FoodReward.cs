/*
 * Reward that grants food currency. Apply adds the stored amount through the currency manager as
 * FOOD, and Count and DisplayText report the same number. The quest icon also serves as the
 * interactive icon.
 */
using System;

using Belsavel.Core;
using Belsavel.Core.AppConstants;
using Belsavel.Currency;

namespace Belsavel.Rewards {
  public class FoodReward : IReward {
    private int _food;

    public FoodReward(int food) {
      _food = food;
    }

    public void Apply() {
      CurrencyManager.Instance.AddCurrency(_food, CurrencyManager.CurrencyType.FOOD);
    }

    public string DisplaySpriteName() {
      return SharedConstants.Instance.QuestRewardIconFood;
    }

    public string DisplaySpriteNameLarge { get; set; }

    public string DisplayInteractiveSpriteName() {
      return DisplaySpriteName();
    }

    public string DisplayText() {
      return String.Format("{0}", _food);
    }

    public int Count() {
      return _food;
    }

    public string InteractiveSoundName { get; set; }

    public int RewardPositionCategory() {
      // Shares category 3 with item rewards.
      return 3;
    }
  }
}
