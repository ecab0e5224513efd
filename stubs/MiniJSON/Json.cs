// Stand-in for MiniJSON's Json: JSON text to and from Dictionary<string, object>, List<object>, long, double, string, bool and null.
namespace MiniJSON
{
	public static class Json
	{
		/// <summary>The parsed value, or null when the text is not well-formed JSON.</summary>
		public static object Deserialize(string json)
		{
			return JsonTree.Parse(json);
		}

		public static string Serialize(object obj)
		{
			return JsonTree.Write(obj);
		}
	}
}
