/*
 * Holds the views under this object in two lists. The managed list is every view registered by
 * name; the attached list is the views currently shown, in attach order. AttachView reparents,
 * moves to the end of that order and the last sibling, then activates. DetachView removes and
 * deactivates. ManageView deactivates only views that are not attached. Views destroyed elsewhere
 * are pruned from the lists on later calls. Awake and OnDestroy keep this manager listed in
 * ViewManagerRegistry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.UI
{
	public class ViewManager : MonoBehaviour
	{
		private List<GameObject> _managedViews = new List<GameObject>();
		private List<GameObject> _attachedViews = new List<GameObject>();

		void Awake()
		{
			ViewManagerRegistry.Register( this );
		}

		void OnDestroy()
		{
			ViewManagerRegistry.Unregister( this );
		}

		public static ViewManager GetParentViewManager( Transform viewTransform )
		{
			Transform current = viewTransform;
			while( current != null )
			{
				ViewManager viewManager = current.GetComponent<ViewManager>();
				if( viewManager != null )
				{
					return viewManager;
				}
				current = current.parent;
			}
			return null;
		}

		public void ManageView( GameObject view, string viewName )
		{
			_managedViews.RemoveAll( managedView => managedView == null );

			// The name becomes the lookup key for GetChildInstance and, through ReusableView, the
			// reuse key.
			view.name = viewName;
			if( view.transform != transform )
			{
				view.transform.SetParent( transform, false );
			}

			// An already attached view stays active when it is re-registered.
			if( !_attachedViews.Contains( view ) )
			{
				view.SetActive( false );
			}

			if( !_managedViews.Contains( view ) )
			{
				_managedViews.Add( view );
			}
		}

		public GameObject GetChildInstance( string viewName )
		{
			_managedViews.RemoveAll( managedView => managedView == null );

			foreach( GameObject view in _managedViews )
			{
				if( view.name == viewName )
				{
					return view;
				}
			}

			// Falls back to the hierarchy, so an unregistered child with that name is also found.
			Transform child = transform.Find( viewName );
			return child != null ? child.gameObject : null;
		}

		public void AttachView( GameObject view )
		{
			_attachedViews.RemoveAll( attachedView => attachedView == null );

			if( view.transform != transform && view.transform.parent != transform )
			{
				view.transform.SetParent( transform, false );
			}

			// Remove, then Add, so attaching twice leaves one entry, at the end. For example, with
			// [A, B], attaching A gives [B, A].
			_attachedViews.Remove( view );
			_attachedViews.Add( view );

			if( view.transform != transform )
			{
				view.transform.SetAsLastSibling();
			}
			view.SetActive( true );
		}

		public void DetachView( GameObject view )
		{
			_attachedViews.Remove( view );

			if( view != null )
			{
				view.SetActive( false );
			}
		}

		public bool IsViewAttached( GameObject view )
		{
			return _attachedViews.Contains( view );
		}

		public T[] GetViewComponents<T>()
		{
			// The results follow attach order, so the last element is the most recently attached
			// view.
			_attachedViews.RemoveAll( attachedView => attachedView == null );

			List<T> components = new List<T>();
			foreach( GameObject view in _attachedViews )
			{
				T component = view.GetComponent<T>();
				if( component != null )
				{
					components.Add( component );
				}
			}
			return components.ToArray();
		}

		public void MoveToBottom( GameObject view )
		{
			if( view.transform.parent != transform )
			{
				view.transform.SetParent( transform, false );
			}
			view.transform.SetAsLastSibling();
		}
	}
}
