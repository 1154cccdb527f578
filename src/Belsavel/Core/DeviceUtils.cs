// Stand-in for the device's identity: culture, processor count and a generated Android id kept in PlayerPrefs.
using System;
using System.Globalization;
using UnityEngine;

namespace Belsavel.Core
{
    public class DeviceUtils
    {
        /// <summary>
        /// PlayerPrefs key under which Asid keeps its generated value.
        /// </summary>
        private const string kAndroidSecureIdKey = "deviceUtils.asid";
        /// <summary>
        /// Two or fewer logical processors mark a device as low end; four do not.
        /// </summary>
        private const int kLowEndProcessorCount = 2;

        private static DeviceUtils _instance;

        public static DeviceUtils Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceUtils();
                }
                return _instance;
            }
        }

        /// <summary>
        /// A square screen counts as portrait; landscape is the exact negation of this test.
        /// </summary>
        public static bool IsGamePortraitOrientation()
        {
            return Screen.height >= Screen.width;
        }

        public static bool IsGameLandscapeOrientation()
        {
            return !IsGamePortraitOrientation();
        }

        public bool IsLowEndDevice
        {
            get { return Environment.ProcessorCount <= kLowEndProcessorCount; }
        }

        public string LanguageCode
        {
            // Uses the UI culture, while LocaleCode uses the formatting culture.
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
        }

        /// <summary>
        /// Hyphens become underscores: "en-US" gives "en_US".
        /// </summary>
        public string LocaleCode
        {
            get { return CultureInfo.CurrentCulture.Name.Replace('-', '_'); }
        }

        /// <summary>
        /// A fixed value, whatever platform the code runs on.
        /// </summary>
        public string OSName
        {
            get { return "android"; }
        }

        public string OSVersion
        {
            get { return Environment.OSVersion.VersionString; }
        }

        public string Model
        {
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// Idfa, Idfv, Adid and AdvertisingId each return null, so callers must cope with a missing
        /// identifier.
        /// </summary>
        public string Idfa
        {
            get { return null; }
        }

        public string Idfv
        {
            get { return null; }
        }

        /// <summary>
        /// Generated once, as the first 16 hex characters of a new GUID, and saved in PlayerPrefs.
        /// Later reads return the saved value until the key is removed or left empty.
        /// </summary>
        public string Asid
        {
            get
            {
                string asid = PlayerPrefs.GetString(kAndroidSecureIdKey, string.Empty);
                if (string.IsNullOrEmpty(asid))
                {
                    asid = Guid.NewGuid().ToString("N").Substring(0, 16);
                    PlayerPrefs.SetString(kAndroidSecureIdKey, asid);
                }
                return asid;
            }
        }

        public string Adid
        {
            get { return null; }
        }

        public string AdvertisingId
        {
            get { return null; }
        }

        /// <summary>
        /// Reports no support, and OpenDeviceSettings does nothing.
        /// </summary>
        public bool SupportOpenDeviceSettings
        {
            get { return false; }
        }

        public void OpenDeviceSettings()
        {
        }
    }
}
