using System.Collections.Generic;
using AlvaTra;
using ServerData.Buildings;

namespace UI.HUD.Production
{
    /// <summary>
    /// Event handler signal to trigger when the building list has been updated.
    /// </summary>
    /// <param name="buildings"></param>
    public delegate void BuildingsUpdatedHandler(List<KeyValuePair<IBuilding, Timer>> buildings);
}
