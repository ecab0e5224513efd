/*
 * A compact node reference (grid coordinates, name and node type) read from the stream, with text
 * forms built from NodeUtil's coordinate format.
 */
using System.Text;
using static JsonSerializable;
using ServerData.Map.Nodes;

public class MiniNode : ISerializable
{
    public IntVector2 coords;
    public string name;
    public NodeType nodeType;

    public void Serialize(IStreamSerializer s)
    {
        s.Serialize("coords", ref coords);
        s.Serialize("name", ref name);
        s.SerializeEnum("node_type", ref nodeType);
    }

    /// <summary>
    /// For example, name "Camp" at coords (3, 7) gives "Camp [x:3, y:7]".
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(name);
        sb.Append(" ");
        sb.Append(NodeUtil.CoordsToString(coords));
        return sb.ToString();
    }

    public string Location { get { return NodeUtil.CoordsToString(coords); } }
}
