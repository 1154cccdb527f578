/*
 * Common surface of a reward: applying it, plus its display sprites, text, count, sound name and
 * position category.
 */
namespace Belsavel.Rewards
{
    public interface IReward
    {
        void Apply();

        string DisplaySpriteName();

        string DisplaySpriteNameLarge { get; set; }

        string DisplayInteractiveSpriteName();

        string DisplayText();

        int Count();

        string InteractiveSoundName { get; set; }

        int RewardPositionCategory();
    }
}
