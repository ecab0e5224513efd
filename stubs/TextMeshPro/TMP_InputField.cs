// Stand-in for TMPro.TMP_InputField: a text field holding its text; nothing is typed.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string>
		{
		}

		string mText = string.Empty;

		public string text
		{
			get { return mText; }
			set { mText = value ?? string.Empty; }
		}

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
	}
}
