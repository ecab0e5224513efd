namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    ///  * A callback class for receiving the result of method calls that produce a {@link
    ///  * PendingResult}.
    ///  *  Implement this interface when the API method is expected to produce
    ///  * a result (such as API Availability checking). If the API method is to perform
    ///  * some task whose outcome is useful, such as a sign in method, use a callback
    ///  * interface that provides methods for both success and failure cases.
    /// </summary>
    public interface ResultCallback<R> where R : global::Com.Google.Android.Gms.Common.Api.Result
    {
        /// <summary>
        /// * The callback method for receiving results.
        /// * @param result The result object from  PendingResult.await or { @link PendingResult#setResultCallback}
        /// </summary>
        void onResult(R arg_Result_1);
    }
}
