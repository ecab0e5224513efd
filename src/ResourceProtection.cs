/*
 * Defines a building that owns a Plattle of plots and reports how much of each resource its
 * current level protects. Serialize writes the base building data first, then the plot data.
 */
using System;
using static JsonSerializable;


using ServerData.Buildings;

public class ResourceProtection : Building, IPlattleOwner
{
    private Plattle plattle = new Plattle();
    public Plattle Plattle
    {
        get { return plattle; }
    }

    public override void Serialize(IStreamSerializer s)
    {
        base.Serialize(s);
        Plattle.Serialize(s);
    }

    public int ProtectedResourceAmount(ResourceDescription.Type type)
    {
        ResourceDescription res = GameData.Instance.GetResource(type);
        if (res == null)
        {
            return 0;
        }

        // The effect name is "protected_" followed by the resource symbol. An unknown resource
        // type returns 0 without reading any effect.
        string effectName = string.Format("protected_{0}", res.symbol);
        return (int)CurrentDescLevel().GetEffect(effectName, 0);
    }
}
