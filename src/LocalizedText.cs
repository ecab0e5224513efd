/*
 * Shows the current language's text for Key on the attached TextMeshProUGUI, at Start, on SetKey,
 * and whenever LanguageManager refreshes all texts.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedText : MonoBehaviour
{
    public string Key;

    // Use this for initialization
    private void Start()
    {
        Refresh();
    }

    public void SetKey(string key) {
        this.Key = key;
        Refresh();
    }

    public void Refresh() {
        GetComponent<TextMeshProUGUI>().text = LanguageManager.instance.GetValue(Key);
    }
}
