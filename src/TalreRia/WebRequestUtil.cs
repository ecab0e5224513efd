using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using TalreRia.Net;
using UnityEngine;
using UnityEngine.Experimental.Networking;

namespace TalreRia
{
    /// <summary>
    /// Helper utility functions for making general purpose
    /// REST API requests
    /// </summary>
    public static class WebRequestUtil
    {
        /// <summary>
        /// Interprets a group of status codes as belonging to one of the status families 
        /// </summary>
        public static HttpStatus  GetStatus(this HttpStatusCode code)
        {
            // Codes not listed here, including valid ones outside these families, map to
            // NotSupported.
            switch (code)
            {
                //Family = 1xx
                case HttpStatusCode.Continue:
                case HttpStatusCode.SwitchingProtocols:
                    return HttpStatus.Informational;
                //Family = 2XX
                case HttpStatusCode.OK:
                case HttpStatusCode.Created:
                case HttpStatusCode.Accepted:
                case HttpStatusCode.NonAuthoritativeInformation:
                case HttpStatusCode.NoContent:
                case HttpStatusCode.ResetContent:
                case HttpStatusCode.PartialContent:
                    return HttpStatus.Successful;
                //Family = 3XX
                case HttpStatusCode.MultipleChoices:
                case HttpStatusCode.MovedPermanently:
                case HttpStatusCode.Found:
                case HttpStatusCode.SeeOther:
                case HttpStatusCode.NotModified:
                case HttpStatusCode.UseProxy:
                case HttpStatusCode.TemporaryRedirect:
                    return HttpStatus.Redirection;
                //Family = 4XX
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.PaymentRequired:
                case HttpStatusCode.Forbidden:
                case HttpStatusCode.NotFound:
                case HttpStatusCode.MethodNotAllowed:
                case HttpStatusCode.NotAcceptable:
                case HttpStatusCode.ProxyAuthenticationRequired:
                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.Conflict:
                case HttpStatusCode.Gone:
                case HttpStatusCode.LengthRequired:
                case HttpStatusCode.PreconditionFailed:
                case HttpStatusCode.RequestEntityTooLarge:
                case HttpStatusCode.RequestUriTooLong:
                case HttpStatusCode.UnsupportedMediaType:
                case HttpStatusCode.RequestedRangeNotSatisfiable:
                case HttpStatusCode.ExpectationFailed:
                    return HttpStatus.ClientError;
                //Family = 5XX
                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.NotImplemented:
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                case HttpStatusCode.HttpVersionNotSupported:
                    return HttpStatus.ServerError;
                default:
                    return HttpStatus.NotSupported;

            }

        }

        

        /// <summary>
        /// Gets the status code of the HTTP response as a general HttpStatus value
        /// </summary>
        public static HttpStatus GetStatus(WWW www)
        {
            return WebRequestUtil.GetStatus(WebRequestUtil.GetStatusCode(www));
        }


        /// <summary>
        /// Gets the HTTP status code from an HTTP Response message,
        /// or uses other information to determine what the status is.
        /// </summary>
        /// <param name="www">HTTP request</param>
        /// <returns>HTTP status as a numeric code</returns>
        public static HttpStatusCode GetStatusCode(this WWW www)
        {
            try
            {
                // HTTP STATUS CODE
                string stat;
                
                // If the header is missing, cannot be parsed or is not a defined HttpStatusCode,
                // or if reading it throws, the fallback below is used.
                if (www.responseHeaders.TryGetValue("STATUS", out stat))
                {
                    //STATUS CODE HEADER
                    string code = Regex.Match(stat, @"\d{3}").Value;
                    int statCode;
                    if (int.TryParse(code, out statCode) 
                        && Enum.IsDefined(typeof(HttpStatusCode), statCode))
                    {
                        return (HttpStatusCode)statCode;
                    }
                }
            }
            catch { }

            // With no status header, an empty error counts as 200 and any error as 503, so a
            // network failure is reported as a server error.
            return string.IsNullOrEmpty(www.error) ?
                                        HttpStatusCode.OK : // 200
                                        HttpStatusCode.ServiceUnavailable; // HTTP Status 503
        }


        public static HttpStatusCode GetStatusCode(UnityWebRequest www)
        {
            try
            {
                // HTTP STATUS CODE
                string stat;

                // Same rules as the WWW overload, reading the headers from UnityWebRequest
                // instead.
                Dictionary<string,string> headers = www.GetResponseHeaders();

                if (headers.TryGetValue("STATUS", out stat))
                {
                    //STATUS CODE HEADER
                    string code = Regex.Match(stat, @"\d{3}").Value;
                    int statCode;
                    if (int.TryParse(code, out statCode)
                        && Enum.IsDefined(typeof(HttpStatusCode), statCode))
                    {
                        return (HttpStatusCode)statCode;
                    }
                }
            }
            catch { }

            return string.IsNullOrEmpty(www.error) ?
                                        HttpStatusCode.OK : // 200
                                        HttpStatusCode.ServiceUnavailable; // HTTP Status 503
        }

        /// <summary>
        /// Converts the name-value collection to a querystring
        /// </summary>
        /// <param name="nvc">Query parameters as a name-value collection</param>
        public static string ToQueryString(NameValueCollection nvc)
        {
            List<string> nvcString = new List<string>();

            // NameValueCollection.Get joins repeated values with commas, so a key added twice
            // yields one pair; an empty collection yields an empty string.
            foreach (var k in nvc.AllKeys)
            {
                // Keys and values are escaped separately, so "=" and "&" inside them cannot split
                // pairs; e.g. {a:"x y", b:"1"} gives "a=x+y&b=1".
                nvcString.Add(string.Format("{0}={1}",
                                    WWW.EscapeURL(k),
                                    WWW.EscapeURL(nvc.Get(k))));
            }

            return string.Join("&",nvcString.ToArray());
        }

        /// <summary>
        /// Converts a string to a byte array
        /// </summary>
        public static byte[] GetBytes(string input)
        {
            return System.Text.Encoding.UTF8.GetBytes(input);
        }

        /// <summary>
        /// Converts a byte array to a Base64 encoded
        /// string
        /// </summary>
        public static string ToBase64(byte[] input)
        {
            return System.Convert.ToBase64String(input);
        }

        /// <summary>
        /// Converts a Base64 encoded string into a string
        /// </summary>
        public static string FromBase64(string input)
        {
            try
            {
                // Returns null instead of throwing when the input is not valid Base64.
                return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(input));
            }
            catch { return null; }
        }

        /// <summary>
        /// Constructs an authentication header
        /// with a token
        /// </summary>
        public static string GenerateAuthorizationHeader(string token)
        {
            // The token is Base64-encoded from its UTF-8 bytes before use, e.g. "abc" gives
            // "Bearer YWJj".
            string authHeader =
                                string.Format("Bearer {0}",
                                    ToBase64(GetBytes(token)));
            return authHeader;
        }

    }
}
