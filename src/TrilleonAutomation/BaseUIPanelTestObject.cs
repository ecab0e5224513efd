/*
 * Gives test scripts static access to the base panel and its build and action buttons, looking the
 * panel up again on every read.
 */
using UnityEngine;

namespace TrilleonAutomation
{
    public class BaseUIPanelTestObject : MonoBehaviour
    {
        public static BaseUIPanel primary
        {
            get { return UIMgr.Instance.FindPanel<BaseUIPanel>(); }
        }
        public static UnityEngine.UI.Button button_build
        {
            get { return primary.buildBtn; }
        }
        public static UnityEngine.UI.Button button_genericActionButton
        {
            get { return primary.actionBtn; }
        }
    }
}
