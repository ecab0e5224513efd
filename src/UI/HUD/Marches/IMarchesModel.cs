using System.Collections.Generic;

namespace UI.HUD.Marches
{
    /// <summary>
    /// Event handler signal to trigger when new marches are ready.
    /// </summary>
    /// <param name="raidingParties"></param>
    public delegate void MarchesUpdatedHandler(ICollection<RaidingParty> raidingParties);
}
