/*
 * Declares a URL fetcher: GET with headers, POST with parameters, both returning object, and
 * getResponse for an IHTTPRequest.
 */
using System.Collections.Generic;

namespace Uniject
{
    public interface IURLFetcher
    {
        object doGet(string url, Dictionary<string, string> headers);
        object doPost(string url, Dictionary<string, string> parameters);
        IHTTPRequest getResponse();
    }
}
