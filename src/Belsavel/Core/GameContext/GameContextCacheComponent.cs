/*
 * MonoBehaviour describing how one game context property is cached: its property name, model
 * message, data category and optional flag. Init must run before GetCachePathWithSDV, because Init
 * stores the Application.persistentDataPath that the path is built on.
 */
using System.IO;
using UnityEngine;

namespace Belsavel.Core.GameContext
{
    /// <summary>
    /// An empty menu path hides the component from Unity's Add Component menu.
    /// </summary>
    [AddComponentMenu("")]
    public class GameContextCacheComponent : MonoBehaviour
    {
        [SerializeField]
        private bool _doNotCache = false;

        private string _persistentDataPath;

        public string PropertyName { get; private set; }

        public ISerializableByteArray ModelMessage { get; set; }

        public CacheDataType CacheDataType { get; set; }

        public bool Optional { get; set; }

        public void Init(string propertyName)
        {
            PropertyName = propertyName;
            _persistentDataPath = Application.persistentDataPath;
        }

        public bool IsUserData()
        {
            return CacheDataType == CacheDataType.User;
        }

        public bool IsVersionedSystemData()
        {
            return CacheDataType == CacheDataType.SDV;
        }

        /// <summary>
        /// Nothing is cached when the inspector flag is set or no property name was given.
        /// </summary>
        public bool ShouldNotCache()
        {
            return _doNotCache || string.IsNullOrEmpty(PropertyName);
        }

        /// <summary>
        /// With version "12", property "UserInfo" and User data, the file is
        /// "sdv12_UserInfo_usr.pb" inside the persistent data path.
        /// </summary>
        public string GetCachePathWithSDV(string systemDataVersion)
        {
            return Path.Combine(_persistentDataPath, "sdv" + systemDataVersion + "_" + PropertyName + "_" + CacheFileSuffix + ".pb");
        }

        private string CacheFileSuffix
        {
            get
            {
                switch (CacheDataType)
                {
                    case CacheDataType.User:
                        return "usr";
                    case CacheDataType.System:
                        return "sys";
                    // SDV, the only remaining value, takes the default branch.
                    default:
                        return "sdv";
                }
            }
        }
    }
}
