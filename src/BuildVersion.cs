/// <summary>
/// The client's build. ClientVersion is sent to the server and names the asset bundle folder of
/// this build; Revision is shown on the account panels and the console.
/// </summary>
public static class BuildVersion
{
	public const string ClientVersion = "1.0.0";
	public const string Revision = "1";
}
