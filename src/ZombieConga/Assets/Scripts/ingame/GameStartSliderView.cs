/*
 * Fills the game-start popup from its controller: the text comes from the controller's SliderText,
 * and the character image is chosen by the level type.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;
using Belsavel.Game.UI;
using Belsavel.UI;

namespace Belsavel.Game
{
	public class GameStartSliderView : MonoBehaviour, IConfigurable<GameStartSliderViewController>
	{
		[SerializeField]
		FontController _sliderText;
		[SerializeField]
		Image _characterImage;

		public void Configure(GameStartSliderViewController controller)
		{
			_sliderText.text = controller.SliderText();
			// Level types with no case here leave the image with whatever sprite it already had.
			switch(controller.levelType)
			{
			case LevelType.Recipe:
				_characterImage.AsyncLoadSprite("dialog_avatar_penguin.png");
				break;
			case LevelType.Boss:
				_characterImage.AsyncLoadSprite("dialog_avatar_yeti.png");
				break;
			case LevelType.Glass:
				_characterImage.AsyncLoadSprite("dialog_avatar_cat.png");
				break;
			case LevelType.Drop:
				_characterImage.AsyncLoadSprite("dialog_avatar_walrus.png");
				break;
			}
		}
	}
}
