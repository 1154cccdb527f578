/*
 * Merges the first touch, or the left mouse button when there are no touches, into one pointer
 * state per frame and raises static events from it. Refresh reads the input at most once per
 * frame, keyed by Time.frameCount, so the static properties and Update see the same values within
 * a frame whichever reads first. Update then raises the event that matches the phase. All state
 * and events are static, shared by every reader.
 */
using UnityEngine;

namespace Belsavel.InputHandling
{
	public class TouchInput : Singleton<TouchInput>
	{
		public class TouchEventData
		{
			public Vector2 TouchPosition;
			public Vector2 DeltaPosition;
			public TouchPhase Phase;
		}

		public delegate void TouchEvent(TouchEventData data);

		/// <summary>
		/// The empty delegates keep the events from ever being null, so Update raises them without
		/// null checks.
		/// </summary>
		public static event TouchEvent TouchBegin = delegate {};
		public static event TouchEvent TouchMove = delegate {};
		public static event TouchEvent TouchEnd = delegate {};
		public static event TouchEvent TouchCancel = delegate {};

		private static bool _isTouching;
		private static bool _isTouchDown;
		private static bool _isTouchUp;
		/// <summary>
		/// Starts as Canceled, the same phase Refresh sets when nothing is pressed.
		/// </summary>
		private static TouchPhase _phase = TouchPhase.Canceled;
		private static Vector2 _touchPosition;
		private static Vector2 _deltaPosition;
		private static int _lastUpdatedFrame = -1;

		public static bool IsTouching
		{
			get { Refresh(); return _isTouching; }
		}

		public static bool IsTouchDown
		{
			get { Refresh(); return _isTouchDown; }
		}

		public static bool IsTouchUp
		{
			get { Refresh(); return _isTouchUp; }
		}

		public static TouchPhase Phase
		{
			get { Refresh(); return _phase; }
		}

		public static Vector2 TouchPosition
		{
			get { Refresh(); return _touchPosition; }
		}

		public static Vector2 DeltaPosition
		{
			get { Refresh(); return _deltaPosition; }
		}

		void Awake()
		{
			dontDestroyOnLoad = true;
		}

		void Update()
		{
			Refresh();
			// No event fires between touches; the release frame still fires because _isTouchUp is
			// set then.
			if (!_isTouching && !_isTouchUp)
			{
				return;
			}

			var data = new TouchEventData();
			data.TouchPosition = _touchPosition;
			data.DeltaPosition = _deltaPosition;
			data.Phase = _phase;

			// Stationary has no case, so a pointer held still raises no event.
			switch (_phase)
			{
				case TouchPhase.Began:
					TouchBegin(data);
					break;
				case TouchPhase.Moved:
					TouchMove(data);
					break;
				case TouchPhase.Ended:
					TouchEnd(data);
					break;
				case TouchPhase.Canceled:
					TouchCancel(data);
					break;
			}
		}

		private static void Refresh()
		{
			if (_lastUpdatedFrame == Time.frameCount)
			{
				return;
			}
			_lastUpdatedFrame = Time.frameCount;

			// The previous position is kept for the delta and, for the mouse, to tell Moved from
			// Stationary.
			Vector2 previousPosition = _touchPosition;
			if (Input.touchCount > 0)
			{
				Touch touch = Input.GetTouch(0);
				_phase = touch.phase;
				_touchPosition = touch.position;
				_isTouchDown = touch.phase == TouchPhase.Began;
				// Ended and Canceled both count as a release.
				_isTouchUp = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				_isTouching = !_isTouchUp;
			}
			else if (Input.GetMouseButtonDown(0))
			{
				_phase = TouchPhase.Began;
				_touchPosition = Input.mousePosition;
				_isTouchDown = true;
				_isTouchUp = false;
				_isTouching = true;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				_phase = TouchPhase.Ended;
				_touchPosition = Input.mousePosition;
				_isTouchDown = false;
				_isTouchUp = true;
				_isTouching = false;
			}
			else if (Input.GetMouseButton(0))
			{
				_touchPosition = Input.mousePosition;
				// The mouse has no phase of its own, so movement since the last refresh decides
				// between Moved and Stationary.
				_phase = (_touchPosition == previousPosition) ? TouchPhase.Stationary : TouchPhase.Moved;
				_isTouchDown = false;
				_isTouchUp = false;
				_isTouching = true;
			}
			else
			{
				_isTouchDown = false;
				_isTouchUp = false;
				_isTouching = false;
				_phase = TouchPhase.Canceled;
			}
			// The delta is zero on a press, so the jump from the last position isn't counted; e.g.
			// a release at (100, 50) after (90, 50) gives (10, 0). With nothing pressed the
			// position is unchanged, so the delta is zero.
			_deltaPosition = _isTouchDown ? Vector2.zero : _touchPosition - previousPosition;
		}
	}
}
