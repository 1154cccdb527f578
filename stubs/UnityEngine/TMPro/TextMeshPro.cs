// Stand-in for TextMesh Pro's text components, which hold their text.
using UnityEngine;

namespace TMPro
{
	public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
	{
		[SerializeField] string _text = "";

		public virtual string text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}

		public float fontSize { get; set; } = 36f;

		public void SetText(string text)
		{
			this.text = text;
		}
	}

	public class TextMeshPro : TMP_Text
	{
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
