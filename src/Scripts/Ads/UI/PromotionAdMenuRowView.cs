using UnityEngine;
using UnityEngine.UI;
using Belsavel.UI;
using Belsavel.Core;

namespace Belsavel.Ads.UI
{
    public class PromotionAdMenuRowView : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private FontController _title;
        [SerializeField]
        private FontController _description;
        [SerializeField]
        private Button _installButton;
        [SerializeField] 
        private FontController _installButtonText;

        PromotionAdMenuViewController.PromotionAdMenuRowViewConfig _config;

        private bool _loadImage = false;

        /// <summary>
        /// Configure the row using an existing dialog configuration object.
        /// </summary>
        public void Configure(PromotionAdMenuViewController.PromotionAdMenuRowViewConfig config)
        {
            _config = config;

            var adMenuItem = _config.adItem;
            
            _title.text = adMenuItem.Title;
            _description.text = adMenuItem.Description;
            // Either flag switches the button to the play text.
            if (_config.installed || _config.appInstalledByUser)
            {
	            _installButtonText.text = adMenuItem.PlayButtonText;
            }
            else
            {
	            _installButtonText.text = adMenuItem.InstallButtonText;
            }
            
            // For scroll view optimization, don't load until image view is on screen
            if (isActiveAndEnabled)
            {
                SetImage();
            }
            else
            {
                // Loading is deferred until OnEnable. SetImage clears the flag.
                _loadImage = true;
            }
        }
        
        void OnEnable()
        {
            if (_loadImage)
            {
                SetImage();
            }
        }

        /// <summary>
        /// When disabling during table view optimizations, return image data to menu data cache to prevent having to reload on clones
        /// </summary>
        void OnDisable()
        {
            if (_config == null || _image == null)
            {
                return;
            }

            // The loaded icon goes back into the shared row config, so a recycled cell for the
            // same row reuses it instead of downloading again. An icon already cached is never
            // replaced.
            if (_config.sprite == null && _image.sprite != null)
            {
                _config.sprite = _image.sprite;
            }
        }

        private void SetImage()
        {
            if (_config.sprite == null)
            {
                // Clearing first keeps a reused cell from showing the previous row's icon while
                // the new one loads.
                _image.sprite = null;
                _image.AsyncLoadSpriteFromURL(_config.adItem.IconImageUrl);
            }
            else
            {
                _image.sprite = _config.sprite;
                _image.enabled = true;
            }
            _loadImage = false;
        }
        
        /// <summary>
        /// Handler for Install button taps.
        /// </summary>
        public void OnInstallButtonTapped()
        {
            // The menu controller launches or installs, then hides the menu dialog.
            _config.controller.LaunchOrInstall(_config.adItem);
        }
    }
}
