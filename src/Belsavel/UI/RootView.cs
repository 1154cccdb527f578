using UnityEngine;

namespace Belsavel.UI
{
	[RequireComponent( typeof( ViewShowHideHelper ) )]
	public class RootView : ShowHideView
	{
		public void ReplaceRoot()
		{
			var viewManager = ViewManager.GetParentViewManager( transform );
			if( viewManager == null )
			{
				Show();
				return;
			}

			foreach( var rootView in viewManager.GetViewComponents<RootView>() )
			{
				if( rootView != this )
				{
					rootView.Hide();
				}
			}

			if( !viewManager.IsViewAttached( gameObject ) || IsHiding )
			{
				Show();
			}
		}

		public void MoveAboveRoot( GameObject view )
		{
			if( view == null )
			{
				return;
			}

			view.transform.SetParent( transform.parent, true );
			view.transform.SetSiblingIndex( transform.GetSiblingIndex() + 1 );
		}

		protected override void OnDismissed()
		{
			Destroy( gameObject );
		}

		// a root view that goes with its scene while shown is dismissed, so that its controller lets go of what it listens to
		void OnDestroy()
		{
			var helper = GetComponent<ViewShowHideHelper>();
			if( helper != null && ( helper.CurrentState == ViewShowHideHelper.ViewState.ViewStateShowing || helper.CurrentState == ViewShowHideHelper.ViewState.ViewStateIdle ) )
			{
				helper.ViewDismiss();
			}
		}
	}
}
