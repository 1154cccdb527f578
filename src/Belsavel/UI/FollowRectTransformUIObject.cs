/*
 * Keeps a UI object at a target transform's world position plus an offset, updating in every
 * LateUpdate and whenever Offset changes. If the target is missing or inactive, this object is
 * destroyed unless DestroyIfTargetLost is off, in which case it stays where it last was.
 */
using UnityEngine;

namespace Belsavel.UI {

	// This should be used instead of FollowTransformUIObject when targetting a
	// RectTransform, as some strange behaviour comes up otherwise
	[RequireComponent(typeof(RectTransform))]
	public class FollowRectTransformUIObject : MonoBehaviour, IFollowUIObject {
		RectTransform _rectTransform;
		[SerializeField] Vector3 _offset = Vector3.zero;
		bool _destroyIfTargetLost = true;

		#region IFollowUIObject implementation
		public Transform TargetTransform
		{
			private get; set;
		}

		public Vector3 Offset
		{
			get { return _offset; }
			set
			{
				if (value != _offset) {
					_offset = value;
					UpdatePosition();
				}
			}
		}

		public bool DestroyIfTargetLost
		{
			get { return _destroyIfTargetLost; }
			set { _destroyIfTargetLost = value; }
		}
		#endregion

		/// <summary>
		/// Looks up the RectTransform on first use and caches it.
		/// </summary>
		private RectTransform RectTransform
		{
			get
			{
				if (_rectTransform == null) {
					_rectTransform = GetComponent<RectTransform>();
				}
				return _rectTransform;
			}
		}

		void LateUpdate()
		{
			UpdatePosition();
		}

		private void UpdatePosition()
		{
			if (TargetTransform == null || !TargetTransform.gameObject.activeInHierarchy) {
				if (DestroyIfTargetLost) {
					GameObject.Destroy(gameObject);
				}
				return;
			}

			// The world position is copied directly, with no camera projection.
			RectTransform.position = TargetTransform.position + Offset;
		}
	}
}
