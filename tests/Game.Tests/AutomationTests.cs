using System.Linq;
using TrilleonAutomation;
using UnityEngine;
using Wenzil.Console;
using Xunit;

/// <summary>
/// The last files brought into the build: the in-game automation that the console's RUNTEST command starts and its
/// AR command reports on, and the multi-resolution scene's render texture, allocated at the scaled size and released.
/// </summary>
public class AutomationTests
{
	[Fact]
	public void RunTestCommand_RunsTheDemoCategory_AndReportsEachTestAsItIsDeclared()
	{
		GameObject console = new GameObject("console");
		AlvaTraCommands commands = console.AddComponent<AlvaTraCommands>();
		commands.UI = console.AddComponent<ConsoleUI>();
		GameObject automation = new GameObject("automation");
		automation.AddComponent<AutomationMaster>();
		try
		{
			// One frame runs before the console is used, so the new components have been through
			// their first frame before RUNTEST is looked up.
			FramePump.RunFrame();

			Assert.Equal("Launching Test(s)", ConsoleCommandsDatabase.ExecuteCommand("RUNTEST", "DEMO"));
			TestGame.Pump(() => !AutomationMaster.Busy);

			// The AR reply is split into lines, trimmed, stripped of empty lines and sorted, so
			// the check holds whatever order and spacing the report uses.
			string[] results = ConsoleCommandsDatabase.ExecuteCommand("AR", "tr").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).OrderBy(l => l).ToArray();
			Assert.Equal(new[] { "Demo_AutoFail : Fail", "Demo_AutoIgnore : Ignored", "Demo_AutoPass : Pass", "Demo_AutoSkip : Skipped" }, results);
		}
		finally
		{
			Object.DestroyImmediate(automation);
			Object.DestroyImmediate(console);
		}
	}

	[Fact]
	public void MultiResolutionScene_RendersIntoAScaledTexture_AndReleasesItWhenDisabled()
	{
		RenderTexture target = new RenderTexture(800, 600, 24);
		GameObject holder = new GameObject("scene camera");
		// The holder stays inactive until the component's camera field is set, so the scene first
		// runs with its camera already in place.
		holder.SetActive(false);
		Camera camera = holder.AddComponent<Camera>();
		camera.targetTexture = target;
		MultiResolutionScene scene = holder.AddComponent<MultiResolutionScene>();
		scene._SceneCamera = camera;
		try
		{
			holder.SetActive(true);
			FramePump.RunFrame();

			RenderTexture sceneTexture = camera.targetTexture;
			Assert.NotSame(target, sceneTexture);
			// The scaled size is three quarters of each side: 800 by 600 in gives 600 by 450.
			Assert.Equal(new[] { 600, 450 }, new[] { sceneTexture.width, sceneTexture.height });
			Assert.Equal((int)MultiResolutionScene.DefaultAntiAlias, sceneTexture.antiAliasing);
			Assert.True(sceneTexture.IsCreated());

			scene.enabled = false;

			Assert.Same(target, camera.targetTexture);
			Assert.False(sceneTexture.IsCreated());
			Assert.Equal(0, scene.GetRenderWidth());
		}
		finally
		{
			Object.DestroyImmediate(holder);
			Object.DestroyImmediate(target);
		}
	}
}
