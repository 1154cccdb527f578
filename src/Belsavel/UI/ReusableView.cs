/*
 * When dismissed, hands itself, keyed by its own name, to the nearest ancestor ViewManager for
 * reuse. If there is no ancestor manager, it destroys itself.
 */
using UnityEngine;

namespace Belsavel.UI
{
	[RequireComponent( typeof( ViewShowHideHelper ) )]
	public class ReusableView : ShowHideView
	{
		protected override void OnDismissed()
		{
			var viewManager = ViewManager.GetParentViewManager( transform );
			if( viewManager == null )
			{
				Destroy( gameObject );
				return;
			}

			viewManager.StoreForReuse( gameObject, gameObject.name );
		}
	}
}
