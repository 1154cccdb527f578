/*
 * A controller holding a ReplaceOnPresentViewAction, with calls to show its view and dismiss it.
 */
namespace Belsavel.UI
{
	public interface IReplaceOnPresentViewController
	{
		ReplaceOnPresentViewAction PresentationAction { get; set; }

		void ShowView();
		void Dismiss();
	}
}
