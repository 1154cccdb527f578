using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Belsavel.Core;
using Belsavel.UI;
using Belsavel.Levels;

namespace Belsavel.Game.UI
{
	/// <summary>
	/// Win dialog with score, star animation and replay options.
	/// </summary>
	public class LevelWinView : MonoBehaviour, IConfigurable<LevelCompletionViewController>
	{
		private const float _characterAnimationDelay = 1f;

		[SerializeField]
		private FontController _levelNumberText;

		[SerializeField]
		private FontController _scoreText;

		[SerializeField]
		private Image[] _starImages;

		[SerializeField]
		private GameObject _animationPlaceholder;

		[SerializeField]
		private GameObject _replayKitObject;

		private LevelCompletionViewController _controller;

		public LevelsLeaderboardView leaderboardView;

		public void Configure(LevelCompletionViewController inputController)
		{
			_controller = inputController;

			// Appends to the authored label text, so it relies on one Configure per instance.
			_levelNumberText.text = _levelNumberText.text + " " + _controller.GetLevelNumber();

			_scoreText.text = _controller.GetScoreText ();

			_controller.StopRecordingIfNeeded ();
			if (_controller.ShouldShowReplayKitButton())
				_replayKitObject.SetActive (true);
			else
				_replayKitObject.SetActive (false);
		}

		public void UpdateScore()
		{
			StartCoroutine (_controller.UpdateScore (_scoreText));
		}

		public IEnumerator PlayCharacterAnimation()
		{
			yield return new WaitForSeconds (_characterAnimationDelay);

			// The placeholder may already be destroyed once the delay ends.
			if (_animationPlaceholder == null) 
			{
				yield break;
			}

			// default scale
			float scale = 0.7f;

			if (DeviceUtils.IsGamePortraitOrientation()) 
			{
				// When in portrait mode, we want the particle to take the same amount of space as it would in landscape mode.
                float scaleY = _animationPlaceholder.transform.AsRectTransform().rect.height / 1136f;
				// The 1136 reference height maps to 2.4. A 568-high placeholder gives 0.5 × 2.4 =
				// 1.2, against 0.7 in landscape.
				scale = scaleY * 2.4f;
			}

			// Read before the asynchronous load so the callback uses the count as it was at this
			// moment.
			int stars = _controller.GetStarsCompleted();
			
			PrefabLoader.InstantiateOnObject(_animationPlaceholder, _controller.levelCompleteAnimationPrefabName, delegate(GameObject loadedObject) { 
			
                PostGameWin behaviour = loadedObject.GetComponent<PostGameWin>();

                // Fitting the particle system to the screen :
                loadedObject.transform.localScale = Vector3.Scale(loadedObject.transform.localScale, new Vector3(scale, scale, 1));

                //  The logic here is that for example:
                //      - Landscape mode : the particle is at the center of the screen, at position : Vector2(576, 320) which we consider "normal".
                //      - Portrait mode : the particle is at position : Vector2(320, 320). It represents exactly the same space than in Landscape mode, because it's at about half the height of the screen.
                //  That means we aty twice to hieght than in Landscape mode.
                loadedObject.transform.localPosition = Vector3.Scale(loadedObject.transform.localPosition, new Vector3(1, scale, 1));
				
                if (behaviour != null)
                {
                    behaviour.SetupStars(stars, loadedObject);
                }
            });
		}

		public void SortCharacterAnimationBehindUI()
		{
			if (_animationPlaceholder != null)
			{
				//puzzle number, level text, score, next button, and the star image for this level all use this sorting layer
				_animationPlaceholder.SetSortingLayerInChildren ("BoardUI");
			}
		}

		public void OnNextClick()
		{
			// Hidden first so the animation does not stay on screen during the transition.
			_animationPlaceholder.SetActive(false);
			_controller.ExitToMap (true);
		}

		public void OnClickReplayKit()
		{
			_controller.ShowReplayPreview ();
		}

		public void OnClickReplay()
		{
			_animationPlaceholder.SetActive(false);
			_controller.ReplayLevel (true);
		}
	}
}
