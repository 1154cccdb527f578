/*
 * On entering the lost state, records the game as a loss for the user and triggers the idle then
 * sad character animations. It also stops the background music and plays the losing sound.
 */
using UnityEngine;

namespace Belsavel.Game
{
	public class AppGameStateLost : AppGameStateBehaviour
	{
		public static readonly string stateName = "Lost";

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        	AppGameController.UpdateUserAfterGame(false);
        	AppGameController.TriggerCharacterAnimation(CharacterAnimationType.Idle);
        	AppGameController.TriggerCharacterAnimation(CharacterAnimationType.Sad);
        	
        	Singleton<Audio.AudioController>.Instance.StopBGMusic();
        	Singleton<Audio.AudioController>.Instance.PlaySFX("bg_level_lose.wav");
        }
	}
}
