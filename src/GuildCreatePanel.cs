/*
 * Runs the guild creation form. The player enters a name and a three-letter abbreviation, each
 * checked with the server when editing ends, and picks a membership type with arrow buttons. A
 * popup asks for confirmation before the create request is sent. The two availability flags gate
 * the create button, which is enabled only when both checks have succeeded. Show() registers the
 * input and button listeners and Hide() removes them, so the two calls are meant to alternate.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GuildCreatePanel : MonoBehaviour {
    /// <summary>
    /// Declaration order matters: the arrow buttons step through these values and wrap at both
    /// ends.
    /// </summary>
    public enum GuildType {
        RESTRICTED, OPEN, CLOSED
    }

    public GuildPanel guildParentPanel;
    public CanvasGroup createCanvas;

    public Button guildCreateButton;
    public Button leftOptionArrow;
    public Button rightOptionArrow;
    public LocalizedText optionsTxt;
    public LocalizedText optionsDescTxt;

    public TMP_InputField guildInputName;
    public TMP_InputField guildAbbrInputName;

    public TextMeshProUGUI guildAvailableFeedback;
    public TextMeshProUGUI guildAbbrAvailableFeedback;

    public bool isGuildNameAvailable;
    public bool isGuildAbbrAvailable;

    private GuildType _guildType = GuildType.OPEN;

    private void CheckGuildName(string text) {
        // The field's current text is sent; the success callback marks the name available, and any
        // failure response marks it unavailable.
        GuildMessages.CheckName(guildInputName.text, OnNameAvailabilitySuccess, OnNameAvailabilityFailure);
    }

    private void OnNameAvailabilitySuccess(NetMsg.Response response) {
        isGuildNameAvailable = true;
        SetFeedback(guildAvailableFeedback, true, LanguageManager.Get("GuildNameAvailable"), Color.green);
        UpdateGuildCreateButton();
    }

    private void OnNameAvailabilityFailure(NetMsg.Response response) {
        SetNameAvailability();
    }

    private void SetNameAvailability() {
        isGuildNameAvailable = false;
        SetFeedback(guildAvailableFeedback, true, LanguageManager.Get("GuildNameNotAvailable"), Color.red);
        UpdateGuildCreateButton();
    }

    private void CheckGuildAbbr(string str) {
        // Any length other than exactly three characters is rejected here, without a server call.
        if (guildAbbrInputName.text.Length != 3)
        {
            SetAbbreviationUnavailable();
        }
        else
        {
            // The server check receives the guild name along with the abbreviation.
            GuildMessages.CheckAbbreviation(guildInputName.text, guildAbbrInputName.text, OnAbbreviationCheckSuccess, OnAbbreviationCheckFailure);
        }
    }

    private void SetAbbreviationUnavailable()
    {
        isGuildAbbrAvailable = false;
        SetFeedback(guildAbbrAvailableFeedback, true, LanguageManager.Get("GuildAbbreviationIncorrectSize"), Color.red);
        UpdateGuildCreateButton();
    }

    private void OnAbbreviationCheckSuccess(NetMsg.Response response) {
        isGuildAbbrAvailable = true;
        SetFeedback(guildAbbrAvailableFeedback, true, LanguageManager.Get("GuildAbbreviationAvailable"), Color.green);
        UpdateGuildCreateButton();
    }

    private void OnAbbreviationCheckFailure(NetMsg.Response response) {
        isGuildAbbrAvailable = false;
        SetFeedback(guildAbbrAvailableFeedback, true, LanguageManager.Get("GuildAbbreviationNotAvailable"), Color.red);
        UpdateGuildCreateButton();
    }

    private void HideAllFeedbackMessages() {
        SetFeedback(guildAbbrAvailableFeedback, false, string.Empty, Color.red);
        SetFeedback(guildAvailableFeedback, false, string.Empty, Color.red);
    }

    /// <summary>
    /// Disabling only hides the field and leaves its text and color unchanged.
    /// </summary>
    private void SetFeedback(TextMeshProUGUI field, bool isEnabled, string text, Color aColor) {
        field.gameObject.SetActive(isEnabled);

        if (!isEnabled) {
            return;
        }

        field.text = text;
        field.color = aColor;
    }

    private void UpdateGuildCreateButton() {
        guildCreateButton.interactable = (isGuildNameAvailable && isGuildAbbrAvailable);
    }

    private void CreateGuild() {
        UIMgr.Instance.IsUILocked = true;
        // The name and abbreviation are upper-cased and the type is sent by its enum name, such as
        // "OPEN". The UI stays locked until success, or until the failure handler unlocks it and
        // shows the standard error.
        GuildMessages.CreateGuild(guildInputName.text.ToUpper(),
                                  string.Empty,
                                  "badge1",
                                  _guildType.ToString(),
                                  guildAbbrInputName.text.ToUpper(),
                                  OnSuccessfulGuildCreate,
                                  ErrorPanel.DoStandardErrorUnlockUI);
    }

    private void OnSuccessfulGuildCreate(NetMsg.Response response) {
        // After a successful creation the parent panel switches to its view state before the UI is
        // unlocked.
        guildParentPanel.SetGuildState(GuildPanel.GuildState.VIEW);
        UIMgr.Instance.IsUILocked = false;
    }

    private void SetGuildOptions() {
        switch (_guildType) {
            case GuildType.RESTRICTED:
                optionsTxt.SetKey("guildOptionsInfoRestricted");
                optionsDescTxt.SetKey("guildOptionsDescRestricted");
                break;
            case GuildType.CLOSED:
                optionsTxt.SetKey("guildOptionsInfoClosed");
                optionsDescTxt.SetKey("guildOptionsDescClosed");
                break;
            case GuildType.OPEN:
                optionsTxt.SetKey("guildOptionsInfoOpen");
                optionsDescTxt.SetKey("guildOptionsDescOpen");
                break;
        }
    }

    /// <summary>
    /// Steps back with wrap-around: CLOSED to OPEN, OPEN to RESTRICTED, and RESTRICTED back to
    /// CLOSED.
    /// </summary>
    private void GuildOptionsLeft() {
        if (_guildType == GuildType.RESTRICTED) {
            _guildType = GuildType.CLOSED;
        } else {
            _guildType--;
        }

        SetGuildOptions();
    }

    /// <summary>
    /// Steps forward with wrap-around: RESTRICTED to OPEN, OPEN to CLOSED, and CLOSED back to
    /// RESTRICTED.
    /// </summary>
    private void GuildOptionsRight() {
        if (_guildType == GuildType.CLOSED) {
            _guildType = GuildType.RESTRICTED;
        } else {
            _guildType++;
        }

        SetGuildOptions();
    }

    public void Show() {
        guildParentPanel.guildPanelTitleTxt.text = LanguageManager.Get("Guilds");
        createCanvas.SetVisible(true);
        // Both flags are reset, so results from an earlier showing cannot enable the button.
        isGuildNameAvailable = false;
        isGuildAbbrAvailable = false;
        HideAllFeedbackMessages();
        guildInputName.text = string.Empty;
        guildAbbrInputName.text = string.Empty;
        // Listeners are added on every call, so Hide() must run between showings or each handler
        // fires more than once.
        guildInputName.onEndEdit.AddListener(CheckGuildName);
        guildAbbrInputName.onEndEdit.AddListener(CheckGuildAbbr);
        guildCreateButton.onClick.AddListener(OnGuildCreateButtonClicked);
        guildCreateButton.interactable = false;

        leftOptionArrow.onClick.AddListener(GuildOptionsLeft);
        rightOptionArrow.onClick.AddListener(GuildOptionsRight);

        // These leave both feedback lines visible in red and the create button disabled until the
        // player edits the fields.
        SetNameAvailability();
        SetAbbreviationUnavailable();
    }

    private void OnGuildCreateButtonClicked() {
        // Creation starts only if the player confirms the popup, whose message is formatted with
        // the typed name.
        ConfirmationPopupPanel.Build()
            .ConfirmText(LanguageManager.Get("guildCreateButton"))
            .OnConfirm(CreateGuild)
            .Title(LanguageManager.Get("GuildCreation"))
            .Message(LanguageManager.Get("GuildCreateMessageTxt", guildInputName.text))
            .Show();
    }

    public void Hide() {
        createCanvas.SetVisible(false);
        guildInputName.onEndEdit.RemoveAllListeners();
        guildAbbrInputName.onEndEdit.RemoveAllListeners();
        leftOptionArrow.onClick.RemoveAllListeners();
        rightOptionArrow.onClick.RemoveAllListeners();
        guildCreateButton.onClick.RemoveAllListeners();
    }
}
