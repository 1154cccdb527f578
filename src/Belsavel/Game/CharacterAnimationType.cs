/*
 * Character animation kinds, including progress steps at each quarter, reactions and the special
 * in and out sequence.
 */
namespace Belsavel.Game
{
    public enum CharacterAnimationType
    {
        None = 0,
        Progress0,
        Progress25,
        Progress50,
        Progress75,
        Progress100,
        ProgressWin,
        Idle,
        Happy,
        Win,
        Action,
        Sad,
        SpecialAction,
        SpecialIn,
        SpecialOut,
        SpecialOutCancel
    }
}
