/*
 * Wraps the list of Survivor recruits read from the "recruits" key.
 */
using static JsonSerializable;
using System.Collections.Generic;

public class RecruitResponse : ISerializable
{
    public List<Survivor> recruits;

    public void Serialize(IStreamSerializer s)
    {
        s.SerializeList<List<Survivor>>("recruits", ref recruits);
    }
}
