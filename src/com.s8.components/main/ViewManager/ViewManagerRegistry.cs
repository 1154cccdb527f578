/*
 * Static front end to the shared Registry<ViewManager>: registration and name lookup are
 * forwarded, and MainViewManager caches the manager named by MainViewManagerName.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.UI
{
	public class ViewManagerRegistry
	{
		/// <summary>
		/// Read only while the cache is empty; changing it after a main manager was found does not
		/// change MainViewManager.
		/// </summary>
		public static string MainViewManagerName = "MainCanvas";
		private static ViewManager _mainViewManager;
		public static ViewManager MainViewManager
		{
			get
			{
				if( _mainViewManager == null )
				{
					_mainViewManager = NamedViewManager( MainViewManagerName );
					
					// A null result is not cached, so each read retries the lookup and logs the
					// warning until a manager with that name registers.
					if( _mainViewManager == null )
					{
						Debug.LogWarning( "Main View manager doesn't exist yet!" );
					}
				}
				
				return _mainViewManager;
			}
		}
		
		public static void Register( ViewManager unregisteredViewManager )
		{
			Registry<ViewManager>.Instance.Register( unregisteredViewManager );
		}
		
		public static void Unregister( ViewManager registeredViewManager )
		{
			Registry<ViewManager>.Instance.Unregister( registeredViewManager );
		}
		
		public static ViewManager NamedViewManager( string viewManagerName )
		{
			return Registry<ViewManager>.Instance.NamedObject( viewManagerName );
		}
	}
}
