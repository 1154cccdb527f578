/*
 * A game mode that also has static listeners. They are added without duplicates and receive the
 * events of every instance of this mode.
 */
using System.Collections.Generic;

namespace Belsavel.GameModes
{
	public class EditableItemEditMode : GameMode
	{
		/// <summary>
		/// Leave clears only the instance list, so static listeners stay registered until
		/// RemoveListener is called.
		/// </summary>
		private static List<IGameModeListener> _staticListeners = new List<IGameModeListener>();

		public static void AddListener(IGameModeListener listener)
		{
			if (listener != null && !_staticListeners.Contains(listener))
			{
				_staticListeners.Add(listener);
			}
		}

		public static void RemoveListener(IGameModeListener listener)
		{
			_staticListeners.Remove(listener);
		}

		protected override List<IGameModeListener> Listeners
		{
			get
			{
				// base.Listeners is a copy, so merging the static listeners into it leaves the
				// instance list unchanged; listeners already registered on the instance are
				// skipped rather than notified twice.
				var listeners = base.Listeners;
				foreach (IGameModeListener listener in _staticListeners)
				{
					if (!listeners.Contains(listener))
					{
						listeners.Add(listener);
					}
				}
				return listeners;
			}
		}
	}
}
