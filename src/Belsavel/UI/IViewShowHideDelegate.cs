/*
 * Starts a show or a hide on request, and reports completion through the two settable callbacks.
 */
namespace Belsavel.UI
{
	public interface IViewShowHideDelegate
	{
		StateEventCallback OnViewDelegateShowComplete { get; set; }
		StateEventCallback OnViewDelegateHideComplete { get; set; }

		void BeginViewDelegateShow();
		void BeginViewDelegateHide();
	}
}
