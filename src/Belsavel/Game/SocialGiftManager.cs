/*
 * Counts gifts redeemed per UTC day in PlayerPrefs and refuses more once the day's cap is reached.
 * The day number and the count are stored as a pair, so a stored count applies only while its
 * stored day matches the current one.
 */
using UnityEngine;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
    // Caps the gifts accepted per day (AppConstants.MaxGiftsAcceptedPerDay; 0 means no cap)
    public class SocialGiftManager : IPuzzleSocialGiftManager
    {
        private const string kRedeemDayKey = "SocialGiftManager.RedeemDay";
        private const string kRedeemCountKey = "SocialGiftManager.RedeemCount";
        private const int kSecondsPerDay = 24 * 60 * 60;

        private static SocialGiftManager _instance;

        public static SocialGiftManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SocialGiftManager();
                }
                return _instance;
            }
        }

        public int GiftsRedeemedToday(int unixTime)
        {
            // Integer division gives whole days since the Unix epoch; e.g. 90000 / 86400 = 1, so
            // every time from 86400 to 172799 falls in day 1.
            int day = unixTime / kSecondsPerDay;
            // A count stored for an earlier day reads as 0, so the tally starts over at the day
            // boundary with no separate reset step; the default of -1 never equals a day of 0 or
            // more.
            return PlayerPrefs.GetInt(kRedeemDayKey, -1) == day ? PlayerPrefs.GetInt(kRedeemCountKey, 0) : 0;
        }

        public bool HandleGiftRedeemed(int unixTime)
        {
            int maxGifts = AppConstants.Instance.MaxGiftsAcceptedPerDay;
            int redeemed = GiftsRedeemedToday(unixTime);
            if (maxGifts > 0 && redeemed >= maxGifts)
            {
                Debug.Log("Gift not redeemed: " + redeemed + " of " + maxGifts + " gifts accepted today");
                return false;
            }

            // Writing today's day together with the incremented count turns the first gift of a
            // new day into a count of 1.
            PlayerPrefs.SetInt(kRedeemDayKey, unixTime / kSecondsPerDay);
            PlayerPrefs.SetInt(kRedeemCountKey, redeemed + 1);
            // Save writes the prefs to disk right away instead of waiting for the application to
            // quit.
            PlayerPrefs.Save();
            return true;
        }
    }
}
