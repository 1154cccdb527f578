/*
 * Reports a press-and-hold. Pointer down starts a coroutine that calls OnBeginHold after HoldDelay
 * seconds. Dragging or releasing stops that coroutine and calls OnEndHold, but only if the hold
 * had already begun.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belsavel.UI
{
	public interface IHoldHandler
	{
		void OnBeginHold();
		void OnEndHold();
	}

	public class HoldHandler : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		public float HoldDelay
		{
			private get; set;
		}


		public IHoldHandler Listener
		{
			private get; set;
		}

		bool _isHolding = false;

		public void OnPointerDown(PointerEventData eventData)
		{
			_isHolding = false;
			StartCoroutine(StartHoldAfterDelay());
		}

		public void OnDrag(PointerEventData eventData)
		{
			CancelHold();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			CancelHold();
		}

		private void StartHold()
		{
			_isHolding = true;

			if (Listener != null) {
				Listener.OnBeginHold();
			}
		}

		private void CancelHold()
		{
			// Stops every coroutine on this behaviour, so a pending hold never begins after a
			// release or drag.
			StopAllCoroutines();

			if (_isHolding) {
				_isHolding = false;

				if (Listener != null) {
					Listener.OnEndHold();
				}
			}
		}

		IEnumerator StartHoldAfterDelay()
		{
			yield return new WaitForSeconds(HoldDelay);
			StartHold();
		}
	}
}
