// Stand-in for UnityEngine.UI.Image, RawImage and Text: UI elements holding their sprite, texture, fill and text.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		float mFillAmount = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return mFillAmount; }
			set { mFillAmount = Mathf.Clamp01(value); }
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Text : MaskableGraphic
	{
		string mText = string.Empty;

		public int fontSize { get; set; } = 14;

		public virtual string text
		{
			get { return mText; }
			set { mText = value ?? string.Empty; }
		}
	}
}
