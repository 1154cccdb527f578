/*
 * Selects itself through SelectionManager on a pointer click. SelectionTarget is the object whose
 * subscribers hear about it: the listener when set, otherwise this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belsavel.InputHandling
{
	public class SelectableObject : MonoBehaviour, IPointerClickHandler
	{
		public GameObject listener;

		public GameObject SelectionTarget
		{
			get { return listener != null ? listener : gameObject; }
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			Singleton<SelectionManager>.Instance.Select(this);
		}
	}
}
