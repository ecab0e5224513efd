using static JsonSerializable;

namespace Entitlements {
	/// <summary>
	/// One entry of a dictionary that the server sends as an array of {"key": ..., "value": ...}
	/// objects, so a List of these is the whole dictionary. Indexing by this entry's key gives its
	/// value; any other key gives null.
	/// </summary>
	public class ArrayDict : ISerializable {
		public string key;
		public object value;

		public ArrayDict () {}

		public object this[string name] {
			get { return name == key ? value : null; }
		}

		public virtual void Serialize(IStreamSerializer s) {
			s.Serialize ("key", ref key);
			s.Serialize ("value", ref value);
		}
	}
}
