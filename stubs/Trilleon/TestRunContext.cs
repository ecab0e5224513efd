// Stand-in for Trilleon's run results: every test a run finished, and which of them passed, failed, were skipped or were ignored.
using System.Collections.Generic;

namespace TrilleonAutomation
{
	public class TestRunContext
	{
		public class Results
		{
			/// <summary>Test method names, in the order they finished.</summary>
			public List<string> tests = new List<string>();
		}

		/// <summary>Every test of the run, whatever its result, in the order they finished.</summary>
		public List<string> completedTests = new List<string>();

		public Results passes = new Results();
		public Results fails = new Results();
		public Results skipped = new Results();
		public Results ignored = new Results();
	}
}
