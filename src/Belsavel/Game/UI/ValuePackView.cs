/*
 * Fills a value pack dialog's title and description from a display notice and hides the dialog
 * when it is closed.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.DisplayNotice;

namespace Belsavel.Game.UI
{
	public class ValuePackView : MonoBehaviour, IConfigurable<DisplayNoticeMessage>
	{
		[SerializeField]
		private FontController _titleLabel;
		[SerializeField]
		private FontController _descriptionLabel;

		public void Configure(DisplayNoticeMessage notice)
		{
			// A null notice blanks both labels rather than leaving the prefab's text in place.
			_titleLabel.text = notice != null ? notice.title : string.Empty;
			_descriptionLabel.text = notice != null ? notice.text : string.Empty;
		}

		public void CloseButtonPressed()
		{
			// Needs a Dialog component on the same object; Hide is called on it.
			GetComponent<Dialog>().Hide();
		}
	}
}
