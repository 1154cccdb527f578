/*
 * Counts down a controller's remaining time and shows it as a fill amount and short time text.
 * Configure records an end time from the current TimeLeft and applies the optional scale and
 * pivot. Each frame, Update writes the rounded-up seconds left back to the controller and redraws;
 * it calls Complete once, when the value reaches 0.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
	public class ProgressBarView : MonoBehaviour, IConfigurable<ProgressBarViewController>
	{
		[SerializeField]
		private Image _fillImage;
		[SerializeField]
		private Text _timeLeftText;

		private ProgressBarViewController _controller;
		private float _endTime;
		private bool _completed;

		public void Configure(ProgressBarViewController controller)
		{
			_controller = controller;
			_endTime = Time.time + controller.TimeLeft;
			_completed = false;

			if (controller.Scale.HasValue)
			{
				transform.localScale = controller.Scale.Value;
			}

			RectTransform rectTransform = transform as RectTransform;
			if (controller.Pivot.HasValue && rectTransform != null)
			{
				rectTransform.pivot = controller.Pivot.Value;
			}

			UpdateProgress();
		}

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		void Update()
		{
			if (_controller == null || _completed)
			{
				return;
			}

			// Rounding up shows 0.2 s left as 1, so TimeLeft reaches 0 and Complete fires only
			// once the end time has passed.
			_controller.TimeLeft = (long)Mathf.Max(0.0f, Mathf.Ceil(_endTime - Time.time));
			UpdateProgress();

			if (_controller.TimeLeft <= 0)
			{
				_completed = true;
				_controller.Complete();
			}
		}

		private void UpdateProgress()
		{
			// A total time of 0 or less shows a full bar instead of calling GetProgress.
			float progress = _controller.TotalTime > 0 ? Mathf.Clamp01(_controller.GetProgress()) : 1.0f;

			if (_fillImage != null)
			{
				_fillImage.fillAmount = progress;
			}

			if (_timeLeftText != null)
			{
				_timeLeftText.text = TimeUtils.FormatShortTimeString((int)_controller.TimeLeft);
			}
		}
	}
}
