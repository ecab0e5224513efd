/*
 * Result of a Graph call that can also expose its data as a list.
 */
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }
    }
}
