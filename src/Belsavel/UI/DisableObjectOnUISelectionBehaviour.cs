using UnityEngine;
using UnityEngine.EventSystems;

namespace Belsavel.UI
{

	// This is a behaviour used to disable the _objectToDisableOnSelection in
	// a canvas when the UI elelmeent that has this component's object is selected
	public class DisableObjectOnUISelectionBehaviour : MonoBehaviour, ISelectHandler, IDeselectHandler
	{
		[SerializeField] GameObject _objectToDisableOnSelection = null;

		public void OnSelect(BaseEventData eventData)
		{
			// Both objects must be assigned in the inspector, because a null field throws here.
			// Deselecting activates it again.
			_objectToDisableOnSelection.SetActive(false);
		}

		public void OnDeselect(BaseEventData eventData)
		{
			_objectToDisableOnSelection.SetActive(true);
		}
	}

}
