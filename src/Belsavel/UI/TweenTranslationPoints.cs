/*
 * Moves this transform's local position from start toward target by the tween progress.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public class TweenTranslationPoints : Tween
	{
		public Vector3 StartLocalPosition;
		public Vector3 TargetLocalPosition;
		public AnimationCurve TranslationCurve;

		public override void ApplyTween( float progress )
		{
			// An absent or keyless curve means linear progress. Curve values outside 0 to 1 are
			// not clamped and overshoot.
			float curvedProgress = TranslationCurve != null && TranslationCurve.keys.Length > 0 ? TranslationCurve.Evaluate( progress ) : progress;
			transform.localPosition = StartLocalPosition + ( TargetLocalPosition - StartLocalPosition ) * curvedProgress;
		}
	}
}
