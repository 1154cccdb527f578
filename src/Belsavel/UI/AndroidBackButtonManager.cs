using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.UI
{
	// The back key goes to the handler added last only, so that the topmost view handles it
	public class AndroidBackButtonManager : Singleton<AndroidBackButtonManager>
	{
		private List<Action> _handlerStack = new List<Action>();

		public event Action AndroidBackButtonPressedStack
		{
			add
			{
				if( value != null )
				{
					_handlerStack.Add( value );
				}
			}
			remove
			{
				int index = _handlerStack.LastIndexOf( value );
				if( index != -1 )
				{
					_handlerStack.RemoveAt( index );
				}
			}
		}

		void Update()
		{
			if( Input.GetKeyDown( KeyCode.Escape ) )
			{
				OnAndroidBackButtonPressed();
			}
		}

		public void OnAndroidBackButtonPressed()
		{
			if( _handlerStack.Count > 0 )
			{
				_handlerStack[ _handlerStack.Count - 1 ]();
			}
		}
	}
}
