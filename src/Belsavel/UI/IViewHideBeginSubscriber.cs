/*
 * Receives the view's GameObject when that view starts hiding.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public interface IViewHideBeginSubscriber : IViewEventSubscriber
	{
		void OnViewHideBegin( GameObject view );
	}
}
