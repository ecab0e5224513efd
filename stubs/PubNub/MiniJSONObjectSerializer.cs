// Stand-in for the PubNub SDK's MiniJSON-based IJsonPluggableLibrary, over the MiniJSON stand-in's parser and writer.
using System.Collections.Generic;
using MiniJSON;

namespace PubNubMessaging.Core
{
	public class MiniJSONObjectSerializer : IJsonPluggableLibrary
	{
		public bool IsArrayCompatible(string jsonString)
		{
			return jsonString.Trim().StartsWith("[");
		}

		public bool IsDictionaryCompatible(string jsonString)
		{
			return jsonString.Trim().StartsWith("{");
		}

		public string SerializeToJsonString(object objectToSerialize)
		{
			return JsonTree.Write(objectToSerialize);
		}

		public List<object> DeserializeToListOfObject(string jsonString)
		{
			return JsonTree.Parse(jsonString) as List<object>;
		}

		public object DeserializeToObject(string jsonString)
		{
			return JsonTree.Parse(jsonString);
		}

		public IDictionary<string, object> DeserializeToDictionaryOfObject(string jsonString)
		{
			return JsonTree.Parse(jsonString) as IDictionary<string, object>;
		}
	}
}
