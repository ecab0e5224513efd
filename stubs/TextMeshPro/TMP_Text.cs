// Stand-in for TMPro text components (TMP_Text, TextMeshPro, TextMeshProUGUI): they hold their text; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
	public enum FontStyles
	{
		Normal = 0
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		string mText = string.Empty;

		public virtual string text
		{
			get { return mText; }
			set { mText = value; }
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
