// Stand-in for UnityEngine.UI.InputField: a text field holding its text; nothing is typed.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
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

		public Graphic placeholder { get; set; }

		/// <summary>Would focus the field for typing; there is no keyboard here.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
		}
	}
}
