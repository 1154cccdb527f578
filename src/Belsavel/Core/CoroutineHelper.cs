/*
 * Runs an IEnumerator as a Unity coroutine on one shared hidden runner object and reports how it
 * ended. StartCoroutine wraps the routine, subscribes the optional callback and hands Run to the
 * runner. Run then advances the wrapped routine step by step until it ends or Stop sets the stop
 * flag. CoroutineFinished fires with false on a natural end or true on Stop. Because both paths
 * check IsRunning or the flag, it fires at most once per helper.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Belsavel.Core
{
    public class CoroutineHelper
    {
        /// <summary>
        /// Shared by every helper; Runner creates it on first use.
        /// </summary>
        private static CoroutineHelperRunner _runner;

        private IEnumerator _routine;
        private bool _stopped;

        /// <summary>
        /// Starts with an empty delegate, so raising the event needs no null check when no callback
        /// was given.
        /// </summary>
        public event Action<bool> CoroutineFinished = delegate { };

        public bool IsRunning { get; private set; }

        private CoroutineHelper(IEnumerator routine)
        {
            _routine = routine;
        }

        public static CoroutineHelper StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null, true);
        }

        public static CoroutineHelper StartCoroutine(IEnumerator routine, Action<bool> onFinished, bool inMainThread = true)
        {
            CoroutineHelper helper = new CoroutineHelper(routine);
            if (onFinished != null)
            {
                helper.CoroutineFinished += onFinished;
            }
            helper.IsRunning = true;
            Runner.StartCoroutine(helper.Run());
            return helper;
        }

        /// <summary>
        /// Does nothing unless the helper is running. The stop takes effect at Run's next
        /// resumption: the wrapped routine is not advanced again, and Run skips its own finished
        /// event.
        /// </summary>
        public void Stop()
        {
            if (!IsRunning)
            {
                return;
            }

            _stopped = true;
            IsRunning = false;
            CoroutineFinished(true);
        }

        private IEnumerator Run()
        {
            while (!_stopped && _routine.MoveNext())
            {
                yield return _routine.Current;
            }

            if (!_stopped)
            {
                IsRunning = false;
                CoroutineFinished(false);
            }
        }

        private static CoroutineHelperRunner Runner
        {
            get
            {
                // Unity's null comparison is also true for a destroyed runner, so a new one is
                // made in that case. DontDestroyOnLoad keeps the runner across scene loads.
                if (_runner == null)
                {
                    GameObject runnerObject = new GameObject("CoroutineHelper");
                    UnityEngine.Object.DontDestroyOnLoad(runnerObject);
                    _runner = runnerObject.AddComponent<CoroutineHelperRunner>();
                }
                return _runner;
            }
        }

        private class CoroutineHelperRunner : MonoBehaviour
        {
        }
    }
}
