using TMPro;
using UnityEngine;
//TextMesh pro font style Resources
[ExecuteInEditMode]
public class TextStylerTWD : MonoBehaviour
{

    /// <summary>
    /// Indexed by StyleType values, so entries must stay in the same order as the enum; index 0 is
    /// the empty None entry.
    /// </summary>
    public static readonly FontSettings[] fontSettings = {
        new FontSettings(string.Empty, 0, string.Empty, FontStyles.Normal),
        new FontSettings("asfalto_sdf", 120, "megaheader"),           //  Header 128 was limiting on Purchase Results. Was 50.
        new FontSettings("asfalto_sdf", 85, "megaheader"),            //  Town Name on TH info
        new FontSettings("asfalto_sdf", 60, "megaheader"),            //  Header text on Chest + Standard Window Header Title
        new FontSettings("asfalto_sdf", (60), "header"),            //  Header text on Chest + Standard Window Header Title
        new FontSettings("Trebuchet_MS_sdf", 45, "body"),           //  Secondary Text on Survivors
        new FontSettings("Trebuchet_MS_Bold_sdf", 45, "body"),      //  Building Info Panel - Stats + Economy
        new FontSettings("Trebuchet_MS_sdf", 40, "body"),           //  Default small + medium font
        new FontSettings("Trebuchet_MS_sdf", 40, "bodysecondary"),      //  Default medium size font
        new FontSettings("Trebuchet_MS_Bold_sdf", 40, "body"),
        new FontSettings("Trebuchet_MS_Italic_sdf", 40, "body"),
        new FontSettings("Trebuchet_MS_sdf", 40, "background"),     //  background text
        new FontSettings("Trebuchet_MS_sdf", 35, "body"),           
        new FontSettings("Trebuchet_MS_sdf", 35, "bodysecondary"),           
        new FontSettings("Trebuchet_MS_Bold_sdf", 35, "stat"),           
        new FontSettings("asfalto_sdf_ztest", (60), "megaheader"),                //  Header text with Screnn Effect on DataServerOffline Panel
        new FontSettings("asfalto_sdf_stroke", (72), "mainbuttontext"), //  Actions buttons Title - Faster, Repair, Close buttons
        new FontSettings("asfalto_sdf", (120), "body"),           
        new FontSettings("asfalto_sdf", (120), "backgroundlower"),           
        new FontSettings("Trebuchet_MS_sdf", (85), "body"),     //  Number of Survivors in Survivor Manager           
    };

#pragma warning disable 108
    /// <summary>
    /// Font asset name, point size, color style name and font style for one text style.
    /// </summary>
    public class FontSettings
    {
        public string fontName;
        public int size;
        public string colorStyle;
        public FontStyles style;

        public FontSettings(string name, int size, string colorStyle = "", FontStyles style = FontStyles.Normal)
        {
            this.fontName = name;
            this.size = size;
            this.colorStyle = colorStyle;
            this.style = style;
        }
    }
#pragma warning restore 108

    /// <summary>
    /// Each value is an index into fontSettings; adding a style needs a matching entry at the same
    /// position.
    /// </summary>
    public enum StyleType
    {
        None = 0,
        MegaHeader = 1,
        NormalHeader = 2,
        SmallHeader = 3,
        SmallHeader_Secondary = 4,
        LargeBody = 5,
        LargeBody_Bold = 6,
        NormalBody = 7,
        NormalBody_Secondary = 8,
        NormalBody_Bold = 9,
        NormalBody_Italic = 10,
        NormalBody_Dark = 11,
        SmallBody = 12,
        SmallBody_Secondary = 13,
        SmallBody_Bold = 14,
        SmallHeaderZTestAlways = 15,
        PrimaryButton = 16,
        OfferHeaderLight = 17,
        OfferHeaderDark = 18,
        OfferFeaturedText = 19,
    }

    [SerializeField]
    private StyleType _style = StyleType.NormalBody;

    /// <summary>
    /// None falls back to the serialized style, and a null field falls back to this object's
    /// TextMeshProUGUI, found or created.
    /// </summary>
    public void SetStyle(StyleType type = StyleType.None, TextMeshProUGUI textField = null)
    {
        if (type == StyleType.None) {
            type = _style;
        }

        if (textField == null) {
            textField = this.FindOrCreate<TextMeshProUGUI>();
        }
    }
}
