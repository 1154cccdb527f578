// The Unity player's part: the level's character rigs PuzzleView loads by name, each an Animator with a state for every animation its controller triggers.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belsavel.Game;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		private static void RegisterCharacterPrefabs()
		{
			RegisterCharacter<PenguinAnimationController>("PenguinRig");
			RegisterCharacter<CatAnimationController>("CatRig");
			RegisterCharacter<WalrusAnimationController>("WalrusRig");
			RegisterCharacter<YetiAnimationController>("YetiRig");
		}

		// "Reset" (Idle) is the default state; the controller sets the trigger of a state's name to enter it.
		private static void RegisterCharacter<T>(string name) where T : CharacterAnimationController
		{
			RegisterNamedPrefab(name, () =>
			{
				GameObject rig = new GameObject(name);
				Animator animator = rig.AddComponent<Animator>();
				T controller = rig.AddComponent<T>();
				Dictionary<CharacterAnimationType, string> animations = (Dictionary<CharacterAnimationType, string>)typeof(T).GetProperty("AnimationNames", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
				Host.AddAnimatorState(animator, "Reset");
				foreach (string state in animations.Values.Where(state => state != "Reset").Distinct())
				{
					Host.AddAnimatorState(animator, state);
				}
				return rig;
			});
		}
	}
}
