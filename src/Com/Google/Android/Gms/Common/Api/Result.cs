namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// A result object is a conventional mechanism for an API whereby methods that return
    /// results after the method completes, encapsulate the multiple objects that are
    /// interesting (particularly the Status of the call and optionally a data element
    /// for any method variant that returns data).
    /// </summary>
    public interface Result
    {
        /// <summary>
        /// Gets the Status object for this result.
        /// </summary>
        /// <returns> The Status object corresponding to the result of the API call.
        /// </returns>
        global::Com.Google.Android.Gms.Common.Api.Status getStatus();
    }
}
