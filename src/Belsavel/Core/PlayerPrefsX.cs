/*
 * Extends Unity PlayerPrefs with bool, long and protobuf message values, all stored through the
 * int and string slots PlayerPrefs supports. Reads fall back to a default or null when a key is
 * missing or its text cannot be decoded.
 */
using System;
using UnityEngine;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core
{
    public static class PlayerPrefsX
    {
        public static bool GetBool(string key, bool defaultValue = false)
        {
            // Any nonzero stored int reads as true.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        /// <summary>
        /// Longs are kept as decimal strings because PlayerPrefs has no 64-bit slot; a missing key
        /// or unparsable text yields defaultValue.
        /// </summary>
        public static long GetLong(string key, long defaultValue = 0)
        {
            long value;
            if (long.TryParse(PlayerPrefs.GetString(key, string.Empty), out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void SetLong(string key, long value)
        {
            PlayerPrefs.SetString(key, value.ToString());
        }

        /// <summary>
        /// Messages are stored as Base64 text; a missing key, bad Base64 or a failed deserialize
        /// all return null.
        /// </summary>
        public static T GetProtobufMessage<T>(string key) where T : ProtobufMessage
        {
            string serialized = PlayerPrefs.GetString(key, string.Empty);
            if (string.IsNullOrEmpty(serialized))
            {
                return null;
            }

            try
            {
                return ProtobufMessage.Deserialize<T>(Convert.FromBase64String(serialized));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A null message deletes the key, so a later read returns null.
        /// </summary>
        public static void SetProtobufMessage(string key, ProtobufMessage message)
        {
            if (message == null)
            {
                PlayerPrefs.DeleteKey(key);
                return;
            }

            PlayerPrefs.SetString(key, Convert.ToBase64String(message.Serialize()));
        }
    }
}
