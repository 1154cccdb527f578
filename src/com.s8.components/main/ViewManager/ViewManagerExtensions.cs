/*
 * Builds UI views from named prefabs on a ViewManager: fresh, taken from a per-manager pool of
 * recycled objects, or found among existing children. Every path ends in ManageInstantiation,
 * which passes the object to the manager's ManageView under the prefab name. It then calls the
 * caller's callback about 0.1 s later through a coroutine on the manager. Positioned variants wrap
 * the callback so the view's RectTransform is moved onto the manager's canvas just before the
 * caller sees it. Pooled objects live in an ElementRecycler that GetRecycler adds to the manager
 * on first use, together with an inactive container child.
 */
using System;
using System.Collections;
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.UI
{
	public static class ViewManagerExtensions
	{
		/// <summary>
		/// Receives the view object, or the requested component on it; in the generic overloads
		/// this is null if the object lacks that component, since GetComponent returns null then.
		/// </summary>
		public delegate void PostViewCreationCallback<ComponentType>( ComponentType component );

		/// <summary>
		/// Always instantiates a new copy under the manager's GameObject; the callback runs only
		/// after PrefabLoader yields an instance and the 0.1 s delay has passed.
		/// </summary>
		public static void Create<ComponentType>( this ViewManager viewManager, string prefabName, PostViewCreationCallback<ComponentType> callback ) where ComponentType : MonoBehaviour
		{
			PrefabLoader.InstantiateOnObject ( viewManager.gameObject, prefabName,
				(GameObject viewInstance) => {
					viewManager.ManageInstantiation ( viewInstance, prefabName, callback );
				} );
		}
		
		public static void Create( this ViewManager viewManager, string prefabName, PostViewCreationCallback<GameObject> callback )
		{
			PrefabLoader.InstantiateOnObject ( viewManager.gameObject, prefabName,
				(GameObject viewInstance) => {
					viewManager.ManageInstantiation ( viewInstance, prefabName, callback );
				} );
		}
		
		/// <summary>
		/// The position is applied inside the wrapped callback, so it happens after the delay and
		/// right before the caller's callback.
		/// </summary>
		public static void CreateAtWorldPoint<ComponentType>( this ViewManager viewManager, string prefabName, Vector3 worldPoint,
			PostViewCreationCallback<ComponentType> callback ) where ComponentType : MonoBehaviour
		{
			PrefabLoader.InstantiateOnObject ( viewManager.gameObject, prefabName,
				(GameObject viewInstance) => {
					viewManager.ManageInstantiation ( viewInstance, prefabName, (ComponentType instance) => {
						SetWorldPoint ( viewManager.transform as RectTransform, instance.gameObject, worldPoint );
						callback ( instance );
					} );
				} );
		}
		
		public static void CreateAtWorldPoint( this ViewManager viewManager, string prefabName, Vector3 worldPoint, PostViewCreationCallback<GameObject> callback )
		{
			PrefabLoader.InstantiateOnObject ( viewManager.gameObject, prefabName,
				(GameObject viewInstance) => {
					viewManager.ManageInstantiation ( viewInstance, prefabName, (GameObject instance) => {
						SetWorldPoint ( viewManager.transform as RectTransform, instance, worldPoint );
						callback ( instance );
					} );
				} );
		}
		
		/// <summary>
		/// screenPoint is in pixels, as RectTransformUtility expects, and is projected onto the
		/// canvas plane rather than assigned to the position directly.
		/// </summary>
		public static void CreateAtScreenPoint<ComponentType>( this ViewManager viewManager, string prefabName, Vector3 screenPoint,
			PostViewCreationCallback<ComponentType> callback ) where ComponentType : MonoBehaviour
		{
			PrefabLoader.InstantiateOnObject ( viewManager.gameObject, prefabName,
				(GameObject viewInstance) => {
					viewManager.ManageInstantiation ( viewInstance, prefabName, (ComponentType instance) => {
						SetScreenPoint ( viewManager.transform as RectTransform, instance.gameObject, screenPoint );
						callback ( instance );
					} );
				} );
		}
		
		public static void CreateAtScreenPoint( this ViewManager viewManager, string prefabName, Vector3 screenPoint, PostViewCreationCallback<GameObject> callback )
		{
			PrefabLoader.InstantiateOnObject ( viewManager.gameObject, prefabName,
				(GameObject viewInstance) => {
					viewManager.ManageInstantiation ( viewInstance, prefabName, (GameObject instance) => {
						SetScreenPoint ( viewManager.transform as RectTransform, instance.gameObject, screenPoint );
						callback ( instance );
					} );
				} );
		}
		
		/// <summary>
		/// Uses the prefab name as the reuse identifier, so only views stored under that same name
		/// with StoreForReuse are picked up.
		/// </summary>
		public static void ReuseOrCreate<ComponentType>( this ViewManager viewManager, string prefabName, PostViewCreationCallback<ComponentType> callback
			) where ComponentType : MonoBehaviour
		{
			ReuseOrCreate<ComponentType>( viewManager, prefabName, prefabName, callback );
		}
		
		public static void ReuseOrCreate<ComponentType>( this ViewManager viewManager, string prefabName, string reuseIdentifier,
			PostViewCreationCallback<ComponentType> callback) where ComponentType : MonoBehaviour
		{
			// Getting the recycler creates it and its container if the manager has none yet.
			ElementRecycler recycler = GetRecycler( viewManager );
			GameObject reusableInstance = recycler.GetReusableElement( reuseIdentifier );

			if( reusableInstance == null )
			{
				Create<ComponentType>( viewManager, prefabName, callback );
			}
			else
			{
				// A pooled object goes through the same ManageView registration and delayed
				// callback as a freshly instantiated one.
				viewManager.ManageInstantiation<ComponentType>( reusableInstance, prefabName, callback );
			}
		}
		
		public static void ReuseOrCreateAtWorldPoint<ComponentType>( this ViewManager viewManager, string prefabName, Vector3 worldPoint,
			PostViewCreationCallback<ComponentType> callback) where ComponentType : MonoBehaviour
		{
			ReuseOrCreateAtWorldPoint<ComponentType>( viewManager, prefabName, worldPoint, prefabName, callback );
		}
		
		public static void ReuseOrCreateAtWorldPoint<ComponentType>( this ViewManager viewManager, string prefabName, Vector3 worldPoint,
			string reuseIdentifier, PostViewCreationCallback<ComponentType> callback) where ComponentType : MonoBehaviour
		{
			ElementRecycler recycler = GetRecycler( viewManager );
			GameObject reusableInstance = recycler.GetReusableElement( reuseIdentifier );
			
			if( reusableInstance == null )
			{
				viewManager.CreateAtWorldPoint<ComponentType>( prefabName, worldPoint, callback );
			}
			else
			{
				// Reused objects are positioned here; the null branch relies on CreateAtWorldPoint
				// to position new ones.
				viewManager.ManageInstantiation<ComponentType>( reusableInstance, prefabName, (ComponentType instance) => {
					SetWorldPoint ( viewManager.transform as RectTransform, instance.gameObject, worldPoint );
					callback ( instance.GetComponent<ComponentType>() );
				} );
			}
		}
		
		public static void ReuseOrCreateAtScreenPoint<ComponentType>( this ViewManager viewManager, string prefabName, Vector3 screenPoint,
			PostViewCreationCallback<ComponentType> callback) where ComponentType : MonoBehaviour
		{
			ReuseOrCreateAtScreenPoint<ComponentType>( viewManager, prefabName, screenPoint, prefabName, callback );
		}
		
		public static void ReuseOrCreateAtScreenPoint<ComponentType>( this ViewManager viewManager, string prefabName, Vector3 screenPoint,
			string reuseIdentifier, PostViewCreationCallback<ComponentType> callback) where ComponentType : MonoBehaviour
		{
			ElementRecycler recycler = GetRecycler( viewManager );
			GameObject reusableInstance = recycler.GetReusableElement( reuseIdentifier );
			
			if( reusableInstance == null )
			{
				viewManager.CreateAtScreenPoint<ComponentType>( prefabName, screenPoint, callback );
			}
			else
			{
				viewManager.ManageInstantiation<ComponentType>( reusableInstance, prefabName, (ComponentType instance) => {
					SetScreenPoint ( viewManager.transform as RectTransform, instance.gameObject, screenPoint );
					callback ( instance );
				} );
			}
		}

		/// <summary>
		/// A later ReuseOrCreate call with the same identifier, or with a prefab name equal to it
		/// when no identifier is given, can get this object back.
		/// </summary>
		public static void StoreForReuse( this ViewManager viewManager, GameObject viewForReuse, string reuseIdentifier )
		{
			ElementRecycler recycler = GetRecycler( viewManager );
			recycler.StoreElementForReuse( viewForReuse, reuseIdentifier );
		}
		
		/// <summary>
		/// Attaches at most one ElementRecycler per manager, so repeated calls return the same
		/// component and the container is built only once.
		/// </summary>
		private static ElementRecycler GetRecycler( this ViewManager viewManager )
		{
			ElementRecycler recycler = viewManager.GetComponent<ElementRecycler>();

			if( recycler == null )
			{
				recycler = viewManager.gameObject.AddComponent<ElementRecycler>();
				
				// A RectTransform child gives stored views a UI parent; deactivating it makes
				// anything parented under it inactive in the hierarchy.
				RectTransform container = new GameObject("ReusableElements", typeof(RectTransform)).GetComponent<RectTransform>();
				container.gameObject.SetActive( false );
				// worldPositionStays false keeps the container's default local values relative to
				// the manager instead of preserving its world placement.
				container.transform.SetParent ( viewManager.transform, false );
				recycler.ReusableElementsContainer = container;
			}

			return recycler;
		}

		/// <summary>
		/// GetChildInstance is checked first, so an existing child with this name is passed back
		/// through ManageInstantiation instead of being duplicated.
		/// </summary>
		public static void FindOrCreate<ComponentType>( this ViewManager viewManager, string prefabName, PostViewCreationCallback<ComponentType> callback ) where ComponentType : MonoBehaviour
		{
			var viewInstance = viewManager.GetChildInstance( prefabName );
			
			if( viewInstance == null )
			{
				viewManager.Create<ComponentType>( prefabName, callback );
			}
			else
			{
				viewManager.ManageInstantiation<ComponentType>( viewInstance, prefabName, callback );
			}
		}
		
		/// <summary>
		/// Tries three sources in order: an existing child with the prefab name, a recycled element
		/// stored under the prefab name, then a new instance.
		/// </summary>
		public static void FindReuseOrCreate<ComponentType>( this ViewManager viewManager, string prefabName, PostViewCreationCallback<ComponentType> callback ) where ComponentType : MonoBehaviour
		{
			var viewInstance = viewManager.GetChildInstance( prefabName );
			
			if( viewInstance == null )
			{
				ElementRecycler recycler = GetRecycler( viewManager );
				viewInstance = recycler.GetReusableElement( prefabName );
				
				if( viewInstance == null )
				{
					viewManager.Create<ComponentType>( prefabName, callback );
					// The return skips the shared ManageInstantiation call below, because Create
					// performs it once the prefab is loaded.
					return;
				}
			}
			
			viewManager.ManageInstantiation<ComponentType>( viewInstance, prefabName, callback );
		}
		
		
		#region Screen/World Point Helpers
		
		/// <summary>
		/// Two-step mapping: the world point is projected to screen pixels with Camera.main, then
		/// that pixel is cast through canvas.worldCamera onto the canvas plane.
		/// </summary>
		private static void SetWorldPoint( RectTransform canvasRect, GameObject viewInstance, Vector3 worldPoint )
		{
			var canvas = canvasRect.GetComponent<Canvas>();
			var viewPoint = RectTransformUtility.WorldToScreenPoint( Camera.main, worldPoint );
			var instanceRect = viewInstance.GetComponent<RectTransform>();
			Vector3 worldRectPoint;
			
			// convert screen space to canvas space
			if( RectTransformUtility.ScreenPointToWorldPointInRectangle( canvasRect, viewPoint, canvas.worldCamera, out worldRectPoint ))
			{
				// If the conversion reports no hit on the canvas plane, the view keeps its current
				// position.
				instanceRect.position = worldRectPoint;
			}
		}
		
		/// <summary>
		/// Same as SetWorldPoint without the first projection; the z of screenPoint is dropped by
		/// the implicit conversion to Vector2.
		/// </summary>
		private static void SetScreenPoint( RectTransform canvasRect, GameObject viewInstance, Vector3 screenPoint )
		{
			var canvas = canvasRect.GetComponent<Canvas>();
			var instanceRect = viewInstance.GetComponent<RectTransform>();
			Vector3 screenRectPoint;
			
			if( RectTransformUtility.ScreenPointToWorldPointInRectangle( canvasRect, screenPoint, canvas.worldCamera, out screenRectPoint ))
			{
				instanceRect.position = screenRectPoint;
			}
		}
		
		#endregion
		
		
		#region View Management Helpers
		
		/// <summary>
		/// Does nothing when viewInstance is null, so in that case the callback is never called.
		/// </summary>
		private static void ManageInstantiation<ComponentType>( this ViewManager viewManager, GameObject viewInstance, string instanceName, PostViewCreationCallback<ComponentType> callback )
			where ComponentType : MonoBehaviour
		{
			if( viewInstance != null )
			{
				viewManager.ManageView( viewInstance, instanceName );
				// The component is looked up before the delay, so the callback gets whatever was
				// on the object at registration time.
				var component = viewInstance.GetComponent<ComponentType>();

				// Not sure why yet, but it's best to have this delay,
				// otherwise the canvas's position isn't updated yet,
				// or CreateAtXPoint is not synchronous
				viewManager.StartCoroutine( DelayCallback(() => {
					// The coroutine is owned by the manager, so if the manager's GameObject is
					// deactivated or destroyed during the delay, the callback does not run.
					callback( component );
				}));
			}
		}
		
		/// <summary>
		/// GameObject counterpart of the generic overload, with the same null check and delay,
		/// passing the object itself to the callback.
		/// </summary>
		private static void ManageInstantiation( this ViewManager viewManager, GameObject viewInstance, string instanceName, PostViewCreationCallback<GameObject> callback )
		{
			if( viewInstance != null )
			{
				viewManager.ManageView( viewInstance, instanceName );
				
				// Not sure why yet, but it's best to have this delay,
				// otherwise the canvas's position isn't updated yet,
				// or CreateAtXPoint is not synchronous
				viewManager.StartCoroutine( DelayCallback(() => {
					callback( viewInstance );
				}));
			}
		}
		
		private static IEnumerator DelayCallback( System.Action delayedAction )
		{
			// WaitForSeconds uses scaled time, so when Time.timeScale is 0 the callback waits
			// until time resumes.
			yield return new WaitForSeconds( 0.1f );
			
			delayedAction();
		}
		
		#endregion
	}
}
