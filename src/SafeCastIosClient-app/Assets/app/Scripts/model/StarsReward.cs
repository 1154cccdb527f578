/*
 * Reward that holds a star count, shown as a plain number next to the star quest icon. That icon
 * also serves as the interactive icon, and Count returns the stored count.
 */
using System;

using Belsavel.Core;
using Belsavel.Core.AppConstants;

namespace Belsavel.Rewards {
  public class StarsReward : IReward {
    private int _stars;

    public StarsReward(int stars) {
      _stars = stars;
    }

    public void Apply() {
      throw new NotImplementedException("StarsReward#Apply is not implemented");
    }

    public string DisplaySpriteName() {
      return SharedConstants.Instance.QuestRewardIconStars;
    }

    public string DisplaySpriteNameLarge { get; set; }

    public string DisplayInteractiveSpriteName() {
      return DisplaySpriteName();
    }

    public string DisplayText() {
      // The text is only the number, so 3 stars show as "3".
      return String.Format("{0}", _stars);
    }

    public int Count() {
      return _stars;
    }

    public string InteractiveSoundName { get; set; }

    public int RewardPositionCategory() {
      return 0;
    }
  }
}
