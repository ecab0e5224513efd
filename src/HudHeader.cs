/*
 * Top HUD bar that shows the avatar, power and mission stamina, and floats text raised through
 * HudFloatyMessage events. Init wires the avatar and special offer buttons when they are present,
 * subscribes to the character's power, stamina and avatar events and draws the starting values.
 * OnDestroy undoes those subscriptions. Clicking the power display opens the player power
 * leaderboard, and clicking the avatar goes to settings.
 */
using UnityEngine;
using UnityEngine.UI;
using Wenzil.Console;
using UnityEngine.EventSystems;
using AlvaTra.UI.Scripts.HUD;
using Core.Utility.GameEvents;
using UI.FloatyText;
using UI.HUD;
using Event = UnityEngine.Event;

public class HudHeader : MonoBehaviour
{
    //region serialized fields

    //shared buttons
    [Header("Shared HUD Buttons")]
    public Button avatarObj;
    public WebSprite avatarImg;

	public HUDResourceDisplay PowerDisplay;

    public Button specialOfferButton;

    private ConsoleUI _consoleUI;
    /// <summary>
    /// Takes the first ConsoleUI found in the scene on first use, then reuses the cached one.
    /// </summary>
    public Wenzil.Console.ConsoleUI Console
    {
	    get
	    {
		    _consoleUI = _consoleUI ?? FindObjectsOfType<ConsoleUI>()[0];
		    return _consoleUI;
	    }
    }

    public ProgressItem staminaBar;
    private int _currStamina;

    public RectTransform floatyTransform;
    //endregion serialized fields

    //region creation/destruction
    public void Init()
    {
        Tooltip.instance.Hide();
        if (avatarObj != null)
        {
            avatarObj.onClick.AddListener(OnAvatarClick);
        }

        if (specialOfferButton != null)
        {
            specialOfferButton.onClick.AddListener(OnSpecialOfferClick);
        }

        GameEventManager.AddListener<HudFloatyMessage>(ShowHudFloatyMessage);

        Character.Instance.PowerChanged += OnPowerChanged;
		// Draws the current power before any PowerChanged event arrives.
		PowerDisplay.SetResource(ResourceDescription.Type.Power, Character.Instance.power);
		PowerDisplay.SetOnClick(LaunchLeaderboardPanel);
		
        Character.Instance.MissionStaminaChanged += OnStaminaChanged;
        Character.Instance.AvatarChanged += UpdateAvatar;

        // Avatar and stamina are read once here so the header is right before the first event.
        UpdateAvatar();
        OnStaminaChanged();
    }

    private void OnDestroy()
    {
        Character.Instance.MissionStaminaChanged -= OnStaminaChanged;
		Character.Instance.PowerChanged -= OnPowerChanged;
		Character.Instance.AvatarChanged -= UpdateAvatar;
		
        GameEventManager.RemoveListener<HudFloatyMessage>(ShowHudFloatyMessage);
        
        // Removes the leaderboard click added in Init, together with any other listeners on that
        // button.
        PowerDisplay.Button.onClick.RemoveAllListeners();
    }

    //endregion creation/destruction
    //region updates

    private void LaunchLeaderboardPanel()
    {
	    LeaderboardPanel.Show(LeaderboardType.PlayerPower);
    }

    public void SetBaseView()
    {
    }

    public void SetMapView()
    {
    }

    //endregion updates
    //region UI callbacks
    private void OnCouncilClick()
    {
    }

    //endregion UI Callbacks
    //region unity callbacks

    private void ShowHudFloatyMessage(HudFloatyMessage message)
    {
        // The text rises 20 units from floatyTransform over 2 s, doubling in scale as it fades to
        // transparent white.
        SingletonMonoBehaviour<FloatyTextManager, DontCreateOnRequest>.instance.ShowUIText(new FloatyTextData(
            message.floatyMessage,
            floatyTransform.position,
            2f,
            new Vector3(0, 20, 0),
            TextStylerTWD.StyleType.LargeBody_Bold,
            new FloatyTextScaleEffect(Vector3.one, 2 * Vector3.one),
            new FloatyTextColorEffect(UIConfig.UIColor.PrimaryText, new Color(1, 1, 1, 0))));
    }

    //endregion unity callbacks

    //region other callbacks

    private void UpdateAvatar()
    {
        avatarImg.ImageRef = Character.Instance.avatarImageRef;
    }

    private void OnAvatarClick()
    {
        UIMgr.Instance.GotoPanel(typeof(SettingsPanel));
    }

    private void OnVipClick()
    {
    }

    private void OnSpecialOfferClick()
    {
    }

    /// <summary>
    /// Toggles the console only for admin accounts.
    /// </summary>
    private void OpenConsoleIfAdmin()
    {
        if (Account.Instance.HasAdmin())
        {
            Console.ToggleConsole();
        }
    }

    private void OnStaminaChanged()
    {
        _currStamina = Character.Instance.MissionStamina.Balance;
        int max = Character.Instance.MissionStamina.Max;
        // The stamina bar is optional; the balance is cached even when the bar is absent.
        if (staminaBar != null)
        {
            staminaBar.SetProgressBarWithNums(_currStamina, max, true, true, 1.5f);
        }
    }

    private void OnPowerChanged()
    {
	    PowerDisplay.UpdateValue(Character.Instance.power);
	}

    //endregion other callbacks
}
