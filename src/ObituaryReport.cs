/*
 * Holds a mailbox report for a troop that died. It serializes the deceased troop's portrait and
 * name, and puts the name into a localized header with a fixed icon and prefab key.
 */
using UnityEngine;

public class ObituaryReport : BaseReport
{
    private static readonly ImageRef ICON = new ImageRef("s3_msdf_incomingAttack", "s3_msdf_icons_info");
    
    public TroopData deceased;
    
    public class TroopData : JsonSerializable.ISerializable
    {
        public ImageRef portrait;
        public string name;
        
        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            s.Serialize("portrait", ref this.portrait);
            s.Serialize("name", ref this.name);
        }
    }

    public override void Serialize(JsonSerializable.IStreamSerializer s)
    {
        base.Serialize(s);
        s.Serialize("deceased", ref this.deceased);
    }

    public override string HeaderText
    {
        // The deceased troop's name is passed as an argument to the "ObituaryReportHeader" text,
        // so deceased must be set before the header is read.
        get { return LanguageManager.Get("ObituaryReportHeader", deceased.name); }
    }

    public override ImageRef icon
    { get { return ICON; } }
    
    public override Mailbox.PrefabKey PrefabKey
    {
        get { return Mailbox.PrefabKey.ObituaryReport; }
    }
}
