/// <summary>
/// Identifies eight file resources, from launch instructions and test results to report styles and
/// scripts.
/// </summary>
public enum FileResource
{
	LaunchInstructions,
	BuddyHistory,
	ManifestGUISettings,
	LatestTestResults,
	LatestTestResultsMeta,
	TrilleonConfig,
	ReportCss,
	ReportJavascript,
}
