/*
 * Lists the HTTP verbs a request here can use: GET, POST and DELETE.
 */
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
