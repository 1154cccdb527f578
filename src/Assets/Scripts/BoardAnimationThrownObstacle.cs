/*
 * Animates an obstacle being thrown onto a board slot. MakeObject builds a GameObject near the
 * destination slot that carries this component and an AnimationThrownObstacle motion component.
 * StartAnimation waits delayTime, then pops up an image that follows the object and starts the
 * motion toward the slot. After the flight duration it hides the image and applies the toss
 * descriptor to the slot. While the image and motion both exist, Update copies the motion's
 * rotation onto the image every frame. ShouldDestroy turns true only once the flight has ended,
 * and Destroy removes the whole GameObject.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

namespace Belsavel.Game
{
	public class BoardAnimationThrownObstacle: MonoBehaviour, IBoardAnimation
	{
		/// <summary>
		/// Flight time in seconds; it drives the motion and the wait before landing, and
		/// AnimationDuration returns it.
		/// </summary>
		private float _animationDuration = 1.75f;
		private bool _animationOver = false;
        private TileSlot _destinationSlot;
		private IBossTossDescriptor _bossTossDescriptor;
		private Vector3 _endPosition;
		private Vector2 _slotSize;
		private string _imageName;
		private AnimationThrownObstacle _animation;
		private Image _flyingObstacleImage;
		/// <summary>
		/// Seconds to wait before the image appears and the flight begins; the coroutine reads it
		/// when it starts, so set it before StartAnimation.
		/// </summary>
		public float delayTime = 0f;

		public static BoardAnimationThrownObstacle MakeObject(TileSlot destinationSlot, IBossTossDescriptor bossTossDescriptor)
		{
            // The flight starts 10 world units right of and 2 above the destination slot and ends
            // on the slot's own position.
            Vector3 position = destinationSlot.transform.position + new Vector3(10, 2, 0);
			// Screen-pixel distance between the projections of world (1,1,1) and the origin, used
			// later as the flying image's size.
			Vector2 slotSize = (Camera.main.WorldToScreenPoint(Vector3.one) - Camera.main.WorldToScreenPoint(Vector3.zero));

			var boardObject = new GameObject("ThrownObstacle");
			boardObject.AddComponent<BoardAnimationThrownObstacle>();
			boardObject.AddComponent<AnimationThrownObstacle>();
			boardObject.transform.position = position;

			BoardAnimationThrownObstacle boardAnimationThrownObstacle = boardObject.GetComponent<BoardAnimationThrownObstacle>();
			boardAnimationThrownObstacle._bossTossDescriptor = bossTossDescriptor;
            boardAnimationThrownObstacle._destinationSlot = destinationSlot;
			boardAnimationThrownObstacle._endPosition = destinationSlot.transform.position;
			boardAnimationThrownObstacle._slotSize = slotSize;
			boardAnimationThrownObstacle._animation = boardObject.GetComponent<AnimationThrownObstacle>();
			boardAnimationThrownObstacle._imageName = bossTossDescriptor.ImageName;
			return boardAnimationThrownObstacle;
		}

		private void Update()
		{
			// The image is assigned only inside the popup callback, so until then Update does
			// nothing.
			if (_flyingObstacleImage == null || _animation == null)
			{
				return;
			}
			
			_flyingObstacleImage.rectTransform.rotation = _animation.Rotation();

		}

		public bool ShouldDestroy()
		{
			if (false == _animationOver)
			{
				return false;
			}
			return true;
		}

		public void StartAnimation()
		{
			// Cleared so that a restarted animation does not read as finished.
			_animationOver = false;
			StartCoroutine(StartAnimationAfterDelay());
		}

		public float AnimationDuration()
		{
			return _animationDuration;
		}

		IEnumerator StartAnimationAfterDelay()
		{
			yield return new WaitForSeconds(delayTime);
			Belsavel.UI.FloatingImage.PopupImageFollower("ThrownObstacleImage", gameObject.transform, _imageName, false, (Image imageObj) =>
                                        {
                Canvas canvas = imageObj.GetComponentInParent<Canvas>();
                // Converts pixels to canvas units: a slot size of (100,100) with a canvas
                // scaleFactor of 2 gives a 50×50 image.
                Vector2 correctedSize = Vector2.Scale(Vector2.one, _slotSize / canvas.scaleFactor);
				imageObj.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, correctedSize.x);
				imageObj.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, correctedSize.y);

				_flyingObstacleImage = imageObj;
            });
			_animation.StartAnimation(_endPosition, _animationDuration);
			yield return new WaitForSeconds(_animationDuration);
			// Set before UpdateObstacle, so ShouldDestroy reports true from this frame onward.
			_animationOver = true;
			UpdateObstacle();
		}

        private void UpdateObstacle()
        {
            // Relies on the popup callback having already assigned _flyingObstacleImage.
            _flyingObstacleImage.enabled = false;
            // The slot changes only when the flight lands, not when the throw starts.
            _bossTossDescriptor.ApplyToSlot(_destinationSlot);
        }

		public void Destroy()
		{
			Destroy(gameObject);
		}
	}
}
