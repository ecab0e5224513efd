/*
 * Carries one analytics event as a gamer tag plus an opaque payload string, written through an
 * IStreamSerializer under "gamerTag" and "payload".
 */
namespace TalreRia.Analytics
{
	public class AnalyticsEventRequest : JsonSerializable.ISerializable
	{
		private long _gamerTag;
		private string _payload;

		/// <summary>
		/// Leaves both fields at their defaults for a serializer to fill.
		/// </summary>
		public AnalyticsEventRequest() {}
		
		public AnalyticsEventRequest(long gamerTag, string payload)
		{
			_gamerTag = gamerTag;
			_payload = payload;
		}

		public long GamerTag
		{
			get { return _gamerTag; }
		}

		public string Payload
		{
			get { return _payload; }
		}

		public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.Serialize("gamerTag", ref _gamerTag);
			s.Serialize("payload", ref _payload);
		}
	}
}
