// The start, in place of the engine's player: it plays the engine's part for the first scene and no more. It creates
// the first scene's root objects (scenes are not written), pumps frames, and runs the console commands typed on
// standard input, printing each answer and the console log to standard output; the engine's log goes to standard
// error. The error panel has no screen here: what it shows is printed, and OK presses its button. The setting
// GAME_SERVER_PORT points the server, platform, asset_server, launch_message_url and asset_version_url settings at
// another port.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using TalreRia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Wenzil.Console;
using Console = System.Console;

public static class Program
{
	static readonly ConcurrentQueue<string> sTyped = new ConcurrentQueue<string>();
	static volatile bool sInputEnded;
	static bool sErrorShown;

	public static int Main(string[] args)
	{
		PointAtPort(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"));
		Console.WriteLine("Signing in at " + Config.GetString("platform") + " ...");

		SceneManager.sceneLoaded += OnSceneLoaded;
		new GameObject("LoadLoginScene").AddComponent<LoadLoginScene>();

		Thread reader = new Thread(ReadInput);
		reader.IsBackground = true;
		reader.Start();

		bool ready = false;
		while (true)
		{
			FramePump.RunFrame();
			PrintConsoleLog();
			ShowErrorPanel();
			if (!ready)
			{
				ready = SayWhenReady();
			}
			string line;
			if (sTyped.TryPeek(out line) && (ready || IsQuit(line) || IsOk(line)))
			{
				sTyped.TryDequeue(out line);
				if (IsQuit(line))
				{
					break;
				}
				if (IsOk(line))
				{
					// A tap on the button: a stopped sign-in that it runs again is waited for as the first one was.
					ErrorPanelWithButton().ExitButton.OnPointerClick(new PointerEventData(EventSystem.current));
					ready = ready && !GoalManager.instance.IsRunning;
				}
				else
				{
					Run(line);
				}
			}
			else if (ready && sInputEnded && sTyped.IsEmpty)
			{
				// The replies to the last admin commands are still printed before the host leaves.
				FramePump.RunUntil(() => !AdminRequestInProcess(), 10f);
				PrintConsoleLog();
				break;
			}
			Thread.Sleep(5);
		}
		Application.Quit();
		return 0;
	}

	/// <summary>Moves the port of the settings that name the server stand-in, before the first frame reads them.</summary>
	static void PointAtPort(string port)
	{
		if (string.IsNullOrEmpty(port))
		{
			return;
		}
		foreach (string name in new[] { "server", "platform", "asset_server", "launch_message_url", "asset_version_url" })
		{
			UriBuilder uri = new UriBuilder(Config.GetString(name));
			uri.Port = int.Parse(port);
			Config.SetString(name, uri.Uri.ToString());
		}
	}

	/// <summary>
	/// What the Login scene holds: the sign-in panel under the UI root, the console with its output text and its command
	/// components, the automation runner (both kept across scene loads, as the admin commands run in the game scene
	/// too), and the scene's singletons.
	/// </summary>
	static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name != "Login")
		{
			return;
		}
		new GameObject("GameInit").AddComponent<GameInit>();
		new GameObject("EventSystem").AddComponent<EventSystem>();

		// GameScene.LoadGame plays music clip 0; a blank clip plays nothing.
		AudioGroupManager audio = new GameObject("AudioGroupManager").AddComponent<AudioGroupManager>();
		audio.mixerGroups = new AudioGroupManager.MixGroup[0];
		audio.mixBlends = new AudioGroupManager.MixBlend[0];
		audio.musicSets = new ClipSet { clips = new List<AudioClip> { null } };

		GameObject console = new GameObject("Console");
		ConsoleUI ui = console.AddComponent<ConsoleUI>();
		ui.outputText = new GameObject("OutputText").AddComponent<Text>();
		ui.outputText.transform.SetParent(console.transform, false);
		console.AddComponent<AlvaTraCommands>().UI = ui;
		console.AddComponent<TWDCommands>();
		console.AddComponent<DontDestroy>();

		// The automation runner that RUNTEST and AUTOMATION_REQUEST reach, kept across scene loads as the console is.
		GameObject automation = new GameObject("AutomationMaster");
		automation.AddComponent<TrilleonAutomation.AutomationMaster>();
		automation.AddComponent<DontDestroy>();

		GameObject uiRoot = new GameObject("UIRoot");
		uiRoot.AddComponent<Canvas>();
		GameObject panel = new GameObject("AutoSignInPanel");
		panel.transform.SetParent(uiRoot.transform, false);
		panel.AddComponent<AutoSignInPanel>();
	}

	static void ReadInput()
	{
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			sTyped.Enqueue(line);
		}
		sInputEnded = true;
	}

	/// <summary>
	/// Typed lines wait until the console has its commands (TWDCommands registers last, a frame after its Start) and
	/// the sign-in has loaded the player or stopped on an error; then the host says so once.
	/// </summary>
	static bool SayWhenReady()
	{
		ConsoleCommand give;
		if (!ConsoleCommandsDatabase.TryGetCommand("GIVE", out give))
		{
			return false;
		}
		if (Account.Instance.dbid != 0)
		{
			Console.WriteLine("Signed in, DBID " + Account.Instance.dbid + ". Type HELP for the commands, QUIT to leave.");
			return true;
		}
		if (!GoalManager.instance.IsRunning)
		{
			// What the error panel shows was printed when it opened.
			Console.WriteLine("The sign-in stopped on an error (server " + Config.GetString("server")
				+ "). Type HELP for the commands, QUIT to leave.");
			return true;
		}
		return false;
	}

	/// <summary>Prints the error panel's title and text once each time it opens, and whether OK presses its button.</summary>
	static void ShowErrorPanel()
	{
		ErrorPanel error = OpenErrorPanel();
		if (error == null)
		{
			sErrorShown = false;
			return;
		}
		if (sErrorShown)
		{
			return;
		}
		sErrorShown = true;
		string title = error.Title.text.Trim();
		string text = error.ErrorLabel.text.Trim();
		string shown = title.Length > 0 && text.Length > 0 ? title + " - " + text : title + text;
		Console.WriteLine("Error panel open" + (shown.Length > 0 ? ": " + shown : string.Empty)
			+ (error.ExitButton.gameObject.activeInHierarchy ? " [type OK to press its button]" : string.Empty));
	}

	/// <summary>The error panel while it is open, or null.</summary>
	static ErrorPanel OpenErrorPanel()
	{
		ErrorPanel error = UIMgr.Instance.FindPanel<ErrorPanel>();
		return error != null && error.Entered ? error : null;
	}

	/// <summary>The open error panel, once its Start has given its button a listener, while the button is shown.</summary>
	static ErrorPanel ErrorPanelWithButton()
	{
		ErrorPanel error = OpenErrorPanel();
		return error != null && error.isInitialized && error.ExitButton.gameObject.activeInHierarchy ? error : null;
	}

	/// <summary>OK presses the error panel's button while it shows one.</summary>
	static bool IsOk(string line)
	{
		return line.Trim().Equals("OK", StringComparison.OrdinalIgnoreCase) && ErrorPanelWithButton() != null;
	}

	/// <summary>QUIT or EXIT leaves, unless a game command has that name.</summary>
	static bool IsQuit(string line)
	{
		string word = line.Trim();
		ConsoleCommand command;
		bool quit = word.Equals("QUIT", StringComparison.OrdinalIgnoreCase) || word.Equals("EXIT", StringComparison.OrdinalIgnoreCase);
		return quit && !ConsoleCommandsDatabase.TryGetCommand(word, out command);
	}

	/// <summary>Runs one typed line: the first word names the command, the others, split on blanks, are its arguments.</summary>
	static void Run(string line)
	{
		string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		string[] arguments = new string[words.Length - 1];
		Array.Copy(words, 1, arguments, 0, arguments.Length);
		string answer;
		try
		{
			answer = ConsoleCommandsDatabase.ExecuteCommand(words[0], arguments);
		}
		catch (Exception e)
		{
			// As the engine does with an exception in a script: logged, and the frame goes on.
			Debug.LogException(e);
			return;
		}
		if (!string.IsNullOrEmpty(answer))
		{
			Console.WriteLine(answer.TrimEnd());
		}
	}

	/// <summary>What the commands wrote to the console log since the last frame, such as an admin request's reply.</summary>
	static void PrintConsoleLog()
	{
		List<string> log = Wenzil.Console.Console.ReadLog();
		foreach (string line in log)
		{
			Console.WriteLine(line);
		}
		log.Clear();
	}

	static bool AdminRequestInProcess()
	{
		AlvaTraCommands commands = UnityEngine.Object.FindObjectOfType<AlvaTraCommands>();
		return commands != null && commands.asynchCommandInProcess;
	}
}
