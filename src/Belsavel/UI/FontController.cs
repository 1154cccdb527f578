/*
 * Wraps a UI Text on the same object, and also runs in the editor. The text property falls back to
 * a cached string until a Text is found. DowngradeFont swaps in the fallback font.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.UI
{
	[ExecuteInEditMode]
	public class FontController : MonoBehaviour
	{
		[SerializeField]
		private Text _textComponent;
		[SerializeField]
		private Font _downgradeFont;

		private string _text = "";

		public string text
		{
			get
			{
				LinkComponents();
				return _textComponent != null ? _textComponent.text : _text;
			}
			set
			{
				// Null is stored as an empty string, so the getter never returns null without a
				// Text.
				_text = value ?? "";
				LinkComponents();
				if( _textComponent != null )
				{
					_textComponent.text = _text;
				}
			}
		}

		void Awake()
		{
			LinkComponents();
		}

		public void LinkComponents()
		{
			if( _textComponent == null )
			{
				_textComponent = GetComponent<Text>();
			}
		}

		public void DowngradeFont()
		{
			LinkComponents();
			if( _textComponent == null )
			{
				return;
			}

			if( _downgradeFont != null )
			{
				_textComponent.font = _downgradeFont;
			}
			// The style is reset even when no fallback font is set.
			_textComponent.fontStyle = FontStyle.Normal;
		}
	}
}
