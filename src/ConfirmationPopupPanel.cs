/*
 * Shows one shared confirm/cancel popup that callers set up through a chained builder. Build()
 * gets or creates the panel instance and wraps it in a Builder. The caller chains text, callbacks,
 * cost and layout choices, and Show() copies them onto the panel and opens it. Button clicks close
 * the panel first and then run the confirm or cancel callback stored by the latest Show(). There
 * are two button layouts, big and normal, and only one is active per showing.
 */
using System;
using System.Collections.Generic;
using ServerData.Commerce;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPopupPanel : UIPanel {
    public TextMeshProUGUI titleTxt;
    public TextMeshProUGUI messageTxt;
    public Button closeButton;
    /// <summary>
    /// One layout of the popup's buttons; obj is the root that is switched on or off as a whole.
    /// </summary>
    [Serializable]
    public class PopupConfirm {
        public BuyButton confirmBtn;
        public Button cancelBtn;
        public TextMeshProUGUI confirmBtnTxt;
        public TextMeshProUGUI cancelBtnTxt;
        public GameObject obj;
    }

    private Action _onConfirm;
    private Action _onCancel;
    public PopupConfirm normalConfirm;
    public PopupConfirm bigConfirm;

    private static ConfirmationPopupPanel _instance = null;
    /// <summary>
    /// Creates the panel from the UI/ConfirmPopupPanel resource when none is registered; later
    /// calls reuse the cached component.
    /// </summary>
    public static ConfirmationPopupPanel instance
    {
        get
        {
            if (_instance != null) return _instance;
            var prefab = Resources.Load("UI/ConfirmPopupPanel");
            if (prefab == null)
            {
                Debug.LogError("Cannot find ConfirmPopupPanel in Resources");
            }
            var newObject = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            _instance = newObject.GetComponent<ConfirmationPopupPanel>();
            if (_instance == null)
            {
                Debug.LogError("Loading bar loaded, but ConfirmationPopupPanel class not found");
            }
            return _instance;
        }
    }

    public override UIConfig.LayerNames Layer => UIConfig.LayerNames.Confirmations;

    private void Start() {
        // If another copy was registered first, it is destroyed and this one takes over, so the
        // static accessor returns the most recently started panel.
        if (_instance != this) {
            if (_instance != null) {
                Destroy(_instance.gameObject);
            }
            _instance = this;
        }

        // Close, Escape and both cancel buttons share one handler, so every one of them runs the
        // cancel callback.
        closeButton.onClick.AddListener(OnCancelClick);
        bigConfirm.cancelBtn.onClick.AddListener(OnCancelClick);
        normalConfirm.cancelBtn.onClick.AddListener(OnCancelClick);
        bigConfirm.confirmBtn.SetOnClick(OnConfirmClick);
        normalConfirm.confirmBtn.SetOnClick(OnConfirmClick);
    }

    public override void OnEscapePressed() {
        OnCancelClick();
    }

    private void OnConfirmClick() {
        // Closing before the callback means a callback that shows this popup again is not undone
        // by the close.
        Close();
        if (_onConfirm != null) {
            _onConfirm();
        }
    }

    private void OnCancelClick() {
        Close();
        if (_onCancel != null) {
            _onCancel();
        }
    }
    
    public static Builder Build() {
        var instance = ConfirmationPopupPanel.instance;
        return new Builder(instance);
    }

    public class Builder {
        private string _message;
        private Action _onConfirm;
        private Action _onCancel;
        private readonly ConfirmationPopupPanel _panel;
        private IList<ICommerceCost> _cost;
        /// <summary>
        /// Defaults are the big layout, an empty title, and localized confirm/cancel labels looked
        /// up when the builder is created; the message stays null unless set.
        /// </summary>
        private bool _useBigConfirm = true;
        private string _title = string.Empty;
        private string _confirmStr = LanguageManager.Get("SharedConfirmTxt");
        private string _cancelStr = LanguageManager.Get("SharedCancelText");

        public Builder(ConfirmationPopupPanel panel) {
            _panel = panel;
        }

        public Builder Message(string message) {
            _message = message;
            return this;
        }

        public Builder TMessage(string messageKey) {
            _message = LanguageManager.Get(messageKey);
            return this;
        }

        public Builder TMessage(string messageKey, object arg1) {
            _message = LanguageManager.Get(messageKey, arg1);
            return this;
        }

        public Builder TMessage(string messageKey, object arg1, object arg2) {
            _message = LanguageManager.Get(messageKey, arg1, arg2);
            return this;
        }

        public Builder TMessage(string messageKey, object arg1, object arg2, object arg3) {
            _message = LanguageManager.Get(messageKey, arg1, arg2, arg3);
            return this;
        }

        /// <summary>
        /// The localized message variants look up the key and format it with the given arguments.
        /// </summary>
        public Builder TMessage(string messageKey, params object[] args) {
            _message = LanguageManager.Get(messageKey, args);
            return this;
        }

        public Builder Title(string title) {
            _title = title;
            return this;
        }

        public Builder TTitle(string titleKey) {
            _title = LanguageManager.Get(titleKey);
            return this;
        }

        public Builder TTitle(string titleKey, params object[] args) {
            _title = LanguageManager.Get(titleKey, args);
            return this;
        }

        public Builder OnConfirm(Action onConfirm) {
            _onConfirm = onConfirm;
            return this;
        }

        public Builder OnCancel(Action onCancel) {
            _onCancel = onCancel;
            return this;
        }

        public Builder UseBigConfirm(bool useBigConfirm) {
            _useBigConfirm = useBigConfirm;
            return this;
        }

        public Builder Cost(IList<ICommerceCost> cost) {
            _cost = cost;
            return this;
        }

        public Builder ConfirmText(string confirmStr) {
            _confirmStr = confirmStr;
            return this;
        }

        public Builder CancelText(string cancelText) {
            _cancelStr = cancelText;
            return this;
        }

        public void Show() {
            _panel.messageTxt.text = _message;
            _panel.titleTxt.text = _title;
            // These callbacks replace those of any earlier showing; a callback left unset clears
            // the old one to null.
            _panel._onConfirm = _onConfirm;
            _panel._onCancel = _onCancel;
            _panel.bigConfirm.obj.SetActive(_useBigConfirm);
            _panel.normalConfirm.obj.SetActive(!_useBigConfirm);
            // The big cancel button appears only with the big layout, and the cancel label is
            // written only for the normal layout, so the big layout keeps its own label.
            _panel.bigConfirm.cancelBtn.gameObject.SetActive(_useBigConfirm);
            if (_useBigConfirm) {
                // The cost list, null if never set, goes to the buy button together with the
                // confirm label.
                _panel.bigConfirm.confirmBtn.Set(_confirmStr, _cost);
            }
            else {
                _panel.normalConfirm.confirmBtn.Set(_confirmStr, _cost);
                _panel.normalConfirm.cancelBtnTxt.text = _cancelStr;
            }

            _panel.Open();
        }
    }
}
