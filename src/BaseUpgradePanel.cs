/*
 * Holds inspector references to an upgrade screen's building displays and close button, and sits
 * on the Panel layer.
 */
using UnityEngine;
using TMPro;

public class BaseUpgradePanel : UIPanel
{
    [Header("Base Upgrade Panel")]
    public BuildingDisplay[]    buildingDisplays;
    
    public BuildingDisplay radioBuilding;
    public BuildingDisplay survivorsBuilding;
    
    public UIButton closeBtn;

    public override UIConfig.LayerNames Layer  { get { return UIConfig.LayerNames.Panel; } }
}
