using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;
using Belsavel.Ads.UI;
using API = Belsavel.Core.API;

namespace Belsavel.Ads
{
	/// <summary>
	/// Image UI component that will display promotion Ad. Will either open the link upon press,
	/// or if there is a promotion Ad dialog, will present an ad dialog. 
	/// </summary>
	[RequireComponent (typeof(Image))]
	public class XPromoButton : MonoBehaviour
	{
		public PromotionAdDialogPresenter.DialogOrientation orientation;
		
		private Image _image;
		
		private PromotionAdIcon _iconData;
		
		private PromotionAdDialogPresenter _dialogPresenter;
		
		void Start()
		{	
			LoginController.OnLoginSuccess += HandleOnLoginSuccess;
			if (Singleton<LoginController>.Instance.isLoggedIn)
			{
				this.LoadImages();
			}
			
			// Scale zero hides the button. Only a successful icon load sets it back to one.
			this.transform.localScale = Vector3.zero;
		}

		private void OnDestroy()
		{
			LoginController.OnLoginSuccess -= HandleOnLoginSuccess;
		}

		private void HandleOnLoginSuccess(API.IAPIRequest request, API.ResponseMessage response)
		{
			this.LoadImages();
		}

		private void LoadImages()
		{
			// The icon goes first because LoadPromotionDialog reads the _iconData set there.
			this.LoadNewsIcon();
			this.LoadPromotionDialog();
		}

		private void LoadNewsIcon()
		{	
			if (!Singleton<PromotionAds>.Instance.HasIcon)
			{
				// The button removes itself when there is no icon, no Image, or the icon fails to
				// load.
				Object.Destroy(gameObject);
				return;
			}
			
			_iconData = Singleton<PromotionAds>.Instance.Icon;
			
	        _image = GetComponent<Image>();
			if (_image == null)
			{
				Object.Destroy(gameObject);
				return;
			}
			
			_image.AsyncLoadSpriteFromURL(_iconData.ImageUrl, HandleIconFinishedLoading);
		}

		private void HandleIconFinishedLoading(bool success)
		{
			if (!success)
			{
				Object.Destroy(gameObject);
				return;
			}
			
			this.transform.localScale = Vector3.one;
		}
		
		private void LoadPromotionDialog()
		{
			if (!Singleton<PromotionAds>.Instance.HasDialog)
			{
				return;
			}
			
			// Uses the dialog data attached to the icon. This only loads it; nothing is shown
			// until tapped.
			_dialogPresenter = new PromotionAdDialogPresenter(_iconData.Dialog);
			_dialogPresenter.Orientation = orientation;
			_dialogPresenter.LoadAdDialog();
		}

		/// <summary>
		/// Handle the icon being tapped.
		/// </summary>
		public void OnButtonPressed()
		{
			// If there is no dialog associate but a good URL, then launch it on button
			// press by using the launcher.
			if (_dialogPresenter == null || !_dialogPresenter.HasFinishedLoading())
			{
				// Also taken while the dialog images are still loading or after they failed, so
				// the tap launches or installs directly.
				var launcher = this.GetOrAddComponent<PromotionAdsLauncher>();
				launcher.LaunchOrInstall(_iconData.Dialog.AppHandler, _iconData.Dialog.InstallUrl);
				return;
			}
			
			// The sprites are already loaded here, so the dialog is presented immediately.
			_dialogPresenter.ShowAdDialog();
		}
	}
}
