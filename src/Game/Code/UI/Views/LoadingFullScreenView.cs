using UnityEngine;
using UnityEngine.UI;

using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.Game
{
	/// <summary>
	/// Clears the image's sprite and then loads the controller's chosen image into it.
	/// </summary>
	public class LoadingFullScreenView : UnityEngine.MonoBehaviour, IConfigurable<LoadingFullScreenViewController>
	{	
		[SerializeField]
		private Image _image;
		private LoadingFullScreenViewController _controller;
		
		public void Configure(LoadingFullScreenViewController controller)
		{
			_controller = controller;

			_image.sprite = null;
			_image.AsyncLoadSprite (_controller.GetImageName());
		}
	}
}
