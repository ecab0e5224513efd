/*
 * Builds dictionary payloads for analytics events under op code "g.ce". The base class maps its
 * fields to short keys, and subclasses add extra values by overriding CustomPayload. Those extra
 * values travel as one JSON-encoded string rather than as nested objects.
 */
using System.Collections.Generic;

namespace TalreRia.Analytics
{
	/// <summary>
	/// Custom event sending custom values, based on the generic event
	/// value category of the standard analytics client.
	/// </summary>
	public abstract class CustomEvent : IAnalyticsEvent
	{
		private const string _opCode = "g.ce";

		public string eventName;
		public string category;
		public string subcategory;
		
		public long? valueInteger;
		/// <summary>
		/// The constructor never sets timestamp; it reaches the payload as "time" only if assigned
		/// afterwards.
		/// </summary>
		public long? timestamp;

		public CustomEvent(string eventName, long? valueInteger = null, string category = null, string subcategory = null)
		{
			this.eventName = eventName;
			this.valueInteger = valueInteger;
			this.category = category;
			this.subcategory = subcategory;
		}

		public string OpCode
		{
			get { return _opCode; }
		}

		public Dictionary<string, object> Payload()
		{
			Dictionary<string, object> eventPayload = new Dictionary<string, object>();
			
			// Standard payload parts.
			eventPayload.Add("op", _opCode);
			eventPayload.Add("e", eventName);
			
			// Null optional fields are left out of the payload rather than sent as null values.
			if (category != null)
				eventPayload.Add("c", category);
			if (subcategory != null)
				eventPayload.Add("sc", subcategory);
			if (valueInteger != null)
				eventPayload.Add("vi", valueInteger);
			if (timestamp != null)
			   eventPayload.Add("time", timestamp);

			// Extra values go under "v" only when the subclass returns a non-empty dictionary. For
			// SampleCustomEvent this is the serialized object with foo, bar and hello_world.
			var customPayload = CustomPayload();
			if (customPayload != null && customPayload.Count > 0)
			{
				string payload = MiniJSON.Json.Serialize(customPayload);
				eventPayload.Add("v", payload);
			}

			return eventPayload;
		}

		protected virtual Dictionary<string, object> CustomPayload()
		{
			return null;
		}
	}

	/// <summary>
	/// Dummy test event.
	/// </summary>
	public class SampleCustomEvent : CustomEvent
	{
		public string foo;
		public string bar;
		public string helloWorld;

		public SampleCustomEvent(string foo, string bar, long valueInteger) : base("sample_custom_event", valueInteger, "examples", "events")
		{
			this.foo = foo;
			this.bar = bar;
			this.helloWorld = "Hello World.";
		}

		protected override Dictionary<string, object> CustomPayload()
		{
			return new Dictionary<string, object> {
				{ "foo", foo },
				{ "bar", bar },
				{ "hello_world", helloWorld }
			};
		}
	}
}
