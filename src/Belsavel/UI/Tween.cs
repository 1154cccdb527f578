/*
 * Abstract Unity component: each subclass decides what ApplyTween does for a given progress value.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public abstract class Tween : MonoBehaviour
	{
		public abstract void ApplyTween( float progress );
	}
}
