/*
 * Adapts a Soomla UserProfile to IFBUserProfile, reading each property from the wrapped profile on
 * every access.
 */
using Soomla.Profile;
using SimpleJSON;

namespace Belsavel.Social
{
    public class FBUserProfile : IFBUserProfile
    {
        UserProfile _soomlaProfile;

        public FBUserProfile(UserProfile soomlaProfile)
        {
            _soomlaProfile = soomlaProfile;
        }

        public string Fbuid
        {
            get { return _soomlaProfile.ProfileId; }
        }
        
        public string Username
        {
            get { return _soomlaProfile.Username; }
        }

        public string FirstName
        {
            get { return _soomlaProfile.FirstName; }
        }

        public string LastName
        {
            get { return _soomlaProfile.LastName; }
        }

        /// <summary>
        /// Returns Username rather than a first and last name joined.
        /// </summary>
        public string Fullname
        {
            get { return Username; }
        }

        public string PictureLink
        {
            get { return _soomlaProfile.AvatarLink; }
        }

        public string Gender
        {
            get { return _soomlaProfile.Gender; }
        }

        /// <summary>
        /// Always 1; the Soomla profile supplies no level.
        /// </summary>
        public int Level
        {
            get { return 1; }
        }

        public string ToJson
        {
            get
            {
                // Parses Soomla's JSON string with SimpleJSON and writes it back out, so the
                // output uses SimpleJSON's formatting.
                JSONNode jsonNode = JSON.Parse(_soomlaProfile.toJSONObject().ToString());
                return jsonNode.ToString();
            }
        }
    }
}
