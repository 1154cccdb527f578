/*
 * Drags an object across a horizontal plane at dragHeight under the pointer, snapping x and z to
 * whole units and keeping its height. The offset from the grab point is taken at drag begin, so
 * the object doesn't jump to put its origin under the pointer. OnDragStarted, OnDragUpdated and
 * OnDragEnded messages go to the components on this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belsavel.InputHandling
{
	public class DraggableObject : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public float dragHeight = 0f;

		private bool _isDragging;
		private Vector3 _grabOffset;

		public bool IsDragging
		{
			get { return _isDragging; }
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			Vector3 point;
			// pressPosition is where the pointer went down, so the offset matches the original
			// grab rather than where the drag threshold was crossed.
			if (!WorldPointForScreenPosition(eventData.pressPosition, out point))
			{
				// If no point is found the drag never starts, and the later OnDrag and OnEndDrag
				// calls do nothing.
				return;
			}
			_isDragging = true;
			_grabOffset = transform.position - point;
			SendMessage("OnDragStarted", this, SendMessageOptions.DontRequireReceiver);
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (!_isDragging)
			{
				return;
			}
			Vector3 point;
			if (WorldPointForScreenPosition(eventData.position, out point))
			{
				Vector3 target = point + _grabOffset;
				// e.g. a target of x 2.6, z -1.4 places the object at 3, -1, keeping its current
				// y.
				transform.position = new Vector3(Mathf.Round(target.x), transform.position.y, Mathf.Round(target.z));
			}
			// Sent on every drag event while dragging, even when the ray misses and the object
			// stays put.
			SendMessage("OnDragUpdated", this, SendMessageOptions.DontRequireReceiver);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (!_isDragging)
			{
				return;
			}
			_isDragging = false;
			SendMessage("OnDragEnded", this, SendMessageOptions.DontRequireReceiver);
		}

		private bool WorldPointForScreenPosition(Vector2 screenPosition, out Vector3 point)
		{
			point = Vector3.zero;
			Camera camera = Camera.main;
			if (camera == null)
			{
				return false;
			}
			Ray ray = camera.ScreenPointToRay(screenPosition);
			Plane plane = new Plane(Vector3.up, new Vector3(0, dragHeight, 0));
			float distance;
			// Raycast fails when the ray is parallel to the plane or points away from it, such as
			// a camera looking above the horizon.
			if (!plane.Raycast(ray, out distance))
			{
				return false;
			}
			point = ray.GetPoint(distance);
			return true;
		}
	}
}
