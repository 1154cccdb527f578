/*
 * Keeps game modes as a stack whose last entry is current. EnableGameMode reenters the current
 * mode when it is already of the requested type. Otherwise it first pops any mode of that type and
 * everything above it, then pushes and enters a new instance. Disabling a type pops from the top
 * down to and including the first mode of that type, calling Leave on each popped mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.GameModes
{
	public class GameModeManager : Singleton<GameModeManager>
	{
		private List<GameMode> _gameModes = new List<GameMode>();

		public GameMode CurrentGameMode
		{
			// Null when the stack is empty.
			get { return _gameModes.Count > 0 ? _gameModes[_gameModes.Count - 1] : null; }
		}

		public bool IsGameModeEnabled(Type gameModeType)
		{
			return IndexOfGameMode(gameModeType) >= 0;
		}

		public void EnableInitialGameMode()
		{
			// Pops and leaves every mode, top first, back to an empty stack.
			while (_gameModes.Count > 0)
			{
				LeaveTopGameMode();
			}
		}

		public T EnableGameMode<T>(params IGameModeListener[] listeners) where T : GameMode, new()
		{
			var current = CurrentGameMode as T;
			if (current != null)
			{
				current.AddListeners(listeners);
				current.Reenter();
				return current;
			}

			// Removes an instance of the type lower in the stack, together with the modes above
			// it, so a type appears at most once; e.g. stack [A, B, C] enabling B pops C and B,
			// then pushes a new B to give [A, B].
			DisableGameMode(typeof(T));

			var gameMode = new T();
			gameMode.AddListeners(listeners);
			_gameModes.Add(gameMode);
			gameMode.Enter();
			return gameMode;
		}

		public void DisableGameMode<T>() where T : GameMode
		{
			DisableGameMode(typeof(T));
		}

		public void DisableGameMode(Type gameModeType)
		{
			int index = IndexOfGameMode(gameModeType);
			if (index < 0)
			{
				return;
			}
			while (_gameModes.Count > index)
			{
				LeaveTopGameMode();
			}
		}

		private int IndexOfGameMode(Type gameModeType)
		{
			for (int i = 0; i < _gameModes.Count; i++)
			{
				// Returns the first match from the bottom, subclass instances included; a null
				// type never matches.
				if (gameModeType != null && gameModeType.IsInstanceOfType(_gameModes[i]))
				{
					return i;
				}
			}
			return -1;
		}

		private void LeaveTopGameMode()
		{
			GameMode gameMode = CurrentGameMode;
			// Removing before Leave means CurrentGameMode already points at the mode below during
			// the leave callbacks.
			_gameModes.RemoveAt(_gameModes.Count - 1);
			gameMode.Leave();
		}
	}
}
