/*
 * Thin Animator helpers: a transition fires the trigger named like the state, and the state check
 * reads layer 0 only.
 */
using UnityEngine;

namespace Belsavel.Game
{
	public class StateMachineUtils
	{
		public StateMachineUtils ()
		{}

		public static void TransitionToState( Animator animator, string nextState )
		{
			animator.SetTrigger( nextState );
		}

		public static bool IsCurrentState( Animator animator, string stateToCheck )
		{
			return animator.GetCurrentAnimatorStateInfo(0).IsName( stateToCheck ) ;
		}
	}
}
