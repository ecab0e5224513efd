/*
 * Holds the client settings the server sends under the "config" message. These cover platform
 * settings, the asset bundle version and server, custom-event batching values, area-of-interest
 * settings and a tile traversal coefficient. Serialize maps each field to its key, and a static
 * accessor caches one shared instance.
 */
using static NetMsg;
using static JsonSerializable;

using TalreRia;

[NetMsgRegister("config")]
public sealed class ConfigFromServer : RootObject, ISerializable {
	public int id;
	public string assetBundleVersion = string.Empty;
	
	public PlatformConfig platform;

	public string asset_server;

	public int custom_event_batch_delay_period;
	public int custom_event_batch_batch_limit;
	public AreaOfInterestConfig area_of_interest;

	public int tile_traversal_speed_coefficient;

	public ConfigFromServer(){}

	public override long SerializationID { get { return id; } }

	static ConfigFromServer sInstance;
	/// <summary>
	/// Calls GetFirstAvailableInstance only while the cache is empty, so a lookup that returns null
	/// is tried again on the next read.
	/// </summary>
	public static ConfigFromServer Instance
	{
		get {
			if(sInstance == null)
			{
				sInstance = GetFirstAvailableInstance<ConfigFromServer>("config");
			}
			return sInstance;
		}
	}
	/// <summary>
	/// Only checks whether Instance has already cached a value and never starts the lookup itself.
	/// </summary>
	public static bool Exists { get { return sInstance != null; } }

	public void Serialize(IStreamSerializer s) {
		s.Serialize("platform", ref platform);
		s.Serialize("asset_bundle_version", ref assetBundleVersion);
		s.Serialize("asset_server", ref asset_server);

		/* ===== custom events config ======== */
		s.Serialize("custom_event_batch_delay_period", ref custom_event_batch_delay_period);
		s.Serialize("custom_event_batch_batch_limit", ref custom_event_batch_batch_limit);
		s.Serialize("area_of_interest", ref area_of_interest);

		s.Serialize("tile_traversal_speed_coefficient", ref tile_traversal_speed_coefficient);
	}
}
