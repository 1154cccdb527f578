/*
 * Moves a popup image from a start local position to a target local position and then hides the
 * popup. Configure sets both points on a TweenRectTranslationPoints, sets the tween duration,
 * starts loading the optional sprite and makes the object invisible. When the popup's show begins,
 * a coroutine waits the configured delay, makes the object visible and plays the tween once. When
 * the tween finishes, the stored callback receives this object's index and the Popup is hidden.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.UI
{
	/// <summary>
	/// Settings for one flying object. Its index is passed back to completionCallback when that
	/// object's flight ends.
	/// </summary>
	public class FlyingUIObjectConfig
	{
		public int index; 
		public Vector3 startPosition;
		public Vector3 targetPosition;
		public float duration;
		public float delay;
		public string imageUrl;
		public Action<int> completionCallback;
	}

	[RequireComponent(typeof(Popup))]
	[RequireComponent(typeof(Image))]
	public class FlyingUIObject : MonoBehaviour, IConfigurable<FlyingUIObjectConfig>, IViewEventSubscriber, IViewShowBeginSubscriber
	{
		TweenController _tweenController;
		TweenRectTranslationPoints _tweenRectTranslationPoints;
		CanvasGroup _canvasGroup;
		Image _image;
		Action<int> _completionCallback;
		float _delay;
		int _index;

		private void Awake()
		{
			_tweenController = gameObject.GetOrAddComponent<TweenController>();
			_tweenRectTranslationPoints = gameObject.GetOrAddComponent<TweenRectTranslationPoints>();
			_canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
			_image = GetComponent<Image>();

			var showHideHelper = gameObject.GetOrAddComponent<ViewShowHideHelper>();
			showHideHelper.Subscribe(this);
		}

		private void OnDestroy()
		{
			var showHideHelper = GetComponent<ViewShowHideHelper>();
			showHideHelper.Unsubscribe(this);
		}

		public void Configure(FlyingUIObjectConfig config)
		{
			transform.localPosition = config.startPosition;
			_tweenRectTranslationPoints.StartLocalPosition = config.startPosition;
			_tweenRectTranslationPoints.TargetLocalPosition = config.targetPosition;
			_tweenController.DurationInSeconds = config.duration;

			if (!string.IsNullOrEmpty(config.imageUrl)) {
				_image.AsyncLoadSprite(config.imageUrl);
			}

			_index = config.index;
			_delay = config.delay;
			_completionCallback = config.completionCallback;
			// Alpha stays at 0 until the delay has passed, so a delayed copy is not seen waiting
			// at its start point.
			_canvasGroup.alpha = 0;
		}

		// Called after the entire Popup's show begin is finished
		public void OnViewShowBegin(GameObject view)
		{
			StartCoroutine( PlayAfterDelay(_delay));
		}

		public IEnumerator PlayAfterDelay(float delay)
		{
			yield return new WaitForSeconds(delay);
			_canvasGroup.alpha = 1;
			_tweenController.PlayOneShot(OnAnimationComplete);
		}

		private void OnAnimationComplete()
		{
			if (_completionCallback != null) {
				_completionCallback(_index);
			}

			GetComponent<Popup>().Hide();
		}
	}
}
