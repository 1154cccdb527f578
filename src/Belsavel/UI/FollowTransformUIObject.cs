/*
 * Places a UI object over a target seen by the main camera. Each LateUpdate projects the target to
 * a screen point, maps that point onto the parent canvas plane with the canvas's camera, and adds
 * the offset, copying the target's rotation if followRotation is set. The object destroys itself
 * when no parent canvas is found, and also when the target is missing or inactive unless
 * DestroyIfTargetLost is off.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public class FollowTransformUIObject : MonoBehaviour, IFollowUIObject
	{
		public bool followRotation;
		Canvas _uiCanvas;
		RectTransform _canvasRect;
		[SerializeField] Vector3 _offset;

		// IFollowUIObject API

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

		bool _destroyIfTargetLost = true;
		public bool DestroyIfTargetLost
		{
			get { return _destroyIfTargetLost; }
			set { _destroyIfTargetLost = value; }
		}

		void Start()
		{
			_uiCanvas = GetComponentInParent<Canvas>();
			if (_uiCanvas != null) {
				_canvasRect = _uiCanvas.transform as RectTransform;
			}
		}

		void LateUpdate()
		{
			UpdatePosition();
		}

		private void UpdatePosition()
		{
			if (_uiCanvas == null) {
				_uiCanvas = GetComponentInParent<Canvas>();

				if (_uiCanvas != null) {
					_canvasRect = _uiCanvas.transform as RectTransform;
				}
			}

			// Unlike a lost target, a missing canvas destroys the object whatever
			// DestroyIfTargetLost is set to.
			if (_uiCanvas == null || _canvasRect == null) {
				GameObject.Destroy(gameObject);
				return;
			}

			if (TargetTransform == null || !TargetTransform.gameObject.activeInHierarchy) {
				if (DestroyIfTargetLost) {
					GameObject.Destroy(gameObject);
				}
				return;
			}

			Vector2 viewportPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, TargetTransform.position);
			Vector3 target;
			if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_canvasRect,viewportPosition,_uiCanvas.worldCamera, out target)) {
				transform.position = target + _offset;

				if (followRotation) {
					transform.rotation = TargetTransform.rotation;
				}
			}
		}
	}
}
