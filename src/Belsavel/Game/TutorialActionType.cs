namespace Belsavel.Game
{
    public enum TutorialActionType
    {
        Dialog = 0,
        Swap,
        SelectBoost,
        UseBoostOnSlot,
        PreBossToss
    }
}
