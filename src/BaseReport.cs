/*
 * A report base type that serializes a version and a MiniNode describing where it happened.
 * Subclasses override the header, icon and mailbox prefab; Location and Name read through the node
 * and fall back to empty strings when the node is null.
 */
using static JsonSerializable;
using ServerData.Reports;

public class BaseReport : ISerializable, IReport
{
  public int version;
  
  public MiniNode node;

  /// <summary>
  /// One default ImageRef shared by every report that does not override icon.
  /// </summary>
  private static readonly ImageRef ICON = new ImageRef();

  public virtual void Serialize(IStreamSerializer s)
  {
      s.Serialize("version", ref version);
      s.Serialize("node", ref node);
  }

  public virtual string Location 
  {
     get { return node == null ? string.Empty : node.Location; }
  }
  
  public virtual string Name 
  {
     get { return node == null ? string.Empty : node.name; }
  }
  
  public virtual ImageRef icon
  { 
    get { return ICON; } 
  }
  
  public virtual string HeaderText
  { 
    get { return string.Empty; } 
  }

  /// <summary>
  /// Toast text falls back to the header, so overriding HeaderText alone changes both.
  /// </summary>
  public virtual string ToToast
  {
    get { return HeaderText; }
  }
  
  public virtual Mailbox.PrefabKey PrefabKey
  {
    get { return Mailbox.PrefabKey.SimpleText; }
  }
}
