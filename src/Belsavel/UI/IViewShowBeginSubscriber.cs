/*
 * Receives the view's GameObject when that view starts showing.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public interface IViewShowBeginSubscriber : IViewEventSubscriber
	{
		void OnViewShowBegin( GameObject view );
	}
}
