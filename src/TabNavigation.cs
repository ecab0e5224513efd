/*
 * On each Tab key press, moves the EventSystem selection to the Selectable that the current one's
 * navigation finds below it. It does nothing when there is no event system, no selection or no
 * Selectable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabNavigation : MonoBehaviour
{
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.currentSelectedGameObject == null)
            {
                return;
            }

            Selectable selected = system.currentSelectedGameObject.GetComponent<Selectable>();
            if (selected == null)
            {
                return;
            }

            Selectable next = selected.FindSelectableOnDown();
            if (next != null)
            {
                InputField inputfield = next.GetComponent<InputField>();
                if (inputfield != null)
                {
                    // An InputField target first gets a synthetic pointer click, so it is handled
                    // as if clicked and not only selected.
                    inputfield.OnPointerClick(new PointerEventData(system));
                }

                system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
            }
        }
    }

}
