using UnityEngine;
using UnityEngine.UI;

namespace UI.Utility.Popups.Concrete
{
    /// <summary>
    /// Popup showing the base's fortifications and repairing them once the repair cooldown is over.
    /// </summary>
    public class FortificationsPanel : UIPanel
    {
        public ProgressItem fortificationsBar;
        public Button repairBtn;
        public GameObject repairCooldownObj;
        public TimerDisplay repairCooldownTimer;

        private ServerData.Fortifications _fortifications;

        public override UIConfig.LayerNames Layer
        {
            get { return UIConfig.LayerNames.Popup; }
        }

        /// <summary>
        /// The panel follows this object while it is open; Character.fortifications is merged in
        /// place by each reply, so it stays the live one.
        /// </summary>
        public static void View(ServerData.Fortifications fortifications)
        {
            FortificationsPanel panel = UIMgr.Instance.FindPanel<FortificationsPanel>();
            panel._fortifications = fortifications;
            panel.Open();
        }

        public override void Awake()
        {
            base.Awake();
            EscapeButton.onClick.AddListener(Close);
            repairBtn.onClick.AddListener(OnRepairClick);
        }

        protected override void OnDestroy()
        {
            EscapeButton.onClick.RemoveListener(Close);
            repairBtn.onClick.RemoveListener(OnRepairClick);
            base.OnDestroy();
        }

        protected override void OnEnter()
        {
            base.OnEnter();
            // Removed in OnExit, so a closed panel no longer redraws.
            _fortifications.Changed += UpdateDisplay;
            UpdateDisplay();
        }

        protected override void OnExit()
        {
            base.OnExit();
            _fortifications.Changed -= UpdateDisplay;
            repairCooldownTimer.Clear();
        }

        /// <summary>
        /// Repair is offered only for damaged fortifications outside the cooldown; during the
        /// cooldown its countdown shows, and its end redraws the panel.
        /// </summary>
        private void UpdateDisplay()
        {
            fortificationsBar.SetProgressBarWithNums(_fortifications.current, _fortifications.max, false, true);

            repairBtn.interactable = _fortifications.IsDamaged && !_fortifications.InRepairCooldown;

            repairCooldownObj.SetActive(_fortifications.InRepairCooldown);
            if (_fortifications.InRepairCooldown)
            {
                repairCooldownTimer.Set(_fortifications.nextRepairAt, UpdateDisplay);
            }
            else
            {
                repairCooldownTimer.Clear();
            }
        }

        /// <summary>
        /// The reply carries the repaired fortifications, whose Changed event redraws the panel.
        /// The UI stays locked until it arrives, or until the standard error handler unlocks it.
        /// </summary>
        private void OnRepairClick()
        {
            UIMgr.Instance.IsUILocked = true;
            FortificationsMessages.Repair(OnRepairSuccess, ErrorPanel.DoStandardErrorUnlockUI);
        }

        private void OnRepairSuccess(NetMsg.Response response)
        {
            UIMgr.Instance.IsUILocked = false;
        }
    }
}
