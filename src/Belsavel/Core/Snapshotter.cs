/*
 * Freezes the scene behind a UI canvas by pausing cameras and showing a snapshot image. A shared
 * instance is found or created on the main view manager. PauseAndDisplay and ResumeAndHide form a
 * guarded pair, so repeated calls do nothing, and destroying the component always resumes whatever
 * it paused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.UI;

namespace Belsavel.Core
{
	public class Snapshotter : MonoBehaviour
	{
		[SerializeField]
		private RawImage _snapshotImage;

		private List<Camera> _pausedCameras = new List<Camera>();
		private static Snapshotter _mainCanvasSnapshotter;

		/// <summary>
		/// Looks under the main view manager, inactive children included, and adds a Snapshotter if
		/// none exists; returns null when there is no main view manager.
		/// </summary>
		public static Snapshotter MainCanvasSnapshotter
		{
			get
			{
				if( _mainCanvasSnapshotter == null )
				{
					var mainViewManager = ViewManagerRegistry.MainViewManager;
					if( mainViewManager != null )
					{
						_mainCanvasSnapshotter = mainViewManager.GetComponentInChildren<Snapshotter>( true );
						if( _mainCanvasSnapshotter == null )
						{
							_mainCanvasSnapshotter = mainViewManager.gameObject.AddComponent<Snapshotter>();
						}
					}
				}
				return _mainCanvasSnapshotter;
			}
		}

		public bool IsDisplayed { get; private set; }

		public void PauseAndDisplay()
		{
			if( IsDisplayed )
			{
				return;
			}
			IsDisplayed = true;

			if( _snapshotImage != null )
			{
				_snapshotImage.gameObject.SetActive( true );
				// Becoming the first sibling draws the image behind the canvas's other UI.
				_snapshotImage.transform.SetAsFirstSibling();
			}

			var canvas = GetComponentInParent<Canvas>();
			Camera canvasCamera = canvas != null ? canvas.worldCamera : null;
			// Every enabled camera except the canvas's own camera is paused and remembered, so
			// only those are resumed later.
			foreach( var sceneCamera in Camera.allCameras )
			{
				if( sceneCamera != canvasCamera && sceneCamera.enabled )
				{
					sceneCamera.Pause();
					_pausedCameras.Add( sceneCamera );
				}
			}
		}

		public void ResumeAndHide()
		{
			if( !IsDisplayed )
			{
				return;
			}
			IsDisplayed = false;

			foreach( var pausedCamera in _pausedCameras )
			{
				pausedCamera.Resume();
			}
			_pausedCameras.Clear();

			if( _snapshotImage != null )
			{
				_snapshotImage.gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// Resuming here keeps cameras from staying paused when the component goes away, and
		/// clearing the static lets the next access find a new instance.
		/// </summary>
		void OnDestroy()
		{
			ResumeAndHide();
			if( _mainCanvasSnapshotter == this )
			{
				_mainCanvasSnapshotter = null;
			}
		}
	}
}
