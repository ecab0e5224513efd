using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class SurvivorDetailsArtManager : MonoBehaviour
{
    #region Material Pointers

    [Header("Material Pointers")]
    [Validation.Required(1, "Survivors Detail BG Material Missing", false, true)]
    public Material bgMaterial;
    [Validation.Required(1, "Survivors Detail Survivor Material Missing", false, true)]
    public Material survivorMaterial;
    [Validation.Required(1, "Survivors Detail Council Material Missing", false, true)]
    public Material councilMaterial;
    #endregion
    
    #region Bg Background
    [Header("BG Sprite Pointers")]
    [SerializeField]
    [Validation.Required(1, "Survivors Detail Missing its Background Image", false, true)]
    public Image bgImage;
    
    [SerializeField]
    public Sprite[] bgSprites;
    private int lastBgChannel;
    private int lastSprite;
    #endregion
    #region Sequencing

    [Header("Intro Settings")]
    public float bgIntroTime = 0.6f;
    public float portraitDelay = .2f;
    public float portraitIntroTime = 0.3f;

    #endregion
    #region "Unity"

    private void Start()
    {
        Reset();
    }

    #endregion
    #region Randomizers
    /// <summary>
    /// Selects a new array element that's not the same as the last one passed
    /// </summary>
    /// <param name="lastValue"></param>
    /// <param name="range"></param>
    /// <returns></returns>
    private int RandomArrayElement(int lastValue, int range)
    {
        var rand = Random.Range(0,range);
        
        // keep looping to get a new value
        while (range > 1 && rand == lastValue)
        {
            rand = Random.Range(0, range);
        }
        return rand;
    }
    
    /// <summary>
    /// Sets the channel to sample the RGBA values from the Bg sprite texture
    /// </summary>
    /// <param name="targetChannel"></param>
    private void SetChannelPicker(Material mat, string prop, int targetChannel)
    {
        // Turns a channel index into a one-hot mask for the shader; out-of-range values fall back
        // to red.
        switch (targetChannel)
        {
            // Select "R" (0th index of 'xyzw')
            case 0: 
                mat.SetVector(prop, new Vector4(1,0,0,0));
                break;

            // Select "G" (1st index of 'xyzw')                
            case 1:
                mat.SetVector(prop, new Vector4(0,1,0,0));
                break;

            // Select "B" (2nd index of 'xyzw')
            case 2:
                mat.SetVector(prop, new Vector4(0,0,1,0));
                break;
            
            // Select "A" (3rd index of 'xyzw')
            case 3:
                mat.SetVector(prop, new Vector4(0,0,0,1));
                break;

            // Default for Gradient 
            default:
                mat.SetVector(prop, new Vector4(1,0,0,0));
                break;
        }
    }
    #endregion
    #region Sprite Changers
    private void SetSprite(Image img, Sprite spr)
    {
        if (img != null && spr != null)
        {
            img.sprite = spr;
        }
    }
    #endregion
    #region Effects"

    /// <summary>
    /// Animates the survivor Details artwork in
    /// </summary>
    public void IntroEffect(bool isCouncil, float dur)
    {
        // StartCoroutine fails on an inactive object, so the effect is skipped while hidden.
        if(gameObject.activeInHierarchy)
            StartCoroutine(Intro(isCouncil ,dur));
    }

    private IEnumerator Intro(bool isCouncil, float overrideDuration = 1f)
    {
        // lastSprite and lastBgChannel are never updated, so a repeat is avoided only against
        // index 0.
        SetSprite(bgImage, bgSprites[RandomArrayElement(lastSprite,bgSprites.Length)]);
        // A range of 2 only ever picks the R or G channel.
        SetChannelPicker(bgMaterial, "_Picker" ,RandomArrayElement(lastBgChannel, 2));
        
        // Falloff tweens from the 0.5 set in Reset down to 0.03, scaled by the duration
        // multiplier.
        bgMaterial.DOFloat(0.03f, "_SunFalloff", bgIntroTime * overrideDuration);

        yield return Yielders.Seconds(portraitDelay * overrideDuration);
        
    }
    public void Reset()
    {
        bgMaterial.SetFloat("_SunFalloff", .5f);
    }
    #endregion
}
