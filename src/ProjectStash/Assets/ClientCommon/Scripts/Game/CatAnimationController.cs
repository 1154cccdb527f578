/*
 * Supplies the cat's animator trigger name for each animation type. The map is built on first
 * access and cached in the inherited field, so the base controller's lookups read it.
 */
using System.Collections.Generic;

namespace Belsavel.Game {
	public class CatAnimationController : CharacterAnimationController {
		protected override Dictionary<CharacterAnimationType, string> AnimationNames {
			get {
				if(_animationNames == null){
					_animationNames = new Dictionary<CharacterAnimationType, string>{{CharacterAnimationType.Idle, "Reset"},
																	 				 {CharacterAnimationType.Happy, "CatHappy"},
																	 				 {CharacterAnimationType.Action, "CatCatchFish"},
																	 				 {CharacterAnimationType.Sad, "CatSad"},
																					 {CharacterAnimationType.Win, "CatWin"}};
				}
				return _animationNames;
			}
		}
	}
}
