/*
 * When back is pressed, clicks the Button on the same object, but only if that button is
 * interactable.
 */
using UnityEngine.UI;

namespace Belsavel.UI
{
	public class AndroidBackButton : AndroidBackBehavior
	{
		protected override void OnAndroidBackButtonPressed()
		{
			var button = GetComponent<Button>();
			if( button != null && button.interactable )
			{
				button.onClick.Invoke();
			}
		}
	}
}
