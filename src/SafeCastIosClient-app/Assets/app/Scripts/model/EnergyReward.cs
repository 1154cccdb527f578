/*
 * Reward that grants energy. Apply hands the stored amount to the energy manager, and that same
 * amount drives Count and the plain-number display text. The quest icon also serves as the
 * interactive icon.
 */
using System;

using Belsavel.Core;
using Belsavel.Core.AppConstants;
using Belsavel.Energy;

namespace Belsavel.Rewards {
  public class EnergyReward : IReward {
    private int _energy;

    public EnergyReward(int energy) {
      _energy = energy;
    }

    public void Apply() {
      EnergyManager.Instance.AddToEnergy(_energy, true);
    }

    public string DisplaySpriteName() {
      return SharedConstants.Instance.QuestRewardIconEnergy;
    }

    public string DisplaySpriteNameLarge { get; set; }

    public string DisplayInteractiveSpriteName() {
      return DisplaySpriteName();
    }

    public string DisplayText() {
      return String.Format("{0}", _energy);
    }

    public int Count() {
      return _energy;
    }

    public string InteractiveSoundName { get; set; }

    public int RewardPositionCategory() {
      // Shares position category 1 with the cash and favor rewards.
      return 1;
    }
  }
}
