using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;

namespace Belsavel.Core
{

/// <summary>
/// The SpriteRenderer counterpart of ImageLoadingBehaviour, with the same load, spinner and
/// self-removal flow.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteLoadingBehaviour : MonoBehaviour
{
    // Called when the image finishes loading.  True = loaded. False = not loaded due to failure
    public System.Action<bool> ImageFinishedLoadingCallback = delegate { };

    /// <summary>
    /// This cache is separate from the Image cache, so a URL loaded by both kinds of behaviour is
    /// downloaded once for each.
    /// </summary>
    private static Dictionary<string, Texture2D> _cachedImages = new Dictionary<string, Texture2D>();

    [SerializeField]
    private string _spriteNameOrURL = string.Empty;
    // NOTE: There is a strict dependency on prefab name = _spinnerName
    private string _spinnerName = "LoadingSpinner";

    private bool _hasLoadingIndicator;
    private bool _isLoading;
    private Vector2 defaultCenter = new Vector2(0.5f,0.5f);

    private SpriteRenderer _spriteRendererComponent;
    private SpriteRenderer SpriteRendererComponent
    {
        get
        {
            if (_spriteRendererComponent == null)
            {
                _spriteRendererComponent = GetComponent<SpriteRenderer>();
            }
            return _spriteRendererComponent;
        }
    }

    private GameObject _spinner;
    private bool _complete;

    private bool _loadFromURL;

    void OnEnable()
    {
        // This enabling false logic prevents the sprite from blinking on/off.
        // If there is no sprite set in the prefab, this will hide the sprite until we load the sprite.
        if (SpriteRendererComponent.sprite == null)
        {
            SpriteRendererComponent.enabled = false;
        }
    }

    /// <summary>
    /// The _isLoading guard limits this to one load until the flag is cleared by OnDisable or
    /// LoadSpriteWhenActive.
    /// </summary>
    void Update()
    {
        StartSpriteLoad();
    }

    void OnDisable()
    {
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
        // NOTE: The object this is attached to will be disabled. This means the sprite will not be shown
        SpriteRendererComponent.enabled = true;
    }

    // @param[spriteName] The asset to load.  Downloads this file async if not found locally
    public void LoadSpriteWhenActive(string spriteNameOrURL, bool isURL)
    {
        _spriteNameOrURL = spriteNameOrURL;
        // Forces a restart even while a load is running. StartSpriteLoad stops the old coroutines
        // first.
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

            // Ends the previous load and spinner coroutines, so only the newest load sets the
            // sprite.
            StopAllCoroutines();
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
            // Finished requests are read at once, without waiting a frame.
            if (!assetLoadRequest.IsFinished)
            {
                yield return StartCoroutine(assetLoadRequest);
            }

            loadedTexture = assetLoadRequest.Asset<Texture2D>();
        }
            
        // The renderer is re-enabled even without a sprite. No retry happens until
        // LoadSpriteWhenActive is called again.
        if (loadedTexture == null)
        {
            Cleanup();
            ImageFinishedLoadingCallback(false);
            yield break;
        }
            
        // The sprite spans the full texture, for example Rect(0, 0, 64, 64) for a 64x64 texture,
        // with a center pivot.
        SpriteRendererComponent.sprite = Sprite.Create(loadedTexture, new Rect(0, 0, loadedTexture.width, loadedTexture.height), defaultCenter);
        SpriteRendererComponent.enabled = true;

        // Destroy the loading indicator, if necessary
        if (_hasLoadingIndicator)
        {
            Destroy(_spinner);
            _spinner = null;
        }

        ImageFinishedLoadingCallback(true);
        _complete = true;

        Cleanup();
        // Removing the component stops Update from reloading, and a later AsyncLoadSprite adds a
        // fresh one.
        Destroy(this);
    }

    private IEnumerator AddLoadingIndicatorPrefab()
    {
        // The renderer stays hidden while the spinner is shown.
        SpriteRendererComponent.enabled = false;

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
