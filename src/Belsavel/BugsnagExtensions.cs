// Stand-in for the Bugsnag crash-report service behind the company's wrapper: keeps breadcrumbs in memory, sends nothing.
using System.Collections.Generic;

namespace Belsavel
{
    public class BugsnagExtensions
    {
        /// <summary>
        /// Adding a twenty-first breadcrumb drops the oldest, so only the latest twenty are kept.
        /// </summary>
        private const int kMaxBreadcrumbs = 20;

        private static BugsnagExtensions _instance;

        private readonly List<string> _breadcrumbs = new List<string>();
        private readonly List<string> _contexts = new List<string>();

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static BugsnagExtensions Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BugsnagExtensions();
                }
                return _instance;
            }
        }

        public void LeaveBreadcrumb(string breadcrumb)
        {
            _breadcrumbs.Add(breadcrumb);
            if (_breadcrumbs.Count > kMaxBreadcrumbs)
            {
                _breadcrumbs.RemoveAt(0);
            }
        }

        /// <summary>
        /// Critical events are stored as breadcrumbs prefixed with "Critical: ", so they count
        /// toward the same twenty-item limit.
        /// </summary>
        public void LeaveCriticalEvent(string eventName)
        {
            LeaveBreadcrumb("Critical: " + eventName);
        }

        public void PushContext(string context)
        {
            _contexts.Add(context);
        }

        public void RemoveContext(string context)
        {
            // Removes only the first matching entry, so a context pushed twice has to be removed
            // twice.
            _contexts.Remove(context);
        }
    }
}
