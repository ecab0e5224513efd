using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// One side of a dialogue: the speaker's portrait, name and line. A new speaker's portrait slides
/// in from its own side of the screen to where it rests in the layout.
/// </summary>
public class PersonTalkPrefab : MonoBehaviour
{
    public WebSprite personIcon;
    public TextMeshProUGUI nameTxt;
    public TextMeshProUGUI dialogueTxt;

    [Tooltip("How far toward its own side the portrait starts before sliding in")]
    public float slideDistance = 400f;
    public float slideTime = 0.3f;

    private Vector3 portraitPosition;
    private bool vectorsCached = false;

    /// <summary>
    /// Records, once, where the portrait rests; this must happen before any slide moves it.
    /// </summary>
    public void TryCacheVectors()
    {
        if (vectorsCached)
        {
            return;
        }

        portraitPosition = personIcon.transform.localPosition;
        vectorsCached = true;
    }

    /// <summary>
    /// Shows the line; with showPortrait the portrait slides in from the given side, otherwise it
    /// stays where it is.
    /// </summary>
    public void Show(IDialogueLine line, bool showPortrait, PresentationDirection side)
    {
        TryCacheVectors();
        gameObject.SetActive(true);

        nameTxt.text = line.Speaker;
        dialogueTxt.text = line.Text;
        personIcon.ImageRef = line.GetOffsetSpeakerImageRef(side);

        if (showPortrait)
        {
            float offset = side == PresentationDirection.Left ? -slideDistance : slideDistance;
            Transform portrait = personIcon.transform;
            portrait.DOKill();
            portrait.localPosition = portraitPosition + new Vector3(offset, 0, 0);
            portrait.DOLocalMove(portraitPosition, slideTime).SetEase(Ease.OutQuad);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
