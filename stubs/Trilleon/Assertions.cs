// Stand-in for Trilleon's assertions: a failed one marks the running test failed and is logged; the runner then ends the test.
using UnityEngine;

namespace TrilleonAutomation
{
	public class Assertions
	{
		public void IsTrue(bool condition, string failMessage)
		{
			if (!condition)
			{
				Fail(failMessage);
			}
		}

		public void Fail(string message)
		{
			AutomationMaster.CurrentTestContext.isSuccess = false;
			AutoConsole.PostMessage(string.Format("Assertion failed in {0}: {1}", AutomationMaster.CurrentTestContext.testName, message));
		}

		/// <summary>With reverse, asserts that the object is not active, visible and interactable.</summary>
		public void IsActiveVisibleAndInteractable(GameObject obj, string failMessage, bool reverse = false)
		{
			IsTrue(Q.driver.IsActiveVisibleAndInteractable(obj) != reverse, failMessage);
		}

		public void IsActiveVisibleAndInteractable(Component obj, string failMessage, bool reverse = false)
		{
			IsTrue(Q.driver.IsActiveVisibleAndInteractable(obj) != reverse, failMessage);
		}

		/// <summary>Records the test-case tracker's cases as passed or failed for the running test; nothing is sent anywhere.</summary>
		public void MarkTestRailsTestCase(bool isPassing, params int[] testCaseIds)
		{
			AutoConsole.PostMessage(string.Format("Test cases {0} of {1}: {2}", string.Join(", ", testCaseIds), AutomationMaster.CurrentTestContext.testName, isPassing ? "Pass" : "Fail"));
		}
	}
}
