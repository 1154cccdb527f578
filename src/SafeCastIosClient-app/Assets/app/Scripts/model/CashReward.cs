/*
 * Reward that grants CASH currency. Apply adds the stored amount through the currency manager, and
 * the display text is a localized string that receives the amount as an argument.
 */
using Belsavel.Core;
using Belsavel.Core.AppConstants;
using Belsavel.Currency;

namespace Belsavel.Rewards {
  public class CashReward : IReward {
    private int _cash;

    public CashReward(int cash) {
      _cash = cash;
    }

    public void Apply() {
      CurrencyManager.Instance.AddCurrency(_cash, CurrencyManager.CurrencyType.CASH);
    }

    public string DisplaySpriteName() {
      return SharedConstants.Instance.QuestRewardIconCash;
    }

    public string DisplaySpriteNameLarge { get; set; }

    public string DisplayInteractiveSpriteName() {
      return SharedConstants.Instance.InteractiveRewardIconCash;
    }

    public string DisplayText() {
      // Only amounts above 1 use the plural key. A reward of 5 takes the plural text, while 1, 0
      // and negative amounts all take the singular key.
      if (_cash > 1)
        return AppStrings.Instance.StringForKey("REWARDS:CASH_REWARD_NAME_PLURAL", _cash);
      else
        return AppStrings.Instance.StringForKey("REWARDS:CASH_REWARD_NAME", _cash);
    }

    public int Count() {
      return _cash;
    }

    public string InteractiveSoundName { get; set; }

    public int RewardPositionCategory() {
      return 1;
    }
  }
}
