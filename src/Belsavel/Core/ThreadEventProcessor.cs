/*
 * Queues actions from any thread and runs them later in this singleton's Update. AddAction appends
 * to the pending list under a lock. Update swaps the pending and running lists under the same lock
 * and then runs the batch outside it, so actions added while a batch runs wait for the next
 * Update.
 */
using System;
using System.Collections.Generic;

namespace Belsavel.Core
{
    public class ThreadEventProcessor : Singleton<ThreadEventProcessor>
    {
        private readonly object _actionsLock = new object();
        private List<Action> _pendingActions = new List<Action>();
        private List<Action> _runningActions = new List<Action>();

        public void AddAction(Action action)
        {
            if (action == null)
            {
                return;
            }

            lock (_actionsLock)
            {
                _pendingActions.Add(action);
            }
        }

        private void Update()
        {
            lock (_actionsLock)
            {
                if (_pendingActions.Count == 0)
                {
                    return;
                }

                // Swapping rather than copying keeps the lock short, and callbacks can call
                // AddAction without touching the list being iterated.
                List<Action> swap = _runningActions;
                _runningActions = _pendingActions;
                _pendingActions = swap;
            }

            try
            {
                foreach (Action action in _runningActions)
                {
                    action();
                }
            }
            finally
            {
                // Runs even when an action throws; the rest of that batch is then dropped, not
                // retried.
                _runningActions.Clear();
            }
        }
    }
}
