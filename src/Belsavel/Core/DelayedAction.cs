/*
 * Wraps an action with a delay value. Process sets WasStarted before invoking, so it reads true
 * even if the action throws, and a null action is skipped. ToString gives the target type, or
 * "static" for a target-less delegate, plus the method name, delay and started flag.
 */
using System;

namespace Belsavel.Core
{
	public class DelayedAction
	{
		public DelayedAction( Action action, float delay = 0.0f )
		{
			Action = action;
			Delay = delay;
		}

		public Action Action { get; private set; }

		public float Delay { get; private set; }

		public bool WasStarted { get; private set; }

		public void Process()
		{
			WasStarted = true;
			if( Action != null )
			{
				Action();
			}
		}

		public override string ToString()
		{
			string target = Action != null && Action.Target != null ? Action.Target.GetType().Name : "static";
			return string.Format( "{0}.{1} (delay {2}, started {3})", target, Action != null ? Action.Method.Name : "null", Delay, WasStarted );
		}
	}
}
