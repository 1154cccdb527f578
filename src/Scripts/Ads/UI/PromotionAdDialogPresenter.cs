/*
 * Downloads the sprites for a PromotionAdDialog and, once every needed one is present, creates and
 * presents a FullScreenPromotionAdsViewController with them. Orientation picks which background
 * and close-button pair is downloaded: one pair for Portrait or Landscape, both pairs for
 * LandscapeAndPortrait. Each download runs as a tracked CoroutineHelper whose callback stores its
 * sprite and calls CheckIfFinishedLoading, which raises DialogFinishedLoading only when all
 * sprites the orientation needs are set. A download error stops the remaining downloads and raises
 * DialogFailedLoading; Reset stops downloads, hides a shown dialog and forgets the sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.Ads.UI
{
    /// <summary>
    /// Provides an interface to load and present a PromotionAdDialog. Pass in a dialog to the presenter's constructor and call ShowAdDialog - the presenter handles loading resources asynchronously and maintains state. Take care to eventually signal the presenter to let go of resources by sending a Close() message.
    /// </summary>
    public class PromotionAdDialogPresenter
    {
        /// <summary>
        /// Selects which sprite pairs LoadSprites downloads and which ones the finished checks
        /// require; the side that is not selected counts as already finished.
        /// </summary>
        public enum DialogOrientation
        {
            LandscapeAndPortrait,
            Landscape,
            Portrait
        };

        #region Supporting objects

        private Sprite _backgroundSpritePortrait = null;
        private Sprite _closeButtonSpritePortrait = null;
        private Sprite _backgroundSpriteLandscape = null;
        private Sprite _closeButtonSpriteLandscape = null;

        private PromotionAdDialog _dialogData;

        private FullScreenPromotionAdsViewController _controller = null;
        #endregion

        #region State
        /// <summary>
        /// Every started download coroutine, kept so that ClearLoadingTasks can stop them all on
        /// Reset or on failure.
        /// </summary>
        private List<CoroutineHelper> _spriteLoadingCoroutines = new List<CoroutineHelper>();
        /// <summary>
        /// Set by ShowAdDialog so that CheckIfFinishedLoading presents the dialog as soon as the
        /// last sprite arrives; LoadAdDialog on its own leaves it false.
        /// </summary>
        private bool _showWhenLoaded = false;
        #endregion

        #region Events
        /// <summary>
        /// Empty delegates let both events be raised without null checks even when nobody
        /// subscribes.
        /// </summary>
        public event Action DialogFinishedLoading = delegate { };
        public event Action DialogFailedLoading = delegate { };
        #endregion

        /// <summary>
        /// Read by LoadSprites and by the finished checks, so it has to be set before loading
        /// starts; changing it later changes which sprites count as required.
        /// </summary>
        public DialogOrientation Orientation {get;set;}

        public PromotionAdDialogPresenter(PromotionAdDialog dialogData)
        {
            _dialogData = dialogData;
        }

        #region Public methods
        /// <summary>
        /// Used if you don't want to do anything about it but rather just show the dialog automatically when ready.
        /// </summary>
        public void ShowAdDialog()
        {
            // Sprites that are already loaded are reused without downloading again.
            if (this.HasFinishedLoading())
            {
                this.PresentViewController();
            }
            else
            {
                _showWhenLoaded = true;
                this.LoadAdDialog();
            }
        }

        public void LoadAdDialog()
        {
            // Reset first stops earlier downloads and clears the sprites, so a repeated call
            // starts from scratch instead of mixing old and new sprites.
            this.Reset();

            // A null dialog fails at once through the same path as a failed download, which raises
            // DialogFailedLoading.
            if (_dialogData == null)
            {
                this.HandleLoadFailed();
                return;
            }            
            this.LoadSprites();
        }

        public void Reset()
        {
            this.ClearLoadingTasks() ;
            if (_controller != null)
            {
                _controller.Dismiss();
            }
            _backgroundSpritePortrait = null;
            _closeButtonSpritePortrait = null;
            _backgroundSpriteLandscape = null;
            _closeButtonSpriteLandscape = null;
        }

        public bool HasFinishedLoading()
        {
            // Example: with Orientation Portrait the landscape check returns true without any
            // sprites, so only the two portrait sprites decide the result.
            return HasFinishedLoadingPortrait() && HasFinishedLoadingLandscape();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Creates a FullScreenPromotionAdsViewController with necessary data and assets for presentation.
        /// </summary>
        private void PresentViewController()
        {
            // A new controller is made on every presentation and kept in _controller so that Reset
            // can dismiss it.
            _controller = new FullScreenPromotionAdsViewController(_backgroundSpritePortrait,  _closeButtonSpritePortrait, _backgroundSpriteLandscape, _closeButtonSpriteLandscape);
            // Presented with ViewPresentation.Background; the manager decides when ShowView
            // actually runs.
            FullScreenPromotionAdsViewController.Present(_controller, ViewPresentation.Background) ;
        }

        /// <summary>
        /// Loads the sprites, currently in async mode only.
        /// </summary>
        private void LoadSprites() 
        {
            PromotionAdDialog dialogData = _dialogData;
            
            CoroutineHelper loadCoroutine = null;
            
            // Example: LandscapeAndPortrait enters both blocks and starts four downloads, while
            // Portrait starts only the two in this block.
            if (Orientation == DialogOrientation.LandscapeAndPortrait || Orientation == DialogOrientation.Portrait)
            {
                loadCoroutine = CoroutineHelper.StartCoroutine(LoadImage(dialogData.BackgroundImageUrlPortrait,
                    (sprite) =>
                    {
                        _backgroundSpritePortrait = sprite;
                        CheckIfFinishedLoading();
                    }));
                _spriteLoadingCoroutines.Add(loadCoroutine);
                
                loadCoroutine = CoroutineHelper.StartCoroutine(LoadImage(dialogData.CloseButtonImageUrlPortrait,
                    (sprite) =>
                    {
                        _closeButtonSpritePortrait = sprite;
                        CheckIfFinishedLoading();
                    }));
                _spriteLoadingCoroutines.Add(loadCoroutine);
            }
            
            
            if (Orientation == DialogOrientation.LandscapeAndPortrait || Orientation == DialogOrientation.Landscape)
            {
                loadCoroutine = CoroutineHelper.StartCoroutine(LoadImage(dialogData.BackgroundImageUrlLandscape,
                    (sprite) =>
                    {
                        _backgroundSpriteLandscape = sprite;
                        CheckIfFinishedLoading();
                    }));
                _spriteLoadingCoroutines.Add(loadCoroutine);
                
                loadCoroutine = CoroutineHelper.StartCoroutine(LoadImage(dialogData.CloseButtonImageUrlLandscape,
                    (sprite) =>
                    {
                        _closeButtonSpriteLandscape = sprite;
                        CheckIfFinishedLoading();
                    }));
                _spriteLoadingCoroutines.Add(loadCoroutine);
            }
        }

        private IEnumerator LoadImage(string imageUrl, Action<Sprite> callback)
        {
            // The request is polled once per frame until it reports that it is finished.
            var request = Singleton<DownloadManager>.Instance.DownloadAsset<Texture2D>(imageUrl);
            while (!request.IsFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            // An error or a missing texture ends in HandleLoadFailed, which stops every tracked
            // download; the callback never runs, so the matching sprite stays null.
            if (request.Error != null)
            {
                HandleLoadFailed();
                yield break;
            }

            var texture = request.DownloadAsset;
            if (texture == null)
            {
                HandleLoadFailed();
                yield break;
            }

            // The sprite covers the whole texture, with its pivot at the centre.
            Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            callback(sprite);
        }

        private void ClearLoadingTasks()
        {
            for (int i = 0; i < _spriteLoadingCoroutines.Count; i++) 
            {
                _spriteLoadingCoroutines[i].Stop();
            }
            // The list is emptied after stopping, so it only ever holds the downloads of the
            // current load.
            _spriteLoadingCoroutines.Clear();
        }

        private void HandleLoadFailed() 
        {
            this.ClearLoadingTasks();
            this.DialogFailedLoading();
        }

        private void CheckIfFinishedLoading()
        {
            // Called after each sprite arrives, and returns until the last required one is set;
            // with four downloads, only the fourth callback gets past this check.
            if (!this.HasFinishedLoadingPortrait() || !this.HasFinishedLoadingLandscape())
            {
                return;
            }

            if (_showWhenLoaded)
            {
                this.PresentViewController();
            }

            // Raised after presenting, and also when loading was started by LoadAdDialog without a
            // request to show.
            this.DialogFinishedLoading();
        }

        private bool HasFinishedLoadingPortrait()
        {
            if (Orientation == DialogOrientation.Landscape)
            {
                return true;
            }
            
            // Both portrait sprites must be set; with one loaded and one pending, this side still
            // counts as unfinished.
            return _backgroundSpritePortrait != null && _closeButtonSpritePortrait != null;
        }
        
        private bool HasFinishedLoadingLandscape()
        {
            if (Orientation == DialogOrientation.Portrait)
            {
                return true;
            }
            
            return _backgroundSpriteLandscape != null && _closeButtonSpriteLandscape != null;
        }
        #endregion Private methods
    }
}
