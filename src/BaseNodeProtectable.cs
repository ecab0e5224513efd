/*
 * Reads or writes the protected_until timestamp. The node counts as protected while that time is
 * still in the future.
 */
using static JsonSerializable;

public class BaseNodeProtectable : ISerializable
{
    public Timestamp ProtectedUntil;

    public void Serialize(IStreamSerializer s)
    {
        s.SerializeTimestamp("protected_until", ref ProtectedUntil);
    }

    public bool IsProtected()
    {
        return ProtectedUntil.SecondsFromNow > 0;
    }
}
