/*
 * Fills the quest intro dialog with a title, a description and, when a URL is given, an image
 * loaded asynchronously from that URL.
 */
using UnityEngine;
using Belsavel.UI;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.Game.UI
{
	public class QuestIntroViewConfig
	{
		public string							title;
		public string 							description;
		public string 							imageURL;
		public QuestIntroViewController 		controller;
	}
	
	public class QuestIntroView : MonoBehaviour, IConfigurable<QuestIntroViewConfig>
	{
		[SerializeField]
		UnityEngine.UI.Image		_image;
		[SerializeField]
		private FontController     _questTitleLabel;
		[SerializeField]
		private FontController     _questDescriptionLabel;

		public void Configure(QuestIntroViewConfig config)
		{
			// Only null skips the load; the controller sets imageURL only for cross-promo quests.
			if (config.imageURL != null)
			{
				_image.AsyncLoadSpriteFromURL(config.imageURL);
			}
			_questTitleLabel.text = config.title;
			_questDescriptionLabel.text = config.description;
		}
	}
}
