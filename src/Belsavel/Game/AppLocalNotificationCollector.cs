/*
 * Builds the list of local notifications to schedule from the configured entries. Each one is
 * copied with its delay worked out at call time.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Energy;

namespace Belsavel.Game
{
    // The local notifications of AppConstants; the energy-full one fires when the energy is full again, and only while it is not.
    public class AppLocalNotificationCollector : ILocalNotificationCollector
    {
        public const string kEnergyFullNotificationName = "ENERGY_FULL";

        public List<ILocalNotification> FetchScheduledLocalNotification()
        {
            List<ILocalNotification> notifications = new List<ILocalNotification>();
            // Without constants or a notification list, the result is an empty list rather than
            // null.
            if (!AppConstants.IsAvailable() || AppConstants.Instance.LocalNotifications == null)
            {
                return notifications;
            }

            foreach (LocalNotificationMessage notification in AppConstants.Instance.LocalNotifications)
            {
                long delay = notification.delay;
                if (notification.name == kEnergyFullNotificationName)
                {
                    EnergyManager energyManager = Singleton<EnergyManager>.Instance;
                    // For example, if energy is full in 600, the delay is 600. If energy is
                    // already full or infinite energy is active, the delay is 0 and the entry is
                    // skipped below.
                    delay = energyManager.IsInfiniteEnergyActive() ? 0 : energyManager.TimeUntilFullEnergy();
                }

                if (delay <= 0)
                {
                    continue;
                }

                // A fresh copy is built, so the configured entry's delay is never overwritten.
                LocalNotificationMessage scheduled = new LocalNotificationMessage();
                scheduled.name = notification.name;
                scheduled.header = notification.header;
                scheduled.message = notification.message;
                scheduled.category = notification.category;
                scheduled.summaryText = notification.summaryText;
                scheduled.delay = delay;
                notifications.Add(scheduled);
            }
            return notifications;
        }
    }
}
