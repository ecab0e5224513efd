/*
 * Talks to an OAuth2-style auth server to create guest or password accounts, log in with a
 * password or a third-party token, refresh tokens, and make authenticated calls. Each public
 * method starts a coroutine on the MonoBehaviour returned by GetResponseHandler and returns at
 * once. That coroutine sends a request with Unity's WWW, waits for it, then reports through the
 * success or error callback. The four token flows share one parse path. A transport error, a body
 * that is not a JSON object, or a body holding an "error" key goes to the error callback.
 * Otherwise access_token, refresh_token and expires_in are built into an AccessToken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TalreRia;

namespace TalreRia
{
	public class AccountAuthService: PlatformService
	{
		/// <summary>
		/// Sent as the Accept header on every request so the server answers with JSON that MiniJSON
		/// can parse.
		/// </summary>
		private const string acceptHeader = "application/json";
		/// <summary>
		/// Base URL shared by both endpoints below and by the relative URIs of PerformTokenRequest.
		/// </summary>
		private string server;
		private string clientId;
		private string tokenEndpoint;
		private string userEndpoint;
		
		
		/// <summary>
		/// Delegates to the two-argument constructor; the MonoBehaviour argument is not stored.
		/// </summary>
		public AccountAuthService(MonoBehaviour o, string server, string clientId): this(server, clientId)
		{
		}
		
		public AccountAuthService(string server, string clientId)
		{
			this.server = server;
			this.clientId = clientId;
			// server is joined with no separator, so it needs a trailing slash: a server of
			// "host/" gives "host/oauth2/token" and "host/api/user".
			this.tokenEndpoint = string.Format("{0}{1}", this.server, "oauth2/token");
			this.userEndpoint = string.Format("{0}{1}", this.server, "api/user");
		}
		
		/// <summary>
		/// Create a guest account.  This guest account can be operated on and upgraded to a full
		/// account later.
		/// </summary>
		public void ProvisionGuest(Action<AccessToken> success, NetMsg.CallbackDelegate error)
		{		
			// Null credentials make QueryProvisionUser post the guest form instead of a username
			// and password.
			GetResponseHandler().StartCoroutine(QueryProvisionUser(null, null, success, error));
		}
		
		/// <summary>
		/// Create a user from a username and password.  This user can be operated on and optionally
		/// upgraded to a full account later.
		/// </summary>
		public void RegisterUser(string username, string password, Action<AccessToken> success, NetMsg.CallbackDelegate error)
		{		
			GetResponseHandler().StartCoroutine(QueryProvisionUser(username, password, success, error));
		}
		
		/// <summary>
		/// Login a user using resource owner password credientials grant.
		/// </summary>
		public void LoginUser(string username, string password, Action<AccessToken> success, NetMsg.CallbackDelegate error)
		{		
			GetResponseHandler().StartCoroutine(QueryPasswordGrant(username, password, success, error));
		}
		
		/// <summary>
		/// Login a user using third party grant.
		/// </summary>
		public void LoginThirdParty(string thirdParty, string thirdPartyToken, string thirdPartyUserId, Action<AccessToken> success, NetMsg.CallbackDelegate error)
		{		
			GetResponseHandler().StartCoroutine(QueryThirdParty(thirdParty, thirdPartyToken, thirdPartyUserId, success, error));
		}
		
		/// <summary>
		/// Refresh an access token given a refresh token.
		/// </summary>
		public void RefreshToken(string token, Action<AccessToken> success, NetMsg.CallbackDelegate error)
		{		
			GetResponseHandler().StartCoroutine(QueryRefreshToken(token, success, error));
		}
		
		/// <summary>
		/// Performes an authenticated token request.
		/// Requires a valid token request and valid access token.
		/// </summary>
		public void PerformTokenRequest(TokenRequest tokenRequest, AccessToken accessToken, RequestCallback success, NetMsg.CallbackDelegate error)
		{
			GetResponseHandler().StartCoroutine(QueryTokenRequest(tokenRequest, accessToken, success, error));
		}
		
		
		//
		// Implementation details
		//
		
		IEnumerator QueryProvisionUser(string username, string password, Action<AccessToken> SuccessDelegate, NetMsg.CallbackDelegate ErrorDelegate)
		{
			WWWForm form = new WWWForm();
			
			// Both credentials must be non-null to register a named user; if either is null the
			// request provisions a guest.
			if (username != null && password != null)
			{
				form.AddField("username", username);
				form.AddField("password", password);
			}
			else
			{
				// Without credentials a single empty "dummy" field is posted, so the form still
				// has a body.
				form.AddField("dummy", string.Empty);
			}
			
			// Headers start from the form's own headers, which carry its content type, and then
			// gain Accept.
			var headers = form.headers;
			headers.Add("Accept", acceptHeader);
			// Unlike the grant requests, provisioning identifies the client through an
			// Authorization header built by WebRequestUtil from the client id followed by ":none",
			// not through a client_id form field.
			headers.Add("Authorization", WebRequestUtil.GenerateAuthorizationHeader(string.Format("{0}:none", clientId)));

			WWW request = new WWW(userEndpoint, form.data, headers);
			
			// Yielding the WWW suspends the coroutine until the response or a transport error
			// arrives.
			yield return request;
			
			if (!string.IsNullOrEmpty(request.error))
			{
				// Transport failures are wrapped in a NetMsg.Response built from the request; with
				// a null ErrorDelegate they are dropped.
				if (ErrorDelegate != null) ErrorDelegate(new NetMsg.Response(request));
			}
			else
			{
				var table = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;

				// A body that is not a JSON object (the as cast yields null) or that carries an
				// "error" key counts as failed, even though the transport succeeded.
				if (table == null || table.ContainsKey("error"))
				{
					if (ErrorDelegate != null) ErrorDelegate(new NetMsg.Response(request));
				}
				else
				{
					var token = GetString("access_token", table);
					var refreshToken = GetString("refresh_token", table);
					// Missing keys fall back to "" and 0 through GetString and GetInteger, so a
					// partial body still yields a token: {"access_token":"a"} gives token "a",
					// refresh token "" and expiry 0.
					var expiresIn = GetInteger("expires_in", table);
					
					var accessToken = new AccessToken(token, refreshToken, expiresIn);
					
					SuccessDelegate(accessToken);
				}
			}
		}
		
		IEnumerator QueryPasswordGrant(string username, string password, Action<AccessToken> SuccessDelegate, NetMsg.CallbackDelegate ErrorDelegate)
		{
			WWWForm form = new WWWForm();
			// Resource-owner password grant: the credentials and client_id go to the token
			// endpoint as form fields.
			form.AddField("grant_type", "password");
			form.AddField("username", username);
			form.AddField("password", password);
			form.AddField("client_id", this.clientId);

			var headers = form.headers;
			headers.Add("Accept", acceptHeader);
			
			WWW request = new WWW(tokenEndpoint, form.data, headers);
			
			yield return request;
			
			if (!string.IsNullOrEmpty(request.error))
			{
				if (ErrorDelegate != null) ErrorDelegate(new NetMsg.Response(request));
			}
			else
			{
				var table = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;

				if (table == null || table.ContainsKey("error"))
				{
					if (ErrorDelegate != null) ErrorDelegate(new NetMsg.Response(request));
				}
				else
				{
					var token = GetString("access_token", table);
					var refreshToken = GetString("refresh_token", table);
					var expiresIn = GetInteger("expires_in", table);
					
					var accessToken = new AccessToken(token, refreshToken, expiresIn);
					
					SuccessDelegate(accessToken);
				}
			}
		}
		
		IEnumerator QueryThirdParty(string thirdParty, string thirdPartyToken, string thirdPartyUserId, Action<AccessToken> SuccessDelegate, NetMsg.CallbackDelegate ErrorDelegate)
		{
			WWWForm form = new WWWForm();
			// The third-party grant names the provider, its token and its user id in dotted field
			// names.
			form.AddField("grant_type", "third_party");
			form.AddField("third_party.third_party", thirdParty);
			form.AddField("third_party.access_token", thirdPartyToken);
			form.AddField("third_party.uid", thirdPartyUserId);
			form.AddField("client_id", this.clientId);

			var headers = form.headers;
			headers.Add("Accept", acceptHeader);
			
			WWW request = new WWW(tokenEndpoint, form.data, headers);
			
			yield return request;
			
			if (!string.IsNullOrEmpty(request.error))
			{
				if (ErrorDelegate != null) ErrorDelegate(new NetMsg.Response(request));
			}
			else
			{
				Dictionary<string, object> table = null;
				// Here an empty body is checked before parsing, so it leads to the error callback
				// without reaching the deserializer.
				if (!string.IsNullOrEmpty(request.text))
				{
					table = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
				}

				if (table == null || table.ContainsKey("error"))
				{
					if (ErrorDelegate != null) ErrorDelegate(new NetMsg.Response(request));
				}
				else
				{
					var token = GetString("access_token", table);
					var refreshToken = GetString("refresh_token", table);
					var expiresIn = GetInteger("expires_in", table);
					
					var accessToken = new AccessToken(token, refreshToken, expiresIn);
					
					SuccessDelegate(accessToken);
				}
			}
		}
		
		IEnumerator QueryRefreshToken(string rt, Action<AccessToken> SuccessDelegate, NetMsg.CallbackDelegate ErrorDelegate)
		{
			WWWForm form = new WWWForm();
			// The refresh grant sends only the refresh token; no client_id is included, unlike the
			// password and third-party grants.
			form.AddField("grant_type", "refresh_token");
			form.AddField("refresh_token", rt);

			var headers = form.headers;
			headers.Add("Accept", acceptHeader);
			
			WWW request = new WWW(tokenEndpoint, form.data, headers);
			
			yield return request;
			
			if (!string.IsNullOrEmpty(request.error))
			{
				if (ErrorDelegate != null) ErrorDelegate(new NetMsg.Response(request));
			}
			else
			{
				Dictionary<string, object> table = null;
				if (!string.IsNullOrEmpty(request.text))
				{
					table = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
				}
				
				if (table == null || table.ContainsKey("error"))
				{
					if (ErrorDelegate != null) ErrorDelegate(new NetMsg.Response(request));
				}
				else
				{
					var token = GetString("access_token", table);
					var refreshToken = GetString("refresh_token", table);
					var expiresIn = GetInteger("expires_in", table);
					
					var accessToken = new AccessToken(token, refreshToken, expiresIn);
					
					SuccessDelegate(accessToken);
				}
			}
		}
	
		IEnumerator QueryTokenRequest(TokenRequest tokenRequest, AccessToken accessToken, RequestCallback SuccessDelegate, NetMsg.CallbackDelegate ErrorDelegate)
		{
			// GET puts RequestQueryString in the URL and sends no body; any other verb sends it as
			// a UTF-8 form-encoded body. For a GET with RequestUri "api/items" and query "a=1",
			// the URL becomes server + "api/items?a=1".
			string queryString = tokenRequest.RequestMethod == TokenRequest.Verb.GET ? "?" + tokenRequest.RequestQueryString : string.Empty;
			// WWW sends a GET when postData is null and a POST when it has data, so every non-GET
			// verb goes out as a POST.
			byte[] postData = tokenRequest.RequestMethod == TokenRequest.Verb.GET ? null : Encoding.UTF8.GetBytes(tokenRequest.RequestQueryString);
	
			string requestUri = string.Format("{0}{1}{2}", server, tokenRequest.RequestUri, queryString);
			
			var headers = new Dictionary<string, string>();
			headers.Add("Content-Type", "application/x-www-form-urlencoded");
			headers.Add("Accept", acceptHeader);
			// The access token travels as a Bearer header, so accessToken must be non-null.
			headers.Add("Authorization", string.Format("Bearer {0}", accessToken.Token));
			
			WWW request = new WWW(requestUri, postData, headers);
			
			yield return request;
			
			// The outcome rests only on the body. Any JSON object, including one with an "error"
			// key, reaches the success callback whole, while an empty or non-object body reaches
			// the error callback.
			Dictionary<string, object> table = null;
			if (!string.IsNullOrEmpty(request.text))
			{
				table = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
			}

			if (table != null)
			{
				SuccessDelegate(table);
			}
			else
			{
				if (ErrorDelegate != null) ErrorDelegate(new NetMsg.Response(request));
			}
		}
		
		/// <summary>
		/// Returns "" when the key is absent, but null when the value is present and not a string,
		/// including a JSON null.
		/// </summary>
		static string GetString(string key, Dictionary<string, object> table)
		{
			if (table.ContainsKey(key))
			{
				return table[key] as string;
			}
			return string.Empty;
		}
		
		static long GetInteger(string key, Dictionary<string, object> table)
		{
			if (table.ContainsKey(key))
			{
				// Convert.ToInt64 accepts the numeric types MiniJSON produces and rounds fractions
				// (3599.6 becomes 3600); a JSON null gives 0 and a non-numeric string throws.
				return System.Convert.ToInt64(table[key]);
			}
			return 0;
		}
		
		static Dictionary<string, object> GetTable(string key, Dictionary<string, object> table)
		{
			if (table.ContainsKey(key))
			{
				// A missing key gives a new empty dictionary that callers can read without a null
				// check, but a value that is not an object gives null.
				return table[key] as Dictionary<string, object>;
			}
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Receives the parsed top-level JSON object of a PerformTokenRequest response.
		/// </summary>
		public delegate void RequestCallback(Dictionary<string, object> data);
	}
}
