/*
 * Takes the back key while enabled and does nothing, so earlier-registered handlers never receive
 * it.
 */
namespace Belsavel.UI
{
	public class AndroidBackNoOpBehavior : AndroidBackBehavior
	{
		protected override void OnAndroidBackButtonPressed()
		{
		}
	}
}
