/*
 * Base for a game mode that notifies its listeners around entering, reentering and leaving. Each
 * transition takes one snapshot of Listeners, calls every listener's Will method, runs the
 * subclass hook, then calls the Did methods on that same snapshot. Entering marks listeners
 * subscribed; leaving unmarks them and drops every instance listener, so listeners must be added
 * again before a new Enter reaches them.
 */
using System.Collections.Generic;

namespace Belsavel.GameModes
{
	public abstract class GameMode
	{
		private List<IGameModeListener> _listeners = new List<IGameModeListener>();

		public void AddListeners(IGameModeListener[] listeners)
		{
			if (listeners == null)
			{
				return;
			}
			foreach (IGameModeListener listener in listeners)
			{
				if (listener != null && !_listeners.Contains(listener))
				{
					_listeners.Add(listener);
				}
			}
		}

		protected virtual List<IGameModeListener> Listeners
		{
			// A fresh copy each time means listeners added during a callback don't disturb the
			// loop in progress.
			get { return new List<IGameModeListener>(_listeners); }
		}

		public void Enter()
		{
			// One snapshot serves both passes, so every listener told Will is also told Did.
			var listeners = Listeners;
			foreach (IGameModeListener listener in listeners)
			{
				listener.IsSubscribed = true;
				listener.WillEnterGameMode();
			}
			OnEnter();
			foreach (IGameModeListener listener in listeners)
			{
				listener.DidEnterGameMode();
			}
		}

		public void Reenter()
		{
			var listeners = Listeners;
			foreach (IGameModeListener listener in listeners)
			{
				listener.WillReenterGameMode();
			}
			OnReenter();
			foreach (IGameModeListener listener in listeners)
			{
				listener.DidReenterGameMode();
			}
		}

		public void Leave()
		{
			var listeners = Listeners;
			foreach (IGameModeListener listener in listeners)
			{
				listener.WillLeaveGameMode();
			}
			OnLeave();
			foreach (IGameModeListener listener in listeners)
			{
				listener.DidLeaveGameMode();
				listener.IsSubscribed = false;
			}
			// Cleared only after every listener has received DidLeaveGameMode.
			_listeners.Clear();
		}

		protected virtual void OnEnter()
		{
		}

		protected virtual void OnReenter()
		{
		}

		protected virtual void OnLeave()
		{
		}
	}
}
