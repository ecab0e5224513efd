/*
 * Shows a player avatar's short name and icon on optional UI parts, redrawing whenever the avatar
 * property is assigned, and marks the avatar available or unavailable by tinting the portrait and
 * toggling the button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AvatarDisplay : MonoBehaviour
{
    public TextMeshProUGUI name;
    public WebSprite portrait;
    public Button button;

    private PlayerAvatar _avatar;

    public PlayerAvatar avatar {
        get {
            return _avatar;
        }
        // Any assignment, even of the same avatar, redraws through UpdateUI.
        set {
            _avatar = value;
            UpdateUI();
        }
    }


    public void Unavailable()
    {
        if (portrait)
        {
            portrait.ImageCom.color = Color.grey;
        }
        if (button)
        {
            button.interactable = false;
        }
    }

    public void Available()
    {
        if (portrait)
        {
            portrait.ImageCom.color = Color.white;
        }
        if (button)
        {
            button.interactable = true;
        }
    }

    public void UpdateUI()
    {
        // With no avatar only the portrait is cleared; the name text keeps whatever it showed
        // before.
        if (avatar == null)
        {
            if (portrait != null)
            {
                portrait.ImageRef = null;
            }
            return;
        }

        // A null icon leaves the portrait showing its previous image.
        if (portrait != null && avatar.icon != null)
        {
            portrait.ImageRef = avatar.icon;
        }

        if (name != null)
        {
            name.text = avatar.shortName;
        }
    }
}
