/*
 * Result of an app request, carrying its request ID and recipient list.
 */
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        IEnumerable<string> To { get; }
    }
}
