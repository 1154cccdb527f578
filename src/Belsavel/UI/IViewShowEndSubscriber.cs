/*
 * Receives the view's GameObject when that view finishes showing.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public interface IViewShowEndSubscriber : IViewEventSubscriber
	{
		void OnViewShowEnd( GameObject view );
	}
}
