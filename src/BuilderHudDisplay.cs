/*
 * Holds the Inspector-assigned icon, fill image, texts, timer display and state colours for a
 * builder's HUD entry. It has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using ServerData;
using TMPro;

public class BuilderHudDisplay : MonoBehaviour
{
    public Image buildIcon;
    public Image fillImg;
    public TextMeshProUGUI dormantTxt;
    public TimerDisplay progressDisplay;
    public TextMeshProUGUI freeTxt;
    public TextMeshProUGUI finishTxt;
    public Color dormantColor, progressColor, claimableColor;
}
