/*
 * Exposes a UserInfoMessage; UserInfoMessage returns itself, and AppUserInfoMessage returns its
 * nested one.
 */
namespace Belsavel.Core.GameContext
{
    public interface IUserInfoMessage
    {
        UserInfoMessage UserInfo { get; }
    }
}
