/*
 * Each frame, checks the EventSystem's selected object and highlights the InputField found there.
 * It saves and clears the field's TextMeshPro placeholder text, then saves the Image color before
 * tinting it with UIConfig.UIColor.HighlightText. ResetCurrent undoes this when the selection
 * moves to a non-InputField or to another InputField. When nothing at all is selected, the current
 * highlight stays.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextFieldHighlighter : SingletonMonoBehaviour<TextFieldHighlighter, DontCreateOnRequest>
{
    /// <summary>
    /// These three fields hold the saved state of one highlighted field at a time.
    /// </summary>
    InputField current;
    UnityEngine.Color currentColor;
    string placeholder;

    void Update()
    {
        EventSystem sys = EventSystem.current;
        if (sys != null && sys.currentSelectedGameObject != null)
        {
            InputField inputField = sys.currentSelectedGameObject.GetComponent< InputField >();
            if (inputField == null)
            {
                ResetCurrent();
            }

            if (inputField != null && current != inputField)
            {
                // The previous field is restored before the new one is captured, so the saved
                // color and placeholder always belong to the tracked field.
                ResetCurrent();
                current = inputField;
                if ( current.placeholder!= null)
                {
                    TMPro.TextMeshProUGUI placeholderTextMesh = current.placeholder.GetComponent< TMPro.TextMeshProUGUI >();
                    if (placeholderTextMesh != null)
                    {
                        placeholder = placeholderTextMesh.text;
                        placeholderTextMesh.text = string.Empty;
                    }
                }

                Image texFieldImage = current.GetComponent< Image >();
                currentColor = texFieldImage.color;
                texFieldImage.color = UIConfig.UIColor.HighlightText;
            }
        }
    }

    void ResetCurrent( )
    {
        if (current == null)
        {
            return;
        }

        Image texFieldImage = current.GetComponent<Image>();
        texFieldImage.color = currentColor;
        if (current.placeholder != null)
        {
            TMPro.TextMeshProUGUI placeholderTextMesh = current.placeholder.GetComponent<TMPro.TextMeshProUGUI>();
            // The placeholder comes back only if the user left the field empty.
            if (placeholderTextMesh != null && string.IsNullOrEmpty(current.text))
            {
                placeholderTextMesh.text = placeholder;
            }
        }
        // Clearing current makes a repeat call a no-op, and lets the same field be highlighted
        // again when it is next selected.
        current = null;
        placeholder = null;
    }

}
