/*
 * Supplies the yeti's map from animation types to trigger names, built once and cached in the
 * inherited _animationNames field. Besides the basic states it maps four Special types: SpecialIn,
 * SpecialAction, SpecialOut and SpecialOutCancel. Types absent here have no entry.
 */
namespace Belsavel.Game
{
	using System.Collections.Generic;

	//========================================================================
	public class YetiAnimationController : CharacterAnimationController 
	{
		protected override Dictionary<CharacterAnimationType, string> AnimationNames
		{
			get
			{
				return _animationNames ?? ( _animationNames =  new Dictionary<CharacterAnimationType, string>() 
			{
				{ CharacterAnimationType.Idle, "Reset" },
				{ CharacterAnimationType.Happy, "YetiEating" },
				{ CharacterAnimationType.Action, "YetiGorging" },
				{ CharacterAnimationType.SpecialIn, "YetiChill" },
				{ CharacterAnimationType.SpecialAction, "YetiChillEat" },
				{ CharacterAnimationType.SpecialOut, "YetiBlizzard" },
				{ CharacterAnimationType.SpecialOutCancel, "YetiBlizzardCancel" },
				{ CharacterAnimationType.Sad, "YetiSad" },
				{ CharacterAnimationType.Win, "YetiWin" },
				
			});			
			}
		}
	}
}


//---------------------- END OF FILE ---------------------
