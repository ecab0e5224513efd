/// <summary>
/// Kinds of console message: assertion outcomes, file saves, test runner updates, and sent or
/// received commands.
/// </summary>
public enum ConsoleMessageType
{
	AssertionFail,
	AssertionPass,
	AssertionIgnore,
	AssertionSkip,

	FileSaved,
	TestRunnerUpdate,

	UnityConsoleCommandSent,

	ArbiterCommandReceived
}
