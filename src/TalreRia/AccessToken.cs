/*
 * Holds an access token with its refresh token and absolute expiry time, along with one shared
 * static instance. The token is stored in a cloud-backed string as base64-encoded JSON produced by
 * Serialize, under a key that SetServerTarget can make specific to a server. SaveInstance writes
 * to storage and caches the token, and LoadInstance reverses the encoding and fills the cache.
 * SetServerTarget must run before saving or loading for those calls to use the server-specific
 * key.
 */
using System;
using UnityEngine;
using Trollpants.CloudOnce.CloudPrefs;
using MiniJSON;
using System.Collections.Generic;

namespace TalreRia
{
	/// <summary>
	/// Holds access token details, can be saved and loaded from local cloud
	/// </summary>
    [Serializable]
	public class AccessToken:JsonSerializable.ISerializable
	{
        /// <summary>
        /// The parameterless constructor lets LoadInstance create an empty token for
        /// deserialization to fill.
        /// </summary>
        AccessToken() { }
		public AccessToken(string token, string refreshToken, long expiresAt)
		{
			_token = token;
			_refreshToken = refreshToken;
			// expiresAt is a duration in milliseconds from now. For example, 3600000 becomes one
			// hour after the current UTC time.
			_expiresAt = DateTime.UtcNow.AddMilliseconds(expiresAt);
		}

        static AccessToken _tokenInstance;

        static string storageKey = "access_token";
        static CloudString _cloudToken = new CloudString(storageKey, PersistenceType.Latest);

        public static AccessToken TokenInstance { get { return _tokenInstance; } }
        public static bool IsTokenLoaded { get { return _tokenInstance != null; } }
        public static bool IsCloudEmpty { get { return string.IsNullOrEmpty(_cloudToken.Value); } }

        public static void SetServerTarget(string target)
        {
            // Rebinding replaces the cloud string, so later saves and loads use "access_token"
            // followed by the target.
            storageKey = "access_token" + target;
            _cloudToken = new CloudString(storageKey, PersistenceType.Latest);
        }

		/// <summary>
		/// A null token returns false and leaves both storage and the cached instance unchanged.
		/// </summary>
		public static bool SaveInstance(AccessToken token)
        {
            if (token != null)
            {
                var tokenDictionary = JsonSerializable.Serialize(token);
                string tokenJson = Json.Serialize(tokenDictionary);
                _cloudToken.Value = WebRequestUtil.ToBase64(WebRequestUtil.GetBytes(tokenJson));
                Trollpants.CloudOnce.Cloud.Provider.Storage.Save();
                _tokenInstance = token;
                return true;
            }
            return false;
        }

        public static bool LoadInstance()
        {
			string jsonToken = WebRequestUtil.FromBase64(_cloudToken.Value);
			if (!string.IsNullOrEmpty(jsonToken))
			{
				var tokenData = Json.Deserialize(jsonToken) as Dictionary<string, object>;
				if (tokenData != null)
				{
					var token = new AccessToken();
					// kReplace fills the new token's fields from the stored dictionary through
					// Serialize.
					JsonSerializable.Deserialize(token, tokenData, JsonSerializable.ListMode.kReplace);
					if (token != null)
					{
						_tokenInstance = token;
						return true;
					}
				}
			}
            return false;
        }

        public static void Clear()
        {
            PlayerPrefs.DeleteKey(storageKey);
            PlayerPrefs.Save();
        }

        public string Token { get { return _token; } }
        public string RefreshToken { get { return _refreshToken; } }
        public DateTime ExpiresAt { get { return _expiresAt; } }

		public bool IsExpired
        {
			get
			{
				// Counts as expired once less than a day remains. A token expiring in 20 hours
				// already reports true.
				return DateTime.UtcNow.AddDays(1) > _expiresAt;
			}
        }

		public void Refresh(AccountAuthService service, Action<AccessToken> success, NetMsg.CallbackDelegate error)
		{
			service.RefreshToken(_refreshToken, success, error);
		}


        /// <summary>
        /// These keys and types are what SaveInstance writes and LoadInstance reads back, so
        /// changing them breaks loading of stored tokens.
        /// </summary>
        public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.Serialize<string>("token", ref _token);
			s.Serialize<string>("refreshToken", ref _refreshToken);
			s.Serialize<DateTime>("expiresAt", ref _expiresAt);
		}

		string _token;
		string _refreshToken;
		DateTime _expiresAt;
	}
}
