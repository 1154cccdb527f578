/*
 * Relays Unity's visibility callbacks for this object's renderer as events; the empty default
 * handlers let them be raised with no subscribers.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
	public class CellItemVisibilityChecker : MonoBehaviour
	{		
		public delegate void ItemBecameInvisibleDelegate();
		public delegate void ItemBecameVisibleDelegate();
		
		public event ItemBecameInvisibleDelegate ItemBecameInvisible = delegate {};
		public event ItemBecameVisibleDelegate ItemBecameVisible = delegate {};

		private void OnBecameInvisible()
		{			
			ItemBecameInvisible();
		}
		
		private void OnBecameVisible()
		{
			ItemBecameVisible();
		}
	}	
}
