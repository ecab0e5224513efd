/*
 * Runs the first-start flow: a welcome page steps through three intro texts and narrative images
 * on each Continue press, then switches to a name page where the entered name is sent to the
 * server. Start builds the welcome page and binds Continue to the first step. Each step rebinds
 * the same button to the next handler, so the sequence depends on that rebinding order. OnEnter
 * shows the first image, and closing the panel after a successful rename hands control to the HUD
 * progress display.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Panel for player name input at start
/// </summary>
public class PlayerNamePanel : UIPanel
{
    public GameObject welcomepage;
    public GameObject namePage;
    public BuyButton continueBtn;
    public TMP_InputField nameInput;
    public BuyButton confirmBtn;
    public GameObject nameFeedbackObj;
    public TextMeshProUGUI nameFeedbackTxt;
    public TextMeshProUGUI headerTxt;
    public TextMeshProUGUI narrativeTxt;
    public CanvasGroup narrativeTxtGroup;
    public CanvasGroup narrativeImageGroup;
    public Sequence narrativeSequence;
    public Image[] narrativeImages;
    /// <summary>
    /// Index of the next narrative image to show. OnEnter shows 0 and the two Continue steps show 1
    /// and 2, each moving the index on afterwards.
    /// </summary>
    int currentImageIndex = 0;
    
    static readonly LanguageManager.Key HEADER_KEY = "CharacterNamePanelHeader";
    static readonly LanguageManager.Key BUTTON_ACTION = "SharedConfirmTxt";
    //---------------------
    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }
    //---------------------
    public static void View()
    {
        PlayerNamePanel panel = UIMgr.Instance.FindPanel<PlayerNamePanel>();
        panel.Open();
    }

    //---------------------

	public void Start()
    {
        headerTxt.text = HEADER_KEY.Resolved;
        confirmBtn.Configure()
            .Action(BUTTON_ACTION)
            .OnClick(OnConfirmClick)
            .Go();
        welcomepage.SetActive(true);
        namePage.SetActive(false);
        narrativeTxt.text = LanguageManager.Get("IntroTextOne");
        // continueBtn is optional, but OnEndClick is only reached through it, so without it the
        // welcome page never advances to the name page.
        if (continueBtn != null)
        {
            continueBtn.Configure()
                .Action("Continue")
                .OnClick(OnContinueClickOne)
                .Go();
        }
    }

    //---------------------
    protected override void OnEnter()
    {
        base.OnEnter();
        nameFeedbackObj.gameObject.SetActive(false);
        // Pre-fills the field with the current display name, so confirming without edits resends
        // that name.
        nameInput.text = Character.Instance.displayName;
        OnShowImages(currentImageIndex);
        currentImageIndex += 1;
    }

    //---------------------

    protected override void OnExit()
    {
        base.OnExit();
        nameFeedbackObj.gameObject.SetActive(false);
        // Closing the panel starts the HUD's first-start story, which expects the main objective
        // chain to have been found by then.
        HudPanel.Instance.progressDisplay.FirstStartOpen();
    }

    void OnShowImages(int index)
    {
        for(int i = 0; i < narrativeImages.Length; i++)
        {
            // Only the image matching index is active; an index past the end of the array hides
            // all of them.
            narrativeImages[i].gameObject.SetActive(i == index);
        }
    }

    void OnContinueClickOne()
    {
        OnShowImages(currentImageIndex);
        currentImageIndex += 1;
        NarrativeEntranceAnimation();
        narrativeTxt.text = LanguageManager.Get("IntroTextTwo");
        if (continueBtn != null)
        {
            // Rebinding replaces the first-step handler, so the next press runs step two instead
            // of repeating step one.
            continueBtn.Configure()
                .Action("Continue")
                .OnClick(OnContinueClickTwo)
                .Go();
        }
    }

    private void OnContinueClickTwo()
    {
        OnShowImages(currentImageIndex);
        currentImageIndex += 1;
        NarrativeEntranceAnimation();
        narrativeTxt.text = LanguageManager.Get("IntroTextThree");
        if (continueBtn != null)
        {
            // The last step binds OnEndClick, which swaps the welcome page for the name page.
            continueBtn.Configure()
                .Action("Continue")
                .OnClick(OnEndClick)
                .Go();
        }
    }

    void OnEndClick()
    {
        welcomepage.SetActive(false);
        namePage.SetActive(true);
    }

    void OnConfirmClick()
    {
        // Locks the UI while the rename request is in flight; both the success callback and
        // OnUpdateNameBadResponse release the lock.
        UIMgr.Instance.IsUILocked = true;
        nameFeedbackObj.gameObject.SetActive(false);
        CharacterMessages.UpdateName(
            nameInput.text,
            (NetMsg.Response response) =>
            {
                UIMgr.Instance.IsUILocked = false;
                this.Close();
            },
            OnUpdateNameBadResponse
        );
    }

    /// <summary>
    /// Starts a new narrativeSequence and appends fades to it, so the fades run one after another:
    /// image first, then text.
    /// </summary>
    public void NarrativeEntranceAnimation()
    {
        narrativeSequence = DOTween.Sequence();
        narrativeSequence.Append(narrativeImageGroup.DOFade(1, .3f));
        narrativeSequence.Append(narrativeTxtGroup.DOFade(1, .3f));
    }
    public void NarrativeExitAnimation()
    {
        narrativeSequence.Append(narrativeImageGroup.DOFade(0, .2f));
        narrativeSequence.Append(narrativeTxtGroup.DOFade(0, .3f));
    }

    void OnUpdateNameBadResponse(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        string responseKey = "PlayerNameUnavailable";
        // Error "501" maps to the invalid-character message, and any other error keeps the
        // name-unavailable message.
        switch (response.rawRequest.error)
        {
            case "501":
                responseKey = "PlayerNameInvalidCharacter";
                break;
        }
        nameFeedbackObj.gameObject.SetActive(true);
        nameFeedbackTxt.text = LanguageManager.Get(responseKey);
    }
}
