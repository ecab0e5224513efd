/*
 * Common shape shared by every result type: an error string, a parsed dictionary, the raw text and
 * a cancellation flag.
 */
using System.Collections;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }
}
