/*
 * Read-only view of a player profile: id, full name, picture link and level.
 */
namespace Belsavel.Social
{
    public interface IFBUserProfile
    {
        string Fbuid { get; }

        string Fullname { get; }

        string PictureLink { get; }

        int Level { get; }
    }
}
