/*
 * Unity component that resets device notifications and schedules local ones only while the app is
 * paused. On Awake it cancels and clears local notifications, clears remote ones, builds the
 * collector from the configured type reference and subscribes to user info changes. Every pause or
 * resume repeats the clearing, and on pause the collector's notifications are scheduled if local
 * notifications are enabled. A change to the notification setting registers or unregisters for
 * remote notifications.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Core {
    public class LocalNotificationManager : MonoBehaviour {
        /// <summary>
        /// The type chosen here is instantiated in Awake, so it must implement
        /// ILocalNotificationCollector and have a public parameterless constructor.
        /// </summary>
        [TypeReferences.ClassExtends(typeof(ILocalNotificationCollector))]
        public TypeReferences.ClassTypeReference notificationCollector;
        private ILocalNotificationCollector _cachedCollector;

        private void Awake() {
            DeviceNotifications.Instance.CancelAllLocalNotifications();
            DeviceNotifications.Instance.ClearAllLocalNotifications();
            DeviceNotifications.Instance.ClearAllRemoteNotifications();

            _cachedCollector = (ILocalNotificationCollector)System.Activator.CreateInstance(notificationCollector.Type);

            UserInfo.OnUserInfoChanged += OnNotificationSettingsChanged;
        }
        
        void OnDestroy() {
            UserInfo.OnUserInfoChanged -= OnNotificationSettingsChanged;
        }

        void OnApplicationPause(bool pauseStatus) {
            DeviceNotifications.Instance.CancelAllLocalNotifications();
            DeviceNotifications.Instance.ClearAllLocalNotifications();
            DeviceNotifications.Instance.ClearAllRemoteNotifications();

            // Clearing runs on both pause and resume, so anything scheduled on pause is removed
            // again when the app returns to the foreground.
            if(pauseStatus) {
                ScheduleLocalNotifications();
            }
        }

        void OnNotificationSettingsChanged(UserInfo.UserInfoKeyType key) {
            if(key != UserInfo.UserInfoKeyType.Notifications) {
                return;
            }

            if(UserInfo.Instance.AllLocalNotificationEnabled) {
                DeviceNotifications.Instance.RegisterForRemoteNotification();
            } else {
                DeviceNotifications.Instance.UnregisterForRemoteNotification();
            }
        }

        private void ScheduleLocalNotifications() {
            if(!UserInfo.Instance.AllLocalNotificationEnabled) {
                return;
            }

            List<ILocalNotification> notificationMessages = _cachedCollector.FetchScheduledLocalNotification();

            foreach(ILocalNotification nextMessage in notificationMessages) {
                DeviceNotifications.Instance.ScheduleNotification(nextMessage.TimeRemaining,
                                                                nextMessage.NotificationMessage, nextMessage.Header,
                                                                nextMessage.Category, nextMessage.SummaryText);
            }
        }
    }
}
