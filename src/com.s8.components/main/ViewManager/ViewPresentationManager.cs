using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Belsavel.Core;
using Belsavel.Quests;

namespace Belsavel.UI
{
	public enum ViewPresentation
	{
		Immediate,
		Background
	};
	
	/// <summary>
	/// Sorts by ascending Priority, then by creation order. A lower value comes first.
	/// </summary>
	public class PresentViewAction : DelayedAction, IComparable<PresentViewAction>, IEquatable<PresentViewAction>
	{
		// Each instance has a unique count
		private static int _counter;

		public PresentViewAction( Action action, float delay = 0.0f ) : base( action, delay )
		{
			_instanceCount = _counter++;
		}
		
		public int Priority
		{
			// The action must be bound to an instance, because a static method's delegate has no
			// Target.
			get { return ViewTypePriority.GetPriority( Action.Target.GetType() ); }
		}
		
		private int _instanceCount;
		public virtual int CompareTo( PresentViewAction other )
		{
			// compare priority first, then by when it is added
			int result = Priority.CompareTo( other.Priority );
			if( result == 0 )
			{
				// Ties are broken by creation order because List.Sort is not stable.
				// Equal-priority background views therefore stay first in, first out.
				result = _instanceCount.CompareTo( other._instanceCount );
			}
			return result;
		}
		
		/// <summary>
		/// List.IndexOf uses this method, so it decides what Remove finds.
		/// </summary>
		public virtual bool Equals( PresentViewAction other )
		{
			// Default implementation is reference equals
			return other == this;
		}
	}
	
	public class QuestPresentViewAction : PresentViewAction
	{
		IQuest _quest;
		
		public QuestPresentViewAction( Action action, IQuest quest, float delay = 0.0f ) : base( action, delay )
		{
			_quest = quest;
		}

		/// <summary>
		/// Two quest actions are ordered only by their quests, which ignores Priority and creation
		/// order.
		/// </summary>
		public override int CompareTo( PresentViewAction obj )
		{
			QuestPresentViewAction action = obj as QuestPresentViewAction;
			if( action != null )
				return QuestInterfaceComparer.QuestInterfaceCompare( _quest, action._quest );
			else
				return base.CompareTo( obj );
		}
	}

	/// <summary>
	/// This PresentViewAction will replace the first control it finds of the same type
	/// It will also dismiss and null the PresentationAction property of the controller it replaces.
	/// </summary>
	public class ReplaceOnPresentViewAction : PresentViewAction
	{
		public ReplaceOnPresentViewAction( Action action, IReplaceOnPresentViewController controller ) : base( action, 0 )
		{
			ViewController = controller;
		}
		
		public IReplaceOnPresentViewController ViewController { get; set; }
		
		public override bool Equals( PresentViewAction other )
		{
			ReplaceOnPresentViewAction replaceOnAction = other as ReplaceOnPresentViewAction;
			if( replaceOnAction == null )
			{
				return base.Equals( other );
			}
			
			// Any two actions whose controllers have the same runtime type count as equal. Remove
			// therefore takes the first pending action of that controller type.
			return ViewController.GetType() == replaceOnAction.ViewController.GetType();
		}
	}
	
	/// <summary>
	/// The ViewTypePriority assigns priorities to view types. The lower the priority
	/// value the higher the priority. 
	/// This is used to sort background views in the ViewPresentationManager.
	/// </summary>
	public static class ViewTypePriority
	{
		private static Dictionary<Type, int> _sharedPriorities;

		/// <summary>
		/// Merges every other static non-public Dictionary&lt;Type, int&gt; field of this class
		/// into the shared table. GetFields has no guaranteed order, so a type listed twice has no
		/// defined winner.
		/// </summary>
		static ViewTypePriority()
		{
			_sharedPriorities = new Dictionary<Type, int>{
				{ typeof( Belsavel.DisplayNotice.INoticeViewController ), 0 }
			};
			
			FieldInfo[] fields = typeof( ViewTypePriority).GetFields( BindingFlags.Static | BindingFlags.NonPublic);
			foreach( var info in fields )
			{
				if( info.FieldType == typeof(Dictionary<Type, int>) )
				{
					Dictionary<Type, int> dict = info.GetValue( null ) as Dictionary<Type, int>;
					if( dict != _sharedPriorities )
					{
						foreach( var pair in dict )
						{
							_sharedPriorities[ pair.Key ] = pair.Value;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Checks the exact type, then all its interfaces, then repeats for each base type. For
		/// example, a class implementing INoticeViewController gets 0, and an unlisted type gets
		/// int.MaxValue, which sorts last.
		/// </summary>
		public static int GetPriority( Type type )
		{
			// Search for the priority in the specified type and all the base classes
			while( type != null )
			{
				if( _sharedPriorities.ContainsKey( type ) )
				{
					return _sharedPriorities[ type ];
				}
				else
				{
					var interfaces = type.GetInterfaces();
					foreach( var interfaceType in interfaces )
					{
						if( _sharedPriorities.ContainsKey( interfaceType ) )
						{
							return _sharedPriorities[ interfaceType ];
						}
					}
				}
				
				type = type.BaseType;
			}
			
			return int.MaxValue;
		}
	}
	
	/// <summary>
	/// The front of the stack is the view being presented. Background views wait in the sorted
	/// queue and move onto the stack after their Delay.
	/// </summary>
	public class ViewPresentationManager : Singleton<ViewPresentationManager>
	{
		// Immediate priority presentation views
		List<PresentViewAction> _stack = new List<PresentViewAction>();
		
		// Lower priority background presentation views
		List<PresentViewAction> _queue = new List<PresentViewAction>();
		
		void OnEnable()
		{
			ProcessNext();
		}

		/// <summary>
		/// After a level load nothing is processed until Initialize is called again.
		/// </summary>
		void OnLevelWasLoaded( int level )
		{
			_isInitialized = false;
			
			_stack.Clear();
			ClearBackgroundQueue();
			
			StopProcessNextCoroutine();
		}

		void OnDisable()
		{
			StopBackgroundCoroutine();
			StopProcessNextCoroutine();
		}
		
		protected override void OnDestroy()
		{
			_stack.Clear();
			ClearBackgroundQueue();
			
			base.OnDestroy();
		}
		
		// for controlling when we start processing the queue of notification views
		
		bool _isInitialized = false;
		
		/// <summary>
		/// Until this is called, pushes only accumulate.
		/// </summary>
		public void Initialize()
		{
			_isInitialized = true;
			ProcessNext();
		}
		
		public void Push( Action action, ViewPresentation type, float delay = 0.0f )
		{
			var presentViewAction = new PresentViewAction( action, delay );
			Push( presentViewAction, type );
		}
		
		public void Push( PresentViewAction presentViewAction, ViewPresentation type )
		{
			switch( type )
			{
				case ViewPresentation.Immediate:
				{
					// place higher priority actions on the top of the stack
					_stack.Insert( 0, presentViewAction );
					
					// Kill any BackgroundProcess in case the notification view was in the delay state to get into the view stack
					StopBackgroundCoroutine();
				}
				break;
					
				case ViewPresentation.Background:
				{
					// Each background push adds one more end-of-frame wait before processing. For
					// example, three pushes in one frame mean 1 + 3 end-of-frame waits, so the
					// queue settles before its head is chosen.
					_queuedViewsPendingProcessing++;

					// add to the queue and sort in case it needs to jump the queue.
					_queue.Add( presentViewAction );
					_queue.Sort();
					
					// Restart the BackgroundProcess delayed action if it is the new head of the queue
					if( presentViewAction == _queue.GetFirst() )
						StopBackgroundCoroutine();	// Cancel the delay for the backgroundProcess queue, the view with a higher priority will now be the head of the background queue 
				}
				break;
			}
			
			// Always try processing on a push.
			ProcessNext();
		}
		
		public PresentViewAction Remove( PresentViewAction action )
		{
			PresentViewAction removed = null;
			
			// The stack is searched first, and the queue only when the action is not on the stack.
			int index = _stack.IndexOf( action );
			if( index != -1 )
			{
				removed = _stack[ index ];
				_stack.RemoveAt( index );
			}
			
			if( removed == null )
			{
				index = _queue.IndexOf( action );
				if( index != -1 )
				{
					removed = _queue[ index ];
					_queue.RemoveAt( index );
					
					// Cancel any pending delay so a removed view is never moved to the stack
					StopBackgroundCoroutine();
				}
			}
			
			if( removed != null )
            {
				ProcessNext();
            }
			
			return removed;
		}
		
		public PresentViewAction Remove( Action action )
		{
			// Delegates match on the same target and method.
			var presentViewAction = _stack.Find( item => item.Action == action ) ?? _queue.Find( item => item.Action == action );
			return presentViewAction != null ? Remove( presentViewAction ) : null;
		}
		
		public bool IsPresenting()
		{
			// Background views still waiting out their delay count as presenting.
			return _stack.Count > 0 || _queue.Count > 0;
		}
		
		bool _pauseBackgroundViewPresentation;
		
		public void PauseBackgroundViewPresentation()
		{
			_pauseBackgroundViewPresentation = true;
			
			// We may have already dequeued them from the queue into the
			// delayed action coroutines waiting for display, so we need
			// to cancel that.
			StopBackgroundCoroutine();
		}
		
		public void ResumeBackgroundViewPresentation()
		{
			// The head's cancelled delay restarts in full.
			_pauseBackgroundViewPresentation = false;
			
			ProcessNext();
		}
		
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder( "Stack:\n" );
			
			var array = _stack.ToArray();
			for( int i = 0; i < array.Length; i++ )
			{
				var item = array[ i ];
				sb.Append( "[" ).Append( i ).Append( "]: " ).Append( item.ToString() ).Append( "\n" );
			}
			
			sb.Append( "Queue:\n" );
			for( int i = 0; i < _queue.Count; i++ )
			{
				var item = _queue[ i ];
				sb.Append( "[" ).Append( i ).Append( "]: " ).Append( item.ToString() ).Append( "\n" );
			}
			
			return sb.ToString();
		}
		
		void ClearBackgroundQueue()
		{
			_queue.Clear();
			
			StopBackgroundCoroutine();
		}
		
		void ProcessNext()
		{
			// Skip it all until initialized.
			if( !_isInitialized )
				return;
			
			// Several ProcessNext calls in one frame collapse into a single pass.
			if( _processNextCoroutine == null )
			{
                _processNextCoroutine = StartCoroutine( ProcessNextAtEndOfFrame() );
            }
		}
		
		IEnumerator ProcessNextAtEndOfFrame()
		{
			yield return new WaitForEndOfFrame();
			while( _queuedViewsPendingProcessing > 0 )
			{
				_queuedViewsPendingProcessing--;
				yield return new WaitForEndOfFrame();
			}
			
			// This is cleared before processing, so a ProcessNext call made while an action runs
			// starts a new pass.
			_processNextCoroutine = null;
			
			if( _stack.Count > 0 )
			{
				// While the stack holds anything, background views are not processed.
				ProcessImmediateViews();
			}
			else if( _queue.Count > 0 )
			{
				ProcessBackgroundViews();
			}
		}
		
		int _queuedViewsPendingProcessing;
		
		void ProcessImmediateViews()
		{
			var action = _stack[ 0 ];
			// A started view is not restarted. It stays on top, and blocks everything, until it is
			// removed.
			if( !action.WasStarted )
			{
				action.Process();
			}
		}
		
		void ProcessBackgroundViews()
		{
			if( _pauseBackgroundViewPresentation )
			{
				return;
			}
			
			var action = _queue.GetFirst();
			// Only one background delay runs at a time.
			if( _backgroundDelayCoroutine == null )
			{
				_backgroundDelayCoroutine = StartCoroutine( BackgroundDelay( action ) );
			}
		}
		
		IEnumerator BackgroundDelay( PresentViewAction action )
		{
			yield return new WaitForSeconds( action.Delay );
			
			_backgroundDelayCoroutine = null;
			
			// remove it from the background queue so the next item can be processed
			_queue.Remove( action );
			
			// move to the top of the background stack
			_stack.Insert( 0, action );
			
			// process the next item
			ProcessNext();
		}
		
		void StopProcessNextCoroutine()
		{
			if( _processNextCoroutine != null )
				StopCoroutine( _processNextCoroutine );
			_processNextCoroutine = null;
		}
		
		/// <summary>
		/// Stops the coroutine for the backgroundProcess delayed action.
		/// </summary>
		void StopBackgroundCoroutine()
		{
			if( _backgroundDelayCoroutine != null )
				StopCoroutine( _backgroundDelayCoroutine );
			_backgroundDelayCoroutine = null;
		}

		Coroutine _backgroundDelayCoroutine = null;
		
		Coroutine _processNextCoroutine = null;
	}
	
	public static class ViewPresentationManagerExtensions
	{
		public static void PushAndReplace(this ViewPresentationManager presentationManager, IReplaceOnPresentViewController viewController, ViewPresentation type)
		{
				// We only look for controller of the same type so we can use one action.
				var action = new ReplaceOnPresentViewAction( viewController.ShowView, viewController );

				// Dismiss and cleanup the last one if there is one in the queue
				var last = presentationManager.Remove(action) as ReplaceOnPresentViewAction;
				if( last != null )
				{
					last.ViewController.Dismiss();
					// This is cleared so a later RemoveReplaceable on the old controller does
					// nothing.
					last.ViewController.PresentationAction = null;
				}

				// Add this one to the queue
				viewController.PresentationAction = action;

				presentationManager.Push( action, type );
		}
		
		public static void RemoveReplaceable( this ViewPresentationManager presentationManager, IReplaceOnPresentViewController viewController )
		{
			// Remove the action if it is in the queue
			if( viewController.PresentationAction != null )
			{
				presentationManager.Remove( viewController.PresentationAction );
				
				// We don't want to dismiss it since views removes itself when dismissed
				
				viewController.PresentationAction = null;
			}
		}
	}
}
