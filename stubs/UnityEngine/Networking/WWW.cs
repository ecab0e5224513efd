// Stand-in for UnityEngine.WWW: real HTTP through HttpClient, to loopback hosts only.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // No proxy and no redirects, so nothing is ever sent past the loopback host.
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false });

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] body = new byte[0];
        string failure;
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Uri uri;
            // Unlike Unity, which connects to any host, a URL that is not absolute http or https
            // to a loopback host fails here at once with this error and sends nothing.
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https") || !uri.IsLoopback)
            {
                failure = "Cannot connect to destination host";
                done = true;
                return;
            }

            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (var pair in headers)
                {
                    if (string.Equals(pair.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null)
                        {
                            request.Content.Headers.Remove("Content-Type");
                            request.Content.Headers.TryAddWithoutValidation("Content-Type", pair.Value);
                        }
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                    }
                }
            }
            Task.Run(() => Send(request));
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (request)
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                {
                    body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    var received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var header in response.Headers)
                    {
                        received[header.Key] = string.Join(", ", header.Value);
                    }
                    foreach (var header in response.Content.Headers)
                    {
                        received[header.Key] = string.Join(", ", header.Value);
                    }
                    int statusCode = (int)response.StatusCode;
                    string reason = string.IsNullOrEmpty(response.ReasonPhrase) ? statusCode.ToString() : statusCode + " " + response.ReasonPhrase;
                    received["STATUS"] = string.Format("HTTP/{0}.{1} {2}", response.Version.Major, response.Version.Minor, reason);
                    headers = received;
                    if (statusCode < 200 || statusCode > 299)
                    {
                        failure = reason;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return done; }
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        /// <summary>
        /// Only 0 or 1 here, while Unity reports fractional progress during a download.
        /// </summary>
        public float progress
        {
            get { return done ? 1f : 0f; }
        }

        /// <summary>Null while the request runs and on a 2xx reply.</summary>
        public string error
        {
            get { return done ? failure : null; }
        }

        public byte[] bytes
        {
            get { return done ? body : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return done ? headers : new Dictionary<string, string>(); }
        }

        /// <summary>A placeholder bundle named after the URL's last path segment, once a 2xx reply is in.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && done && failure == null)
                {
                    string path = url.Split('?')[0].TrimEnd('/');
                    bundle = new AssetBundle(path.Substring(path.LastIndexOf('/') + 1), body);
                }
                return bundle;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        /// <summary>
        /// The crc is ignored and every call downloads anew, unlike Unity, which serves a bundle
        /// already cached at that hash and checks a non-zero crc.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc)
        {
            WWW download = new WWW(url);
            Caching.Store(url, hash, download);
            return download;
        }

        /// <summary>Space becomes '+', other reserved characters %XX of their UTF-8 bytes.</summary>
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }
    }
}
