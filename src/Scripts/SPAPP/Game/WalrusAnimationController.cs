/*
 * Drives the walrus together with a separately loaded sundae rig. Build-stage animation types go
 * to the sundae's animator, while the walrus itself plays a reaction. The sundae prefab is
 * instantiated in Awake and its Animator is captured only when loading completes, so
 * _sundaeAnimator stays null until then.
 */
namespace Belsavel.Game
{
	using System.Collections.Generic;
	using S8Core = Belsavel.Core;
	using SUI = Belsavel.UI;
	using UnityEngine;
	using System;

	//========================================================================
	public class WalrusAnimationController : CharacterAnimationController 
	{
		private Animator _sundaeAnimator = null;
		
		protected override Dictionary<CharacterAnimationType, string> AnimationNames
		{
			get
			{
				return _animationNames ?? ( _animationNames =  new Dictionary<CharacterAnimationType, string>() 
			{
				{ CharacterAnimationType.Progress0, "Sundae_Build_0" },
				{ CharacterAnimationType.Progress25, "Sundae_Build_1" },
				{ CharacterAnimationType.Progress50, "Sundae_Build_2" },
				{ CharacterAnimationType.Progress75, "Sundae_Build_3" },
				{ CharacterAnimationType.Progress100, "Sundae_Build_4" },
				{ CharacterAnimationType.ProgressWin, "Sundae_Win" },
				{ CharacterAnimationType.Idle, "Reset" },
				{ CharacterAnimationType.Happy, "WalrusHappy" },
				{ CharacterAnimationType.Action, "WalrusEating" },
				{ CharacterAnimationType.Sad, "WalrusSad" },
				{ CharacterAnimationType.Win, "WalrusWin" },
				
			});
			}
		}
		
		protected override void Awake ()
		{
			base.Awake ();
			
			LoadSundaeRig();
		}
		
		private void LoadSundaeRig()
		{
			// Every transform in the loaded object, the root included, moves to the "UI" layer,
			// and each sprite renderer is put on the "BoardCharacter" sorting layer.
			S8Core.PrefabLoader.InstantiateOnObject(gameObject, "Walrus_Sundae", (GameObject loadedObject) => {
				this._sundaeAnimator = loadedObject.GetComponent<Animator>();
				var childTransforms = loadedObject.GetComponentsInChildren<Transform>();
				foreach(var childTransform in childTransforms)
				{
					childTransform.gameObject.layer = LayerMask.NameToLayer("UI");
					var spriteRenderer = childTransform.GetComponent<SpriteRenderer>();
					if(spriteRenderer != null)
					{
						spriteRenderer.sortingLayerName = "BoardCharacter";
					}
				}
			});
		}
		
		protected override void OnAnimationTriggered (CharacterAnimationType animationType)
		{
			// Types above None, up to and including Progress100, are treated as sundae stages; any
			// other type goes to the base handler.
			if(animationType > CharacterAnimationType.None && animationType <= CharacterAnimationType.Progress100)
			{
				// Enum.GetValues returns the members sorted by value, so every member at or below
				// the requested type is triggered on the sundae, in ascending order.
				var animationTypes = Enum.GetValues ( typeof( CharacterAnimationType ) ) as CharacterAnimationType[];
				foreach(var type in animationTypes)
				{
					if(type > animationType) continue;
					SetTrigger(_sundaeAnimator, GetAnimationName(type));
				}
				
				// Within the stage range, ProgressWin sets the walrus's Win trigger, and every
				// other stage makes it play Happy.
				if(animationType == CharacterAnimationType.ProgressWin)
				{
					SetTrigger(_animator, GetAnimationName(CharacterAnimationType.Win));			
				}
				else
				{
					SetTrigger(_animator, GetAnimationName(CharacterAnimationType.Happy));
				}
			}
			else
			{
				base.OnAnimationTriggered(animationType);
			}
		}
		
		protected override void OnGameControllerInitialized ()
		{
			base.OnGameControllerInitialized();
			
			// After initialization the sundae gets its Idle trigger, which is "Reset" in this map.
			SetTrigger(_sundaeAnimator, GetAnimationName(CharacterAnimationType.Idle));
		}
	}
}


//---------------------- END OF FILE ---------------------
