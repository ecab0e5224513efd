// Stand-in for the parser and writer shared by the MiniJSON and SmallerJSON Json classes (System.Text.Json does the tokenising).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>
	/// JSON text to and from the plain object tree the callers cast: Dictionary&lt;string, object&gt;,
	/// List&lt;object&gt;, long for integers, double for other numbers, string, bool and null.
	/// </summary>
	internal static class JsonTree
	{
		/// <summary>The tree of the text, or null when the text is null or not well-formed JSON.</summary>
		public static object Parse(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return FromElement(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object FromElement(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var table = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						// A repeated key keeps its last value.
						table[property.Name] = FromElement(property.Value);
					}
					return table;
				case JsonValueKind.Array:
					var array = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						array.Add(FromElement(item));
					}
					return array;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long integer;
					if (element.TryGetInt64(out integer))
					{
						return integer;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		/// <summary>
		/// JSON text of dictionaries, lists, strings, bools, numbers and null; any other value is
		/// written as the string of its ToString().
		/// </summary>
		public static string Write(object value)
		{
			var builder = new StringBuilder();
			WriteValue(builder, value);
			return builder.ToString();
		}

		static void WriteValue(StringBuilder builder, object value)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string)
			{
				WriteString(builder, (string)value);
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				WriteObject(builder, (IDictionary)value);
			}
			else if (value is IList)
			{
				WriteArray(builder, (IList)value);
			}
			else if (value is float)
			{
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int
				|| value is uint || value is long || value is ulong || value is decimal)
			{
				builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
			}
			else
			{
				WriteString(builder, value.ToString());
			}
		}

		static void WriteObject(StringBuilder builder, IDictionary table)
		{
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in table)
			{
				if (!first)
				{
					builder.Append(',');
				}
				WriteString(builder, entry.Key.ToString());
				builder.Append(':');
				WriteValue(builder, entry.Value);
				first = false;
			}
			builder.Append('}');
		}

		static void WriteArray(StringBuilder builder, IList array)
		{
			builder.Append('[');
			for (int i = 0; i < array.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(',');
				}
				WriteValue(builder, array[i]);
			}
			builder.Append(']');
		}

		/// <summary>Quotes, backslashes and control characters escaped; characters outside printable ASCII as \uXXXX.</summary>
		static void WriteString(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"':
						builder.Append("\\\"");
						break;
					case '\\':
						builder.Append("\\\\");
						break;
					case '\b':
						builder.Append("\\b");
						break;
					case '\f':
						builder.Append("\\f");
						break;
					case '\n':
						builder.Append("\\n");
						break;
					case '\r':
						builder.Append("\\r");
						break;
					case '\t':
						builder.Append("\\t");
						break;
					default:
						if (c < ' ' || c > '~')
						{
							builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			builder.Append('"');
		}
	}
}
