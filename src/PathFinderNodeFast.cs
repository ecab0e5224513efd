/// <summary>
/// Compact per-node record for the path finder: two float fields, two ushort fields and a status
/// byte.
/// </summary>
internal struct PathFinderNodeFast {
    public float F;
    public float G;
    public ushort PX;
    public ushort PY;
    public byte Status;
}
