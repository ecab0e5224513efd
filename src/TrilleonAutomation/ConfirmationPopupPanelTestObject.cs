/*
 * Lets tests reach the confirmation popup panel and its big confirm button's game object, looking
 * the panel up on every read.
 */
using UnityEngine;

namespace TrilleonAutomation
{
    public class ConfirmationPopupPanelTestObject : MonoBehaviour
    {
        public static ConfirmationPopupPanel primary
        {
            get { return UIMgr.Instance.FindPanel<ConfirmationPopupPanel>(); }
        }
        public static GameObject button_bigConfirm
        {
            get { return primary.bigConfirm.confirmBtn.gameObject; }
        }
    }
}
