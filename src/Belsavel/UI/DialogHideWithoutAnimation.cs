using UnityEngine;

namespace Belsavel.UI
{
	public class DialogHideWithoutAnimation : MonoBehaviour
	{
		public float destructionDelay;
	}
}
