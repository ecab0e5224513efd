/*
 * Holds shared icon references and tint colors for resources and related stats, plus gain and loss
 * colors, and formats resource values for display. The icons and colors are read-only statics that
 * other displays pick by resource type.
 */
using UnityEngine;

public class ResourceConfig {
    /// <summary>
    /// HUD variants of the resource icons, kept apart from the cropped icons below that are paired
    /// with colors.
    /// </summary>
    public static readonly ImageRef FOOD_ICON_HUD = new ImageRef("s3_msdf_food_128", "s3_msdf_icons_info");
    public static readonly ImageRef FUEL_ICON_HUD = new ImageRef("s3_msdf_fuel_128", "s3_msdf_icons_info");
    public static readonly ImageRef SALVAGE_ICON_HUD = new ImageRef("s3_msdf_salvage_128", "s3_msdf_icons_info");
    public static readonly ImageRef LUMBER_ICON_HUD = new ImageRef("s3_msdf_lumber_128", "s3_msdf_icons_info");
    public static readonly ImageRef AMMO_ICON_HUD = new ImageRef("s3_msdf_hud_bullets", "s3_msdf_icons_info");

    public static readonly ImageRef FOOD_ICON = new ImageRef("s3_msdf_food_cropped", "s3_msdf_icons_info");
    public static readonly Color FOOD_COLOR = new Color(0.28f, 0.6f, 0.28f);
    public static readonly ImageRef FUEL_ICON = new ImageRef("s3_msdf_fuel_cropped", "s3_msdf_icons_info");
    public static readonly Color FUEL_COLOR = new Color(0.78f, 0.36f, 0.12f);
    public static readonly ImageRef SALVAGE_ICON = new ImageRef("s3_msdf_salvage_cropped", "s3_msdf_icons_info");
    public static readonly Color SALVAGE_COLOR = new Color(0.54f, 0.63f, 0.72f);
    public static readonly ImageRef LUMBER_ICON = new ImageRef("s3_msdf_lumber_cropped", "s3_msdf_icons_info");
    public static readonly Color LUMBER_COLOR = new Color(0.81f, 0.19f, 0.12f);
    public static readonly ImageRef AMMO_ICON = new ImageRef("s3_msdf_bullets_cropped", "s3_msdf_icons_info");
    public static readonly Color AMMO_COLOR = new Color(0.89f, 0.65f, 0.14f);

    /// <summary>
    /// Fallback icon and color for resource types without their own entry.
    /// </summary>
    public static readonly ImageRef INVALID_ICON = new ImageRef("s3_msdf_star", "s3_msdf_icons_info");
    public static readonly Color INVALID_COLOR = Color.grey;

    public static readonly ImageRef STAMINA_ICON = new ImageRef("s3_msdf_stamina_bolt", "s3_msdf_icons_info");
    public static readonly Color STAMINA_COLOR = new Color(0.89f, 0.65f, 0.14f);

    public static readonly ImageRef POWER_ICON = new ImageRef("s3_icons_power", "s3_msdf_icons_info");
    public static readonly Color POWER_COLOR = new Color(0.89f, 0.65f, 0.14f);

    /// <summary>
    /// Colors for showing resource gains and losses.
    /// </summary>
    public static readonly Color GAIN_RESOURCES_COLOR = Color.green;
    public static readonly Color LOSE_RESOURCES_COLOR = Color.red;

    /// <summary>
    /// Power is printed as its plain integer, for example 12345 stays "12345", and every other type
    /// goes through the shared resource value formatter.
    /// </summary>
    public static string ValueToString(ResourceDescription.Type type, int value) 
    {
        if (ResourceDescription.Type.Power == type) 
        { // show power as whole number
            return value.ToString();
        }
        
        return UI.Utility.ValueFormattingUtility.ResourceValueToString(value);
    }	
}
