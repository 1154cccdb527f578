/*
 * Read-only view of a local notification: a long TimeRemaining plus message, header, category and
 * summary text, the same strings that DeviceNotifications.ScheduleNotification takes.
 */
namespace Belsavel.Core
{
    public interface ILocalNotification
    {
        long TimeRemaining { get; }

        string NotificationMessage { get; }

        string Header { get; }

        string Category { get; }

        string SummaryText { get; }
    }
}
