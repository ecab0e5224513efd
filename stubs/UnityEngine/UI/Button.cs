// Stand-in for UnityEngine.UI.Button: a control whose onClick listeners run on a click.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		/// <summary>Runs onClick only when the button is active and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			onClick.Invoke();
		}
	}
}
