/*
 * Loads the pressed and disabled textures named by LoadButtonSpritesWhenActive through
 * AssetManager, turns them into sprites, assigns them as the sibling Button's sprite state, then
 * removes itself. The load starts at once if the component is active, otherwise from the first
 * Update after activation. _isLoading keeps Update from restarting the coroutine every frame, and
 * OnDisable clears it so the load starts afresh after the component is disabled and enabled again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.Core
{
    /// <summary>
    /// Button is required because the loaded sprites are written into its spriteState.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonSpriteStateLoadingBehaviour : MonoBehaviour
    {
        private string _buttonPressedSpriteName;
        private string _buttonDisabledSpriteName;

        private bool _isLoading;
        private Button _buttonComponent;

        /// <summary>
        /// Normalized pivot passed to Sprite.Create; (0.5, 0.5) puts the pivot at the sprite's
        /// centre.
        /// </summary>
        private Vector2 defaultCenter = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Looks up the Button on first use and caches it for later calls.
        /// </summary>
        private Button ButtonComponent
        {
            get
            {
                if (_buttonComponent == null)
                {
                    _buttonComponent = GetComponent<Button>();
                }
                return _buttonComponent;
            }
        }

        /// <summary>
        /// Runs every frame while enabled; the guards in StartSpriteLoad turn every call after the
        /// first into a no-op until _isLoading is cleared.
        /// </summary>
        private void Update()
        {
            StartSpriteLoad();
        }

        private void OnDisable()
        {
            _isLoading = false;
        }

        /// <summary>
        /// Stores the names and clears _isLoading so a new load can begin even while one is
        /// running; StartSpriteLoad then stops the old coroutine. When the component is inactive,
        /// Update starts the load after activation.
        /// </summary>
        public void LoadButtonSpritesWhenActive(string pressedSpriteName, string disabledSpriteName)
        {
            _buttonPressedSpriteName = pressedSpriteName;
            _buttonDisabledSpriteName = disabledSpriteName;
            _isLoading = false;

            if (isActiveAndEnabled)
            {
                StartSpriteLoad();
            }
        }

        private void StartSpriteLoad()
        {
            // With neither name set nothing is loaded and the component stays in place.
            if (string.IsNullOrEmpty(_buttonPressedSpriteName) && string.IsNullOrEmpty(_buttonDisabledSpriteName))
            {
                return;
            }
            if (_isLoading)
            {
                return;
            }
            _isLoading = true;
            // Stops a coroutine started for earlier names so only the latest pair is applied.
            StopAllCoroutines();
            StartCoroutine(AsyncLoadSprites());
        }

        private IEnumerator AsyncLoadSprites()
        {
            Sprite pressedSprite = null;
            Sprite disabledSprite = null;
            if (!string.IsNullOrEmpty(_buttonPressedSpriteName))
            {
                AssetLoadRequest assetLoadRequest = AssetManager.Instance.LoadAsset(_buttonPressedSpriteName);
                if (!assetLoadRequest.IsFinished)
                {
                    yield return StartCoroutine(assetLoadRequest);
                }
                Texture2D loadedTexture = assetLoadRequest.Asset<Texture2D>();
                // A missing texture ends the coroutine without assigning sprites or destroying the
                // component; _isLoading stays true, so Update does not retry unless the component
                // is re-enabled or new names are given.
                if (loadedTexture == null)
                {
                    yield break;
                }
                // The rect covers the whole texture, e.g. a 128x64 texture gives Rect(0, 0, 128,
                // 64).
                pressedSprite = Sprite.Create(
                    loadedTexture,
                    new Rect(0f, 0f, loadedTexture.width, loadedTexture.height),
                    defaultCenter);
            }

            if (!string.IsNullOrEmpty(_buttonDisabledSpriteName))
            {
                AssetLoadRequest assetLoadRequest = AssetManager.Instance.LoadAsset(_buttonDisabledSpriteName);
                if (!assetLoadRequest.IsFinished)
                {
                    yield return StartCoroutine(assetLoadRequest);
                }
                Texture2D loadedTexture = assetLoadRequest.Asset<Texture2D>();
                if (loadedTexture == null)
                {
                    yield break;
                }
                disabledSprite = Sprite.Create(
                    loadedTexture,
                    new Rect(0f, 0f, loadedTexture.width, loadedTexture.height),
                    defaultCenter);
            }

            // When only one name was set, the other slot is null in the new SpriteState, replacing
            // whatever sprite the button had there.
            if (pressedSprite != null || disabledSprite != null)
            {
                SpriteState state = new SpriteState { pressedSprite = pressedSprite, disabledSprite = disabledSprite };
                ButtonComponent.spriteState = state;
            }
            // Removing the component after a successful pass means each instance applies sprites
            // once.
            Destroy(this);
        }
    }
}
