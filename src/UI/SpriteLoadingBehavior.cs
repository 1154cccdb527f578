using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Belsavel.Core
{
    /// <summary>
    /// Each extension reuses the loading behaviour already on the GameObject, or adds one if there
    /// is none. A second call therefore retargets the same behaviour.
    /// </summary>
    public static class SpriteBehaviourExtensions
    {
        public static void AsyncLoadSprite(this Image imageComponent, string spriteName)
        {
            var loadingBehaviour = imageComponent.gameObject.GetOrAddComponent<ImageLoadingBehaviour>();
            loadingBehaviour.LoadSpriteWhenActive(spriteName, false);
        }

        public static void AsyncLoadSprite(this SpriteRenderer spriteComponent, string spriteName)
        {
            var loadingBehaviour = spriteComponent.gameObject.GetOrAddComponent<SpriteLoadingBehaviour>();
            loadingBehaviour.LoadSpriteWhenActive(spriteName, false);
        }

        public static void AsyncLoadSpriteFromURL(this Image imageComponent, string url, System.Action<bool> callback = null)
        {
            callback = callback ?? delegate { };

            var loadingBehaviour = imageComponent.gameObject.GetOrAddComponent<ImageLoadingBehaviour>();
            // This replaces any callback set by an earlier call on the same behaviour.
            loadingBehaviour.ImageFinishedLoadingCallback = callback;
            loadingBehaviour.LoadSpriteWhenActive(url, true);
        }

        /// <summary>
        /// This will load the button states and override the prefab set sprites.
        /// Do not call this if you want to use default button states.
        /// </summary>
        public static void AsyncLoadSprites(this Button buttonComponent, string backgroundSpriteName,
                                            string pressedSpriteName = null, string disabledSpriteName = null)
        {
            // All three sprites are loaded on the Image component, including the background sprite of the Button
            var loadingBehaviour = buttonComponent.gameObject.GetOrAddComponent<ImageLoadingBehaviour>();
            loadingBehaviour.LoadSpriteWhenActive(backgroundSpriteName, false);

            // The button-state behaviour is added only when a pressed or a disabled sprite name is
            // given.
            if (!string.IsNullOrEmpty(pressedSpriteName) || !string.IsNullOrEmpty(disabledSpriteName))
            {
                var buttonStateLoadingBehaviour = buttonComponent.gameObject.GetOrAddComponent<ButtonSpriteStateLoadingBehaviour>();
                buttonStateLoadingBehaviour.LoadButtonSpritesWhenActive(pressedSpriteName, disabledSpriteName);
            }
        }
    }

    /// <summary>
    /// Loads a texture by asset name or by URL and turns it into a sprite covering the whole
    /// texture, pivoted at its center. The component removes itself after a successful load.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class ImageLoadingBehaviour : MonoBehaviour
    {
        // Called when the image finishes loading.  True = loaded. False = not loaded due to failure
        public System.Action<bool> ImageFinishedLoadingCallback = delegate { };

        /// <summary>
        /// Static and shared by every instance. Only URL downloads are cached, keyed by URL and
        /// only when non-null. Nothing here removes entries.
        /// </summary>
        private static Dictionary<string, Texture2D> _cachedImages = new Dictionary<string, Texture2D>();

        [SerializeField]
        private string _spriteNameOrURL = string.Empty;
        // NOTE: There is a strict dependency on prefab name = _spinnerName
        private string _spinnerName = "LoadingSpinner";

        private bool _hasLoadingIndicator;
        private bool _isLoading;
        private Vector2 defaultCenter = new Vector2(0.5f, 0.5f);

        private Image _imageComponent;
        private Image ImageComponent
        {
            get
            {
                if (_imageComponent == null)
                {
                    _imageComponent = GetComponent<Image>();
                }
                return _imageComponent;
            }
        }

        private GameObject _spinner;
        private bool _complete;

        private bool _loadFromURL;

        void OnEnable()
        {
            // This enabling false logic prevents the box from blinking on/off.
            // If there is no sprite set in the prefab, this will hide the box until we load the sprite.
            // Note: if we start to support non-sprite image components and use this behaviour,
            // we will have to rip out this code.
            if (ImageComponent.sprite == null)
            {
                ImageComponent.enabled = false;
            }
        }

        /// <summary>
        /// Runs every frame, but the _isLoading guard starts at most one load until OnDisable or
        /// LoadSpriteWhenActive clears it. This restarts a load that was interrupted by disabling.
        /// </summary>
        void Update()
        {
            StartSpriteLoad();
        }

        void OnDisable()
        {
            // Clearing the flag lets Update start a fresh load once the object is enabled again.
            _isLoading = false;
            Cleanup();
        }

        void OnDestroy()
        {
            Cleanup();
        }

        private void Cleanup()
        {
            // If a loading indicator exists, destroy it
            if (_hasLoadingIndicator && _spinner != null)
            {
                Destroy(_spinner);
                _spinner = null;
            }

            // If we are disconnected, make sure to enable the asset
            // NOTE: The background we are attached to will be disabled. This means the sprite will not be shown
            ImageComponent.enabled = true;
        }

        // @param[spriteName] The asset to load.  Downloads this file async if not found locally
        public void LoadSpriteWhenActive(string spriteNameOrURL, bool isURL)
        {
            _spriteNameOrURL = spriteNameOrURL;
            // Clearing the flag forces a new load even if one is running. StartSpriteLoad stops
            // the old coroutines first.
            _isLoading = false;
            _loadFromURL = isURL;

            // If we are loaded but still loading the image, we need to be able to restart loading
            if (gameObject.activeInHierarchy)
            {
                StartSpriteLoad();
            }
        }

        private void StartSpriteLoad()
        {
            if (!string.IsNullOrEmpty(_spriteNameOrURL) && !_isLoading)
            {
                _isLoading = true;

                // Stops an earlier load and its spinner coroutine, so two loads never write the
                // sprite.
                StopAllCoroutines();
                // A spinner is shown only for assets that are not already downloaded.
                if (!AssetManager.Instance.IsAssetDownloaded(_spriteNameOrURL))
                {
                    _hasLoadingIndicator = true;
                    StartCoroutine(AddLoadingIndicatorPrefab());
                }
                StartCoroutine(AsyncLoadImageSprite());
            }
        }

        private IEnumerator AsyncLoadImageSprite()
        {
            Texture2D loadedTexture = null;

            if (_loadFromURL)
            {
                if (!_cachedImages.TryGetValue(_spriteNameOrURL, out loadedTexture))
                {
                    var request = DownloadManager.Instance.DownloadAsset<Texture2D>(_spriteNameOrURL);
                    yield return StartCoroutine(request);
                    loadedTexture = request.DownloadAsset;
                    if (loadedTexture != null)
                    {
                        _cachedImages[_spriteNameOrURL] = loadedTexture;
                    }
                }
            }
            else
            {
                var assetLoadRequest = AssetManager.Instance.LoadAsset(_spriteNameOrURL);
                // A request that is already finished, such as a synchronous one, is read in the
                // same frame without yielding.
                if (!assetLoadRequest.IsFinished)
                {
                    yield return StartCoroutine(assetLoadRequest);
                }

                loadedTexture = assetLoadRequest.Asset<Texture2D>();
            }

            // On failure the Image is re-enabled even without a sprite. _isLoading stays true, so
            // Update does not retry until LoadSpriteWhenActive is called again.
            if (loadedTexture == null)
            {
                Cleanup();
                ImageFinishedLoadingCallback(false);
                yield break;
            }

            // For example, a 256x128 texture gives Rect(0, 0, 256, 128), and the pivot (0.5, 0.5)
            // puts its center at the transform.
            ImageComponent.sprite = Sprite.Create(loadedTexture,
                                                  new Rect(0, 0, loadedTexture.width, loadedTexture.height), defaultCenter);
            ImageComponent.enabled = true;

            // Destroy the loading indicator, if necessary
            if (_hasLoadingIndicator)
            {
                Destroy(_spinner);
                _spinner = null;
            }

            ImageFinishedLoadingCallback(true);
            // Tells a spinner coroutine still waiting on its prefab not to create a spinner.
            _complete = true;

            Cleanup();
            // Removing the component stops Update from reloading, and lets a later AsyncLoadSprite
            // add a fresh behaviour.
            Destroy(this);
        }

        private IEnumerator AddLoadingIndicatorPrefab()
        {
            // The image stays hidden while the spinner is shown.
            ImageComponent.enabled = false;

            // Load the spinner from memory
            var assetLoadRequest = AssetManager.Instance.LoadAsset("LoadingSpinner.prefab");
            yield return StartCoroutine(assetLoadRequest);

            // If we already have our image at this point, just stop
            if (_complete) { yield break; }

            // Get the prefab from the loaded asset
            var prefab = assetLoadRequest.Asset<GameObject>();
            if (prefab == null) { yield break; }

            // Create an instance of that prefab
            if (_spinner == null)
            {
                _spinner = Instantiate(prefab) as GameObject;
                _spinner.name = _spinnerName;
                _spinner.transform.SetParent(gameObject.transform, false);
            }
        }
    }
}
