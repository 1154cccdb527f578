/*
 * Plays a list of named images as a frame animation on a UI Image, loading each texture in list
 * order through the AssetManager on a coroutine. Initialize fills a sprite cache with one null
 * slot per name, hides the Image and starts the loader. Update works out the frame index from
 * elapsed time and the frame rate, wraps it around the list, and shows the cached sprite. If the
 * frame it reaches has not loaded yet, playback holds on that frame until its sprite appears, and
 * then the frame clock restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.Game
{
	public class PngSequence : MonoBehaviour
	{
		Vector2 _defaultCenter = new Vector2(0.5f, 0.5f);

		List<string> _imageNames;
		List<Sprite> _cachedSprites;

		int _frameRate;
		int _currentImageIndex;

		Image _image;
		bool _waitingForFrameToLoad;
		float _lastFrameTime;

		public void Initialize(int frameRate, List<string> imageNames, Image image)
		{
			_frameRate = frameRate;
			_imageNames = imageNames;
			_image = image;
			_currentImageIndex = 0;
			_lastFrameTime = Time.time;
			_waitingForFrameToLoad = true;
			_image.enabled = false;

			_cachedSprites = new List<Sprite>(_imageNames.Count);
			for (int i = 0; i < _imageNames.Count; ++i) {
				_cachedSprites.Add(null);
			}

			StartCoroutine(LoadSprites());
		}

		public void Update()
		{
			// Pause if image names have not yet been set
			if (_imageNames == null || _imageNames.Count == 0) {
				return;
			}

			// We have slipped a frame,
			if (_waitingForFrameToLoad) {
				if (_cachedSprites[_currentImageIndex] == null) {
					return;
				} else {
					LoadSpriteForCurrentFrame();
				}
			} else {
				// This counts whole frames since the last shown frame: at 12 fps, 0.25 s gives
				// floor(3.0) = 3. Any leftover fraction is dropped when the clock resets.
				int framesPassed = (int)Math.Floor((Time.time - _lastFrameTime)*_frameRate);
				// Example: index 8 plus 3 frames in a 10-image list gives 1. If framesPassed is an
				// exact multiple of the count, the index does not change and the clock is not
				// reset.
				int nextImageIndex = (_currentImageIndex + framesPassed)%_imageNames.Count;

				if (nextImageIndex != _currentImageIndex) {
					_currentImageIndex = nextImageIndex;

					if (_cachedSprites[nextImageIndex] == null) {
						_waitingForFrameToLoad = true;
					} else {
						LoadSpriteForCurrentFrame();
					}
				}
			}
		}

		private void LoadSpriteForCurrentFrame()
		{
			_image.enabled = true;
			_image.sprite = _cachedSprites[_currentImageIndex];
			_lastFrameTime = Time.time;
			_waitingForFrameToLoad = false;
		}

		IEnumerator LoadSprites()
		{
			for (var i = 0; i < _cachedSprites.Count; ++i) {
				var loadRequest = Singleton<AssetManager>.Instance.LoadAsset(_imageNames[i], downloadIfNecessary: true);
				if (!loadRequest.IsFinished) {
					yield return StartCoroutine(loadRequest);
				}

				Texture2D loadedTexture = loadRequest.Asset<Texture2D>();
				_cachedSprites[i] = Sprite.Create(loadedTexture, new Rect(0, 0, loadedTexture.width, loadedTexture.height), _defaultCenter);
			}
		}
	}
}
