/*
 * Drives a character's Animator from game-wide events. Awake finds the Animator in the object's
 * parents, Start subscribes to AppGameController's static events, and OnDestroy unsubscribes them.
 * Each requested animation type is turned into a trigger name through AnimationNames, which
 * subclasses override to supply the map. When the game controller initializes, the Idle trigger
 * fires so the character starts from rest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.Game {
	public class CharacterAnimationController : MonoBehaviour {
		protected Animator _animator;
		protected Dictionary<CharacterAnimationType, string> _animationNames;
		
		protected virtual Dictionary<CharacterAnimationType, string> AnimationNames {
			get {
				return _animationNames;
			}
		}

		protected virtual void Awake(){
			_animator = GetComponentInParent<Animator>();
		}

		private void Start(){
			AddListeners();
		}
		
		private void OnDestroy(){
			RemoveListeners();
		}
		
		protected virtual void AddListeners(){
			AppGameController.OnCharacterAnimationTriggered += OnAnimationTriggered;
			AppGameController.OnGameControllerInitialized += OnGameControllerInitialized;
		}
		
		protected virtual void RemoveListeners(){
			AppGameController.OnCharacterAnimationTriggered -= OnAnimationTriggered;
			AppGameController.OnGameControllerInitialized -= OnGameControllerInitialized;
		}
		
		protected virtual void OnAnimationTriggered(CharacterAnimationType animationType){
			SetTrigger(_animator, GetAnimationName(animationType));
		}
		
		protected virtual void OnGameControllerInitialized(){
			SetTrigger(_animator, GetAnimationName(CharacterAnimationType.Idle));
		}
		
		protected virtual string GetAnimationName(CharacterAnimationType animationType){
			if(AnimationNames.ContainsKey(animationType)){
				return AnimationNames[animationType];
			}
			return null;
		}
		
		protected void SetTrigger(Animator animator, string triggerName){
			// A missing Animator or an unmapped animation type turns the call into a no-op instead
			// of an error.
			if(animator != null && triggerName != null){
				animator.SetTrigger(triggerName);
			}
		}
	}
}
