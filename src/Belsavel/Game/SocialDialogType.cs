/*
 * Names the social dialogs; values run from 0 in declaration order, starting with FBConnect.
 */
namespace Belsavel.Game
{
    public enum SocialDialogType
    {
        FBConnect,
        Inbox,
        Invite,
        SendLives,
        AskForLives,
        FBPersonalizedConnect
    }
}
