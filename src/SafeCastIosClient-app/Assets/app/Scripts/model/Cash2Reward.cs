/*
 * Reward that grants an amount of the CASH2 currency. Apply adds the stored amount through the
 * currency manager, Count reports the same amount, and the display text is only the number, so 250
 * shows as "250".
 */
using System;

using Belsavel.Core;
using Belsavel.Core.AppConstants;
using Belsavel.Currency;

namespace Belsavel.Rewards {
  public class Cash2Reward : IReward {
    private int _cash2;

    public Cash2Reward(int cash2) {
      _cash2 = cash2;
    }

    public void Apply() {
      CurrencyManager.Instance.AddCurrency(_cash2, CurrencyManager.CurrencyType.CASH2);
    }

    public string DisplaySpriteName() {
      return SharedConstants.Instance.QuestRewardIconCash2;
    }

    public string DisplaySpriteNameLarge { get; set; }

    /// <summary>
    /// Uses its own interactive icon rather than falling back to the quest icon.
    /// </summary>
    public string DisplayInteractiveSpriteName() {
      return SharedConstants.Instance.InteractiveRewardIconCash2;
    }

    public string DisplayText() {
      return String.Format("{0}", _cash2);
    }

    public int Count() {
      return _cash2;
    }

    public string InteractiveSoundName { get; set; }

    public int RewardPositionCategory() {
      return 0;
    }
  }
}
