/*
 * Stores the app configuration fields as a protobuf message that is saved to and read from
 * PlayerPrefs as Base64 text. AppConfigFields is a component that exposes a message in Unity, so
 * an AppConfig prefab in Resources can carry preset values. On initialization, debug and editor
 * builds take fields from PlayerPrefs first and then from that prefab, and fall back to defaults
 * when neither has any. Other builds always use defaults.
 */
using UnityEngine;
using Belsavel.Core.Protobuf; 
using System;
using ProtoBuf;

namespace Belsavel.Core.Initialization
{
    public class AppConfigFields : MonoBehaviour
    {
        public AppConfigFieldsMessage fields;   // Provided as a child class for a simple access point to the fields from Unity.

        protected AppConfigFields()
        {
            fields = new AppConfigFieldsMessage();
        }

        public void InitializeWithDefaultsOrCustom()
        {
            fields.InitializeWithDefaultsOrCustom();
        }
    }


    [ProtoContract]
    [System.Serializable]
    public class AppConfigFieldsMessage : ProtobufMessage
    {
        public const string APP_CONFIG_PLAYER_PREFS_KEY = "appconfig";

        /// <summary>
        /// Protobuf field numbers identify fields in saved data, so renumbering a member stops
        /// previously saved values from mapping back to it.
        /// </summary>
        [ProtoMember(1)]
        public AppConfig.BuildEnvironment environment;

        [ProtoMember(6)]
        public string customDeviceIdentifier;

        [ProtoMember(7)]
        public string customConnectUrl;

        public void InitializeWithDefaultsOrCustom()
        {
            string customSerializedFields = GetCustomSerializedFields();
            if (string.IsNullOrEmpty(customSerializedFields))
            {
                SetupWithDefaultValues();
            }
            else
            {
                // The stored text is Base64 of the serialized message, the same format
                // SaveToPlayerPrefs writes.
                Deserialize(Convert.FromBase64String(customSerializedFields));
            }
        }

        public void SaveToPlayerPrefs()
        {
            var fieldsAsBase64String = Convert.ToBase64String(Serialize());
            PlayerPrefs.SetString(APP_CONFIG_PLAYER_PREFS_KEY, fieldsAsBase64String);
            PlayerPrefs.Save();
        }

        public string GetCustomSerializedFields()
        {
            string customSerializedFields = null;
            if (Debug.isDebugBuild || Application.isEditor)
            {
                customSerializedFields = PlayerPrefs.GetString(APP_CONFIG_PLAYER_PREFS_KEY, null);
                if (string.IsNullOrEmpty(customSerializedFields))
                {
                    // The prefab's fields go through the same serialize-then-Base64 path as
                    // PlayerPrefs data, so callers handle both sources alike.
                    var appConfig = (GameObject)Resources.Load("AppConfig");
                    if (appConfig != null)
                    {
                        var appConfigFields = appConfig.GetComponent<AppConfigFields>();
                        customSerializedFields = Convert.ToBase64String(appConfigFields.fields.Serialize());
                    }
                }
            }
            return customSerializedFields;
        }

        private void SetupWithDefaultValues()
        {
            // Defaults select PROD, with an empty custom identifier and connect URL.
            environment = AppConfig.BuildEnvironment.PROD;
            customDeviceIdentifier = string.Empty;
            customConnectUrl = string.Empty;
        }
    }
}
