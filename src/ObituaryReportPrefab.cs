/*
 * Shows an obituary report. The header always uses the fixed failure image, the deceased's
 * portrait fills the single survivor display, and the body is the localized obituary string
 * formatted with the deceased's name.
 */
using UnityEngine;
using TMPro;
using VirtualList;

public class ObituaryReportPrefab : MonoBehaviour, VirtualList.IViewFor<Mailbox.MessageDetails>
{
    public WebSprite            headerImg;
    public SurvivorIconDisplay  deceasedDisplay;

    public GameObject           storyObj;
    public TextMeshProUGUI      storyTxt;

    /// <summary>
    /// Shared by all instances and built once for the type.
    /// </summary>
    private static readonly ImageRef FAIL_BG =
        new ImageRef("/reports/mission_report_fail.png");

    public void Set(Mailbox.MessageDetails details)
    {
        headerImg.gameObject.SetActive(true);

        var report = details.GetReport<ObituaryReport>();
        headerImg.ImageRef = FAIL_BG;

        SetTroop(report.deceased);

        storyTxt.text = LanguageManager.Get(
            "ObituaryReportBody",
            report.deceased.name);
    }

    private void SetTroop(ObituaryReport.TroopData data)
    {
        deceasedDisplay.portrait.ImageRef = data.portrait;
    }
}
