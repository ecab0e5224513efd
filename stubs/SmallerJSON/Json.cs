// Stand-in for SmallerJSON's Json: the MiniJSON stand-in's parser, for text and for UTF-8 bytes.
using System.Text;
using MiniJSON;

namespace SmallerJSON
{
	public static class Json
	{
		/// <summary>The parsed value, or null when the text is not well-formed JSON.</summary>
		public static object Deserialize(string json)
		{
			return JsonTree.Parse(json);
		}

		/// <summary>The parsed value of UTF-8 text, or null when it is not well-formed JSON.</summary>
		public static object Deserialize(byte[] json)
		{
			return JsonTree.Parse(Encoding.UTF8.GetString(json));
		}
	}
}
