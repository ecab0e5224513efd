/*
 * Internal result form that adds a callback identifier to the common result.
 */
namespace Facebook.Unity
{
    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }
}
