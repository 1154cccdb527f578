/*
 * Polls orientation every frame. Awake records the starting value, so no event fires at startup.
 */
using System;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.UI
{
	// Raises DeviceOrientationChanged when the screen switches between portrait and landscape
	public class DeviceOrientationEventManager : Singleton<DeviceOrientationEventManager>
	{
		/// <summary>
		/// The empty default delegate lets Update raise the event with no subscribers and no null
		/// check.
		/// </summary>
		public event Action DeviceOrientationChanged = delegate { };

		private bool _isPortrait;

		void Awake()
		{
			_isPortrait = DeviceUtils.IsGamePortraitOrientation();
		}

		void Update()
		{
			bool isPortrait = DeviceUtils.IsGamePortraitOrientation();
			if( isPortrait != _isPortrait )
			{
				_isPortrait = isPortrait;
				DeviceOrientationChanged();
			}
		}
	}
}
