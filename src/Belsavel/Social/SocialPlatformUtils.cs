// Stand-in for Google Play Games behind the company's wrapper: signs in a local player when the game asks, records the scores and achievements reported.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.Social
{
    /// <summary>
    /// Every method finishes synchronously. When a callback is given, it is called before
    /// returning, with the current sign-in state as its result.
    /// </summary>
    public class SocialPlatformUtils : Singleton<SocialPlatformUtils>
    {
        private bool _isInitialized;
        private bool _isAuthenticated;

        /// <summary>
        /// Last score per leaderboard. A null leaderboard id is stored under the empty-string key,
        /// and a later report overwrites an earlier one even if it is lower.
        /// </summary>
        public readonly Dictionary<string, long> ReportedScores = new Dictionary<string, long>();
        public readonly List<string> UnlockedAchievements = new List<string>();

        /// <summary>
        /// Resets the sign-in state, so calling it after Authenticate signs the player out.
        /// </summary>
        public void Initialize()
        {
            _isInitialized = true;
            _isAuthenticated = false;
        }

        /// <summary>
        /// Initializes on first use, then marks the player signed in and reports true.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            if (!_isInitialized)
            {
                Initialize();
            }

            _isAuthenticated = true;
            Debug.Log("[google play] signed in as the local player");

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
            Debug.Log("[google play] signed out");
        }

        public void ShowAchievementUI()
        {
            Debug.Log("[google play] achievements: " + (_isAuthenticated ? string.Join(", ", UnlockedAchievements) : "not signed in"));
        }

        /// <summary>
        /// While not signed in, the score is dropped and the callback receives false.
        /// </summary>
        public void ReportScore(long score, string leaderboardId, Action<bool> callback)
        {
            if (_isAuthenticated)
            {
                ReportedScores[leaderboardId ?? string.Empty] = score;
                Debug.Log("[google play] score " + score + " reported to leaderboard " + leaderboardId);
            }

            if (callback != null)
            {
                callback(_isAuthenticated);
            }
        }

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            // Each id is recorded only once; repeat unlocks still report true while signed in.
            if (_isAuthenticated && !UnlockedAchievements.Contains(achievementId))
            {
                UnlockedAchievements.Add(achievementId);
                Debug.Log("[google play] achievement " + achievementId + " unlocked");
            }

            if (callback != null)
            {
                callback(_isAuthenticated);
            }
        }
    }
}
