/*
 * Shows a player's profile picture on the map: Configure starts a coroutine that downloads the
 * large image for the given Facebook id into profileImage, passing the default image name to the
 * download helper.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.Levels
{
    public class LevelsLeaderboardMapItemView : MonoBehaviour, 
        Belsavel.Core.IConfigurable<LevelsLeaderboardMapItemView.Config>
    {
        public Image profileImage;

        public void Configure(Config config)
        {
            StartCoroutine(Belsavel.Social.FacebookHelper.Instance.DownloadProfileImageForFbuid(config.fbuid,
                "large",
                profileImage,
                config.defaultImage));
        }

        public class Config
        {
            public string fbuid;
            public string defaultImage;
        }
    }
}
