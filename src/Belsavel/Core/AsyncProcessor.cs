/*
 * Runs queued IAsyncProcess items one at a time in a single coroutine while Active is true. Adding
 * a process or switching Active on starts that coroutine only when the queue has work and no
 * coroutine is already running. The coroutine waits on each process's Process result and then one
 * more frame. It stops when the queue empties or Active turns false, and any remaining items stay
 * queued.
 */
using System.Collections;
using System.Collections.Generic;

namespace Belsavel.Core
{
    public class AsyncProcessor
    {
        private Queue<IAsyncProcess> _processes = new Queue<IAsyncProcess>();
        private CoroutineHelper _coroutine;
        private bool _active;

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                if (_active)
                {
                    StartProcessing();
                }
            }
        }

        public void AddProcess(IAsyncProcess process)
        {
            if (process == null)
            {
                return;
            }

            _processes.Enqueue(process);
            if (_active)
            {
                StartProcessing();
            }
        }

        public void Clear()
        {
            _processes.Clear();
        }

        private void StartProcessing()
        {
            // This guard stops a second coroutine from draining the same queue.
            if (_processes.Count == 0 || (_coroutine != null && _coroutine.IsRunning))
            {
                return;
            }

            _coroutine = CoroutineHelper.StartCoroutine(ProcessQueue());
        }

        private IEnumerator ProcessQueue()
        {
            // Active is checked between processes, so turning it off does not interrupt the
            // process already running.
            while (_active && _processes.Count > 0)
            {
                IAsyncProcess process = _processes.Dequeue();
                yield return process.Process();
                yield return null;
            }
        }
    }
}
