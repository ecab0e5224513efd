// Stand-in for Trilleon's AutomationMaster: finds the [Automation] tests of a category and runs them, with their set-ups and tear-downs, as coroutines on the frame pump.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace TrilleonAutomation
{
	/// <summary>
	/// One run at a time. For each class with matching tests (in [DependencyClass] order): its
	/// [SetUpClass], then each test with [SetUp] before and [TearDown] after, then its
	/// [TearDownClass]. [DependencyTest] tests run first, in their order, and when one of them
	/// fails the rest of its class is skipped; [DependencyWeb] tests run last and are skipped
	/// unless every test they name passed; [Ignore] tests are not run. A test ends at its first
	/// failed assertion unless it carries TestFlag.TryCompleteAfterFail.
	/// </summary>
	public class AutomationMaster : MonoBehaviour
	{
		static GameMaster sGameMaster;

		/// <summary>The automation host of the scene, null when automation is not present.</summary>
		public static AutomationMaster StaticSelf { get; private set; }

		public static GameMaster GameMaster
		{
			get
			{
				if (sGameMaster == null)
				{
					sGameMaster = new GameMaster();
				}
				return sGameMaster;
			}
		}

		public static TestContext CurrentTestContext { get; private set; } = new TestContext(string.Empty);

		/// <summary>The results of the latest run; a new run starts it afresh.</summary>
		public static TestRunContext TestRunContext { get; private set; } = new TestRunContext();

		/// <summary>True while a run is going on.</summary>
		public static bool Busy { get; private set; }

		void Awake()
		{
			StaticSelf = this;
			if (GetComponent<Arbiter>() == null)
			{
				gameObject.AddComponent<Arbiter>();
			}
		}

		void OnDestroy()
		{
			if (StaticSelf == this)
			{
				StaticSelf = null;
			}
		}

		/// <summary>Runs every test whose category, or whose method name, is the one given (in any case).</summary>
		public void LaunchTests(string categoryOrTest)
		{
			if (Busy)
			{
				AutoConsole.PostMessage("A test run is already going on; ignored the request for " + categoryOrTest + ".");
				return;
			}
			StartCoroutine(RunTests(categoryOrTest));
		}

		IEnumerator RunTests(string categoryOrTest)
		{
			Busy = true;
			TestRunContext = new TestRunContext();
			List<Type> classes = FindTestClasses(categoryOrTest);
			AutoConsole.PostMessage(string.Format("Launching {0}: {1} test class(es).", categoryOrTest, classes.Count));
			foreach (Type type in classes)
			{
				yield return StartCoroutine(RunClass(type, categoryOrTest));
			}
			AutoConsole.PostMessage(string.Format("Run of {0} complete: {1} passed, {2} failed, {3} skipped, {4} ignored.",
				categoryOrTest, TestRunContext.passes.tests.Count, TestRunContext.fails.tests.Count, TestRunContext.skipped.tests.Count, TestRunContext.ignored.tests.Count));
			Busy = false;
		}

		IEnumerator RunClass(Type type, string categoryOrTest)
		{
			List<MethodInfo> tests = FindTests(type, categoryOrTest);
			GameObject holder = new GameObject(type.Name);
			holder.transform.SetParent(transform);
			MonoBehaviour instance = (MonoBehaviour)holder.AddComponent(type);
			bool dependencyClass = type.GetCustomAttribute<DependencyClassAttribute>() != null;

			CurrentTestContext = new TestContext(type.Name);
			yield return StartCoroutine(RunStep(instance, FindStep<SetUpClassAttribute>(type), false));
			bool classSetUpPassed = CurrentTestContext.isSuccess;
			bool dependencyFailed = false;

			foreach (MethodInfo test in tests)
			{
				IgnoreAttribute ignore = test.GetCustomAttribute<IgnoreAttribute>();
				DependencyWebAttribute web = test.GetCustomAttribute<DependencyWebAttribute>();
				if (ignore != null)
				{
					Record(TestRunContext.ignored, test.Name, "Ignored (" + ignore.reason + ")");
					continue;
				}
				if (!classSetUpPassed)
				{
					Record(TestRunContext.fails, test.Name, "Failed (its class set-up failed)");
					continue;
				}
				if (dependencyFailed || (web != null && !web.dependencies.All(TestRunContext.passes.tests.Contains)))
				{
					Record(TestRunContext.skipped, test.Name, "Skipped (a test it depends on did not pass)");
					continue;
				}

				AddTestFlagsAttribute flags = test.GetCustomAttribute<AddTestFlagsAttribute>();
				bool tryCompleteAfterFail = flags != null && flags.flags.Contains(TestFlag.TryCompleteAfterFail);
				CurrentTestContext = new TestContext(test.Name);
				yield return StartCoroutine(RunStep(instance, FindStep<SetUpAttribute>(type), false));
				if (CurrentTestContext.isSuccess)
				{
					yield return StartCoroutine(RunStep(instance, test, !tryCompleteAfterFail));
				}
				instance.StopAllCoroutines();
				yield return StartCoroutine(RunStep(instance, FindStep<TearDownAttribute>(type), false));
				instance.StopAllCoroutines();

				bool passed = CurrentTestContext.isSuccess;
				Record(passed ? TestRunContext.passes : TestRunContext.fails, test.Name, passed ? "Passed" : "Failed");
				if (!passed && dependencyClass && test.GetCustomAttribute<DependencyTestAttribute>() != null)
				{
					dependencyFailed = true;
				}
			}

			CurrentTestContext = new TestContext(type.Name);
			yield return StartCoroutine(RunStep(instance, FindStep<TearDownClassAttribute>(type), false));
			instance.StopAllCoroutines();
			Destroy(holder);
		}

		/// <summary>
		/// Steps one test method's coroutine; what it yields is waited on by the frame pump. An
		/// exception fails the test; with stopOnFail, so does leaving off after a failed assertion.
		/// </summary>
		IEnumerator RunStep(MonoBehaviour instance, MethodInfo method, bool stopOnFail)
		{
			if (method == null)
			{
				yield break;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)method.Invoke(instance, null);
			}
			catch (TargetInvocationException e)
			{
				Q.assert.Fail(string.Format("{0} threw {1}", method.Name, e.InnerException));
				yield break;
			}
			while (routine != null)
			{
				if (stopOnFail && !CurrentTestContext.isSuccess)
				{
					yield break;
				}
				bool more;
				try
				{
					more = routine.MoveNext();
				}
				catch (Exception e)
				{
					Q.assert.Fail(string.Format("{0} threw {1}", method.Name, e));
					yield break;
				}
				if (!more)
				{
					yield break;
				}
				yield return routine.Current;
			}
		}

		static void Record(TestRunContext.Results results, string testName, string outcome)
		{
			results.tests.Add(testName);
			TestRunContext.completedTests.Add(testName);
			AutoConsole.PostMessage(string.Format("{0}: {1}", testName, outcome));
		}

		static bool Selected(MethodInfo method, string categoryOrTest)
		{
			AutomationAttribute automation = method.GetCustomAttribute<AutomationAttribute>();
			return automation != null
				&& (string.Equals(automation.category, categoryOrTest, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(method.Name, categoryOrTest, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>[DependencyTest] tests in their order, then the others as declared, then the [DependencyWeb] ones.</summary>
		static List<MethodInfo> FindTests(Type type, string categoryOrTest)
		{
			return type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => Selected(m, categoryOrTest))
				.OrderBy(m => m.GetCustomAttribute<DependencyTestAttribute>() != null ? 0 : (m.GetCustomAttribute<DependencyWebAttribute>() != null ? 2 : 1))
				.ThenBy(m => m.GetCustomAttribute<DependencyTestAttribute>() != null ? m.GetCustomAttribute<DependencyTestAttribute>().order : 0)
				.ThenBy(m => m.MetadataToken)
				.ToList();
		}

		static MethodInfo FindStep<T>(Type type) where T : Attribute
		{
			return type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.GetCustomAttribute<T>() != null);
		}

		/// <summary>The MonoBehaviour classes of every loaded assembly with a selected test, [DependencyClass] ones first in their order.</summary>
		static List<Type> FindTestClasses(string categoryOrTest)
		{
			List<Type> classes = new List<Type>();
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				foreach (Type type in types)
				{
					if (typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract && FindTests(type, categoryOrTest).Count > 0)
					{
						classes.Add(type);
					}
				}
			}
			return classes
				.OrderBy(t => t.GetCustomAttribute<DependencyClassAttribute>() != null ? t.GetCustomAttribute<DependencyClassAttribute>().order : int.MaxValue)
				.ThenBy(t => t.FullName, StringComparer.Ordinal)
				.ToList();
		}
	}
}
