/*
 * Receives the view's GameObject when that view is dismissed.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public interface IViewDismissSubscriber : IViewEventSubscriber
	{
		void OnViewDismiss( GameObject view );
	}
}
