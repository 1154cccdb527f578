/*
 * Fills in the level-lost dialog and animates a heart loss. Configure writes the level number,
 * loads the character image, sets the life toggles from the current energy and shows or hides the
 * replay button. OnEnable plays the heart-loss animation on the toggle at the current energy index
 * after a short delay. The three buttons forward to the controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Belsavel.Core;
using Belsavel.UI;
using Belsavel.Energy;
using Belsavel.Levels;

namespace Belsavel.Game.UI
{
	public class LevelLoseView : MonoBehaviour, IConfigurable<LevelCompletionViewController>
	{
		[SerializeField]
		private FontController _levelNumberText;

		[SerializeField]
		private Image _character;

		[SerializeField]
		private List<Toggle> _lives;

		[SerializeField]
		private GameObject _replayKitObject;

		private LevelCompletionViewController _controller;

		public LevelsLeaderboardView leaderboardView;


		public void Configure(LevelCompletionViewController inputController)
		{
			_controller = inputController;

            _levelNumberText.text = _levelNumberText.text + " " + _controller.GetLevelNumber();

            _character.AsyncLoadSprite(_controller.GetLevelCharacterImage());

			int energy = EnergyManager.Instance.Energy ();

			if (EnergyManager.Instance.IsInfiniteEnergyActive()) 
			{
				// With infinite energy every life is shown as full by using the maximum.
				energy = EnergyManager.Instance.MaxEnergy();
			}
				
			for(int i = 0; i < _lives.Count; ++i)
			{
				// A toggle is on when its index is at most the energy, e.g. energy 2 turns on
				// indexes 0, 1 and 2.
				_lives[i].isOn = i <= energy;
			}

			_controller.StopRecordingIfNeeded ();
			if (_controller.ShouldShowReplayKitButton())
				_replayKitObject.SetActive (true);
			else
				_replayKitObject.SetActive (false);
		}

		private void OnEnable()
		{
			int energy = EnergyManager.Instance.Energy ();

			// Skipped with infinite energy and when the energy index has no matching toggle, e.g.
			// energy 2 with five toggles animates _lives[2].
			if (!EnergyManager.Instance.IsInfiniteEnergyActive() && energy < _lives.Count) 
			{
				LoseHeart (_lives [energy]);
			}
		}

		private void LoseHeart(Toggle lifeToggle)
		{
			StartCoroutine (LoseHeartCoroutine (lifeToggle));
		}

		private IEnumerator LoseHeartCoroutine(Toggle lifeToggle)
		{
			yield return new WaitForSeconds (0.5f);

			// Passing true includes inactive children, and the first Animator found gets the
			// trigger.
			Animator heartAnimator = lifeToggle.GetComponentsInChildren<Animator> (true) [0];
			heartAnimator.SetTrigger ("LoseHeart");
		}

		public void OnClickReplayKit()
		{
			_controller.ShowReplayPreview ();
		}

		public void GiveUpButtonPressed()
		{
			_controller.ExitToMap (false);
		}

		public void ReplayButtonPressed()
		{
			_controller.ReplayLevel (false);
		}
	}
}
