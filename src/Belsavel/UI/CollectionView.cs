/*
 * Builds one child holder per data-provider index and loads that index's prefab into it.
 * ReloadData first runs cleanup callbacks and destroys the old holders, then creates each holder
 * sized from the provider. When a load finishes, the loaded element gets the holder's size and its
 * index, and the subscriber's setup call runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.UI
{
	public class CollectionView : MonoBehaviour
	{
		private List<GameObject> _elementHolders = new List<GameObject>();

		public ICollectionViewDataProvider DataProvider { get; set; }

		public ICollectionElementCallbackSubscriber ElementCallbackSubscriber { get; set; }

		public void ReloadData()
		{
			ClearElements();

			if( DataProvider == null )
			{
				return;
			}

			int count = DataProvider.GetElementsCount();
			for( int i = 0; i < count; i++ )
			{
				// A for-loop variable is shared by every closure, so the lambda needs its own
				// copy; without it, every element could get the final index.
				int index = i;
				var size = DataProvider.GetElementSize( index );

				var holder = new GameObject( DataProvider.GetStandinName( index ), typeof( RectTransform ) );
				var holderTransform = holder.GetComponent<RectTransform>();
				holderTransform.SetParent( transform, false );
				holderTransform.sizeDelta = new Vector2( size.width, size.height );
				_elementHolders.Add( holder );

				PrefabLoader.InstantiateOnObject( holder, DataProvider.GetElementName( index ), loadedElement => {
					// A holder destroyed before the load finished, for example by a later
					// ReloadData, compares equal to null, so the loaded object is not attached.
					if( loadedElement == null || holder == null )
					{
						return;
					}

					var elementTransform = loadedElement.transform as RectTransform;
					loadedElement.transform.SetParent( holder.transform, false );
					if( elementTransform != null )
					{
						elementTransform.sizeDelta = holderTransform.sizeDelta;
					}

					var element = loadedElement.GetComponent<ICollectionViewElement>();
					if( element != null )
					{
						element.Index = index;
						if( ElementCallbackSubscriber != null )
						{
							ElementCallbackSubscriber.OnSetupElement( element );
						}
					}
				} );
			}
		}

		private void ClearElements()
		{
			foreach( var holder in _elementHolders )
			{
				if( holder == null )
				{
					continue;
				}

				if( ElementCallbackSubscriber != null )
				{
					// Passing true includes inactive children, so hidden elements also get their
					// cleanup call.
					foreach( var element in holder.GetComponentsInChildren<ICollectionViewElement>( true ) )
					{
						ElementCallbackSubscriber.OnCleanupElement( element );
					}
				}
				Destroy( holder );
			}
			_elementHolders.Clear();
		}

		void OnDestroy()
		{
			ClearElements();
		}
	}
}
