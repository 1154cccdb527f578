namespace Belsavel.Social
{
    public interface IFBUserProfile
    {
        string Fbuid { get; }

        string Username { get; }

        string FirstName { get; }

        string LastName { get; }

        string Fullname { get; }

        string PictureLink { get; }

        string Gender { get; }

        int Level { get; }

        string ToJson { get; }
    }
}
