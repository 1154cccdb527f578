using UnityEngine;

namespace Belsavel.Core {
	/// <summary>
	/// Workaround for getting Transform of Gameobjects that have been instantiated with another Gameobject as parent
	/// </summary>
	public class TransformHolder : MonoBehaviour {

		public Transform transformRef;

		/// <summary>
		/// Gets the transform reference from the object's TransformHolder component.
		/// </summary>
		/// <returns>The a reference to the transform.</returns>
		public static Transform GetTransformReference(GameObject obj) {
			// Searches obj and its active descendants. Returns null when no holder exists, or
			// otherwise whatever transformRef holds.
			TransformHolder transformHolder = obj.GetComponentInChildren<TransformHolder>();
			if (transformHolder != null) {
				return transformHolder.transformRef;
			}
			return null;
		}
	}
}
