/*
 * Raises events carrying a float progress value and completion, each passing the notifier itself.
 */
using System;

namespace Belsavel.Core.Initialization
{
    public interface IProgressNotifier
    {
        event Action<IProgressNotifier, float> ProgressUpdatedEvent;

        event Action<IProgressNotifier> ProgressCompleteEvent;
    }
}
