/*
 * Source that returns its scheduled local notifications as a list of ILocalNotification.
 */
using System.Collections.Generic;

namespace Belsavel.Core
{
    public interface ILocalNotificationCollector
    {
        List<ILocalNotification> FetchScheduledLocalNotification();
    }
}
