/*
 * Fills a generic list row from optional arguments. Each of the image, text, button and badge is
 * touched only when its reference is assigned. The image is hidden when no ImageRef is given.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ListItemPrefab : MonoBehaviour
{
    public WebSprite image;
    public Button button;
    public TextMeshProUGUI txt;
    public NotificationIcon badgeCount;

    public void Set(ImageRef imgRef = null, string str = "", System.Action onClickAction = null, int count = 0)
    {
        if (image != null)
        {
            if (imgRef != null)
            {
                image.gameObject.SetActive(true);
                image.ImageRef = imgRef;
            }
            else
            {
                image.gameObject.SetActive(false);
            }
        }

        if (txt != null)
        {
            txt.text = str;
        }

        if (button != null && onClickAction != null)
        {
            // Clearing listeners before adding lets a reused row swap its handler instead of
            // running old and new ones together; passing a null action leaves the previous handler
            // in place.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                onClickAction();
            });
        }

        if (badgeCount != null)
        {
            // The default count of 0 is passed through as-is, so the badge's own zero handling
            // applies.
            badgeCount.SetCount(count);
        }
    }
}
