/*
 * Moves this RectTransform's local position between the two points by the tween progress.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public class TweenRectTranslationPoints : Tween
	{
		public Vector3 StartLocalPosition;
		public Vector3 TargetLocalPosition;

		public override void ApplyTween( float progress )
		{
			var rectTransform = transform as RectTransform;
			if( rectTransform != null )
			{
				// Vector3.Lerp clamps the progress to the range 0 to 1.
				rectTransform.localPosition = Vector3.Lerp( StartLocalPosition, TargetLocalPosition, progress );
			}
		}
	}
}
