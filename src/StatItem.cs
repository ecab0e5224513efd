/*
 * Fills one row or tile that shows a survivor stat, a survivor class, a resource amount, stamina
 * or a time, each with an icon, a title and value text. Setters pick the icon, color and title
 * through static lookup switches. The public ones are shared with other displays, as
 * StatLevelUpDisplay does with GetStatTitle. Stat and class setters record which of the two the
 * row shows, so ClickStatItem can pop up a matching description when showDescription is on. Most
 * paths null-check optional references such as valueTxt, titleTxt, fillArea and statBtn, but the
 * resource, stamina and time setters write to them directly.
 */
using ServerData.Map.Nodes;
using UnityEngine;
using UnityEngine.UI;
using static SurvivorBase;

public class StatItem : MonoBehaviour
{
	/// <summary>
	/// Tint colors for resource icons, chosen by GetResourceColor; any other resource type falls
	/// back to INVALID_COLOR.
	/// </summary>
	public static readonly Color FOOD_COLOR = new Color(0.28f, 0.6f, 0.28f);
	public static readonly Color FUEL_COLOR = new Color(0.78f, 0.36f, 0.12f);
	public static readonly Color SALVAGE_COLOR = new Color(0.54f, 0.63f, 0.72f);
	public static readonly Color LUMBER_COLOR = new Color(0.81f, 0.19f, 0.12f);
	public static readonly Color INVALID_COLOR = Color.grey;

	/// <summary>
	/// Fallback icon for resource and class types that have no case of their own; GetStatIcon
	/// returns null instead.
	/// </summary>
	private static readonly ImageRef INVALID_ICON = new ImageRef("s3_msdf_star", "s3_msdf_icons_info");

	private static readonly ImageRef ACCURACY_ICON = new ImageRef("s3_msdf_accuracy", "s3_msdf_icons_info");
	private static readonly ImageRef ATTACK_ICON = new ImageRef("s3_msdf_attack", "s3_msdf_icons_info");
	private static readonly ImageRef AVOIDANCE_ICON = new ImageRef("s3_msdf_avoidance", "s3_msdf_icons_info");
	private static readonly ImageRef DEFENSE_ICON = new ImageRef("s3_msdf_defense", "s3_msdf_icons_info");
	private static readonly ImageRef HEALTH_ICON = new ImageRef("s3_msdf_health", "s3_msdf_icons_info");
	private static readonly ImageRef POWER_ICON = new ImageRef("s3_icons_power", "s3_msdf_icons_info");
	private static readonly ImageRef LEADERSHIP_ICON = new ImageRef("s3_msdf_leadership", "s3_msdf_icons_info");
	private static readonly ImageRef LOAD_ICON = new ImageRef("s3_msdf_load", "s3_msdf_icons_info");
	private static readonly ImageRef GATHER_SPEED_ICON = new ImageRef("s3_msdf_loot", "s3_msdf_icons_info");
	private static readonly ImageRef MARCH_SPEED_ICON = new ImageRef("s3_msdf_timer", "s3_msdf_icons_info");

	private static readonly ImageRef FOOD_ICON = new ImageRef("s3_msdf_food_cropped", "s3_msdf_icons_info");
	private static readonly ImageRef FUEL_ICON = new ImageRef("s3_msdf_fuel_cropped", "s3_msdf_icons_info");
	private static readonly ImageRef SALVAGE_ICON = new ImageRef("s3_msdf_salvage_cropped", "s3_msdf_icons_info");
	private static readonly ImageRef LUMBER_ICON = new ImageRef("s3_msdf_lumber_cropped", "s3_msdf_icons_info");


	private static readonly ImageRef SNIPER_ICON = new ImageRef("ui_icon_atlas_class_sniper", "s3_msdf_icons_info");
	private static readonly ImageRef GUARD_ICON = new ImageRef("ui_icon_atlas_class_guard", "s3_msdf_icons_info");
	private static readonly ImageRef SCAVENGER_ICON = new ImageRef("ui_icon_atlas_class_scavenger", "s3_msdf_icons_info");
	private static readonly ImageRef ASSULT_ICON = new ImageRef("ui_icon_atlas_class_warrior", "s3_msdf_icons_info");

	/// <summary>
	/// Captured in Awake from the prefab's text color, so SetValueBuffState(false) can restore it
	/// after a buffed color.
	/// </summary>
	Color defaultValueColor;
	

	public WebSprite icon;

	public TMPro.TextMeshProUGUI valueTxt;
	public TMPro.TextMeshProUGUI titleTxt;

	public Image fillArea;

	public bool showDescription;
	public Button statBtn;

	public GameObject failObj;

	/// <summary>
	/// Each setter that assigns one of statType and classType resets the other to Invalid, so at
	/// most one is set. The resource, stamina and time setters touch neither, so a click on such a
	/// row reflects the last stat or class that was set.
	/// </summary>
	private Stat statType = Stat.Invalid;
	private SurvivorBase.Class classType = SurvivorBase.Class.Invalid;
	public Stat Stat { get { return statType; } }

	private void Awake() {
		if(valueTxt) {
			defaultValueColor = valueTxt.color;
		}
	}

	void Start()
	{
		if (statBtn != null) {
			this.statBtn.onClick.AddListener(ClickStatItem);
		}
		// The fail marker starts hidden until SetFail shows it.
		if(failObj != null) {
			failObj.SetActive(false);
		}
	}

	public void ClickStatItem()
	{

		if (showDescription == true) {

			string title = string.Empty;
			string desc = string.Empty;

			Debug.Log("Stat Item go clicked");

			if (statType != Stat.Invalid) {
				Debug.Log("this is a stat type");
				title = GetStatTitle(statType);
				desc = GetSurvivorStatDescription(statType);
			}

			// The class check runs after the stat check, so the class text would win if both were
			// set.
			if (classType != SurvivorBase.Class.Invalid) {
				Debug.Log("this is a class type");
				title = GetSurvivorClassStatTitle(classType);
				desc = GetSurvivorClassDescription(classType);
			}

			// A popup appears only when both the title and the description exist.
			if (title != string.Empty && desc != string.Empty && title != null && desc != null) {
				HudMessagePanel.Build()
					.Title(title)
					.Message(desc)
					.ShowTime(2f)
					.Show();
			}
		}
	}

	public void SetWithEntry(StatEntry entry)
	{
		statType = entry.stat;
		classType = SurvivorBase.Class.Invalid;

		if (entry.StatIcon != null && icon != null)
		{
			icon.ImageRef = entry.StatIcon;
		}

		if (valueTxt != null)
		{
			valueTxt.text = string.Format("{0}", Mathf.FloorToInt(entry.ValueWithSelfBonus));
			// The text shows the bonus-inclusive value, floored, and is colored as buffed only
			// when the bonus raises it above the base value.
			SetValueBuffState(entry.ValueWithSelfBonus > entry.value);

		}
		if (fillArea != null)
		{
			// Casting to float before dividing avoids integer division: value 37.8 with max 100
			// fills the bar to 37 / 100 = 0.37. The bar uses the base value and max, while the
			// text, overwritten just after, shows the bonus-inclusive pair, such as "40 / 110".
			fillArea.fillAmount = (float)Mathf.FloorToInt(entry.value) / Mathf.FloorToInt(entry.max);
			valueTxt.text = string.Format("{0} / {1}", Mathf.FloorToInt(entry.ValueWithSelfBonus), Mathf.FloorToInt(entry.MaxWithSelfBonus));
		}

		if (titleTxt != null)
		{
			titleTxt.text = GetStatTitle(entry.stat);
		}
	}

	public void SetValue(float value, float max = 0f)
	{

		if (!valueTxt)
		{
			return;
		}

		// With the default max of 0, or any non-positive max, only the floored value is shown;
		// value 12.9 with max 20 gives "12 / 20".
		valueTxt.text = max > 0 ? string.Format("{0} / {1}", Mathf.FloorToInt(value), Mathf.FloorToInt(max)) : string.Format("{0}", Mathf.FloorToInt(value));
	}

	public void SetValue(string value, string max = "")
	{

		if (!valueTxt)
		{
			return;
		}

		// The default empty max shows the value alone.
		valueTxt.text = max != string.Empty ? string.Format("{0} / {1}", value, max) : string.Format("{0}", value);
	}

	public void SetValueBuffState(bool isBuffed) {
		if(!valueTxt) {
			return;
		}

		SetValueColor(isBuffed ? UIConfig.UIColor.StatBuffed : defaultValueColor);

	}

	public void SetValueColor(Color color) {
		if (!valueTxt) {
			return;
		}

		valueTxt.color = color;
	}


	public void SetFail(bool didFail)
	{
		failObj.SetActive(didFail);
	}

	/// <summary>
	/// A null valueStr leaves the current value text in place, while an empty string clears it;
	/// SetStatIconNameWithEmptyStatAndType relies on that difference.
	/// </summary>
	public void SetStatIconnameWithTypeValueStr(SurvivorBase.Stat type, string valueStr = null)
	{
		statType = type;
		classType = SurvivorBase.Class.Invalid;

		this.icon.ImageRef = GetStatIcon(type);

		if (titleTxt != null)
		{
			titleTxt.text = GetStatTitle(type);
		}

		if (valueTxt != null && valueStr != null)
		{
			valueTxt.text = valueStr;
		}
	}

	public void SetStatIconNameWithType(SurvivorBase.Stat type)
	{
		SetStatIconnameWithTypeValueStr(type);
	}

	/// <summary>
	/// The integer is shown in full, not shortened as AmountToString would.
	/// </summary>
	public void SetStatIconNameWithTypeValue(SurvivorBase.Stat type, int value)
	{
		string valueStr = value.ToString();
		SetStatIconnameWithTypeValueStr(type, valueStr);
	}

	public void SetStatIconNameWithEmptyStatAndType(SurvivorBase.Stat type)
	{
		SetStatIconnameWithTypeValueStr(type, string.Empty);
	}

	public void SetStaminaLabel(int value)
	{
		titleTxt.text = LanguageManager.Get("Energy");
		icon.ImageRef = new ImageRef("s3_msdf_stamina_bolt",  "s3_msdf_icons_info");
		// The icon is reset to white because resource rows tint it, and a reused item would
		// otherwise keep the last resource color.
		icon.ImageCom.color = Color.white;
		valueTxt.text = AmountToString(value);
	}

	public void SetTime(int value)
	{
		titleTxt.text = "Gather Time";
		icon.ImageRef = MARCH_SPEED_ICON;
		icon.ImageCom.color = Color.white;
		// The value is treated as a count of seconds and formatted as a duration.
		valueTxt.text = Timestamp.FormatSecondsFromNow(value);
	}

	public void SetStatIconNameWithResourceTypeValue(ResourceNode.ResourceType resourceType, int value)
	{
		titleTxt.text = GetResourceStatTitle(resourceType);
		icon.ImageRef = GetResourceIcon(resourceType);
		icon.ImageCom.color = GetResourceColor(resourceType);

		valueTxt.text = AmountToString(value);
	}

	public void SetClassIconNameWithClassType(SurvivorBase.Class type)
	{
		statType = SurvivorBase.Stat.Invalid;
		classType = type;

		icon.ImageRef = GetSurvivorClassIcon(type);

		if (titleTxt != null)
		{
			titleTxt.text = GetSurvivorClassStatTitle(type);
		}

		if (valueTxt != null)
		{
			valueTxt.text = string.Empty;
		}
	}

	/// <summary>
	/// Worked examples: 1500 gives "1.5k" and 2500000 gives "2.5m". Both comparisons are strict, so
	/// 1000 stays "1000" and exactly 1000000 gives "1000.0k".
	/// </summary>
	public string AmountToString(int value)
	{
		if (value > 1000000)
		{
			return string.Format("{0:0.0}m", value / 1000000.0f);
		}
		else if (value > 1000)
		{
			return string.Format("{0:0.0}k", value / 1000.0f);
		}

		return value.ToString();
	}

	/// <summary>
	/// Stats without a case, Invalid included, map to null, so SetStatIconnameWithTypeValueStr then
	/// assigns a null ImageRef to the icon.
	/// </summary>
	public static ImageRef GetStatIcon(SurvivorBase.Stat stat)
	{
		switch (stat)
		{
			case SurvivorBase.Stat.Accuracy: return ACCURACY_ICON;
			case SurvivorBase.Stat.Attack: return ATTACK_ICON;
			case SurvivorBase.Stat.Avoidance: return AVOIDANCE_ICON;
			case SurvivorBase.Stat.Defense: return DEFENSE_ICON;
			case SurvivorBase.Stat.Health: return HEALTH_ICON;
			case SurvivorBase.Stat.Power: return POWER_ICON;
			case SurvivorBase.Stat.Leadership: return LEADERSHIP_ICON;
			case SurvivorBase.Stat.Load: return LOAD_ICON;
			case SurvivorBase.Stat.GatherSpeed: return GATHER_SPEED_ICON;
			case SurvivorBase.Stat.MarchSpeed: return MARCH_SPEED_ICON;
			default: return null;
		}
	}

	/// <summary>
	/// Titles here and in the other lookups are fixed English strings, not LanguageManager lookups.
	/// Unmatched stats return null, which ClickStatItem treats as no popup.
	/// </summary>
	public static string GetStatTitle(SurvivorBase.Stat stat)
	{
		switch (stat) {
			case SurvivorBase.Stat.Accuracy: return "Accuracy";
			case SurvivorBase.Stat.Attack: return "Attack";
			case SurvivorBase.Stat.Avoidance: return "Avoidance";
			case SurvivorBase.Stat.Defense: return "Defense";
			case SurvivorBase.Stat.Health: return "Health";
			case SurvivorBase.Stat.Power: return "Power";
			case SurvivorBase.Stat.Leadership: return "Leadership";
			case SurvivorBase.Stat.Load: return "Load";
			case SurvivorBase.Stat.GatherSpeed: return "Gather Speed";
			case SurvivorBase.Stat.MarchSpeed: return "March Speed";
			default: return null;
		}
	}

	static Color GetResourceColor(ResourceNode.ResourceType resourceType)
	{
		switch (resourceType) {
			case ResourceNode.ResourceType.Food:    return FOOD_COLOR;
			case ResourceNode.ResourceType.Fuel:    return FUEL_COLOR;
			case ResourceNode.ResourceType.Salvage: return SALVAGE_COLOR;
			case ResourceNode.ResourceType.Lumber:  return LUMBER_COLOR;
			default:                                return INVALID_COLOR;
		}
	}

	static ImageRef GetResourceIcon(ResourceNode.ResourceType resourceType)
	{
		switch (resourceType) {
			case ResourceNode.ResourceType.Food:	return FOOD_ICON;
			case ResourceNode.ResourceType.Fuel:	return FUEL_ICON;
			case ResourceNode.ResourceType.Salvage: return SALVAGE_ICON;
			case ResourceNode.ResourceType.Lumber:	return LUMBER_ICON;
			default:								return INVALID_ICON;
		}
	}

	public static string GetResourceStatTitle(ResourceNode.ResourceType resourceType)
	{
		switch (resourceType) {
			case ResourceNode.ResourceType.Food:    return "Food";
			case ResourceNode.ResourceType.Fuel:    return "Fuel";
			case ResourceNode.ResourceType.Salvage: return "Salvage";
			case ResourceNode.ResourceType.Lumber:  return "Lumber";
			default:                                return null;
		}
	}

	static ImageRef GetSurvivorClassIcon(SurvivorBase.Class survivorType)
	{
		switch (survivorType) {
			case SurvivorBase.Class.Assault:   return ASSULT_ICON;
			case SurvivorBase.Class.Guard:     return GUARD_ICON;
			case SurvivorBase.Class.Scavenger: return SCAVENGER_ICON;
			case SurvivorBase.Class.Sniper:    return SNIPER_ICON;
			default:                           return INVALID_ICON;
		}
	}

	/// <summary>
	/// Council has a title here but no icon case and no description. It therefore gets
	/// INVALID_ICON, and clicking its row shows no popup.
	/// </summary>
	public static string GetSurvivorClassStatTitle(SurvivorBase.Class survivorType)
	{
		switch (survivorType) {
			case SurvivorBase.Class.Assault:   return "Enforcer";
			case SurvivorBase.Class.Guard:     return "Guard";
			case SurvivorBase.Class.Scavenger: return "Scavenger";
			case SurvivorBase.Class.Sniper:    return "Sniper";
			case SurvivorBase.Class.Council:   return "Council";
			default:                           return null;
		}
	}

	/// <summary>
	/// This is the popup text that ClickStatItem shows for stat rows; unmatched stats give null.
	/// </summary>
	public static string GetSurvivorStatDescription(Stat stat)
	{
		switch (stat) {
			case SurvivorBase.Stat.Accuracy: return "Accuracy determines the Survivor's chance of dealing damage to an enemy.";
			case SurvivorBase.Stat.Attack: return "Attack determines the amount of damage the Survivor can cause to an enemy.";
			case SurvivorBase.Stat.Avoidance: return "Avoidance refers to the Survivor's ability to avoid enemy damage or lower enemy accuracy.";
			case SurvivorBase.Stat.Defense: return "Defense determines the amount of enemy damage a Survivor can repel.";
			case SurvivorBase.Stat.Health: return "Health determines the amount of enemy damage a Survivor can withstand.";
			case SurvivorBase.Stat.Power: return "Power refers to the amount of Power this Survivor or Council Member contributes to your overall Power stat.";
			case SurvivorBase.Stat.Leadership: return "Leadership determines this Council Member's influence over the raiding party's overall morale.";
			case SurvivorBase.Stat.Load: return "Load refers to the amount of resources this Survivor or Council member can carry.";
			case SurvivorBase.Stat.GatherSpeed: return "Gather Speed determines the speed at which a raiding party including this Council Member will gather resources.";
			case SurvivorBase.Stat.MarchSpeed: return "March Speed determines the speed at which a raiding party including this Council Member will move across the map.";
			default: return null;
		}
	}

	/// <summary>
	/// Only the four combat classes have descriptions.
	/// </summary>
	public static string GetSurvivorClassDescription(SurvivorBase.Class survivorType)
	{
		switch (survivorType) {
			case SurvivorBase.Class.Assault: return "Like Michonne, Enforcers are deadly and effective. The best offensive class.";
			case SurvivorBase.Class.Guard: return "Like Abraham, Guards stand like a wall against the enemy. The best defensive class.";
			case SurvivorBase.Class.Scavenger: return "Like Glenn, Scavengers know how to get in and out quickly. A defensive class skilled in Avoidance.";
			case SurvivorBase.Class.Sniper: return "Like Andrea, Snipers know their targets and never waste their shots. An offensive class skilled in Accuracy.";
			default: return null;
		}
	}
}
