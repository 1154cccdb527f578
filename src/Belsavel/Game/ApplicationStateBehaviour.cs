/*
 * Base for application animator states, giving them access to the ApplicationController.
 */
using UnityEngine;

namespace Belsavel.Game
{
	public abstract class ApplicationStateBehaviour : StateMachineBehaviour
	{
		public ApplicationController applicationController;
	}
}
