/*
 * Makes a batch JSON-serializable by passing its expiry, capacity and item list by reference under
 * the keys expires, capacity and items.
 */
namespace TalreRia.Batch
{
	public class SerializableBatch<T> : BatchContainer<T>, JsonSerializable.ISerializable where T : class, JsonSerializable.ISerializable
	{
		public SerializableBatch(int batchMaxSize, double batchTimeoutSeconds) : base(batchMaxSize, batchTimeoutSeconds)
		{
		}

		public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.Serialize("expires", ref _expiresTimestamp);
			s.Serialize("capacity", ref _capacity);
			s.SerializeList("items", ref _items);
		}
	}
}
