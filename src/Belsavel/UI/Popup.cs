/*
 * A Dialog with nothing added, so it is destroyed on dismissal in the same way.
 */
using UnityEngine;

namespace Belsavel.UI
{
	[RequireComponent( typeof( ViewShowHideHelper ) )]
	public class Popup : Dialog
	{
	}
}
