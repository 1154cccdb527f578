/*
 * Turns pointer down and up into tap messages. A press sends OnObjectTapStarted; the release sends
 * OnObjectTapEnded, or OnObjectTapCanceled if a drag began in between. Each message goes to this
 * object's components and, when the listener is another object, to the listener too.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belsavel.InputHandling
{
	public class TappableObject : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler
	{
		public GameObject listener;

		private bool _isHolding;
		private bool _dragged;

		public bool IsHolding
		{
			get { return _isHolding; }
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			_isHolding = true;
			_dragged = false;
			Notify("OnObjectTapStarted");
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			_dragged = true;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// A release without a press held here is ignored, e.g. after OnDisable ended the hold.
			if (!_isHolding)
			{
				return;
			}
			_isHolding = false;
			if (_dragged)
			{
				Notify("OnObjectTapCanceled");
			}
			else
			{
				Notify("OnObjectTapEnded");
			}
		}

		void OnDisable()
		{
			// Disabling ends the hold without sending any message.
			_isHolding = false;
		}

		private void Notify(string message)
		{
			SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
			// The check for this object keeps it from getting each message twice.
			if (listener != null && listener != gameObject)
			{
				listener.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
