/*
 * Fills the quest-completed dialog from a config built by its controller. It swaps between a
 * reward panel and a no-reward panel, shows the level badge and cross-promo icon only when their
 * data is present, and always writes the description. Unlike the quest cell, nothing is reset
 * first, so the image keeps whatever state the prefab or an earlier Configure left it in.
 */
using UnityEngine;
using Belsavel.UI;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.Game.UI
{
	public class QuestCompleteViewConfig
	{
		public QuestCompleteViewController 			controller;
		public Quests.Quest							quest;
		public string								questLevelId;
		public string								rewardQuantity;
		public string								questDescription;
		public string								crossPromoIconURL;
	}
	
	public class QuestCompleteView : MonoBehaviour, IConfigurable<QuestCompleteViewConfig>
	{
		[SerializeField]
		private FontController 				    _rewardAmount;
		[SerializeField]
		private GameObject						_rewardView;
		[SerializeField]
		private GameObject						_noRewardView;
		[SerializeField]
		private FontController				    _levelNumber;
		[SerializeField]
		private FontController 				    _description;
		[SerializeField]
		private GameObject					    _levelBadge;
		[SerializeField]
		private UnityEngine.UI.Image					    _crossPromoImage;
		
		public void Configure(QuestCompleteViewConfig config)
		{
			// An empty reward quantity, which the controller produces when the quest has no favor
			// points, selects the no-reward panel.
			if (string.IsNullOrEmpty(config.rewardQuantity))
			{
				_rewardView.SetActive(false);
				_noRewardView.SetActive(true);
			}
			else
			{
				_noRewardView.SetActive(false);
				_rewardView.SetActive(true);
				_rewardAmount.text = config.rewardQuantity;
			}
			
			if(_levelNumber != null && !string.IsNullOrEmpty(config.questLevelId))
			{
				_levelBadge.SetActive(true);
				_levelNumber.text = config.questLevelId;
			}
			else if (_levelBadge != null)
			{
				_levelBadge.SetActive(false);
			}
			
			if (_crossPromoImage != null && !string.IsNullOrEmpty(config.crossPromoIconURL))
			{
				_crossPromoImage.gameObject.SetActive(true);
				_crossPromoImage.AsyncLoadSpriteFromURL(config.crossPromoIconURL);
			}
			
			_description.text = config.questDescription;
		}
	}
}
