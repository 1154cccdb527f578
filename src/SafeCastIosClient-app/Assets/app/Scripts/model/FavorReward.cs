/*
 * Reward that grants favor points. Apply adds the stored amount through the currency manager as
 * FAVORPOINTS, and DisplayText picks a singular or plural localized string for it.
 */
using Belsavel.Core;
using Belsavel.Core.AppConstants;
using Belsavel.Currency;

namespace Belsavel.Rewards {
  public class FavorReward : IReward {
    private int _favor;

    public FavorReward(int favor) {
      _favor = favor;
    }

    public void Apply() {
      CurrencyManager.Instance.AddCurrency(_favor, CurrencyManager.CurrencyType.FAVORPOINTS);
    }

    public string DisplaySpriteName() {
      return SharedConstants.Instance.QuestRewardIconFavor;
    }

    public string DisplaySpriteNameLarge { get; set; }

    public string DisplayInteractiveSpriteName() {
      return SharedConstants.Instance.InteractiveRewardIconFavor;
    }

    public string DisplayText() {
      // Amounts greater than 1 take the plural key. For example, 3 gives the plural text, while 1
      // or 0 gives the singular.
      if (_favor > 1)
        return AppStrings.Instance.StringForKey("REWARDS:FAVOR_REWARD_NAME_PLURAL", _favor);
      else
        return AppStrings.Instance.StringForKey("REWARDS:FAVOR_REWARD_NAME", _favor);
    }

    public int Count() {
      return _favor;
    }

    public string InteractiveSoundName { get; set; }

    public int RewardPositionCategory() {
      return 1;
    }
  }
}
