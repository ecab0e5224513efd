/*
 * Holds a scavenge result delivered as a mailbox report. It serializes the rewards plus the XP of
 * the council and survivors. The header text and icon each choose one of three cases by how many
 * rewards there are: none, exactly one, or several.
 */
using UnityEngine;
using System.Text;

public class ScavengeReport : BaseReport
{
    private static readonly ImageRef ICON_NOTHING = new ImageRef("s3_msdf_x", "s3_msdf_icons_info");
    private static readonly ImageRef ICON_RESOURCES = new ImageRef("s3_msdf_loot", "s3_msdf_icons_info");

	public ServerData.Reward[] spoils;
    public TroopData council;
    public TroopData[] survivors;
    
    public class TroopData : JsonSerializable.ISerializable
    {
        public ImageRef portrait;
        public int XpReward;

        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            s.Serialize("portrait", ref this.portrait);
            s.Serialize("xp_reward", ref this.XpReward);
        }
    }
    
    public override void Serialize(JsonSerializable.IStreamSerializer s)
    {
        base.Serialize(s);
		s.SerializeArray<ServerData.Reward>("spoils", ref spoils);
        s.Serialize("council", ref this.council);
        s.SerializeArray<TroopData>("survivors", ref survivors);
    }
    
    public override string ToString()
    {
        // Produces the location, a blank line, then one reward per line. spoils must be non-null
        // here, unlike in HeaderText and icon.
        StringBuilder str = new StringBuilder();
        str.Append(Location);
        str.Append("\n\n");
    
		foreach (ServerData.Reward d in spoils)
		{
			str.Append(d.ToString());
			str.Append("\n");
		}

        return str.ToString();
    }
    
	public override string HeaderText
	{
		get
		{
			// No rewards gives the "nothing" text; a single reward passes its name and quantity
			// into the text; two or more use the general plural text.
			if (spoils == null || spoils.Length == 0)
			{
                return LanguageManager.Get("ScavengeReportHeaderNothing");
			}
			else if (spoils.Length == 1)
			{
                return LanguageManager.Get("ScavengeReportHeaderResource", spoils[0].name, spoils[0].Quantity);
			}
			else
			{
                return LanguageManager.Get("ScavengeReportHeaderResources");
			}
		}
	}
	
    public override ImageRef icon
    { 
        get 
        { 
            // A single reward shows that reward's own icon instead of a fixed one.
            if (spoils == null || spoils.Length == 0)
            {
                return ICON_NOTHING;
            }
            else if (spoils.Length == 1)
            {
                return spoils[0].icon;
            }
            else
            {
                return ICON_RESOURCES;
            }
        } 
    }
    
    public override Mailbox.PrefabKey PrefabKey
    {
        get { return Mailbox.PrefabKey.ResourceReport; }
    }
    
	public override string ToToast
	{
		// The toast reuses the header text.
		get { return HeaderText; }
	}
}
