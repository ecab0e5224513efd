/*
 * A popup panel that lists, for each building level, the effects that change from the previous
 * level. DisplayInfo finds the panel, stores the building and opens it. OnEnter fills the header
 * texts and spawns one pooled row per level, and OnExit recycles those rows.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class BuildingInfoPanel : UIPanel 
{
	public TextMeshProUGUI	headerTxt;
	public TextMeshProUGUI	levelTxt;
	public TextMeshProUGUI	descTxt;

	public RectTransform	listRoot;
	public BuildingInfoListDisplay infoPrefab;

	Building _building;

	private void Start() 
	{
		EscapeButton.onClick.AddListener(Close);
	}

	public static void DisplayInfo(ServerData.Buildings.IBuilding building) 
	{
		BuildingInfoPanel panel = UIMgr.Instance.FindPanel<BuildingInfoPanel>();
		// The as cast gives null for any IBuilding that is not a Building. OnEnter reads
		// _building, so it must be set before Open.
		panel._building = building as Building;

		panel.Open();
	}

	public override UIConfig.LayerNames Layer 
	{
		get { return UIConfig.LayerNames.Popup; }
	}

	protected override void OnEnter() 
	{
		base.OnEnter();

		headerTxt.text = _building.Desc().name;
		levelTxt.text = "Level " + _building.Level();
		descTxt.text = _building.Desc().flavor_text;

		PopulateInfo();
	}

	protected override void OnExit() 
	{
		base.OnExit();
		// Recycling the rows on exit means the next open starts from an empty list rather than
		// stacking new rows under the old ones.
		DisablePool.instance.RecycleAllChildren(listRoot);
	}

	private void PopulateInfo() 
	{
		BuildingDesc desc = _building.Desc();

		StringBuilder sb = new StringBuilder();
		// Starts at level 1, so level 0 serves only as the baseline for comparison. For example,
		// four levels produce rows 1 to 3.
		for (int i = 1; i < desc.levels.Count; i++) 
		{
			string[] keys = desc.GetLevel(i).GetEffectKeys();

			// One builder is reused for every row and cleared here.
			sb.Length = 0;
			for (int j = 0; j < keys.Length; j++) 
			{	
				string key = LanguageManager.Get("BuildingEffect_" + keys[j]);
				// Effects that have no localized name are left out of the row.
				if (string.IsNullOrEmpty(key)) 
				{
					continue;
				}

				float val = desc.GetLevel(i).GetEffect(keys[j], -1);
				float prevVal = 0;
				if (i > 0) 
				{
					prevVal = desc.GetLevel(i-1).GetEffect(keys[j] , -1);
				}

				// An effect is listed only when its value differs from the previous level's value.
				if (val != prevVal) 
				{
					sb.Append(key);
					sb.Append(" (");
					sb.Append(val);
					sb.Append(")\n");
				}
			}

			BuildingInfoListDisplay info = DisablePool.instance.SpawnOnParent<BuildingInfoListDisplay>(infoPrefab, listRoot);
			// i%2 alternates the row colour: odd levels get the secondary colour.
			info.Set(i.ToString(), sb.ToString(), i%2);
		}
	}
}
