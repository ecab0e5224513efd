using System;

namespace TrilleonAutomation
{
#region Enum Definitions

	/// <summary>
	/// Indicator of a pass fail status for a test result.
	/// </summary>
	public enum TestStatus
	{
		/// <summary>
		/// Default test status state, not an official state.
		/// </summary>
		None = 0,

		/// <summary>
		/// Not run yet test status state, not an official state.
		/// </summary>
		NoData = 1,

		/// <summary>
		/// The result of the test was a successful pass.
		/// </summary>
		Pass = 2,

		/// <summary>
		/// The result of the test was a failure.
		/// </summary>
		Fail = 3,

		/// <summary>
		/// Test was set to skip.
		/// </summary>
		Skip = 4,

		/// <summary>
		/// Test was set to ignore.
		/// </summary>
		Ignore = 5
	}

	/// <summary>
	/// Launch through several different means by special attribution.
	/// </summary>
	public enum LaunchType
	{
		/// <summary>
		/// The method name of a test is defined in the [Launch] attribution.
		/// </summary>
		MethodName,

		/// <summary>
		/// Multiple method names of tests are defined in the [Launch] attribution.
		/// </summary>
		MultipleMethodNames,

		/// <summary>
		/// Category name is defined in the [Launch] attribution. Launched all tests
		/// in namespace whose attribution matches the value passed in.
		/// </summary>
		CategoryName,

		/// <summary>
		/// Launch all tests in project.
		/// </summary>
		All
	}

	/// <summary>
	/// Message level to handle how much is printed to the console log.
	/// </summary>
	public enum MessageLevel
	{
		/// <summary>
		/// As abridged as it gets.
		/// </summary>
		Abridged,

		/// <summary>
		/// Much more info, less readable due to excess information.
		/// </summary>
		Verbose
	}

	/// <summary>
	/// Configuration for restarting the app.
	/// </summary>
	public enum RestartConditions
	{
		/// <summary>
		/// Means to restart the app and do a fresh install of an app.
		/// </summary>
		NewAccount,

		/// <summary>
		/// Means to restart the app and do a fresh insall of an app skipping the tutorial.
		/// </summary>
		NewAccountSkipTutorial,

		/// <summary>
		/// Restart the app and do not refresh the users account.
		/// </summary>
		ExistingAccount
	}

	/// <summary>
	/// Failure keyword for attribution passed into [Fail].
	/// </summary>
	public enum FailType
	{
		/// <summary>
		/// Indicates the failure should be applied to the entire class if the TestStatus
		/// is set to a failure state.
		/// </summary>
		Class,

		/// <summary>
		/// Indicates the failure should be applied only to the test being applied if the
		/// TestStatus is set to a failure state.
		/// </summary>
		Test
	}

	/// <summary>
	/// Failure contexts for tests. Indicates what part of the test failed.
	/// </summary>
	public enum FailureContext
	{
		/// <summary>
		/// Default holds 0, so an unset FailureContext reads as Default and names no test phase.
		/// </summary>
		Default,
		/// <summary>
		/// Unbound is a separate member from Default. Code that checks for "no phase" must test
		/// both.
		/// </summary>
		Unbound,
		/// <summary>
		/// SetUpClass through TearDownClass are listed as class setup, per-test setup, test body,
		/// per-test teardown, class teardown. Their numeric values rise in that listed order.
		/// </summary>
		SetUpClass,
		/// <summary>
		/// SetUp is per test and distinct from SetUpClass, which covers the whole class.
		/// </summary>
		SetUp,
		/// <summary>
		/// TestMethod marks a failure inside the test body itself, not its setup or teardown.
		/// </summary>
		TestMethod,
		/// <summary>
		/// TearDown mirrors SetUp for each test. Inserting a member here shifts the value of
		/// TearDownClass.
		/// </summary>
		TearDown,
		/// <summary>
		/// TearDownClass is last. New contexts added after it keep every existing value unchanged.
		/// </summary>
		TearDownClass
	}

#region enum Condition

	/// <summary>
	/// Conditions for checks to be applied within the framework.
	/// </summary>
	public enum Condition
	{
		/// <summary>
		/// Default condition.
		/// </summary>
		Default,

		/// <summary>
		/// Does the text contain the text we're looking for.
		/// </summary>
		TextContains,

		/// <summary>
		/// Is the active visible and interactable.
		/// </summary>
		IsActiveVisibleAndInteractable,

		/// <summary>
		/// Is a boolean true.
		/// </summary>
		IsTrue,

		/// <summary>
		/// Does the object exist.
		/// </summary>
		Exists,

		/// <summary>
		/// This condition will only check to see if one of a thing exists out of a collection.
		/// </summary>
		Any
	}

#endregion enum Condition

	/// <summary>
	/// Arguments appended to tests to alter the way they operate in the framework.
	/// </summary>
	public enum TestFlag
	{
		/// <summary>
		/// This argument will allow a test to move onto the next test after a failure has occurred.
		/// </summary>
		TryCompleteAfterFail
	}

#endregion Enum Definitions
}
