/*
 * Creates and shows one or more FlyingUIObject popups that move between two points. The points are
 * given either as local positions or as transforms. For transforms, they are converted into the
 * popup's local space when the first popup is created and then reused for every later copy. Each
 * copy is delayed by the delay times its index, and the completion callback fires once, when the
 * copy with the last index finishes.
 */
using System;
using UnityEngine;

using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.UI
{
	public class FlyingUIObjectViewController
	{
		// Required
		string _prefabName;
		string _imageUrl;
		int _count;

		/// <summary>
		/// Both are null when the controller is built from transforms; FindRelatitvePositions fills
		/// them on first use.
		/// </summary>
		Vector3? _startPosition;
		Vector3? _targetPosition;

		Transform _startTransform;
		Transform _targetTransform;

		float _duration;
		float _delay;

		Action _completionCallback;

		public FlyingUIObjectViewController(string prefabName, string imageUrl, Vector3 startPosition, Vector3 targetPosition, float duration, int count = 1, float delay = 0.0f, Action completionCallback = null)
		{
			_prefabName = prefabName;
			_imageUrl = imageUrl;
			_startPosition = startPosition;
			_targetPosition = targetPosition;
			_duration = duration;
			_count = count;
			_delay = delay;
			_completionCallback = completionCallback;
		}

		public FlyingUIObjectViewController(string prefabName, string imageUrl, Transform startTransform, Transform targetTransform, float duration, int count = 1, float delay = 0.0f, Action completionCallback = null)
		{
			_prefabName = prefabName;
			_imageUrl = imageUrl;
			_startTransform = startTransform;
			_targetTransform = targetTransform;
			_duration = duration;
			_count = count;
			_delay = delay;
			_completionCallback = completionCallback;
		}

		public static void Present(FlyingUIObjectViewController controller)
		{
			controller.ShowView();
		}

		// Popup which uses Screen position is not supported!!

		public void ShowView()
		{
			for (int i = 0; i < _count; ++i) {
				int index = i;
				ViewManagerRegistry.MainViewManager.Create<Popup>(_prefabName, (popup) => {
					var flyingUIObject = popup.GetRequiredComponent<FlyingUIObject>();

					// Lazy initialization of world position
					if (!_startPosition.HasValue || !_targetPosition.HasValue) {
						FindRelatitvePositions(flyingUIObject, _startTransform, _targetTransform, ref _startPosition, ref _targetPosition);
					}

					// With count 1 the delay is used as given. With count 3 and delay 0.2, the
					// copies wait 0, 0.2 and 0.4 seconds, so copy 0 starts at once.
					flyingUIObject.Configure(new FlyingUIObjectConfig {
						startPosition = _startPosition.Value,
						targetPosition = _targetPosition.Value,
						duration = _duration,
						delay = (_count == 1) ? _delay : _delay*index,
						imageUrl = _imageUrl,
						completionCallback = OnAnimationComplete,
						index = index
					});

					popup.Show();
				});
			}
		}

		private void OnAnimationComplete(int index)
		{
			// Only the copy with index _count - 1 triggers the outer callback, which takes no
			// argument.
			if (_completionCallback != null && index == _count - 1) {
				_completionCallback();
			}
		}

		private void FindRelatitvePositions(FlyingUIObject flyingObject, Transform a, Transform b, ref Vector3? aPos, ref Vector3? bPos)
		{
			// UI objects can be located at very small scale, losing conversion accuracy. To avoid this, set the
			// universe scale while converting position.
			var originalScale = flyingObject.transform.localScale;
			flyingObject.transform.localScale = Vector3.one;

			// A point that already has a value is kept; only a missing one is converted from its
			// transform's world position.
			if (!aPos.HasValue) {
				aPos = flyingObject.transform.InverseTransformPoint(a.position);
			}

			if (!bPos.HasValue) {
				bPos = flyingObject.transform.InverseTransformPoint(b.position);
			}

			flyingObject.transform.localScale = originalScale;
		}
	}
}
