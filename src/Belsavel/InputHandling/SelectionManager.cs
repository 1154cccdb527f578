/*
 * Holds at most one selected SelectableObject. Select first deselects the previous one, notifying
 * every subscriber on its target, then notifies the active subscribers on the new target.
 * Selecting the current object again does nothing, and selecting null just clears the selection.
 */
using UnityEngine;

namespace Belsavel.InputHandling
{
	public class SelectionManager : Singleton<SelectionManager>
	{
		private SelectableObject _selected;

		public SelectableObject Selected
		{
			get { return _selected; }
		}

		public void Select(SelectableObject selectable)
		{
			if (selectable == _selected)
			{
				return;
			}
			Deselect();
			_selected = selectable;
			if (_selected == null)
			{
				return;
			}
			foreach (ISelectionSubscriber subscriber in _selected.SelectionTarget.GetComponents<ISelectionSubscriber>())
			{
				if (subscriber.IsActive())
				{
					subscriber.OnManagedSelection();
				}
			}
		}

		public void Deselect()
		{
			if (_selected == null)
			{
				_selected = null;
				return;
			}
			SelectableObject previous = _selected;
			// Cleared before notifying, so a subscriber reading Selected during its deselection
			// sees nothing selected.
			_selected = null;
			foreach (ISelectionSubscriber subscriber in previous.SelectionTarget.GetComponents<ISelectionSubscriber>())
			{
				subscriber.OnManagedDeselection();
			}
		}
	}
}
