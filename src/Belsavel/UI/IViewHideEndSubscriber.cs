/*
 * Receives the view's GameObject when its hide finishes; ShowHideView relies on this to dismiss
 * itself.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public interface IViewHideEndSubscriber : IViewEventSubscriber
	{
		void OnViewHideEnd( GameObject view );
	}
}
