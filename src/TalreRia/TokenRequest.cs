/*
 * Describes an HTTP request as a verb, URI, form data and timeout, exposed through read-only
 * properties. The query string is built from the data once, when the request is constructed.
 */
using System;
using System.Collections.Specialized;

namespace TalreRia
{
	public class TokenRequest
	{
		private Verb _method;
		private string _uri;
		private NameValueCollection _data;
		private string _queryString;
		private int _timeout;

		public TokenRequest(Verb method, string uri, NameValueCollection data = null, int timeout = 10)
		{
			_method = method;
			_uri = uri;
			// Null data becomes an empty collection, so neither RequestData nor the query string
			// builder ever sees null.
			_data = data == null ? new NameValueCollection() : data;
			// Computed only here, so later changes to the collection returned by RequestData are
			// not reflected in RequestQueryString.
			_queryString = WebRequestUtil.ToQueryString(RequestData);
			_timeout = timeout;
		}

		public Verb RequestMethod { get { return _method; } }
		public string RequestUri { get { return _uri; } }
		public NameValueCollection RequestData { get { return _data; } }
		public string RequestQueryString { get { return _queryString; } }
		public int RequestTimeout { get { return _timeout; } }

		public override string ToString()
        {
            return String.Format("[TalreRia.Request: method => {0}, uri => {1}, timeout => {2}, data => {3}]",
					 RequestMethod, RequestUri, RequestTimeout, RequestData);
        }

		public enum Verb { GET, POST, PUT, DELETE };

	}
}
