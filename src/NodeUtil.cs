/// <summary>
/// Formats grid coordinates as text, for example "[x:3, y:7]".
/// </summary>
public static class NodeUtil
{
    public static string CoordsToString(int x, int y)
    {
        return string.Format("[x:{0}, y:{1}]", x, y);
    }

    public static string CoordsToString(IntVector2 coords)
    {
        return CoordsToString(coords.x, coords.y);
    }
}
