using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TalreRia;
using UnityEngine;

/// <summary>
/// Requests to the game server. A path is relative to the "server" setting and goes out with the
/// access token as a bearer header (except GetWithoutAuth); a GET carries its parameters in the
/// query string and a POST as a form body. The reply is one JSON object: each key that names a
/// registered root object is merged into that root's singleton, and the other keys are read by the
/// callbacks through Response.DeserializeInto.
/// </summary>
public class NetMsg
{
	public delegate void CallbackDelegate(Response response);

	/// <summary>
	/// Names the reply key whose object is merged into this root object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class NetMsgRegisterAttribute : Attribute
	{
		public readonly string name;

		public NetMsgRegisterAttribute(string name)
		{
			this.name = name;
		}
	}

	/// <summary>
	/// Base of the objects kept in sync from the replies; one instance per registered name.
	/// </summary>
	public class RootObject
	{
		public virtual long SerializationID
		{
			get { return 0; }
		}

		/// <summary>
		/// The name given by the class's NetMsgRegister attribute.
		/// </summary>
		public virtual string GetObjectTypeName()
		{
			NetMsgRegisterAttribute register = (NetMsgRegisterAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NetMsgRegisterAttribute));
			return register != null ? register.name : null;
		}
	}

	/// <summary>
	/// A finished request. The reply text is parsed once, on first read.
	/// </summary>
	public class Response
	{
		public WWW rawRequest;

		internal IDictionary<string, object> data;

		public Response()
		{
		}

		public Response(WWW request)
		{
			rawRequest = request;
		}

		IDictionary<string, object> Data
		{
			get
			{
				if (data == null && rawRequest != null)
				{
					data = MiniJSON.Json.Deserialize(rawRequest.text) as IDictionary<string, object>;
				}
				return data;
			}
		}

		/// <summary>
		/// Reads the whole reply into target; keys the target does not read are ignored.
		/// </summary>
		public void DeserializeInto(JsonSerializable.ISerializable target)
		{
			if (Data != null)
			{
				JsonSerializable.Deserialize(target, Data, JsonSerializable.ListMode.kReplace);
			}
		}

		/// <summary>
		/// Reads the object under key into target; target is left as it is when the key is absent.
		/// </summary>
		public void DeserializeInto(string key, JsonSerializable.ISerializable target)
		{
			object value;
			if (Data != null && Data.TryGetValue(key, out value) && value is IDictionary<string, object>)
			{
				JsonSerializable.Deserialize(target, (IDictionary<string, object>)value, JsonSerializable.ListMode.kReplace);
			}
		}
	}

	/// <summary>
	/// One request, built up and then sent. Array parameters go out as "name[]=a&amp;name[]=b" and
	/// dictionaries as "name[key]=value".
	/// </summary>
	public class Builder
	{
		internal readonly string path;
		internal readonly bool mutates;
		internal readonly bool withAuth;
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal CallbackDelegate success;
		internal CallbackDelegate error;
		internal bool getLast;
		internal bool serialized;
		bool hasSerialCounter;

		/// <summary>
		/// Requests sent with the same serial counter go out one after the other, in the order sent.
		/// </summary>
		public int serialCounter;

		internal Builder(string path, bool mutates, bool withAuth)
		{
			this.path = path;
			this.mutates = mutates;
			this.withAuth = withAuth;
		}

		public Builder OnSuccess(CallbackDelegate callback)
		{
			success = callback;
			return this;
		}

		public Builder OnError(CallbackDelegate callback)
		{
			error = callback;
			return this;
		}

		/// <summary>
		/// A null value is sent as an empty one.
		/// </summary>
		public Builder Param(string name, string value)
		{
			fields.Add(new KeyValuePair<string, string>(name, value));
			return this;
		}

		public Builder Param(string name, int value)
		{
			return Param(name, value.ToString());
		}

		public Builder Param(string name, long value)
		{
			return Param(name, value.ToString());
		}

		public Builder ArrayParam<T>(string name, IList<T> values)
		{
			for (int i = 0; i < values.Count; i++)
			{
				Param(name + "[]", values[i].ToString());
			}
			return this;
		}

		public Builder DictionaryParam(string name, Dictionary<string, string> values)
		{
			foreach (KeyValuePair<string, string> pair in values)
			{
				Param(name + "[" + pair.Key + "]", pair.Value);
			}
			return this;
		}

		/// <summary>
		/// The JSON text goes out as the value of one parameter.
		/// </summary>
		public Builder AddJsonData(string name, string json)
		{
			return Param(name, json);
		}

		public Builder SerialCounter(int counter)
		{
			serialCounter = counter;
			hasSerialCounter = true;
			return this;
		}

		public void Send()
		{
			int call = 0;
			if (getLast)
			{
				call = ++sCallCount;
				sLastCalls[path] = call;
			}
			GetHost().StartCoroutine(Run(this, call));
		}

		/// <summary>
		/// Sends after the requests already sent with the same serial counter; without one, a new
		/// counter is taken. The counter is handed back in serialCounter.
		/// </summary>
		public Builder SendSerialized()
		{
			if (!hasSerialCounter)
			{
				SerialCounter(++sSerialCount);
			}
			serialized = true;
			if (!sSerialTickets.ContainsKey(serialCounter))
			{
				sSerialTickets[serialCounter] = 0;
				sSerialServing[serialCounter] = 0;
			}
			Send();
			return this;
		}

		internal string EncodeFields()
		{
			StringBuilder encoded = new StringBuilder();
			for (int i = 0; i < fields.Count; i++)
			{
				if (i > 0)
				{
					encoded.Append('&');
				}
				encoded.Append(WWW.EscapeURL(fields[i].Key)).Append('=').Append(WWW.EscapeURL(fields[i].Value ?? string.Empty));
			}
			return encoded.ToString();
		}
	}

	static Host sHost;

	static Dictionary<string, Type> sRootTypes;
	static readonly List<RootObject> sRoots = new List<RootObject>();
	static List<CallbackDelegate> sAfterDeserialize = new List<CallbackDelegate>();

	static int sCallCount;
	static readonly Dictionary<string, int> sLastCalls = new Dictionary<string, int>();

	static int sSerialCount;
	static readonly Dictionary<int, int> sSerialTickets = new Dictionary<int, int>();
	static readonly Dictionary<int, int> sSerialServing = new Dictionary<int, int>();

	public static Builder Get(string path)
	{
		return new Builder(path, false, true);
	}

	public static Builder Post(string path)
	{
		return new Builder(path, true, true);
	}

	public static void Get(string path, CallbackDelegate success, CallbackDelegate error, params string[] keyValues)
	{
		Send(path, false, success, error, keyValues);
	}

	public static void Post(string path, CallbackDelegate success, CallbackDelegate error, params string[] keyValues)
	{
		Send(path, true, success, error, keyValues);
	}

	/// <summary>
	/// mutates: true sends a POST, false a GET. keyValues alternate names and values.
	/// </summary>
	public static void Send(string path, bool mutates, CallbackDelegate success = null, CallbackDelegate error = null, params string[] keyValues)
	{
		WithPairs(new Builder(path, mutates, true), success, error, keyValues).Send();
	}

	public static void GetWithoutAuth(string path, CallbackDelegate success, CallbackDelegate error, params string[] keyValues)
	{
		WithPairs(new Builder(path, false, false), success, error, keyValues).Send();
	}

	/// <summary>
	/// When calls to the same path overlap, only the reply of the last one is processed and
	/// dispatched.
	/// </summary>
	public static void SendAndGetLast(string path, bool mutates, CallbackDelegate success, CallbackDelegate error)
	{
		Builder builder = WithPairs(new Builder(path, mutates, true), success, error, new string[0]);
		builder.getLast = true;
		builder.Send();
	}

	/// <summary>
	/// Merges the registered roots of a parsed reply, keeps the reply in response (which may be
	/// null) for DeserializeInto, then runs the AfterDeserialize callbacks.
	/// </summary>
	public static void ProcessRawResponse(object json, Response response)
	{
		IDictionary<string, object> reply = json as IDictionary<string, object>;
		if (response != null)
		{
			response.data = reply;
		}

		if (reply != null)
		{
			foreach (KeyValuePair<string, object> pair in reply)
			{
				Type rootType;
				IDictionary<string, object> rootData = pair.Value as IDictionary<string, object>;
				if (rootData != null && RootTypes.TryGetValue(pair.Key, out rootType))
				{
					JsonSerializable.ISerializable root = (JsonSerializable.ISerializable)FindOrCreateRoot(pair.Key, rootType);
					JsonSerializable.Deserialize(root, rootData, JsonSerializable.ListMode.kMerge);
				}
			}
		}

		List<CallbackDelegate> callbacks = sAfterDeserialize;
		sAfterDeserialize = new List<CallbackDelegate>();
		for (int i = 0; i < callbacks.Count; i++)
		{
			callbacks[i](response);
		}
	}

	/// <summary>
	/// The root registered under name, made empty if no reply has carried it yet.
	/// </summary>
	public static T GetFirstAvailableInstance<T>(string name) where T : RootObject
	{
		return (T)FindOrCreateRoot(name, typeof(T));
	}

	/// <summary>
	/// Runs callback once, after the reply being merged now has been merged whole.
	/// </summary>
	public static void AfterDeserialize(CallbackDelegate callback)
	{
		sAfterDeserialize.Add(callback);
	}

	static Builder WithPairs(Builder builder, CallbackDelegate success, CallbackDelegate error, string[] keyValues)
	{
		builder.OnSuccess(success).OnError(error);
		for (int i = 0; i + 1 < keyValues.Length; i += 2)
		{
			builder.Param(keyValues[i], keyValues[i + 1]);
		}
		return builder;
	}

	/// <summary>
	/// The registered root classes of the game's assembly, by name.
	/// </summary>
	static Dictionary<string, Type> RootTypes
	{
		get
		{
			if (sRootTypes == null)
			{
				sRootTypes = new Dictionary<string, Type>();
				foreach (Type type in typeof(NetMsg).Assembly.GetTypes())
				{
					NetMsgRegisterAttribute register = (NetMsgRegisterAttribute)Attribute.GetCustomAttribute(type, typeof(NetMsgRegisterAttribute));
					if (register != null && type.IsSubclassOf(typeof(RootObject)))
					{
						sRootTypes[register.name] = type;
					}
				}
			}
			return sRootTypes;
		}
	}

	static RootObject FindOrCreateRoot(string name, Type type)
	{
		for (int i = 0; i < sRoots.Count; i++)
		{
			if (sRoots[i].GetObjectTypeName() == name && type.IsInstanceOfType(sRoots[i]))
			{
				return sRoots[i];
			}
		}
		RootObject root = (RootObject)Activator.CreateInstance(type);
		sRoots.Add(root);
		return root;
	}

	/// <summary>
	/// The object the requests run on, kept across scene loads.
	/// </summary>
	static Host GetHost()
	{
		if (sHost == null)
		{
			GameObject hostObject = new GameObject();
			hostObject.name = "NetMsg Host";
			sHost = hostObject.AddComponent<Host>();

			GameObject.DontDestroyOnLoad(hostObject);
		}
		return sHost;
	}

	static IEnumerator Run(Builder message, int call)
	{
		int ticket = 0;
		if (message.serialized)
		{
			ticket = sSerialTickets[message.serialCounter]++;
			while (sSerialServing[message.serialCounter] != ticket)
			{
				yield return null;
			}
		}

		string url = Config.GetString("server") + message.path;
		string encoded = message.EncodeFields();
		Dictionary<string, string> headers = new Dictionary<string, string>();
		if (message.withAuth && AccessToken.IsTokenLoaded)
		{
			headers.Add("Authorization", string.Format("Bearer {0}", AccessToken.TokenInstance.Token));
		}

		byte[] body = null;
		if (message.mutates)
		{
			headers.Add("Content-Type", "application/x-www-form-urlencoded");
			body = Encoding.UTF8.GetBytes(encoded);
		}
		else if (encoded.Length > 0)
		{
			url += "?" + encoded;
		}

		WWW request = new WWW(url, body, headers);
		yield return request;

		if (message.serialized)
		{
			sSerialServing[message.serialCounter] = ticket + 1;
		}
		if (message.getLast && sLastCalls[message.path] != call)
		{
			yield break;
		}

		Response response = new Response(request);
		if (string.IsNullOrEmpty(request.error))
		{
			ProcessRawResponse(MiniJSON.Json.Deserialize(request.text), response);
			if (message.success != null)
			{
				message.success(response);
			}
		}
		else if (message.error != null)
		{
			message.error(response);
		}
		else
		{
			Debug.LogError(string.Format("NetMsg: {0} failed: {1} {2}", message.path, request.error, request.text));
		}
	}

	sealed class Host : MonoBehaviour
	{
	}
}
