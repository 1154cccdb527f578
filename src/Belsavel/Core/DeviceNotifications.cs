// Stand-in for the device's push and local notifications: keeps local notifications in memory; a device registered for remote notifications gets a generated push token, handed to the asking object by message as the device's plugin does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.Core
{
    public class DeviceNotifications
    {
        /// <summary>
        /// Stored in RegistrationError when a token is requested while not registered.
        /// </summary>
        public const string kRemoteNotificationsUnavailable = "Remote notifications are not available on this device";

        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static DeviceNotifications _instance;

        private readonly List<ScheduledNotification> _scheduledNotifications = new List<ScheduledNotification>();

        public static DeviceNotifications Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceNotifications();
                }
                return _instance;
            }
        }

        public bool IsRegisteredForRemoteNotifications { get; private set; }

        public string NotificationToken { get; private set; }

        public string RegistrationError { get; private set; }

        /// <summary>
        /// Sets the flag only; the token is made on the next GetNotificationTokenAsync call.
        /// </summary>
        public void RegisterForRemoteNotification()
        {
            IsRegisteredForRemoteNotifications = true;
        }

        /// <summary>
        /// Dropping the token means a later registration and request yields a new one.
        /// </summary>
        public void UnregisterForRemoteNotification()
        {
            IsRegisteredForRemoteNotifications = false;
            NotificationToken = null;
        }

        /// <summary>
        /// A read-only wrapper over the live list: callers cannot add or remove entries but do see
        /// later changes, and the entries themselves stay mutable.
        /// </summary>
        public IList<ScheduledNotification> ScheduledNotifications
        {
            get { return _scheduledNotifications.AsReadOnly(); }
        }

        /// <summary>
        /// Completes within this call. When not registered, it clears the token, stores
        /// kRemoteNotificationsUnavailable and sends nothing. Otherwise it clears the error and
        /// keeps any existing token, so repeated calls deliver the same 32-character hex value. It
        /// then passes the token to methodName by SendMessage on the named object. If no object has
        /// that name, the token is still stored but not delivered.
        /// </summary>
        public void GetNotificationTokenAsync(string gameObjectName, string methodName)
        {
            if (!IsRegisteredForRemoteNotifications)
            {
                NotificationToken = null;
                RegistrationError = kRemoteNotificationsUnavailable;
                return;
            }

            RegistrationError = null;
            if (NotificationToken == null)
            {
                NotificationToken = Guid.NewGuid().ToString("N");
            }
            GameObject receiver = GameObject.Find(gameObjectName);
            if (receiver != null)
            {
                receiver.SendMessage(methodName, NotificationToken);
            }
        }

        /// <summary>
        /// fireTime is absolute: with TimeUtils.Now at 1000 and secondsFromNow at 60, it is 1060. A
        /// zero or negative delay makes the entry due at once.
        /// </summary>
        public void ScheduleNotification(long secondsFromNow, string message, string header, string category, string summaryText)
        {
            ScheduledNotification notification = new ScheduledNotification();
            notification.fireTime = TimeUtils.Now + secondsFromNow;
            notification.message = message;
            notification.header = header;
            notification.category = category;
            notification.summaryText = summaryText;
            _scheduledNotifications.Add(notification);
        }

        /// <summary>
        /// Removes every entry, due or not.
        /// </summary>
        public void CancelAllLocalNotifications()
        {
            _scheduledNotifications.Clear();
        }

        /// <summary>
        /// Removes only entries already due: with Now at 1000, fire times 900, 1000 and 1100 leave
        /// just 1100.
        /// </summary>
        public void ClearAllLocalNotifications()
        {
            _scheduledNotifications.RemoveAll(notification => notification.fireTime <= TimeUtils.Now);
        }

        /// <summary>
        /// No remote notifications are held, so there is nothing to clear.
        /// </summary>
        public void ClearAllRemoteNotifications()
        {
        }

        public class ScheduledNotification
        {
            public long fireTime;
            public string message;
            public string header;
            public string category;
            public string summaryText;
        }
    }
}
