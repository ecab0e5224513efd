/*
 * Provides press-and-hold tooltips. A ToolTipButton that holds an IToolTip shows the shared
 * Tooltip singleton with that header and body on pointer down and hides it on pointer up. Tooltip
 * hides the header or body text object when its string is empty, and Hide blanks both texts after
 * hiding the canvas.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using TMPro;

namespace UI.ToolTips
{
    public class ToolTipButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        IToolTip ToolTip { get; set; }

        public void SetToolTip(IToolTip toolTip)
        {
            ToolTip = toolTip;
        }

        public void ClearToolTip()
        {
            ToolTip = null;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (ToolTip != null)
            {
                Tooltip.instance.Show(ToolTip.Header, ToolTip.Body);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Hides even when no tooltip is set, so releasing a press on a cleared button still
            // hides any visible tooltip.
            Tooltip.instance.Hide();
        }
    }
}

public class Tooltip : SingletonMonoBehaviour<Tooltip, CreateOnRequest>
{
    public TextMeshProUGUI headerTxt;
    public TextMeshProUGUI bodyTxt;

    public CanvasGroup canvas;

    public void Show(string header = "", string body = "")
    {
        if (header == string.Empty)
        {
            headerTxt.gameObject.SetActive(false);
        }
        else
        {
            headerTxt.gameObject.SetActive(true);
            headerTxt.text = header;
        }

        if (body == string.Empty)
        {
            bodyTxt.gameObject.SetActive(false);
        }
        else
        {
            bodyTxt.gameObject.SetActive(true);
            bodyTxt.text = body;
        }

        canvas.SetVisible(true);
    }

    public void Hide()
    {
        canvas.SetVisible(false);
        headerTxt.text = string.Empty;
        bodyTxt.text = string.Empty;
    }
}
