/*
 * Takes a write-only target transform plus an offset that can be read and set.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public interface IFollowUIObject
	{
		Transform TargetTransform { set; }

		Vector3 Offset { get; set; }
	}
}
