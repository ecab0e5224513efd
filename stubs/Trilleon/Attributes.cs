// Stand-in for Trilleon's test attributes: they mark test classes and methods and hold what the runner reads.
using System;

namespace TrilleonAutomation
{
	/// <summary>Marks a class that holds automation tests.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class AutomationClassAttribute : Attribute
	{
	}

	/// <summary>Marks a test and names the category that RUNTEST launches it by.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class AutomationAttribute : Attribute
	{
		public AutomationAttribute(string category)
		{
			this.category = category;
		}

		public string category { get; private set; }
	}

	/// <summary>Orders the classes of one run; the class's [DependencyTest] tests must pass for its other tests to run.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class DependencyClassAttribute : Attribute
	{
		public DependencyClassAttribute(int order)
		{
			this.order = order;
		}

		public int order { get; private set; }
	}

	/// <summary>Runs the test before the others of its [DependencyClass], in this order.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class DependencyTestAttribute : Attribute
	{
		public DependencyTestAttribute(int order)
		{
			this.order = order;
		}

		public int order { get; private set; }
	}

	/// <summary>Runs the test after the tests it names, and skips it unless every one of them passed.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class DependencyWebAttribute : Attribute
	{
		public DependencyWebAttribute(string[] dependencies)
		{
			this.dependencies = dependencies;
		}

		public string[] dependencies { get; private set; }
	}

	/// <summary>The test-case tracker's run ids a test reports to.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class TestRailsAttribute : Attribute
	{
		public TestRailsAttribute(params int[] runIds)
		{
			this.runIds = runIds;
		}

		public int[] runIds { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class AddTestFlagsAttribute : Attribute
	{
		public AddTestFlagsAttribute(params TestFlag[] flags)
		{
			this.flags = flags;
		}

		public TestFlag[] flags { get; private set; }
	}

	/// <summary>The test is not run; it is reported as ignored, with the reason.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class IgnoreAttribute : Attribute
	{
		public IgnoreAttribute(string reason)
		{
			this.reason = reason;
		}

		public string reason { get; private set; }
	}

	/// <summary>Runs once before the class's tests.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class SetUpClassAttribute : Attribute
	{
	}

	/// <summary>Runs before each test.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class SetUpAttribute : Attribute
	{
	}

	/// <summary>Runs after each test, while CurrentTestContext still describes it.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class TearDownAttribute : Attribute
	{
	}

	/// <summary>Runs once after the class's tests.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class TearDownClassAttribute : Attribute
	{
	}
}
