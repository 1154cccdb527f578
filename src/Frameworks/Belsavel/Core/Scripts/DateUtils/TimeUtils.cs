/*
 * Static helpers for Unix-second timestamps, regenerating counters and readable durations.
 * UnixTime and LocalPreviousMidnightTime convert through GetUnixTimeFromDate against a UTC 1970
 * epoch, and Now adds the shared timeSkew offset. CalculateNewCheckpoint uses
 * TimePeriodsBetweenTimes to grant one increment per whole elapsed period, capped by maxValue, and
 * keeps the leftover partial period in the returned time. The formatting methods split a second
 * count into hours, minutes and seconds, and most of them fetch unit text from AppStrings by key.
 */
using UnityEngine;
using System;
using System.Text;

namespace Belsavel.Core {
	public class TimeUtils {
	
		/// <summary>
		/// A counter value and the time it was last brought up to date; CalculateNewCheckpoint
		/// grants nothing while checkpointTime is 0.
		/// </summary>
		public struct Checkpoint {
			public int checkpointTime;
			public int value;
		}
	
		/// <summary>
		/// Integer division truncates toward zero, so both fields take the sign of the divided
		/// duration.
		/// </summary>
		public struct DivisionResult {
			public int quotient;
			public int remainder;
		}
	
		public static long UnixTime {
			get { return GetUnixTimeFromDate (DateTime.UtcNow); }
		}

		public static long LocalPreviousMidnightTime {
			get { // 12AM of the Local Time Zone
				DateTime now = DateTime.Today;
				// Subtracting DateTimes ignores their Kind, so local midnight is first shifted by
				// the zone offset; at UTC+2 it becomes 22:00 of the day before, the UTC instant of
				// that midnight.
				return GetUnixTimeFromDate(now - System.TimeZone.CurrentTimeZone.GetUtcOffset(now));
			}
		}

		public static long GetUnixTimeFromDate(DateTime date) {
			// The cast truncates fractional seconds, and dates before 1970 give negative values.
			return (long)(date - _epochStart).TotalSeconds;
		}

		public static Checkpoint CalculateNewCheckpoint(Checkpoint lastCheckpoint, int timePeriod, int increment, int maxValue, int now) {
			Checkpoint newCheckpoint = new Checkpoint();
			// A maxValue of 0 means no cap; at the cap the checkpoint moves to now, so no time is
			// banked while full.
			if (maxValue != 0 && lastCheckpoint.value == maxValue) {	//already at max value, don't bother calculating anything
				newCheckpoint.value = maxValue;
				newCheckpoint.checkpointTime = now;
				return newCheckpoint;
			}
		
			// An unset checkpoint, a zero period, which would divide by zero below, or a clock
			// that has not advanced grants nothing; the value is only clamped and the checkpoint
			// restarts at now.
			if ((lastCheckpoint.checkpointTime == 0) || (timePeriod == 0) || (now <= lastCheckpoint.checkpointTime)) {
				newCheckpoint.value = (maxValue == 0)? lastCheckpoint.value : Mathf.Min(lastCheckpoint.value, maxValue);
				newCheckpoint.checkpointTime = now;
				return newCheckpoint;
			}
		
			DivisionResult quotientAndRemainder = TimePeriodsBetweenTimes(now, lastCheckpoint.checkpointTime, timePeriod);
			// Example: checkpoint time 100, value 2, now 350, period 60, increment 1, max 10 gives
			// a duration of 250, quotient 4 and remainder 10, so the value becomes 6 and the time
			// 340.
			newCheckpoint.value = lastCheckpoint.value + ((quotientAndRemainder.quotient) * increment);
			newCheckpoint.value = (maxValue == 0)? newCheckpoint.value : Mathf.Min(newCheckpoint.value, maxValue);
		
			// Once capped, the partial period is dropped and accrual restarts at now; otherwise
			// the time moves back by the remainder so that partial period counts toward the next
			// increment.
			if ((timePeriod > 0) && (maxValue != 0) && (newCheckpoint.value == maxValue)) {
				newCheckpoint.checkpointTime = now;
			} 
			else {
				newCheckpoint.checkpointTime = now - quotientAndRemainder.remainder;
			}
			return newCheckpoint;
		}

		/// <summary>
		/// Divides time1 minus time2 into whole periods; a timePeriod of 0 throws
		/// DivideByZeroException.
		/// </summary>
		public static DivisionResult TimePeriodsBetweenTimes(int time1, int time2, int timePeriod) {
			DivisionResult quotientAndRemainder = new DivisionResult();
			int duration = time1 - time2;
			quotientAndRemainder.quotient = duration / timePeriod;
			quotientAndRemainder.remainder = duration % timePeriod;
			return quotientAndRemainder;
		}
	
		public static string TimerFromSeconds(int seconds) {
			int minutes = seconds / 60;
			seconds = seconds % 60;
			// Minutes and seconds get a leading zero below 10, so 125 gives "02:05"; minutes are
			// not folded into hours, so 3700 gives "61:40".
			return string.Format("{0}{1}:{2}{3}", (minutes >= 10)?string.Empty:"0", minutes, (seconds>=10)?string.Empty:"0", seconds);
		}
	
		/// <summary>
		/// Offset in seconds that Now rounds with Mathf.RoundToInt and adds to UnixTime.
		/// </summary>
		public static long timeSkew = 0;
	
		public static long Now {
			get {
				return Mathf.RoundToInt(timeSkew) + UnixTime;
			}
		}

		/// <summary>
		/// Gives three colon-separated fields of at least two digits, so 3725 becomes "01:02:05";
		/// hours past 99 take more digits.
		/// </summary>
		public static string FormatInHMS (int remainingSeconds) {
			string time = string.Empty;
			
			int hours = remainingSeconds / (60 * 60);
			string hoursString = hours.ToString ("00");
			if (!string.IsNullOrEmpty (hoursString)) {
				time += hoursString + ":";
			}
			
			remainingSeconds %= (60 * 60);
			
			string minutesString = (remainingSeconds / 60).ToString ("00");
			if (!string.IsNullOrEmpty (minutesString)) {
				time += minutesString + ":";
			}
			
			remainingSeconds %= 60;
			
			string secondsString = remainingSeconds.ToString ("00");
			if (!string.IsNullOrEmpty (secondsString)) {
				time += secondsString;
			}
			
			return time;
		}
		
		/// <summary>
		/// Hours show only when nonzero, minutes when hours or minutes are nonzero, and seconds
		/// only when there are no hours; each part ends with a space. 3725 shows hours and minutes
		/// only, and 0 gives an empty string.
		/// </summary>
		public static string FormatInShortHMS (int remainingSeconds) {
			string time = string.Empty;
			
			int hours = remainingSeconds / (60 * 60);
			if (hours != 0) {
				time += Singleton<AppStrings>.Instance.StringForKey ("TIME:H", hours) + " ";
			}
				
			remainingSeconds %= (60 * 60);
			
			int minutes = remainingSeconds / 60;
			if (minutes != 0 || hours != 0) {
				time += Singleton<AppStrings>.Instance.StringForKey ("TIME:M", minutes) + " ";
			}
			
			remainingSeconds %= 60;
			
			int seconds = remainingSeconds;
			if (seconds != 0 && hours == 0) {
				time += Singleton<AppStrings>.Instance.StringForKey ("TIME:S", seconds) + " ";
			}
			
			return time;
		}
		
		/// <summary>
		/// Shows each nonzero unit, passing its count to AppStrings as a string, with no separators
		/// between parts.
		/// </summary>
		public static string FormatShortTimeString (int remainingSeconds) {
			string time = string.Empty;
			
			int hours = remainingSeconds / (60 * 60);
			if (hours > 0) {
				string hoursString = hours.ToString();
				if (!string.IsNullOrEmpty (hoursString)) {
					time += Singleton<AppStrings>.Instance.StringForKey ("TIME:H", hoursString);
				}
			}
			
			remainingSeconds %= (60 * 60);
			
			int minutes = remainingSeconds / 60;
			if (minutes > 0) {
				string minutesString = minutes.ToString();
				if (!string.IsNullOrEmpty (minutesString)) {
					time += Singleton<AppStrings>.Instance.StringForKey ("TIME:M", minutesString);
				}
			}
			
			remainingSeconds %= 60;
			
			if (remainingSeconds > 0) {
				string secondsString = remainingSeconds.ToString();
				if (!string.IsNullOrEmpty (secondsString)) {
					time += Singleton<AppStrings>.Instance.StringForKey ("TIME:S", secondsString);
				}
			}
			
			return time;
		}
		
		public static string FormatLongTimeString (int remainingSeconds) {
			// TimeSpan.Hours is the hour within a day, so whole days are dropped: 90061 seconds
			// reads as one hour, one minute, one second.
			TimeSpan time = new TimeSpan (0, 0, remainingSeconds);
			
			StringBuilder sb = new StringBuilder ();
			bool needToAddDelimiter = false;
			
			if (time.Hours == 1) {
				needToAddDelimiter = true;
				sb.AppendFormat (Singleton<AppStrings>.Instance.StringForKey ("TIME:HOUR", time.Hours));
			} else if (time.Hours > 1) {
				needToAddDelimiter = true;
				sb.AppendFormat (Singleton<AppStrings>.Instance.StringForKey ("TIME:HOURS", time.Hours));
			}
			
			// Counts of exactly 1 use the singular key; ", " is written only when an earlier part
			// was.
			if (time.Minutes == 1) {
				if (needToAddDelimiter) {
					sb.AppendFormat (", ", time.Minutes);
				}
				needToAddDelimiter = true;
				sb.AppendFormat (Singleton<AppStrings>.Instance.StringForKey ("TIME:MINUTE", time.Minutes));
			} else if (time.Minutes > 1) {
				if (needToAddDelimiter) {
					sb.AppendFormat (", ", time.Minutes);
				}
				needToAddDelimiter = true;
				sb.AppendFormat (Singleton<AppStrings>.Instance.StringForKey ("TIME:MINUTES", time.Minutes));
			}
			
			if (time.Seconds == 1) {
				if (needToAddDelimiter) {
					sb.AppendFormat (", ", time.Minutes);
				}
				sb.AppendFormat (Singleton<AppStrings>.Instance.StringForKey ("TIME:SECOND", time.Seconds));
			} else if (time.Seconds > 1) {
				if (needToAddDelimiter) {
					sb.AppendFormat (", ", time.Minutes);
				}
				sb.AppendFormat (Singleton<AppStrings>.Instance.StringForKey ("TIME:SECONDS", time.Seconds));
			}
			
			return sb.ToString ();
		}
		
		/// <summary>
		/// Shows at most two units chosen by size: days alone from two days up, else total hours
		/// and minutes, else minutes and seconds, else seconds. Using TotalHours lets 97200 seconds
		/// read as 27 hours rather than one day and three hours.
		/// </summary>
		public static string FormatTwoDigitDHMSString (int remainingSeconds) {
			TimeSpan time = new TimeSpan (0, 0, remainingSeconds);
			
			StringBuilder sb = new StringBuilder ();
			const string delimiter = " ";
			
			if (time.Days >= 2) {
				sb.AppendFormat (Singleton<AppStrings>.Instance.StringForKey ("TIME:D", time.Days));
			}else if (time.TotalHours >= 1) {
				sb.AppendFormat (Singleton<AppStrings>.Instance.StringForKey ("TIME:H", Mathf.FloorToInt((float)time.TotalHours)));
				sb.AppendFormat (delimiter);
				sb.AppendFormat (Singleton<AppStrings>.Instance.StringForKey ("TIME:M", time.Minutes));
			}else if (time.TotalMinutes >= 1) {
				sb.AppendFormat(Singleton<AppStrings>.Instance.StringForKey("TIME:M", time.Minutes));
				sb.AppendFormat(delimiter);
				sb.AppendFormat(Singleton<AppStrings>.Instance.StringForKey("TIME:S", time.Seconds));
			}else{
				sb.AppendFormat(Singleton<AppStrings>.Instance.StringForKey("TIME:S", time.Seconds));
			}
			return sb.ToString();
		}
	
		/// <summary>
		/// The Unix epoch in UTC, the zero point for every timestamp here.
		/// </summary>
		private static DateTime _epochStart = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	}
}
