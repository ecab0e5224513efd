// Stand-in for UnityEngine.UI.Slider: a control holding a value between 0 and 1.
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		float mValue;

		public float value
		{
			get { return mValue; }
			set { mValue = Mathf.Clamp01(value); }
		}
	}
}
