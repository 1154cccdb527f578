/*
 * Names the steps a tutorial can perform, numbered from 0 in declaration order.
 */
namespace Belsavel.Game
{
    public enum TutorialActionType
    {
        Dialog,
        Swap,
        SelectBoost,
        UseBoostOnSlot,
        PreBossToss
    }
}
