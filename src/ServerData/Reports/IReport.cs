/*
 * Declares a serializable report that exposes a location and a name.
 */
using static JsonSerializable;

namespace ServerData.Reports
{
    public interface IReport : ISerializable
    {
        string Location { get; }
        string Name { get; }
    }
}
