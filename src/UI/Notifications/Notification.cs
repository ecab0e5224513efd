/*
 * A toast view that shows the text and optional image from NotificationData. When the object is
 * selected, it calls the data's click handler and passes itself. The image reference is cleared on
 * disable, so a disabled instance holds no image.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Notifications
{
    public class Notification : MonoBehaviour, ISelectHandler, INotification
	{
		public TMPro.TMP_Text MessageLabel;

		public WebSprite Image;

		public NotificationClickedHandler ClickedCallback {get; private set;}

		public void SetData(NotificationData data)
		{
			MessageLabel.text = data.Text;
			ClickedCallback = data.NotificationClicked;

			// Without an image the image object is hidden rather than left showing an earlier one.
			if (data.Image != null)
			{
				Image.ImageRef = data.Image;
				Image.gameObject.SetActive(true);
			}
			else
			{
				Image.gameObject.SetActive(false);
			}
		}

		private void OnDisable()
		{
			Image.ImageRef = null;
		}

		public string Text 
		{
			get => MessageLabel.text;
			set => MessageLabel.text = value;
		}
	
		public void OnSelect(BaseEventData eventData)
		{
			ClickedCallback?.Invoke(this);
		}
	}
}
