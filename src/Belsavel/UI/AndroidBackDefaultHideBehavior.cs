/*
 * When back is pressed, hides the ShowHideView on the same object; does nothing if there is none.
 */
namespace Belsavel.UI
{
	public class AndroidBackDefaultHideBehavior : AndroidBackBehavior
	{
		protected override void OnAndroidBackButtonPressed()
		{
			var view = GetComponent<ShowHideView>();
			if( view != null )
			{
				view.Hide();
			}
		}
	}
}
