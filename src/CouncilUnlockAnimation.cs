/*
 * Plays a staged council reveal on a panel's UI using DOTween, particles and a particle attractor.
 * The owning panel calls ChangeToLockState to hide the stat groups, StartUnlockAnimation to play
 * the reveal, and ChangeToNormalStat to return every element to its pre-reveal layout. The reveal
 * is kept in unlockSequence so that the reset can kill it. The stat rows slide between statAnchor
 * and statEndAnchor, and a coroutine ramps the attractor while the comic bar animates.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class for the animating some of the council panel. Requires the parent to set it
/// </summary>
public class CouncilUnlockAnimation : MonoBehaviour
{
    public GameObject powerGroup;
    public GameObject statusGroup;
    public GameObject healthGroup;
    public RectTransform levelUpRect;
    public RectTransform statsGroup;
    public RectTransform[] statRects;
    public RectTransform statAnchor;
    public RectTransform statEndAnchor;

    public CanvasGroup backBtn;
    public CanvasGroup unlockBtn;

    public ParticleSystem comicFloatingParticle;
    public ParticleSystem droppingFlowerParticle;
    public ParticleAttractor attractor;

    /// <summary>
    /// Attractor strength at the start and at the end of the ramp; ChangeToNormalStat puts
    /// attractionBegin back.
    /// </summary>
    public int attractionBegin;
    public int attractionEnd;
    public AnimationCurve attractorCurve;

    public Transform comicIcon;
    public ProgressItem comicBar;
    public BottomContainerAnimation comicAnimation;
    public BottomContainerAnimation bottomAnimation;
    public BottomContainerAnimation topAnimation;

    public RectTransform bodyWrapRect;
    public float bodyWrapMoveX;
    public PersonTalkPrefab councilBody;

    public CanvasGroup effects;
    public TextMeshProUGUI bottomTitle;

    /// <summary>
    /// The latest reveal sequence, held so that ChangeToNormalStat can kill it.
    /// </summary>
    private Sequence unlockSequence;

    void Start()
    {
    }

    /// <summary>
    /// Hides the power, status and health groups and the level-up row; MoveInStats later
    /// reactivates only the level-up row.
    /// </summary>
    public void ChangeToLockState()
    {
        powerGroup.SetActive(false);
        statusGroup.SetActive(false);
        healthGroup.SetActive(false);
        levelUpRect.gameObject.SetActive(false);
    }

    public void ChangeToNormalStat()
    {
        // A reveal still running is stopped first, so its later steps do not undo the reset.
        if (unlockSequence != null)
        {
            unlockSequence.Kill();
        }
        ChangeToLockState();
        // Snaps every stat row to the end anchor's x without tweening, undoing the slide that the
        // reveal starts.
        ChangeStatToPosition(statEndAnchor);
        
        comicFloatingParticle.Stop();
        comicFloatingParticle.gameObject.SetActive(false);

        droppingFlowerParticle.Stop();
        droppingFlowerParticle.gameObject.SetActive(false);

        backBtn.alpha = 1.0f;
        unlockBtn.alpha = 1.0f;

        attractor.attraction = attractionBegin;

        bottomAnimation.SetBack();
        topAnimation.SetBack();
        comicAnimation.SetBack();

        bodyWrapRect.anchoredPosition = new Vector2(0.0f, 0.0f);

        effects.gameObject.SetActive(false);
        effects.alpha = 0.0f;

        // Dark, partly transparent tint for the figure; the reveal tweens it to light grey with
        // the same alpha of 205, then to white.
        councilBody.personIcon.gameObject.GetComponent<Image>().color = new Color(24 / 255.0f, 24 / 255.0f, 24 / 255.0f, 205 / 255.0f);
        comicBar.SetProgressBarWithNums(100, 100, false, true, 1.5f);
    }

    public void StartUnlockAnimation()
    {

        // Timeline, traced through the appends: the fade runs from 0 to 0.3s; the body move and
        // scale run from 0.3 to 1.1s; the shake and tint run from 1.1 to 4.1s; the white flash
        // runs from 4.1 to 4.3s; the scale-back ends at 4.7s; the interval ends at 5.7s.
        Sequence seq = unlockSequence = DOTween.Sequence();
        seq.AppendCallback(() => {
            effects.gameObject.SetActive(true);
            bottomAnimation.SlideOut(0.8f, 0.0f);
            topAnimation.SlideOut(0.8f, 0.0f);
            comicAnimation.SlideOut(0.5f, 0.8f);
            ChangeStatToPosition(statAnchor, true);
        });

        seq.Join(unlockBtn.DOFade(0.0f, 0.3f));

        seq.Append(bodyWrapRect.DOAnchorPosX(bodyWrapMoveX, 0.8f).SetEase(Ease.InQuad));
        seq.Join(bodyWrapRect.DOScale(1.25f, 0.8f));

        seq.Append(councilBody.gameObject.GetComponent<RectTransform>().transform.DOShakePosition(3.0f, 20.0f, 50, 90, false, true));
        seq.Join(councilBody.personIcon.gameObject.GetComponent<Image>().DOColor(new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 205 / 255.0f), 3.0f));

        // Fires at 1.1s, just as the body move ends, and starts the floating particles and a 2.5s
        // attractor ramp that matches the bar's 2.5s animation.
        seq.InsertCallback(1.1f, () => {
            comicFloatingParticle.gameObject.SetActive(true);
            comicBar.SetProgressBarWithNumsAnimate(100, 0, 100, true, 2.5f);
            StartCoroutine(ChangingAttraction(attractionBegin, attractionEnd, 2.5f));
        });

        // Placed at an absolute 1.6s, so the effects fade in while the 3s shake is running.
        seq.Insert(1.6f, effects.DOFade(1.0f, 0.3f));

        // Fires at 4.1s, when the shake and tint finish: the figure snaps to white, the floating
        // particles stop and the flower particles start.
        seq.AppendCallback(() => {
            councilBody.personIcon.gameObject.GetComponent<Image>().color = Color.white;
            comicFloatingParticle.Stop();
            comicFloatingParticle.gameObject.SetActive(false);
            droppingFlowerParticle.gameObject.SetActive(true);
        });

        seq.Join(councilBody.personIcon.gameObject.GetComponent<RectTransform>().transform.DOScale(1.1f, 0.2f));
        seq.Join(councilBody.personIcon.gameObject.GetComponent<Image>().DOColor(Color.white, 0.2f));

        seq.Append(councilBody.personIcon.gameObject.GetComponent<RectTransform>().transform.DOScale(1f, 0.4f));


        seq.AppendInterval(1.0f);

        // Placed at an absolute 8.0s, after the interval ends at 5.7s, so the top bar, the bottom
        // bar and the stats slide back in after a pause.
        seq.InsertCallback(8.0f, () =>
        {
            bottomAnimation.SlideIn(0.5f, 0.0f);
            topAnimation.SlideIn(0.5f, 0.0f);
            MoveInStats();
        });

        seq.Join(bodyWrapRect.DOAnchorPosX(0.0f, 0.5f));
        seq.Join(bodyWrapRect.DOScale(1.0f, 0.5f));

        seq.Append(effects.DOFade(0.0f, 1.0f));

        seq.AppendCallback(() => {
            effects.gameObject.SetActive(false);
        });
     
        seq.Play();
    }

    /// <summary>
    /// Moves the level-up row and each stat row to beginAnchor's x while keeping each row's own y;
    /// with animate set, it starts separate 0.8s tweens that are not part of unlockSequence.
    /// </summary>
    public void ChangeStatToPosition(RectTransform beginAnchor, bool animate = false)
    {
        if (!animate)
        {
            levelUpRect.anchoredPosition = new Vector2(beginAnchor.anchoredPosition.x, levelUpRect.anchoredPosition.y);

            for (int i = 0, len = statRects.Length; i < len; ++i)
            {
                var rect = statRects[i];
                rect.anchoredPosition = new Vector2(beginAnchor.anchoredPosition.x, rect.anchoredPosition.y);
            }
        }
        else
        {
            levelUpRect.DOAnchorPosX(beginAnchor.anchoredPosition.x, 0.8f);

            for (int i = 0, len = statRects.Length; i < len; ++i)
            {
                var rect = statRects[i];
                rect.DOAnchorPosX(beginAnchor.anchoredPosition.x, 0.8f);
            }
        }
    }

    /// <summary>
    /// Shows the level-up row and builds a sequence that moves it, then each stat row in array
    /// order, toward statEndAnchor's x.
    /// </summary>
    public void MoveInStats()
    {

        levelUpRect.gameObject.SetActive(true);


        Sequence seq = DOTween.Sequence();
        seq.Append(levelUpRect.DOLocalMoveX(statEndAnchor.anchoredPosition.x, 0.3f));

        for (int i = 0, len = statRects.Length; i < len; ++i)
        {
            var rect = statRects[i];
            
            seq.AppendInterval(0.1f);
            seq.Join(rect.DOLocalMoveX(statEndAnchor.anchoredPosition.x, 0.3f));
            seq.AppendInterval(0.3f);
            seq.AppendCallback(()=> { return; });
        }
    }



    /// <summary>
    /// Ramps attractor.attraction along attractorCurve. With begin 0, end 100, a linear curve and a
    /// 2.5s duration, a frame at timer 1.25 sets the value to 50. Because the timer is advanced
    /// after the yield, the first change comes one frame after the start.
    /// </summary>
    private IEnumerator ChangingAttraction(int startInt, int endInt, float duration)
    {
        float timer = 0;
        float animationTime = duration;
        while (timer < animationTime)
        {
            yield return null;
            timer += Time.deltaTime;
            float lerpPercent = attractorCurve.Evaluate(timer / animationTime);
            float score = Mathf.Lerp(startInt, endInt, lerpPercent);
            attractor.attraction = score;
           
        }
        // Sets the end value after the loop, because the last frame leaves the timer past the
        // duration rather than exactly on it; LerpUnclamped lets a curve value above 1 at t=1
        // carry the result past endInt.
        float finalLerp = attractorCurve.Evaluate(1f);
        attractor.attraction = Mathf.LerpUnclamped(startInt, endInt, finalLerp);
    }
}
