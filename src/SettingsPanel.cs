/*
 * Settings popup that shows the player's avatar, name, power and account id, and opens account
 * management, the flag editor or an avatar picker. OnEnter fills the fields and subscribes to
 * avatar changes; OnExit clears the avatar list and unsubscribes, so each entry is matched by an
 * exit. Choosing an avatar in the list calls HandleSelection, which locks the UI and sends the
 * change; the shown image then updates through the AvatarChanged event.
 */
using System.Collections;
using System.Collections.Generic;
using AlvaTra.UI.Scripts;
using ServerData;
using TMPro;
using UI.Utility;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : UIPanel, ISelectionHandler<AvatarData> {
    public VirtualList.AbstractVirtualList avatars;
    public WebSprite avatarImg;
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI playerPower;
    public TextMeshProUGUI playerDbid;
    public Button closeBtn;
    public Button accountMgmntBtn;
    public Button flagCreatorBtn;
    public Button changeAvatarBtn;
    public Button avatarChangeCloseBtn;
    public GameObject avatarChoiceGroup;

    private AvatarData _selectedAvatar;
    
    public override UIConfig.LayerNames Layer
    {
        get { return UIConfig.LayerNames.Confirmations; }
    }

    void Start() {
        closeBtn.onClick.AddListener(Close);
        accountMgmntBtn.onClick.AddListener(OnAccountClick);
        flagCreatorBtn.onClick.AddListener(OnFlagClick);
        changeAvatarBtn.onClick.AddListener(OnChangeAvatarClick);
        avatarChangeCloseBtn.onClick.AddListener(OnCloseAvatarChangeClick);
    }

    /// <summary>
    /// The avatar list is filled one frame later by a coroutine, and the picker group starts hidden
    /// on each entry.
    /// </summary>
    protected override void OnEnter() {
        base.OnEnter();
        UpdateAvatar();
        // This subscription is removed in OnExit, so repeated opens don't add duplicate handlers.
        Character.Instance.AvatarChanged += UpdateAvatar;
        playerName.text = Character.Instance.displayName;
        playerPower.text = Character.Instance.power.ToString();
        playerDbid.text = Account.Instance.dbid.ToString();
        avatarChoiceGroup.SetActive(false);
        StartCoroutine(PopulateAvatarsAfterFrame());
    }

    protected override void OnExit() {
        base.OnExit();
        avatars.Clear();
        Character.Instance.AvatarChanged -= UpdateAvatar;
    }

    /// <summary>
    /// The panel closes before the other panel is opened.
    /// </summary>
    void OnAccountClick() {
        Close();
        UIMgr.Instance.GotoPanel(typeof(SwitchAccountPanel));
    }

    void OnFlagClick() {
        Close();
        FlagEditorPanel.View(Character.Instance.FlagData);
    }

    void OnChangeAvatarClick() {
        avatarChoiceGroup.SetActive(true);
    }

    void OnCloseAvatarChangeClick() {
        avatarChoiceGroup.SetActive(false);
    }

    void UpdateAvatar() {
        avatarImg.ImageRef = Character.Instance.avatarImageRef;
    }
    
    /// <summary>
    /// Called by the avatar list rows when an avatar is picked.
    /// </summary>
    public void HandleSelection( AvatarData avatarData ) {
        _selectedAvatar = avatarData;
        SelectAvatar();
    }

    void SelectAvatar() {
        // The UI stays locked until either the success callback or the standard error handler
        // unlocks it.
        UIMgr.Instance.IsUILocked = true;
        
        CharacterMessages.UpdateAvatar(_selectedAvatar.avatarIndex ,(success) =>
        {
            // Success only unlocks and hides the picker; the image itself is refreshed by
            // UpdateAvatar through AvatarChanged.
            UIMgr.Instance.IsUILocked = false;
            avatarChoiceGroup.SetActive(false);
        },  ErrorPanel.DoStandardErrorUnlockUI);
    }

    private void PopulateAvatars() {
        avatars.SetSource(new VirtualList.SimpleSource<AvatarData, AvatarSelectionDisplay>(GameData.Instance.avatarDatas));
    }

    private IEnumerator PopulateAvatarsAfterFrame() {
        // Waits until the end of the current frame before setting the list source.
        yield return Yielders.EndOfFrame;
        PopulateAvatars();
    }
}
