/*
 * When dismissed, destroys itself after the DialogHideWithoutAnimation delay if that component is
 * present, otherwise after 0 seconds.
 */
using UnityEngine;

namespace Belsavel.UI
{
	[RequireComponent( typeof( ViewShowHideHelper ) )]
	public class Dialog : ShowHideView
	{
		protected override void OnDismissed()
		{
			var hideWithoutAnimation = GetComponent<DialogHideWithoutAnimation>();
			float delay = hideWithoutAnimation != null ? hideWithoutAnimation.destructionDelay : 0.0f;
			Destroy( gameObject, delay );
		}
	}
}
