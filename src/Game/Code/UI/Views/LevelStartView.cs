/*
 * Fills in the pre-level dialog and routes its input to LevelStartViewController. Configure must
 * run before Start, because Start uses the stored controller to build the boost views. Configure
 * writes the level id, description, icon, stars and recording state. The toggle and start buttons
 * either record, play the level or open the out-of-energy dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using Belsavel.Core;
using Belsavel.UI;
using Belsavel.Levels;

namespace Belsavel.Game.UI
{
	public class LevelStartView : UnityEngine.MonoBehaviour, IConfigurable<LevelStartViewController>
	{	
		[SerializeField]
		private GameObject boostsHolder;

		[SerializeField]
		private FontController _headerText;
			
		[SerializeField]
		private FontController _levelDescriptionText;

		[SerializeField]
		private Image _levelIconImage;
		
		[SerializeField]
		private Image[] _starImages;

		[SerializeField]
		private Toggle _replayToggle;

		[SerializeField]
		private GameObject _replayParentObject;

		private LevelStartViewController _controller;

		public LevelsLeaderboardView leaderboardView;

		void Start () 
		{
			_controller.SetupBoosts(boostsHolder);
		}

		public void Configure(LevelStartViewController inputController)
		{
			_controller = inputController;

			// Appends the level id to whatever header text the prefab already holds.
			_headerText.text = _headerText.text + " " + _controller.levelDataMessage.levelData.levelId;
			
			_levelDescriptionText.text = _controller.GetLevelDescriptionText();
				
			LoadLevelIconImage(_controller.levelDataMessage.appLevel.goal.levelType);

			int starsToSet = _controller.GetNumberOfStars();

			// Images past the star count are disabled, e.g. 2 stars with 3 images hides only the
			// third; none are re-enabled here.
			foreach (Image star in _starImages) 
			{				
				if (starsToSet <= 0) 
				{
					star.enabled = false;
				}

				starsToSet--;
			}

			_replayToggle.SetIsOn (_controller.IsRecording ());

			if (_controller.IsReplayKitAvailable ()) {
				_replayParentObject.SetActive (true);
			} else {
				_replayParentObject.SetActive (false);
			}
		}

		private void LoadLevelIconImage(LevelType levelType)
		{
			// Any level type other than the three below keeps the penguin avatar.
			string imageName = "dialog_avatar_penguin.png";

			if (levelType == LevelType.Boss)
			{
				imageName = "dialog_avatar_yeti.png";
			} 
			else if (levelType == LevelType.Drop)
			{
				imageName = "dialog_avatar_walrus.png";
			} 
			else if (levelType == LevelType.Glass)
			{
				imageName = "dialog_avatar_cat.png";
			}

			// Loads only when the wanted image differs from the current sprite's name.
			if(imageName != _levelIconImage.sprite.name)
			{
				_levelIconImage.AsyncLoadSprite(imageName);
			}
		}

		public void ReplayToggled(bool enable)
		{			
			if (enable) {
				_controller.StartRecording ();
			} else {
				_controller.StopAndDiscardRecording ();
			}
		}
		
		public void LevelStartButtonPressed()
		{
			// With too little energy the start button opens the energy store instead.
			if (_controller.CanPlayLevel()) {
				_controller.PlayLevel ();
			}
			else {
				_controller.ShowOutOfEnergyDialog ();
			}
		}
	}
}
