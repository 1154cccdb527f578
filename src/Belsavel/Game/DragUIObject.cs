/*
 * Lets a UI element be dragged with the pointer and put back where it started when the drag ends.
 * OnPointerDown records the element's parent, its sibling index, its local position and the
 * pointer position in the parent's local space. OnBeginDrag moves the element under the main view
 * manager's transform, OnDrag shifts it by how far the pointer has moved from the recorded start,
 * and OnEndDrag restores the recorded parent, index and position. Begin, drag and end are passed
 * to the optional Listener after the transform is updated, and pointer-up is passed straight
 * through.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Belsavel.UI;

namespace Belsavel.Game
{
	public interface IDragUIObjectListener : IPointerUpHandler
	{
		void OnUIObjectBeginDrag(PointerEventData eventData);
		void OnUIObjectDrag(PointerEventData eventData);
		void OnUIObjectEndDrag(PointerEventData eventData);
	}

	public class DragUIObject : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
	{
		public IDragUIObjectListener Listener
		{
			private get; set;
		}

		Vector2 _startingLocalPosition;
		Vector2 _startingPointerPosition;
		int _startingSiblingIndex;
		Transform _startingParent;

		public void OnPointerDown(PointerEventData eventData)
		{
			// The conversion of screen point to rect local position needs to be calculated ahead of time here, because
			// once the object gets reparented it will no longer convert correctly
			RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.transform as RectTransform, eventData.position, eventData.pressEventCamera, out _startingPointerPosition);

			_startingLocalPosition = transform.localPosition;
			_startingSiblingIndex = transform.GetSiblingIndex();
			_startingParent = transform.parent;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			transform.SetParent(ViewManagerRegistry.MainViewManager.transform);

			if (Listener != null) {
				Listener.OnUIObjectBeginDrag(eventData);
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			Vector2 localPointInCanvas = Vector2.zero;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.transform as RectTransform, eventData.position, eventData.pressEventCamera, out localPointInCanvas);

			// Example: with the element starting at local (10, 20), the pointer pressed at (100,
			// 100) and now at (130, 90), the new localPosition is (40, 10).
			transform.localPosition = _startingLocalPosition + (localPointInCanvas - _startingPointerPosition);

			if (Listener != null) {
				Listener.OnUIObjectDrag(eventData);
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			// The parent is set before the sibling index because SetSiblingIndex orders the
			// element among its current parent's children. The element never stays where it was
			// dropped.
			transform.SetParent(_startingParent);
			transform.SetSiblingIndex(_startingSiblingIndex);
			transform.localPosition = _startingLocalPosition;

			if (Listener != null) {
				Listener.OnUIObjectEndDrag(eventData);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (Listener != null) {
				Listener.OnPointerUp(eventData);
			}
		}
	}
}
