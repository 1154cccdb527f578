namespace Belsavel.Game
{
    public enum TutorialActionType
    {
<<<<<<< HEAD
        Dialog,
=======
        Dialog = 0,
>>>>>>> match3
        Swap,
        SelectBoost,
        UseBoostOnSlot,
        PreBossToss
    }
}
