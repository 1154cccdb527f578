/*
 * Keeps pools of spare elements keyed by reuse identifier. GetReusableElement pops the most
 * recently stored element, so the order is last in, first out. Elements come back exactly as they
 * were stored, so callers must reactivate or reparent them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.UI
{
	public class ElementRecycler : MonoBehaviour
	{
		private Dictionary<string, List<GameObject>> _reusableElements = new Dictionary<string, List<GameObject>>();

		public RectTransform ReusableElementsContainer { get; set; }

		public GameObject GetReusableElement( string reuseIdentifier )
		{
			List<GameObject> elements;
			if( reuseIdentifier == null || !_reusableElements.TryGetValue( reuseIdentifier, out elements ) )
			{
				return null;
			}

			// Drops pooled objects destroyed elsewhere. If everything was destroyed, the call
			// returns null instead of a dead object.
			elements.RemoveAll( element => element == null );
			if( elements.Count == 0 )
			{
				return null;
			}

			GameObject reusableElement = elements[ elements.Count - 1 ];
			elements.RemoveAt( elements.Count - 1 );
			return reusableElement;
		}

		public void StoreElementForReuse( GameObject element, string reuseIdentifier )
		{
			if( element == null || reuseIdentifier == null )
			{
				return;
			}

			List<GameObject> elements;
			if( !_reusableElements.TryGetValue( reuseIdentifier, out elements ) )
			{
				elements = new List<GameObject>();
				_reusableElements.Add( reuseIdentifier, elements );
			}

			if( !elements.Contains( element ) )
			{
				elements.Add( element );
			}

			// A parked element stays active under the container, and it is only deactivated when
			// there is no container. For example, with the container unset, storing "Row" twice
			// keeps one entry and leaves it inactive.
			if( ReusableElementsContainer != null )
			{
				element.transform.SetParent( ReusableElementsContainer, false );
			}
			else
			{
				element.SetActive( false );
			}
		}
	}
}
