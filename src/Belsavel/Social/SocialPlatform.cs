/*
 * Unity singleton holding the leaderboard id, which can be set in the inspector or in code, and
 * two int-keyed dictionaries of level and star achievement ids. The dictionaries are returned
 * directly, so callers fill and change them in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.Social
{
    public class SocialPlatform : Singleton<SocialPlatform>
    {
        [SerializeField] private string _leaderboardId;

        private Dictionary<int, string> _levelAchievementIds = new Dictionary<int, string>();
        private Dictionary<int, string> _starAchievementIds = new Dictionary<int, string>();

        public string LeaderboardId
        {
            get { return _leaderboardId; }
            set { _leaderboardId = value; }
        }

        public Dictionary<int, string> LevelAchievementIds
        {
            get { return _levelAchievementIds; }
        }

        public Dictionary<int, string> StarAchivementIds
        {
            get { return _starAchievementIds; }
        }
    }
}
