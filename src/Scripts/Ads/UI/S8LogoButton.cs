using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;
using Belsavel.Ads.UI;

namespace Belsavel.Ads.UI
{
    /// <summary>
    /// Provides functionality for the in game S8 Logo Button that opens when clicked.
    /// </summary>
    public class S8LogoButton : MonoBehaviour
    {
        private int _currentFrame = 0;
        private float timeUntilNextFrame = 0;

        private Sprite[] _sprites;
		
        private Image _image;

        private PromotionAdMenu _menu;

        private void Awake()
        {
	        _menu = Singleton<PromotionAds>.Instance.Menu;
	        if (!Singleton<PromotionAds>.Instance.HasMenu)
	        {
		        // An empty array makes Update skip the animation and OnDestroy loop over nothing.
		        _sprites = new Sprite[0];
	        }
	        else
	        {
		        // One slot per frame URL, filled as downloads complete in any order.
		        _sprites = new Sprite[_menu.AnimationFrames.Length];   
	        }
	        
	        _image = GetComponentInChildren<Image>();
	        // Hidden until a downloaded frame becomes the current frame.
	        _image.gameObject.SetActive(false);
        }
	
        private void Start() 
        {
	        LoadAnimationFrames();
        }

        /// <summary>
        /// Loads the sprites for the animation which come from ads menu
        /// </summary>
        private void LoadAnimationFrames()
        {
            // Starting at -1 makes the first Update advance to frame 0.
            _currentFrame = -1;
            timeUntilNextFrame = 0;
            
            if (_menu == null)
            {
                return;
            }
            
            int numFrames = _menu.AnimationFrames.Length;
            for (int i = 0; i < numFrames; ++i)
            {
	            StartCoroutine(LoadImage(i, _menu.AnimationFrames[i]));
            }
        }

        /// <summary>
        /// Essentially sleeps the animation if none of the sprites are loaded and advanced
        /// to the next frame if it is time to do so.
        /// </summary>
        void Update()
        {
	        timeUntilNextFrame -= Time.deltaTime;
	        // Frames advance even if not yet downloaded. A missing frame leaves the previous
	        // sprite showing.
	        if (timeUntilNextFrame <= 0 && _sprites.Length > 0 && _menu != null)
	        {
		        // Wraps around; with 4 frames the sequence is 0, 1, 2, 3, 0.
		        _currentFrame = (_currentFrame + 1) % _sprites.Length;
		        if (_currentFrame == _sprites.Length - 1)
		        {
			        // The last frame is held for AnimationRepeatDelay intervals. With an interval
			        // of 0.1 and a delay of 5, that is 0.5 s before repeating. Using += keeps the
			        // overshoot so the timing does not drift.
			        timeUntilNextFrame += _menu.AnimationRepeatDelay * _menu.NextFrameInterval;
		        }
		        else
		        {
			        timeUntilNextFrame += _menu.NextFrameInterval;
		        }
			
		        if (_sprites[_currentFrame] != null)
		        {
			        _image.sprite = _sprites[_currentFrame];

			        if (!_image.IsActive())
			        {
				        _image.gameObject.SetActive(true);
			        }
		        }
	        }
        }
        
        /// <summary>
        /// Downloads one animation frame and stores it at the given index.
        /// </summary>
        private IEnumerator LoadImage(int index, string imageUrl)
        {
	        var request = Singleton<DownloadManager>.Instance.DownloadAsset<Texture2D>(imageUrl);
	        yield return StartCoroutine(request);
	        
	        // Failed frames stay null and are never shown.
	        if (request.Error == null)
	        {
		        var texture = request.DownloadAsset;
		        Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		        _sprites[index] = sprite;
		        // If the frame just loaded is the current one, it is shown at once instead of on
		        // the next tick.
		        if (_currentFrame == index)
		        {
			        _image.sprite = sprite;
					if (!_image.IsActive())
					{
						_image.gameObject.SetActive(true);
					}
		        }
	        }
        }

        /// <summary>
        /// On destroy, destroy the sprites in all the animation frames
        /// </summary>
        public void OnDestroy()
        {
	        for (var i = 0; i < _sprites.Length; i++)
	        {
		        Destroy(_sprites[i]);
	        }

	        _sprites = null;
        }

        /// <summary>
        /// Tie the OnTap button in the world to the Ads menu view controller.
        /// </summary>
        public void OnClick()
        {
	        // A new controller for each click, since a controller is not reused after dismissal.
	        Belsavel.Ads.UI.PromotionAdMenuViewController.Present(new PromotionAdMenuViewController(), Belsavel.UI.ViewPresentation.Immediate);
        }
    }
}
