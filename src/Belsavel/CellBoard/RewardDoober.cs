/*
 * A tappable reward object that asks its controller to collect it. On collection it shows itself,
 * waits CollectionDelay seconds via Invoke, applies the reward, plays its sound if one is named,
 * and destroys itself.
 */
using UnityEngine;
using Belsavel.Audio;
using Belsavel.InputHandling;
using Belsavel.Rewards;

namespace Belsavel.CellBoard
{
	public class RewardDoober : MonoBehaviour, IDoober
	{
		private IReward _reward;
		private bool _highlighted;

		public DooberController Controller { get; set; }
		public float CollectionDelay { get; set; }

		public bool IsVisible
		{
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}

		public IReward Reward
		{
			get { return _reward; }
		}

		public bool IsHighlighted
		{
			get { return _highlighted; }
		}

		public void Init(IReward reward)
		{
			_reward = reward;
		}

		public void OnCollect()
		{
			IsVisible = true;
			// Invoke finds ApplyReward by its name, so this string must match the method name.
			Invoke("ApplyReward", CollectionDelay);
		}

		public void Clear()
		{
			Destroy(gameObject);
		}

		public void Highlight(bool highlight)
		{
			// Only records the flag; no visual change happens here.
			_highlighted = highlight;
		}

		private void ApplyReward()
		{
			_reward.Apply();
			if (!string.IsNullOrEmpty(_reward.InteractiveSoundName))
			{
				AudioController.Instance.PlaySFX(_reward.InteractiveSoundName);
			}
			Destroy(gameObject);
		}

		private void OnObjectTapEnded(TappableObject tappableObject)
		{
			if (Controller != null)
			{
				Controller.Collect(this);
			}
		}
	}
}
