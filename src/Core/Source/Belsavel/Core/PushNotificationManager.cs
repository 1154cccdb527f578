/*
 * Singleton that registers the device for remote notifications after login and sends the device
 * token to the server. Initialize subscribes to login success, which calls SetDeviceToken: it
 * records acceptance in PlayerPrefs, registers, and asks the device for the token asynchronously,
 * naming this GameObject and SendTokenToServerWithToken as the receiver. Further PlayerPrefs keys
 * track device acceptance and when the permission prompt last surfaced, and two methods present
 * the pre-authorization view with or without a view presentation.
 */
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core.API;
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.Core {
    public class PushNotificationManager : Singleton<PushNotificationManager> {
        public void Initialize() {
            LoginController.OnLoginSuccess += HandleOnLoginSuccess;
        }

        public void PromptForNotificationPermissions() {
            Belsavel.Game.UI.PreAuthorizationViewController.Present(new Belsavel.Game.UI.PreAuthorizationViewController(), Belsavel.UI.ViewPresentation.Background);
        }

        public void PromptForNotificationPermissionsWithoutViewPresentation() {
            Belsavel.Game.UI.PreAuthorizationViewController.PresentWithoutViewPresentation(new Belsavel.Game.UI.PreAuthorizationViewController());
        }

        private void HandleOnLoginSuccess(IAPIRequest request, ResponseMessage response) {
            SetDeviceToken();
        }
        
        public void SetDeviceToken() {
            AcceptNotifications();
            DeviceNotifications.Instance.RegisterForRemoteNotification();
            // Passes this object's name and the method name as strings, so renaming the GameObject
            // or SendTokenToServerWithToken would stop the token from reaching that method.
            DeviceNotifications.Instance.GetNotificationTokenAsync(gameObject.name, "SendTokenToServerWithToken");
        }

        bool DidAcceptNotifications() {
            return PlayerPrefsX.GetBool("AcceptedNotifications");
        }

        void AcceptNotifications() {
            PlayerPrefsX.SetBool("AcceptedNotifications", true);
        }

        public bool DidAcceptDeviceNotifications() {
            return PlayerPrefsX.GetBool("AcceptedDeviceNotifications");
        }

        void AcceptDeviceNotifications() {
            PlayerPrefsX.SetBool("AcceptedDeviceNotifications", true);
        }

        public long LastSurfaceNotificationPromptTime() {
            return PlayerPrefsX.GetLong("LastSurfacedNotificationPrompt");
        }

        public void SetLastSurfaceNotificationPrompt() {
            PlayerPrefsX.SetLong("LastSurfacedNotificationPrompt", TimeUtils.Now);
        }

        /// <summary>
        /// Sends only when the device already holds a non-empty token, and reports whether it did.
        /// </summary>
        bool SendTokenToServer() {
            string deviceToken = DeviceNotifications.Instance.NotificationToken;
            if (!string.IsNullOrEmpty(deviceToken)) {
                SendTokenToServerWithToken(deviceToken);
                return true;
            }
            return false;
        }

        public void SendTokenToServerWithToken(string deviceToken)
        {
            SetDeviceTokenMessage request = new SetDeviceTokenMessage();
            request.deviceToken = deviceToken;
            StormAPI.Instance.PerformRequest(request, null);
        }

        /// <summary>
        /// Tries up to three times, one second apart, stopping early on a registration error or
        /// after a successful send, which also records device acceptance. For example, no token on
        /// tries 1 and 2 but one on 3 sends and records; no token on 3 ends the loop after a final
        /// one-second wait.
        /// </summary>
        IEnumerator SendTokenToServerRoutine() {
            int attempts = 0;
            while(attempts < 3) {
                attempts++;

                if(!string.IsNullOrEmpty(DeviceNotifications.Instance.RegistrationError)) {
                    break;
                }
                if(SendTokenToServer()) {
                    AcceptDeviceNotifications();
                    break;
                }
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Removes the login handler that Initialize added.
        /// </summary>
        protected override void OnDestroy() {
            LoginController.OnLoginSuccess -= HandleOnLoginSuccess;
        }
    }
}
