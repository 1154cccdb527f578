// The Unity player's part: the level's character rigs PuzzleView loads by name, each an Animator with a state for every animation its controller triggers, and the character as a screen shows it.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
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
				Dictionary<CharacterAnimationType, string> animations = AnimationNames(controller);
				Host.AddAnimatorState(animator, "Reset");
				foreach (string state in animations.Values.Where(state => state != "Reset").Distinct())
				{
					Host.AddAnimatorState(animator, state);
				}
				return rig;
			});
		}

		// The controller's animation state names by CharacterAnimationType.
		internal static Dictionary<CharacterAnimationType, string> AnimationNames(CharacterAnimationController controller)
		{
			return (Dictionary<CharacterAnimationType, string>)typeof(CharacterAnimationController).GetProperty("AnimationNames", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
		}
	}

	public static partial class Screen
	{
		// The level's character and the animation its Animator is in (Idle is its Reset state).
		private static void LookCharacter(StringBuilder text)
		{
			CharacterAnimationController character = Shown<CharacterAnimationController>().FirstOrDefault();
			if (character == null)
			{
				return;
			}
			Animator animator = character.GetComponentInParent<Animator>();
			string state = Scenes.AnimationNames(character).Where(a => animator.GetCurrentAnimatorStateInfo(0).IsName(a.Value)).Select(a => a.Key.ToString()).FirstOrDefault();
			text.AppendLine("character: " + character.name.Replace("(Clone)", "") + ", " + (state ?? "none"));
		}
	}
}
