/*
 * Hides the Dialog on the same object at Start; Dialog reads destructionDelay on dismissal.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public class DialogHideWithoutAnimation : MonoBehaviour
	{
		public float destructionDelay;

		void Start()
		{
			var dialog = GetComponent<Dialog>();
			if( dialog != null )
			{
				dialog.Hide();
			}
		}
	}
}
