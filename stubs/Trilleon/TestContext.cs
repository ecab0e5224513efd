// Stand-in for Trilleon's current test context: the test that is running and whether it has failed.
namespace TrilleonAutomation
{
	public class TestContext
	{
		public TestContext(string testName)
		{
			this.testName = testName;
		}

		/// <summary>The test method's name, or the class's name while its class set-up and tear-down run.</summary>
		public string testName { get; private set; }

		/// <summary>True until an assertion fails.</summary>
		public bool isSuccess { get; set; } = true;
	}
}
