/*
 * Result of creating a group, carrying the new group's identifier.
 */
namespace Facebook.Unity
{
    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }
}
