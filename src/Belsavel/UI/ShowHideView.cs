/*
 * Base for views that show and hide through a ViewShowHideHelper, which is fetched or added on
 * first use. Hide subscribes the view to its own hide end. That callback dismisses the helper and
 * then calls the subclass's OnDismissed, where a subclass destroys or recycles the object. Show
 * unsubscribes first, so a show that interrupts a pending hide does not dismiss the view.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.UI
{
	public abstract class ShowHideView : MonoBehaviour, IViewHideEndSubscriber
	{
		private ViewShowHideHelper _viewShowHideHelper;

		protected ViewShowHideHelper ViewShowHideHelper
		{
			get
			{
				if( _viewShowHideHelper == null )
				{
					_viewShowHideHelper = this.GetOrAddComponent<ViewShowHideHelper>();
				}
				return _viewShowHideHelper;
			}
		}

		public bool IsHiding
		{
			get
			{
				var state = ViewShowHideHelper.CurrentState;
				return state == ViewShowHideHelper.ViewState.ViewStateHiding
					|| state == ViewShowHideHelper.ViewState.ViewStateHidden
					|| state == ViewShowHideHelper.ViewState.ViewStateDismissed;
			}
		}

		public virtual void Show()
		{
			ViewShowHideHelper.Unsubscribe( this );
			ViewShowHideHelper.DoShowView();
		}

		public virtual void Hide()
		{
			// Checking the field first means a view whose helper was never touched goes straight
			// into hiding.
			if( _viewShowHideHelper != null && IsHiding )
			{
				return;
			}

			// subscribed last, so that the other subscribers get the hide end before the dismiss
			ViewShowHideHelper.Unsubscribe( this );
			ViewShowHideHelper.Subscribe( this );
			ViewShowHideHelper.DoHideView();
		}

		public void SubscribeToViewEvents( IViewEventSubscriber subscriber )
		{
			ViewShowHideHelper.Subscribe( subscriber );
		}

		public void UnsubscribeToViewEvents( IViewEventSubscriber subscriber )
		{
			ViewShowHideHelper.Unsubscribe( subscriber );
		}

		public void OnViewHideEnd( GameObject view )
		{
			// Unsubscribing here means one Hide call dismisses the view only once. The helper is
			// dismissed before OnDismissed, which may destroy the object.
			ViewShowHideHelper.Unsubscribe( this );
			ViewShowHideHelper.ViewDismiss();
			OnDismissed();
		}

		protected abstract void OnDismissed();
	}
}
