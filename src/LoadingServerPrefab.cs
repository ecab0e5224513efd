using System.Collections;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using UnityEngine;

public class LoadingServerPrefab : MonoBehaviour {

	public TextMeshProUGUI serverTxt;
	public Image bgImage;
	public Image[] loadingBars;
	private bool _isAnimating;

    /// <summary>
    /// With showText true and txt null, the text is left as it was.
    /// </summary>
    public void Play(bool showText = true, bool showImg = true, string txt = null)
    {
        if (serverTxt != null)
        {
            if (showText)
            {
                if (txt != null)
                {
                    serverTxt.text = txt;
                }
            }
            else
            {
                serverTxt.gameObject.SetActive(false);
            }
        }
        if (bgImage != null)
        {
            if (!showImg)
            {
                Color c = bgImage.color;
                c.a = 0f;
                bgImage.color = c;
            }
        }
        _isAnimating = true;
        // Calling Play again while running starts a second coroutine over the same bars.
        StartCoroutine(animateBar());
    }
    public void Stop()
    {
        _isAnimating = false;
    }
    IEnumerator animateBar()
    {
        int currIndex = 0;
        while (_isAnimating)
        {
            for (int i = 0; i < loadingBars.Length; i++)
            {
                if (i == currIndex)
                {
                    loadingBars[i].gameObject.SetActive(true);
                }
                else
                {
                    loadingBars[i].gameObject.SetActive(false);
                }
            }
            // Wraps at Length - 2, so the last bar never lights: with 4 bars the sequence is 0, 1,
            // 2, 0.
            if (currIndex < loadingBars.Length - 2)
            {
                currIndex++;
            }
            else
            {
                currIndex = 0;
            }
            // Each bar stays lit 0.2 seconds; after Stop the loop exits at the next step, leaving
            // the last bar shown.
            yield return new WaitForSeconds(0.2f);
        }
    }
}
