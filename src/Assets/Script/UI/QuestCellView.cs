/*
 * Fills one quest row in a scrollable collection from a config object and forwards taps back to
 * the slider controller that built the config. Configure stores the config, clears every widget
 * through Reset, then turns on only the parts whose data is present. Retention quests hide the
 * cross-promo button and may show a remote icon instead. The tap handlers read the stored config
 * again, so Configure must have run with a non-null config before CellTapped or
 * CrossPromoButtonTapped is called.
 */
using UnityEngine;
using Belsavel.Core;
using UnityEngine.UI;
using Belsavel.UI;

namespace Belsavel.Game.UI
{
	/// <summary>
	/// Plain data bag built by the slider controller; a null or empty string leaves the matching
	/// widget hidden after Reset.
	/// </summary>
	public class QuestCellViewConfig
	{
		public bool 							isRetentionQuest;
		public QuestsSliderViewController		controller;
		public Quests.IQuest					quest;
		public string							questDescription;
		public string							questLevelId;
		public string							rewardQuantity;
		public string							crossPromoIconURL;
	}
	
	public class QuestCellView : MonoBehaviour, IConfigurable<QuestCellViewConfig>, ICollectionViewElement
	{
		[SerializeField]
		private FontController 		   _levelNumber;
		[SerializeField]
		private FontController 		   _description;
		[SerializeField]
		private FontController 		   _quantityLabel;
		[SerializeField]
		private GameObject 			   _levelBadge;
		[SerializeField]
		private GameObject 			   _crossPromoButton;
		[SerializeField]
		private UnityEngine.UI.Image 		   _crossPromoImage;
		
		private QuestCellViewConfig _config;
		
		/// <summary>
		/// A null config is still stored, but the early return skips Reset, so the widgets keep
		/// whatever the previous Configure showed.
		/// </summary>
		public void Configure(QuestCellViewConfig config)
		{
			_config = config;
			
			if (_config == null)
			{
				return;
			}
			
			Reset();
			
			if (_crossPromoButton != null)
			{
				_crossPromoButton.SetActive(!_config.isRetentionQuest);
			}
			
			// The icon is fetched only for retention quests, the same case in which the button
			// above is hidden, so a cell never shows both the button and the image.
			if (_crossPromoImage != null && _config.isRetentionQuest && !string.IsNullOrEmpty(_config.crossPromoIconURL))
			{
				_crossPromoImage.gameObject.SetActive(true);
				_crossPromoImage.AsyncLoadSpriteFromURL(_config.crossPromoIconURL);
			}
			
			if(_levelBadge != null && _levelNumber != null && !string.IsNullOrEmpty(_config.questLevelId))
			{
				_levelBadge.SetActive(true);
				_levelNumber.text = _config.questLevelId;
			}
			
			if(_quantityLabel != null && !string.IsNullOrEmpty(_config.rewardQuantity))
			{
				_quantityLabel.text = _config.rewardQuantity;
			}
				
			if(_description != null && !string.IsNullOrEmpty(_config.questDescription))	
			{
				_description.text = _config.questDescription;
			}
		}
		
		public void Reset()
		{
			if (_crossPromoButton != null)
			{
				_crossPromoButton.SetActive(false);
			}
			
			if (_crossPromoImage != null)
			{
				_crossPromoImage.sprite = null;
				_crossPromoImage.gameObject.SetActive(false);
			}
			
			if(_levelBadge != null)
			{
				_levelNumber.text = string.Empty;
				_levelBadge.SetActive(false);
			}
			
			if(_quantityLabel != null)
			{
				_quantityLabel.text = string.Empty;
			}
				
			if(_description != null)	
			{
				_description.text = string.Empty;
			}
		}
		
		#region UI
		
		/// <summary>
		/// Set and read by the collection view through ICollectionViewElement.
		/// </summary>
		public int Index { get; set; }
		
		public void CellTapped()
		{
			int questId = 0;
			// TryParse leaves questId at 0 when questLevelId is null, empty or not a plain
			// integer, e.g. "12" gives 12 but "L12" gives 0.
			int.TryParse(_config.questLevelId, out questId);
			_config.controller.QuestCellSelected(questId);
		}
		
		public void CrossPromoButtonTapped()
		{
			_config.controller.TriggerCrossPromoAction(_config.quest);
		}
		
		#endregion
	}
}
