/*
 * Holds app-wide configuration through a lazily created shared instance: fixed identity values,
 * default version and content settings, and server addresses that depend on the build environment.
 * The environment, custom device identifier and custom connect URL come from an
 * AppConfigFieldsMessage. That message is created on first use and filled from stored custom
 * fields or from defaults. Host and ApiConnectUrl are derived from the environment on first read
 * and then cached. Changing the environment works only in debug builds; it saves the fields to
 * PlayerPrefs, clears cached game context and change-event data, and quits the application.
 */
using UnityEngine;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.GameContext;

namespace Belsavel.Core.Initialization
{
    public class AppConfig
    {

        public enum Brand
        {
            BELSAVEL_STUDIOS = 0
        };
        public enum BuildEnvironment
        {
            LOCAL = 0,
            DEV_QA,
            WORKING_QA,
            STAGING_QA,
            EXTERNAL_QA,
            PROD
        };


        private static AppConfig _instance;
        private string _version;
        private string _contentVersion;
        private string _contentDirectory;
        
        private string _host;
        private string _apiConnectUrl;
        
        private AppConfigFieldsMessage _appConfigFieldsMessage;

        // Use this for singleton and test cases
        public AppConfig()
        {
        }

        /// <summary>
        /// Created on first access. The public constructor still lets callers build separate
        /// instances that don't share this one's cached values.
        /// </summary>
        public static AppConfig Instance
        {
            get
            {
                if (_instance == null) {
                    _instance = new AppConfig();
                }
                return _instance;
            }
        }

        public BuildEnvironment Environment
        {
            get
            {
                return AppConfigFieldsMessage.environment;
            }
            set
            {
                // On non-debug builds the request is logged as an error and ignored, so the stored
                // environment stays unchanged.
                if (!Debug.isDebugBuild)
                {
                    Debug.LogError("Shouldn't be trying to hot swap app config on non-debug builds.");
                    return;
                }
                AppConfigFieldsMessage.environment = value;
                // The value is saved before the quit, so it is what the config fields load on the
                // next launch of a debug or editor build.
                HandleAppConfigFieldsChanged();
            }
        }
        public string GameName { get { return "icecream"; } }
        public Brand GameBrand { get { return Brand.BELSAVEL_STUDIOS; } }

        public string Version
        {
            get
            {
                // An empty value counts as unset, so assigning null or an empty string brings back
                // the built-in default on the next read; ContentVersion and ContentDirectory
                // behave the same way.
                if (string.IsNullOrEmpty(_version))
                    _version = "1.4.4";
                return _version;
            }
            set
            {
                _version = value;
            }
        }
        public string ContentVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_contentVersion))
                    _contentVersion = "1.2";
                return _contentVersion;
            }
            set
            {
                _contentVersion = value;
            }
        }
        public string ContentDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(_contentDirectory))
                    _contentDirectory = "Assets/Resources/Content";
                return _contentDirectory;
            }
            set
            {
                _contentDirectory = value;
            }
        }

        public string CustomDeviceIdentifier { get { return AppConfigFieldsMessage.customDeviceIdentifier; } }

        public string Host
        {
            get
            {
                // Computed once and cached, so a later environment change doesn't alter a host
                // that was already computed. An environment outside the listed cases leaves the
                // host null, and the next read tries again.
                if (string.IsNullOrEmpty(_host))
                {
                    switch (Environment)
                    {
                    case BuildEnvironment.LOCAL:
                        _host = GameName + ".me.corp.gameserver.example";
                        break;
                    case BuildEnvironment.DEV_QA:
                        _host = GameName + ".dev.qa.gameserver.example";
                        break;
                    case BuildEnvironment.WORKING_QA:
                        _host = GameName + ".working.qa.gameserver.example";
                        break;
                    case BuildEnvironment.STAGING_QA:
                        _host = GameName + ".staging.qa.gameserver.example";
                        break;
                    case BuildEnvironment.EXTERNAL_QA:
                        _host = GameName + ".external-qa.gameserver.example";
                        break;
                    case BuildEnvironment.PROD:
                        _host = GameName + ".gameserver.example";
                        break;
                    default:
                        break;
                    }
                }
                return _host;
            }
            set
            {
                _host = value;
            }
        }

        public string ApiConnectUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_apiConnectUrl))
                {
                    string host = Host;
                    if (Environment == BuildEnvironment.LOCAL)
                    {
                        if (!string.IsNullOrEmpty(CustomConnectUrl))
                        {
                            host = CustomConnectUrl;
                        }
                        host += ":8888";
                    }
                    _apiConnectUrl = "http://" + host + "/api.php";
                }
                return _apiConnectUrl;
            }
        }

        public bool HasCustomSerializedFields()
        {
            // True when a debug or editor build finds stored fields in PlayerPrefs or an AppConfig
            // prefab in Resources. Other builds always get false.
            return !string.IsNullOrEmpty(AppConfigFieldsMessage.GetCustomSerializedFields());
        }

        public int AppIndex { get { return 65; } }

        public int Points { get { return 0; } }

        #region Private Properties

        private AppConfigFieldsMessage AppConfigFieldsMessage
        {
            get
            {
                // First use fixes the field values: stored custom fields if any exist, otherwise
                // defaults.
                if (_appConfigFieldsMessage == null)
                {
                    _appConfigFieldsMessage = new AppConfigFieldsMessage();
                    _appConfigFieldsMessage.InitializeWithDefaultsOrCustom();
                }
                return _appConfigFieldsMessage;
            }
        }
        
        private string CustomConnectUrl { get { return AppConfigFieldsMessage.customConnectUrl; } }

        #endregion

        #region Private Functions
        
        private void HandleAppConfigFieldsChanged()
        {
            AppConfigFieldsMessage.SaveToPlayerPrefs();
            // The caches are cleared only when a GameContextController exists in the scene; the
            // save and the quit happen either way.
            var cgController = (GameContextController)Object.FindObjectOfType(typeof(GameContextController));
            if (cgController != null)
            {
                cgController.DebugClearCache();
                Singleton<ChangeEventController>.Instance.ClearChangeEventCache();
            }
            Application.Quit();
        }
        
        #endregion

    }
    
}
