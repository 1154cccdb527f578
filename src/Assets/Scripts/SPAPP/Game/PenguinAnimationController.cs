/*
 * Supplies the penguin's map from character animation types to animator trigger names. The map is
 * built once, on first access, and cached in the inherited _animationNames field; types not listed
 * here have no entry.
 */
namespace Belsavel.Game
{
	using System.Collections.Generic;

	//========================================================================
	public class PenguinAnimationController : CharacterAnimationController 
	{
		protected override Dictionary<CharacterAnimationType, string> AnimationNames
		{
			get
			{
				return _animationNames ?? ( _animationNames =  new Dictionary<CharacterAnimationType, string>() 
			{
				{ CharacterAnimationType.Idle, "Reset" },
				{ CharacterAnimationType.Happy, "PenguinHappy" },
				{ CharacterAnimationType.Action, "PenguinExcited" },
				{ CharacterAnimationType.Sad, "PenguinSad" },
				{ CharacterAnimationType.Win, "PenguinWin" },
				
			});
			}
		}
	}
}


//---------------------- END OF FILE ---------------------
