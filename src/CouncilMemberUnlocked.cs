/*
 * Plays the reveal animation for a newly unlocked council member and then hides itself. Awake
 * gives the shade and halo images their own material copies and sets the collapsed starting pose.
 * init fills in the name and full-body sprite and runs a DOTween sequence. DramaticPause then
 * brightens the art, scales in the name and pulses the halo. PanelTimer waits timeToExit seconds
 * and calls Exit. SkipAnimation jumps to the final pose and starts the same timer.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CouncilMemberUnlocked : MonoBehaviour
{
    public Image shade;
    public Image councilArt;
    public Image halo;
    public Image grit;

    Material haloMat;

    public WebSprite councilSprite;
    public CanvasGroup bottomGroup;

    public RectTransform bg;
    public RectTransform topBox;
    public RectTransform bottomBox;
    public Button skipButton;
    public TextMeshProUGUI unlockText;
    public TextMeshProUGUI nameText;
    public RectTransform unlockTextTransform;
    public RectTransform nameTextTransform;

    [Range(0,1)]
    public float ClipProgress;

    public float timeToExit = 10f;

    /// <summary>
    /// Copying the materials before SetFloat keeps the shared material assets unchanged. The start
    /// pose has the background at zero width and the bottom box almost at zero size.
    /// </summary>
    void Awake()
    {
        Material unlockMat = new Material(shade.material);
        shade.material = unlockMat;
        if (halo != null)
        {
            haloMat = new Material(halo.material);
            halo.material = haloMat;
        } else
        {
            print("Halo image wasn't loaded.");
        }
      

        halo.material.SetFloat("_Intensity", 0);
        shade.material.SetFloat("_ClipAmount", 0);
        bg.localScale = new Vector3(0,1,1);
        bottomBox.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        councilArt.DOColor(Color.black, 0f);
    }

	/// <summary>
	/// A null council hides the object instead of running the reveal.
	/// </summary>
	public void init(ICouncil council)
    {
        skipButton.onClick.AddListener(SkipAnimation);
        if (council != null)
        {
            nameText.text = council.Name();
            councilSprite.ImageRef = council.FullBodyPortrait();
            halo.material.SetFloat("_Intensity", 0);
            shade.material.SetFloat("_ClipAmount", 0);
            bg.localScale = new Vector3(0, 1, 1);
            bottomBox.localScale = new Vector3(0.001f, 0.1f, .1f);
            nameTextTransform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            unlockTextTransform.localScale = Vector3.one;
            councilArt.DOColor(Color.black, 0f);
            councilArt.DOFade(0f, 0f);
            grit.DOFade(1f, 0f);
            bottomGroup.DOFade(1f, 0f);

            var theReveal = DOTween.Sequence();

            theReveal.Append(shade.material.DOFloat(1, "_ClipAmount", .75f));
            theReveal.Append(bg.DOScale(Vector3.one, .5f));
            theReveal.Join(councilArt.DOFade(1f, .5f));

            // OnComplete is attached to the whole sequence, so the pause starts once the bottom
            // box pop ends, about 1.75 seconds in (0.75 + 0.5 + 0.5).
            theReveal.Append(bottomBox.DOScale(Vector3.one, .5f).SetEase(Ease.OutBack)).OnComplete(() =>
            {
                StartCoroutine(DramaticPause(1f));
            });
        }
        else
        {
            print("Nothing to Unlock");
            this.gameObject.SetActive(false);
        }
        
	}

    /// <summary>
    /// Fades out over about one second, then restores the background scale and group alpha so a
    /// later init starts from the hidden pose. Finally it deactivates the object.
    /// </summary>
    public void Exit()
    {
        var exitTween = DOTween.Sequence();
        exitTween.Append(councilArt.DOFade(0f, .5f));
        exitTween.Join(grit.DOFade(0f, .5f));
        exitTween.Join(halo.material.DOFloat(0f, "_Intensity", .5f).SetEase(Ease.OutQuad));
        exitTween.Join(bottomGroup.DOFade(0f, .5f));
        exitTween.Append(shade.material.DOFloat(0, "_ClipAmount", .5f)).OnComplete(() =>
        {
            bg.DOScale(new Vector3(0, 1, 1), 0f);
            unlockTextTransform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            bottomGroup.alpha = 1f;
            this.gameObject.SetActive(false);
        });
    }
    IEnumerator PanelTimer()
    {
        yield return new WaitForSeconds(timeToExit);
        Exit();
    }
    IEnumerator DramaticPause(float t = 2f)
    {
        yield return new WaitForSeconds(t);
        var theReveal = DOTween.Sequence();
        theReveal.Append(councilArt.DOColor(Color.white, .25f));
        theReveal.Join(nameTextTransform.DOScale(Vector3.one, .25f));
        theReveal.Join(nameText.DOFade(1f, .25f));
        theReveal.Join(halo.material.DOFloat(1f, "_Intensity", 1.25f).SetEase(Ease.OutQuad));
        theReveal.Append(halo.material.DOFloat(0f, "_Intensity", 1f).SetEase(Ease.InQuad).OnComplete(() =>
        {
            StartCoroutine(PanelTimer());
        }));
    }

    /// <summary>
    /// The listener is removed so a second click does nothing. DOTween.CompleteAll finishes all
    /// running tweens before the final values are forced.
    /// </summary>
    public void SkipAnimation()
    {
        skipButton.onClick.RemoveListener(SkipAnimation);
        DOTween.CompleteAll();
        halo.material.SetFloat("_Intensity", 1f);
        shade.material.SetFloat("_ClipAmount", 1);
        grit.DOFade(1f, 0f);
        councilArt.DOColor(Color.white, 0f);
        bg.localScale = new Vector3(1, 1, 1);
        unlockTextTransform.localScale = Vector3.one;
        bottomBox.localScale = new Vector3(1f, 1f, 1f);
        nameTextTransform.localScale = new Vector3(1f, 1f, 1f);
		StartCoroutine(PanelTimer());
    }
}
