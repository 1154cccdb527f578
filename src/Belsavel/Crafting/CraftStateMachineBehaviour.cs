/*
 * Animator state behaviour that carries a settable craft cell reference.
 */
using UnityEngine;

namespace Belsavel.Crafting
{
	public class CraftStateMachineBehaviour : StateMachineBehaviour
	{
		public CraftCellBehaviour CraftCellBehaviour { get; set; }
	}
}
