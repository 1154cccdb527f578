/*
 * Reward that grants experience points. Apply adds the stored amount straight to the user's
 * Experience property, and the text is a localized string built with that amount.
 */
using Belsavel.Core;
using Belsavel.Core.AppConstants;

namespace Belsavel.Rewards {
  public class ExperienceReward : IReward {
    private int _exp;

    public ExperienceReward(int exp) {
      _exp = exp;
    }

    public void Apply() {
      UserInfo.Instance.Experience += _exp;      
    }

    public string DisplaySpriteName() {
      return SharedConstants.Instance.QuestRewardIconExp;
    }

    public string DisplaySpriteNameLarge { get; set; }

    public string DisplayInteractiveSpriteName() {
      return SharedConstants.Instance.InteractiveRewardIconExp;
    }

    public string DisplayText() {
      return AppStrings.Instance.StringForKey("REWARDS:EXPERIENCE_REWARD_NAME", _exp);
    }

    public int Count() {
      return _exp;
    }

    public string InteractiveSoundName { get; set; }

    public int RewardPositionCategory() {
      // Among the reward types shown here, only this one uses category 2.
      return 2;
    }
  }
}
