/*
 * Runs the squad creation form. A name is first checked locally for length and then against the
 * server, and only a passing check enables the create button. The enrollment type is picked by
 * cycling through three options with the arrow buttons. Creation goes through a confirmation popup
 * before the server request. Show only opens the panel when squadrons are enabled and the player
 * is in a guild, and Hide removes the arrow listeners that Show adds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SquadronCreatePanel : MonoBehaviour
{
	public int MIN_NAME_LENGTH = 3;
    /// <summary>
    /// The declaration order RESTRICTED, OPEN, CLOSED matters because the arrow handlers step
    /// through the values arithmetically and wrap at both ends. The value's name is also the
    /// enrollment string sent on creation.
    /// </summary>
    public enum SquadType { RESTRICTED, OPEN, CLOSED };
    public GuildViewPanel mainViewState;
	public CanvasGroup squadCreateCanvas;
    public SquadronViewPanel squadronViewState;
    public Button backBtn;
    public Button createSquadBtn;

    public Button leftOptionArrow;
    public Button rightOptionArrow;

    public Text squadNameTxt;
    public LocalizedText optionsTxt;
    public LocalizedText optionsDescTxt;
    public InputField squadInputName;
    public TMPro.TextMeshProUGUI squadAvailableFeedback;
    /// <summary>
    /// Show and Hide never reset this, so the last chosen type carries over between openings.
    /// </summary>
    private SquadType currentSquadType = SquadType.OPEN;


    // Start is called before the first frame update
    public void Start()
    {
        backBtn.onClick.AddListener(BackToList);
        createSquadBtn.onClick.AddListener(ConfirmCreateSquad);

    }

    private void OnSquadNameEndEdit(string a)
    {
        CheckSquadName();
    }

    /// <summary>
    /// Names shorter than 3 characters fail without a server call. Otherwise the success callback
    /// enables creation with green feedback and the failure callback disables it with red feedback.
    /// Until a reply arrives, the button keeps its previous state.
    /// </summary>
    private void CheckSquadName()
    {
        if (squadNameTxt.text.Length < 3)
        {
            createSquadBtn.interactable = false;
            string value = LanguageManager.instance.GetValue("SquadNameTooShort");
            squadAvailableFeedback.text = string.Format(value, MIN_NAME_LENGTH);
            squadAvailableFeedback.color = Color.red;
            return;
        }
        GuildMessages.CheckName(squadNameTxt.text, delegate (NetMsg.Response a)
		{
			createSquadBtn.interactable = true;
			squadAvailableFeedback.text = LanguageManager.Get("SquadNameAvailable");
			squadAvailableFeedback.color = Color.green;

		}, delegate (NetMsg.Response a)
		{
			createSquadBtn.interactable = false;
			squadAvailableFeedback.text = LanguageManager.Get("SquadNameNotAvailable");
			squadAvailableFeedback.color = Color.red;
		});
    }

    private void SetSquadOptions()
    {
        switch (currentSquadType)
        {
            case SquadType.RESTRICTED:
                optionsTxt.SetKey("SquadOptionsInfoRestricted");
                optionsDescTxt.SetKey("SquadOptionsDescRestricted");
                break;
            case SquadType.CLOSED:
				optionsTxt.SetKey("SquadOptionsInfoClosed");
				optionsDescTxt.SetKey("SquadOptionsDescClosed");
				break;
            case SquadType.OPEN:
				optionsTxt.SetKey("SquadOptionsInfoOpen");
				optionsDescTxt.SetKey("SquadOptionsDescOpen");
				break;
        }
    }
    /// <summary>
    /// Cycles backwards from CLOSED to OPEN to RESTRICTED, then back to CLOSED, and refreshes the
    /// option labels.
    /// </summary>
    private void SquadOptionsLeft()
    {
        if (currentSquadType == SquadType.RESTRICTED)
        {
			currentSquadType = SquadType.CLOSED;
		}else
        {
			currentSquadType -= 1;
		}

		SetSquadOptions();
    }

    /// <summary>
    /// Cycles forwards from RESTRICTED to OPEN to CLOSED, then back to RESTRICTED.
    /// </summary>
    private void SquadOptionsRight()
    {
		if (currentSquadType == SquadType.CLOSED)
		{
			currentSquadType = SquadType.RESTRICTED;
		}
		else
		{
			currentSquadType += 1;
		}

		SetSquadOptions();
    }


    public void Show()
    {
        if(!AllowedToCreate())
        {
            return;
        }
		squadCreateCanvas.SetVisible(true);
        createSquadBtn.interactable = false;
        squadAvailableFeedback.text = string.Empty;
        // A name left over from an earlier opening is checked again, so the button can be enabled
        // without a new edit.
        if(squadNameTxt.text.Length > 0)
        {
            CheckSquadName();
        }
		// The previous listener is removed before adding, so one edit runs one name check however
		// often the panel opens.
		squadInputName.onEndEdit.RemoveListener(OnSquadNameEndEdit);
		squadInputName.onEndEdit.AddListener(OnSquadNameEndEdit);

		// Show adds these on every call and only Hide clears them, so each Show needs a matching
		// Hide to keep one listener per arrow.
		leftOptionArrow.onClick.AddListener(SquadOptionsLeft);
		rightOptionArrow.onClick.AddListener(SquadOptionsRight);
    }

    public void Hide()
    {
		squadCreateCanvas.SetVisible(false);

        leftOptionArrow.onClick.RemoveAllListeners();
		rightOptionArrow.onClick.RemoveAllListeners();
	}

    public void BackToList()
    {
        mainViewState.Show();
        Hide();
    }

    public void ConfirmCreateSquad()
    {
		ConfirmationPopupPanel.Build()
		.ConfirmText(LanguageManager.Get("SquadCreateBtn"))
		.OnConfirm(OnConfirmCreateSquad)
		.TTitle("SquadCreate")
		.TMessage("SquadCreateMsgINSERT NAME HEREAreYouSure")
		.Show();
	}

    public void OnConfirmCreateSquad()
    {
        // The UI is locked before the guild id is read, and the success callback unlocks it.
        UIMgr.Instance.IsUILocked = true;
        long fleetID = Account.Instance.GetGuildId();
        if(fleetID > 0)
        {
			// The name is upper-cased, an empty description and a fixed badge are sent, and the
			// type goes as its enum name, e.g. "OPEN".
			GuildMessages.CreateSquad(fleetID, squadInputName.text.ToUpper(), string.Empty, "badge1", currentSquadType.ToString(), (NetMsg.Response response) =>
			{
				UIMgr.Instance.IsUILocked = false;
				BackToList();
                // After returning to the list, both panels rebuild from the account state so the
                // new squad shows up.
                squadronViewState.CheckSquadStatus();
                mainViewState.UpdatePanelStatus();
			}, ErrorPanel.DoStandardErrorUnlockUI);
		}
    }

    bool AllowedToCreate()
    {
        return Account.Instance.environment.squadronsEnabled && Account.Instance.InGuild();
    }
}
