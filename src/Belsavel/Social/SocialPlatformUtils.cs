// Stand-in for Google Play Games behind the company's wrapper: never signed in.
using System;
using UnityEngine;

namespace Belsavel.Social
{
    public class SocialPlatformUtils : Singleton<SocialPlatformUtils>
    {
        private bool _isInitialized;
        private bool _isAuthenticated;

        public void Initialize()
        {
            _isInitialized = true;
            _isAuthenticated = false;
        }

        public void Authenticate(Action<bool> callback)
        {
            if (!_isInitialized)
            {
                Initialize();
            }

            _isAuthenticated = false;
            Debug.Log("SocialPlatformUtils: no social platform is available; not signed in");

            if (callback != null)
            {
                callback(_isAuthenticated);
            }
        }

        public bool Authenticated()
        {
            return _isAuthenticated;
        }

        public void SignOut()
        {
            _isAuthenticated = false;
        }

        public void ShowAchievementUI()
        {
            Debug.Log("SocialPlatformUtils: not signed in; no achievements to show");
        }

        public void ReportScore(long score, string leaderboardId, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(_isAuthenticated);
            }
        }

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(_isAuthenticated);
            }
        }
    }
}
