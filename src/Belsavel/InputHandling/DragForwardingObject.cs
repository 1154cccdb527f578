/*
 * Passes drag begin, move and end events on to every matching handler component on the listener
 * object. Forwarding is skipped when this component is disabled or no listener is set. It is also
 * skipped when the listener is this object, since forwarding there would call these same methods
 * again without end.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belsavel.InputHandling
{
	public class DragForwardingObject : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public GameObject listener;

		public void OnBeginDrag(PointerEventData eventData)
		{
			Forward<IBeginDragHandler>(handler => handler.OnBeginDrag(eventData));
		}

		public void OnDrag(PointerEventData eventData)
		{
			Forward<IDragHandler>(handler => handler.OnDrag(eventData));
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			Forward<IEndDragHandler>(handler => handler.OnEndDrag(eventData));
		}

		private void Forward<T>(System.Action<T> action) where T : class
		{
			if (!enabled || listener == null || listener == gameObject)
			{
				return;
			}
			foreach (T handler in listener.GetComponents<T>())
			{
				action(handler);
			}
		}
	}
}
