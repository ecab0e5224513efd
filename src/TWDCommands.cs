/*
 * Registers a developer console command set and turns each typed command into either a local game
 * action (camera moves, HUD events, debug overlays, screen orientation) or a request to the
 * server's admin endpoints. Each handler receives the command's argument strings and returns the
 * text the console shows. Most server requests go through StandardGet or StandardPost, which
 * prefix "admin/", attach the shared success and failure callbacks, and set asynchCommandInProcess
 * on the AlvaTraCommands component found in the scene; StandardSuccess and StandardFailure clear
 * that flag again. Raid cheat options are stored on Character.Instance, so RAIDGOD settings carry
 * over into later AGGRO requests. The map flyover keeps its own state in this component: a DOTween
 * sequence chains random camera moves, and Update cuts it off whenever the map camera has recent
 * input.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Utility.GameEvents;
using AlvaTra.UI.Scripts.HUD;
using DG.Tweening;
using Fabric.Crashlytics;
using MiniJSON;
using UI.Notifications;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Start and Update only run while this component sits on an active scene object, so the commands
/// exist only in scenes that contain it.
/// </summary>
public class TWDCommands : MonoBehaviour
{
	/// <summary>
	/// The flyover step counter wraps modulo this value. Step 0 uses the big-jump bounds and a
	/// large transition, so with 4, every fourth camera move is a large one.
	/// </summary>
	int _numSteps = 4;
	/// <summary>
	/// FO toggles this flag. While it is true, Update restarts the flyover whenever no sequence is
	/// running and the map has been free of input.
	/// </summary>
	bool _flyoverEnabled;
	int _flyoverStep;
	/// <summary>
	/// The tile the flyover last moved to. It starts at the origin, and each new target is picked
	/// in a window around it.
	/// </summary>
	IntVector2 _flyoverTarget = new IntVector2(0, 0);
	/// <summary>
	/// Width and height of the random target window on step 0. With both bounds at 20x20, step 0
	/// differs from the other steps only by the large-transition flag.
	/// </summary>
	IntVector2 _bigJumpBounds = new IntVector2(20, 20);
	IntVector2 _smallJumpBounds = new IntVector2(20, 20);
	/// <summary>
	/// The camera sequence currently in flight. Null means no flyover move is running, which Update
	/// relies on to decide when to restart.
	/// </summary>
	DG.Tweening.Sequence _mapCameraRailsSeq;
	/// <summary>
	/// Backing cache for the BaseCommands property.
	/// </summary>
	AlvaTraCommands alvatraCommands;

	/// <summary>
	/// The NF command raises these fixed notification events. Being static readonly, the same
	/// instance is raised each time.
	/// </summary>
	static readonly NotificationGameEvent _oneLiner = new NotificationGameEvent("one line");
	static readonly NotificationGameEvent _twoLiner = new NotificationGameEvent("more than one line is likely");
	static readonly NotificationGameEvent _threeLiner = new NotificationGameEvent("more than two lines is improbale, but might happen");

	/// <summary>
	/// Each registration passes the command names, a help description, a usage string and the
	/// handler delegate. AlvaTraCommands.Help is called elsewhere with the first listed name, for
	/// example "GIVE-BY-MAIL" or "FORT".
	/// </summary>
	void RegisterAllCommands()
	{
		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"TOGGLE_GRID",
			"G",
			"GRID"
		}, "Show the map grid", "TOGGLE_GRID", ToggleGrid);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"FLY-OVER",
			"FO"
		}, "Set the game into map flyover mode", "FO", Flyover);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GODMODE",
			"IDDQD"
		}, "Unlock actions during gameplay (e.g. things are free)", "GODMODE", GodMode);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GOTO",
			"G2"
		}, "GoTo an [x, y] coord on the map", "G2 <x> <y>", GoTo);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("GIVE", "Give some amount of things", "GIVE symbol [amount=1]", Give);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GIVE-SURVIVOR",
			"GS"
		}, "Give survivor", "GS template [level=1] [rarity=1]", GiveSurvivor);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GIVE-BY-MAIL",
			"GM"
		}, "Give some amount of things via mail", "GM [<symbol>=<amount> ...]", GiveByMail);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"USE_CONSUMABLE",
			"USE"
		}, "Use Consumable given certain parameters", "USE_CONSUMABLE", UseConsumable);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"PERFORMANCE",
			"PERF"
		}, "Performance GUI", "PERFORMANCE", Performance);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("AGGRO", "Provoke attacks from n characters", "AGGRO [count] [<option>=<value> ...]", Aggro);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("AGGROAT", "Provoke attacks from n characters at a node", "AGGROAT <x> <y> [count] [<option>=<value> ...]", AggroAt);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"RAIDS",
			"R"
		}, "Raid commands", "R [list]", Raids);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"RAIDGOD",
			"RAIDEN"
		}, "Toggle cheats for all launched raids", "RAIDGOD", RaidGod);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"SURVIVORS",
			"S"
		}, "Survivor commands", "S [list|damage|xp|healall|talents] [id]", Surviors);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"ORIENTATION_LANDSCAPE",
			"LANDSCAPE"
		}, "Set orientation to Landscape", "ORIENTATION_LANDSCAPE", Landscape);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"ORIENTATION_PORTRAIT",
			"PORTRAIT"
		}, "Set orientation to Portrait", "ORIENTATION_PORTRAIT", Portrait);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"PRINT_SHARD",
			"P_SHARD"
		}, "Print currently connected to shard", "PRINT_SHARD", GetConnectedShardId);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"TRANSFER_SHARD",
			"S_TRANSFER"
		}, "Transfer to different shard", "TRANSFER_SHARD <shard_id>", BeginShardTransfer);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("AL_ATTACH", "Alliance attach to a new parent", "AL_ATTACH <parent>", AllianceAttach);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("AL_DETACH", "Alliance detach", "AL_DETACH", AllianceDetach);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("AL_INFO", "Alliance info", "AL_INFO", AllianceInfo);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("AL_INVITE", "Alliance invite", "AL_INVITE <follower>", AllianceInvite);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GOTO_GEORGETOWN",
			"GEORGETOWN"
		}, "Go To Georgetown Biome", "GOTO_GEORGETOWN", GoToGeorgetown);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GOTO_INDUSTRIAL",
			"INDUSTRIAL"
		}, "Go To Industrial Biome", "GOTO_INDUSTRIAL", GoToIndustrial);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GOTO_COMMERCIAL",
			"COMMERCIAL"
		}, "Go To Commercial Biome", "GOTO_COMMERCIAL", GoToCommercial);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GOTO_SUBURBS",
			"SUBURBS"
		}, "Go To Suburbs Biome", "GOTO_SUBURBS", GoToSuburbs);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GOTO_DOWNTOWN",
			"DOWNTOWN"
		}, "Go To Downtown Biome", "GOTO_DOWNTOWN", GoToDowntown);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GOTO_CONDOS",
			"CONDOS"
		}, "Go To Condos Biome", "GOTO_CONDOS", GoToCondos);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GOTO_PAINT",
			"PAINT"
		}, "Go To Paint Test", "GOTO_PAINT", GoToPaint);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GOTO_HOSPITAL",
			"HOSPITAL"
		}, "Go To Hospital", "GOTO_HOSPITAL", GoToHospital);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("CRASHLYTICS", "Test crashlytics by causing a crash or a null reference exception.", "CRASHLYTICS [CRASH | ERROR]", CrashlyticsTest);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("STATUS", "Mini status display", "STATUS", Status);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"CLIENT-DATA",
			"CD"
		}, "Send this client's current copy of server data back to the server", "CD [tag]", ClientData);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GOTO_BASE",
			"GB"
		}, "Go To Base", "GOTO_BASE", GoToBase);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"LANDMARKS",
			"LM"
		}, "Landmarks commands", "LM [list|tbd] [id]", Landmarks);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"EXCHANGE",
			"EX"
		}, "Exchange ammo to resources", "EX resource amount [other_resource other_amount]...", Exchange);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"BUILDINGS",
			"B"
		}, "Building commands", "B [list|upgrade] [id] [arg1]...", Buildings);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("SHIELD", "Peace Shield commands", "SHIELD [drop] <args>...", Shield);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"CLOSEST",
			"CN"
		}, "Closest node", "CN [r|m|c|l] <args>...", ClosestNode);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"MAKENODE",
			"MN"
		}, "Make a node near your base", "MN [m] <args>...", MakeNode);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("WELL", "Wellness commands", "WELL [list|slot|complete]", Wellness);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("FORT", "Commands for manipulating fortifications", "FORT add <n> | soon [s]", Fortifications);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"NEXTOBJECTIVE",
			"OBJ_NXT"
		}, "Move to next objective in chain", "OBJ_NXT [chain_symbol]", MoveToNextObjective);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"GOTOOBJECTIVE",
			"OBJ_GO2"
		}, "Move to a specfic objective", "OBJ_GO2 [chain_symbol] <objective_symbol>", MoveToObjective);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"COMPLETEOBJECTIVE",
			"OBJ_DONOW"
		}, "Fake Completing an objective", "OBJ_DONOW [chain_symbol] ", CompleteObjective);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand(new string[]
		{
			"COMPLETECHAIN",
			"OBJ_CHAINTEST"
		}, "Run through completeing and claiming all rewards in main change", "OBJ_CHAINTEST", RunChainCompleteTest);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("FT", "Show floaty text on hud", "ft long_message", ShowFloatyText);
		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("NF", "Show notifications on hud", "nf 1, nf 1 2 2 1", ShowNotifications);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("RECRUIT", "Things related to recruitment", "RECRUIT [reset <tier> [n]] | [cool <tier> [s]]", Recruit);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("OFFERS", "Offers commands", "OFFERS [refresh]", Offers);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("MAIL", "Mail commands", "MAIL [send] <count> <rate>", Mail);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("SAND", "A place to iterate on code locally", "SAND", args => string.Empty);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("TALENT", "Survivor talents", "TALENT [list|add|remove] [survivor id] [rarity] [talent_symbol]", Talents);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("POWERLB", "Print Leaderboard", "POWERLB [player|guild]", PrintPowerLB);

		Wenzil.Console.ConsoleCommandsDatabase.RegisterCommand("SHOWPLB", "Show Power Leaderboard", "SHOWPLB", ShowLeaderboardPanel);
	}

	/// <summary>
	/// Acts as a toggle. If any PerformanceManagerUI exists, its whole GameObject is destroyed;
	/// otherwise a new bare GameObject is created to host one. DestroyImmediate removes it at once,
	/// so an immediate second call already finds none and creates a new one.
	/// </summary>
	static string Performance(params string[] args)
	{
		PerformanceManagerUI performance = FindObjectOfType<PerformanceManagerUI>();

		if(performance != null)
		{
			DestroyImmediate(performance.gameObject);
		}
		else
		{
			GameObject go = new GameObject();
			go.AddComponent<PerformanceManagerUI>();
		}

		return string.Empty;
	}

	static string Landscape(params string[] args)
	{
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		return "Screen Orientation set to Landscape";
	}

	static string Portrait(params string[] args)
	{
		Screen.orientation = ScreenOrientation.Portrait;
		return "Screen Orientation set to Portrait";
	}

	/// <summary>
	/// Returns the new grid state as "True" or "False".
	/// </summary>
	static string ToggleGrid(params string[] args)
	{
		VirtualizeScene scene = FindObjectOfType<VirtualizeScene>();
		if (scene == null) return "VirtualizeScene is not present";

		scene.drawGrid = !scene.drawGrid;
		return scene.drawGrid.ToString();
	}

	/// <summary>
	/// The yield makes registration happen one frame after Start begins, because yield return null
	/// resumes the coroutine on the next frame. The commands are therefore not available during the
	/// component's first frame.
	/// </summary>
	IEnumerator Start()
	{
		yield return null;
		RegisterAllCommands();
	}

	/// <summary>
	/// Amount defaults to 1 when no second argument is given. A non-numeric second argument leaves
	/// amount at 0, since TryParse writes 0 on failure, so "GIVE wood abc" sends 0. The reply swaps
	/// the placeholders, giving "Giving 5 wood...".
	/// </summary>
	string Give(params string[] args)
	{
		if (args.Length == 0) return "must specify symbol to give";
		string symbol = args[0];
		int amount = 1;
		if (args.Length >= 2) int.TryParse(args[1], out amount);

		StandardGet("give")
			.Param("symbol", symbol)
			.Param("amount", amount)
			.Send();

		return string.Format("Giving {1} {0}...", symbol, amount);
	}

	/// <summary>
	/// Level and rarity are forwarded as raw strings without parsing. A parameter the user omits is
	/// not sent at all.
	/// </summary>
	string GiveSurvivor(params string[] args)
	{
		if (args.Length == 0) return "must specify symbol to give";
		string template = args[0];

		NetMsg.Builder m = StandardGet("give_survivor")
			.Param("template", template);

		if (args.Length >= 2) m.Param("level", args[1]);
		if (args.Length >= 3) m.Param("rarity", args[2]);

		m.Send();

		return string.Format("Giving {0}...", template);
	}

	/// <summary>
	/// Only arguments of the form symbol=amount are used; bare tokens are ignored. For example, "GM
	/// gold=5 wood" sends items {gold: 5}. If no pair is found, the usage help is returned instead.
	/// </summary>
	string GiveByMail(params string[] args)
	{
		if (args.Length == 0) return AlvaTraCommands.Help("GIVE-BY-MAIL");

		var kvp = new Dictionary<string, string>();
		ParseKeyValueCheats(args, ref kvp);

		if (kvp.Count == 0) return AlvaTraCommands.Help("GIVE-BY-MAIL");

		StandardGet("give_by_mail")
			.DictionaryParam("items", kvp)
			.Send();

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.AppendLine("Giving by mail:");

		foreach (var pair in kvp)
		{
			sb.AppendFormat("{0}: {1}\n", pair.Key, pair.Value);
		}

		return sb.ToString();
	}

	/// <summary>
	/// After the symbol and count, the remaining arguments are taken as name/value pairs and added
	/// to the request. The loop needs i + 1 &lt; Length, so an odd trailing token is dropped: "USE
	/// med 2 a 1 b" adds a=1 and ignores b. As in Give, a non-numeric count becomes 0.
	/// </summary>
	string UseConsumable(params string[] args)
	{
		if (args.Length == 0) return "must specify symbol to give";
		string symbol = args[0];
		int count = 1;
		if (args.Length >= 2) int.TryParse(args[1], out count);

		NetMsg.Builder m = ConsumableMessages.GetUseConsumableBuilder(symbol, count,
																		res => { Debug.Log("Use Consumable Success"); },
																		res => { Debug.Log("Use Consumable Error"); });

		for (int i = 2; i + 1 < args.Length; i += 2)
		{
			m.Param(args[i], args[i + 1]);
		}
		m.Send();
		return string.Format("Attempting to use {0} {1}...", count, symbol);
	}

	/// <summary>
	/// The list and healall operations need no survivor. Every other operation first resolves the
	/// survivor by the id in args[1], and a non-numeric id is looked up as 0. An operation not
	/// matched by the switch, but with a valid id, returns an empty string with no output.
	/// </summary>
	string Surviors(params string[] args)
	{
		if (args.Length == 0) return "must specify an operation";

		SurvivorBase survivor = null;
		string operation = args[0];

		if (!operation.Equals("list", System.StringComparison.OrdinalIgnoreCase) && !operation.Equals("healall", System.StringComparison.OrdinalIgnoreCase))
		{
			if (args.Length == 1) return "must specify an id";
			int id;
			int.TryParse(args[1], out id);

			survivor = Character.Instance.survivors.Find(s => s.id == id);
			if (survivor == null) return "couldn't find survivor";
		}

		switch (operation)
		{
			case "list":
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (var s in Character.Instance.survivors)
				{
					sb.AppendFormat("{0}: {1}\n", s.id, s.name);
				}
				Wenzil.Console.Console.Log(sb.ToString());
				break;
			case "damage":
				// The damage amount defaults to 0 when no third argument is given.
				int damage = 0;
				if (args.Length > 2) int.TryParse(args[2], out damage);

				StandardGet("apply_damage")
					.Param("id", survivor.id)
					.Param("amount", damage)
					.Send();

				Wenzil.Console.Console.Log(string.Format("Applying {0} damage to survivor {1}", damage, survivor));
				break;
			case "xp":
				int xp = 0;
				if (args.Length > 2) int.TryParse(args[2], out xp);

				StandardGet("grant_xp")
					.Param("id", survivor.id)
					.Param("amount", xp)
					.Send();

				Wenzil.Console.Console.Log(string.Format("Applying {0} xp to survivor {1}", xp, survivor));
				break;
			case "talents":
				// Prints the talents the client already holds for this survivor, without a server
				// request. ToArray hands the printer a copy, so its in-place sort does not reorder
				// the survivor's own list.
				PrintTalentsToConsole(survivor.talents.ToArray());
				break;
			case "healall":
				StandardGet("heal_all_survivors")
					.Send();

				Wenzil.Console.Console.Log("Healing all survivors");
				break;
		}

		return string.Empty;
	}

	/// <summary>
	/// With no arguments, asks the server to generate a recruit. reset and cool need a tier index,
	/// and their amount or seconds are sent as the string "0" when left out.
	/// </summary>
	string Recruit(params string[] args)
	{
		if (args.Length == 0)
		{
			StandardGet("generate_recruit")
				.Send();
			return "generating recruit...";
		}

		switch (args[0])
		{
			case "reset" :
				if (args.Length < 2) return "tier index required";
				StandardGet("set_recruit_count")
					.Param("tier", args[1])
					.Param("amount", args.Length >= 3 ? args[2] : "0")
					.Send();
				return "setting search count for recruit tier...";
			case "cool" :
				if (args.Length < 2) return "tier index required";
				StandardGet("set_recruit_cooldown")
					.Param("tier", args[1])
					.Param("seconds", args.Length >= 3 ? args[2] : "0")
					.Send();
				return "setting cooldown for recruit tier...";
			default :
				return "unknown recruit command";
		}
	}

	/// <summary>
	/// The id argument is tried as a number first and otherwise used as a building symbol, through
	/// the other TryGetBuilding overload. "list" skips this lookup.
	/// </summary>
	string Buildings(params string[] args)
	{
		if (args.Length == 0) return "must specify an operation";

		ServerData.Buildings.IBuilding building = null;
		string operation = args[0];

		if (!operation.Equals("list", System.StringComparison.OrdinalIgnoreCase))
		{
			if (args.Length == 1) return "must specify an id";

			int id;
			if (int.TryParse(args[1], out id))
			{
				if (!Character.Instance.BuildingManager.TryGetBuilding(id, ref building)) return "couldn't find building";
			}
			else
			{
				if (!Character.Instance.BuildingManager.TryGetBuilding(args[1], ref building)) return "couldn't find building";
			}
		}

		switch (operation)
		{
			case "list":
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (var s in Character.Instance.BuildingManager.Buildings)
				{
					sb.AppendFormat("{0}: {1}\n", s.Id(), s.Symbol());
				}
				Wenzil.Console.Console.Log(sb.ToString());
				break;
			case "upgrade":
				// The target level defaults to one above the current level, for example 3 to 4. A
				// third argument overrides it, and a non-numeric one becomes 0.
				int level = building.Level() + 1;
				if (args.Length > 2) int.TryParse(args[2], out level);

				StandardGet("set_building_level")
					.Param("id", building.Id())
					.Param("level", level)
					.Send();

				Wenzil.Console.Console.Log(string.Format("Upgrading building {0} to level {1}", building.Symbol(), level));
				break;
		}

		return string.Empty;
	}

	/// <summary>
	/// Only "drop" does anything. It schedules the peace shield drop after an offset in seconds, 0
	/// by default; other operations return an empty string.
	/// </summary>
	string Shield(params string[] args)
	{
		if (args.Length == 0) return "must specify an operation";

		string operation = args[0];
		switch (operation)
		{
			case "drop":
				int seconds = 0;
				if (args.Length > 1) int.TryParse(args[1], out seconds);

				StandardGet("drop_peace_shield")
					.Param("offset_seconds", seconds)
					.Send();

				Wenzil.Console.Console.Log(string.Format("Dropping peace shield in {0} seconds", seconds));
				break;
		}

		return string.Empty;
	}

	/// <summary>
	/// The returned text describes what was requested before the server answers. For add, the
	/// argument counts are checked one step at a time, so the message names the first missing
	/// piece. Survivor id and rarity fall back to 0 when not numeric.
	/// </summary>
	string Talents(params string[] args)
	{
		if (args.Length == 0) return "must specify an operation";

		string ret = string.Empty;

		string operation = args[0];
		SurvivorBase survivor;
		Talent talent;
		int survivorId = 0;
		int rarity = 0;

		switch (operation)
		{
			case "list":
				// The list response is routed to TalentsResponseHandler in place of
				// StandardSuccess, so it can be printed.
				StandardPost("talent_list", TalentsResponseHandler).Send();
				break;
			case "add":
				if (args.Length < 2) return "must specify a survivor id, rarity, and talent symbol";
				if (args.Length < 3) return "must specify a rarity slot number (1-based) and talent symbol";
				if (args.Length < 4) return "must specify a talent symbol";

				int.TryParse(args[1], out survivorId);
				int.TryParse(args[2], out rarity);
				string symbol = args[3];

				survivor = Character.Instance.FindSurvivor(survivorId);
				if (survivor == null)
				{
					return string.Format("Survivor {0} does not exist for your character", survivorId);
				}

				// The message depends on whether the slot already holds a talent, for example
				// "replacing talent in rarity slot 2..." against "adding talent ...". The same
				// talent_add request is sent in both cases.
				talent = survivor.TalentForRarity(rarity);
				if (talent != null)
				{
					ret = string.Format("replacing talent in rarity slot {0} of survivor {1} with talent {2}", rarity, survivorId, symbol);
				}
				else
				{
					ret = string.Format("adding talent {0} to rarity slot {1} of survivor {2}", symbol, rarity, survivorId);
				}

				StandardPost("talent_add")
					.Param("survivor_id", survivorId)
					.Param("rarity", rarity)
					.Param("talent_symbol", symbol)
					.Send();
				break;
			case "remove":
				if (args.Length < 2) return "must specify a survivor id and rarity slot number (1-based)";
				if (args.Length < 3) return "must specify a rarity ";

				int.TryParse(args[1], out survivorId);
				int.TryParse(args[2], out rarity);

				survivor = Character.Instance.FindSurvivor(survivorId);
				if (survivor == null)
				{
					return string.Format("survivor {0} does not exist for your character", survivorId);
				}

				// A removal is sent only if the client sees a talent in that slot; otherwise the
				// command stops with a message.
				talent = survivor.TalentForRarity(rarity);
				if (talent == null)
				{
					return string.Format("no talent in rarity slot {0}", rarity);
				}

				ret = string.Format("removing talent in rarity slot {0} of survivor {1}", rarity, survivorId);

				StandardPost("talent_remove")
					.Param("survivor_id", survivorId)
					.Param("rarity", rarity)
					.Send();
				break;
			default:
				return "unknown operation";
		}

		return ret;
	}

	/// <summary>
	/// Deserializes the talent_list response into a Talent.NetResponse and prints its talents.
	/// </summary>
	void TalentsResponseHandler(NetMsg.Response response)
	{
		Talent.NetResponse talentsResponse = new Talent.NetResponse();
		response.DeserializeInto(talentsResponse);

		PrintTalentsToConsole(talentsResponse.talents);
	}

	/// <summary>
	/// Prints a header and one fixed-width row per talent: the symbol column is 30 characters wide
	/// and the rest are 20, all left-aligned.
	/// </summary>
	void PrintTalentsToConsole(Talent[] talents)
	{
		if (talents.Length == 0)
		{
			Wenzil.Console.Console.Log("No talents");
			return;
		}

		string formatString = "{0,-30}{1,-20}{2,-20}{3,-20}{4,-20}";
		// The "\n" inside the last header cell adds a blank line under the header.
		string titleString = string.Format(formatString, "symbol", "%value", "role", "node type", "target\n");
		Wenzil.Console.Console.Log(titleString);

		// Sorts the array it is given in place, by symbol, using string.CompareTo.
		System.Array.Sort(talents, (t1, t2) => t1.symbol.CompareTo(t2.symbol));

		for (int i = 0; i < talents.Length; ++i)
		{
			Talent t = talents[i];
			string talentString = string.Format(formatString, t.symbol, t.value, t.role, t.location, t.target);
			Wenzil.Console.Console.Log(talentString);
		}
	}

	/// <summary>
	/// The first argument must be exactly "guild" or "player" in lowercase; anything else returns
	/// the usage help. The error callbacks are empty, so a failed fetch prints nothing, and the
	/// returned text appears before any data arrives.
	/// </summary>
	string PrintPowerLB(params string[] args)
	{
		if (args.Length > 0)
		{
			if(args[0] == "guild")
			{
				PowerLeaderboardMessages.GetGuildLeaderboard(false, 0, successResponse =>
				{
					var lbResponse = ServerData.LeaderboardResponse<ServerData.Power.GuildLBEntry>.ParseResponse(successResponse);
					PrintLeaderboardToConsole(lbResponse.view.leaderboard);
				}, errorResponse => { });
				return "Retrieving Guild Leadboard";
			}
			else if(args[0] == "player")
			{
				PowerLeaderboardMessages.GetPlayerLeaderboard(false, 0, successResponse =>
				{
					var lbResponse = ServerData.LeaderboardResponse<ServerData.Power.GuildLBEntry>.ParseResponse(successResponse);
					PrintLeaderboardToConsole(lbResponse.view.leaderboard);
				}, errorResponse => { });
				return "Retrieving Player Leadboard";
			}
		}

		return AlvaTraCommands.Help("POWERLB");
	}

	/// <summary>
	/// Writes one console line per entry in the form "rank identifier value", in the order the
	/// response gives.
	/// </summary>
	void PrintLeaderboardToConsole<T>(IEnumerable<T> entries) where T : ServerData.LeaderboardEntry
	{
		foreach (T entry in entries)
		{
			Wenzil.Console.Console.Log(string.Format("{0} {1} {2}", entry.rank, entry.identifier, entry.value));
		}
	}

	string ShowLeaderboardPanel(params string[] args)
	{
		LeaderboardPanel.Show(LeaderboardType.PlayerPower, null);
		return string.Empty;
	}

	/// <summary>
	/// "add" uses int.Parse, which throws a FormatException on a non-numeric amount instead of
	/// falling back to a default. "soon" falls back to 0 seconds.
	/// </summary>
	string Fortifications(params string[] args)
	{
		if (args.Length == 0)
		{
			return AlvaTraCommands.Help("FORT");
		}

		string command = args[0];
		switch (command)
		{
			case "add":
				if (args.Length < 2)
				{
					return "Fortifications to add required";
				}

				int toAdd = int.Parse(args[1]);
				StandardGet("add_fortifications")
					.Param("amount", toAdd)
					.Send();
				return string.Format("Adding {0} to fortifications", toAdd);
			case "soon":
				int seconds = 0;
				if (args.Length >= 2)
				{
					int.TryParse(args[1], out seconds);
				}
				StandardGet("set_fortification_repair_cooldown")
					.Param("seconds", seconds)
					.Send();
				return string.Format("Setting fortification repair cooldown to {0} seconds...", seconds);
			default:
				return "unknown command: " + command;
		}
	}

	/// <summary>
	/// Finds the nearest matching node among the nodes NodeDataManager holds, measured from the
	/// character's world tile, then fades and moves the camera there. Extra arguments must come in
	/// key and integer-value pairs, and keys are lowercased; for example, "CN r resource 2 amount
	/// 500" builds {resource: 2, amount: 500}.
	/// </summary>
	string ClosestNode(params string[] args)
	{
		if (args.Length == 0)
		{
			return "must specify a type. R -> resource, M -> mission, C -> character, -> L -> landmark";
		}

		var character = Character.Instance;
		string nodeType = args[0].ToLower();
		var validTypes = new string[] { "r", "m", "c", "l" };

		if (!System.Array.Exists(validTypes, e => e == nodeType))
		{
			return "Invalid node type: " + nodeType + ". R -> resource, M -> mission, C -> character, -> L -> landmark";
		}

		// After the type token the remaining count must be even, so every key has a value.
		if ((args.Length - 1) % 2 != 0)
		{
			return "Unmatched key-value pairs in extra args";
		}

		var extra = new Dictionary<string, int>();
		for (int i = 1; i < args.Length; i += 2)
		{
			int value = 0;
			if (!int.TryParse(args[i + 1], out value))
			{
				return "Key-value pairs should have int values.";
			}
			extra[args[i].ToLower()] = value;
		}

		ServerData.Map.Nodes.NodeDataManager.NodeFilter filter = GetNodeFilter(nodeType, extra);
		ServerData.Map.Nodes.INodeData node = ServerData.Map.Nodes.NodeDataManager.instance.ClosestNode(character.worldTile, filter);
		if (node == null)
		{
			return "No matching node found within Area of Interest. Try (forthcoming) server-based cheat.";
		}

		GameEventManager.Raise(GameViewEvent.MapFade);
		MapCamera.Instance.Goto(node.Tile, null);

		return string.Empty;
	}

	/// <summary>
	/// Turns the node type letter and the extra keys into a predicate. "r" takes "resource" as an
	/// exact enum value and "amount" as a minimum: with amount 500, a node holding 400 is rejected.
	/// "m" and "c" take an exact "level", "c" excludes the player's own character node, and "l"
	/// ignores the extras.
	/// </summary>
	ServerData.Map.Nodes.NodeDataManager.NodeFilter GetNodeFilter(string nodeType, Dictionary<string, int> extra)
	{
		switch (nodeType)
		{
			case "r":
				return node=>
				{
					var resNode = node as ServerData.Map.Nodes.ResourceNode;
					if (resNode == null) return false;
					if (extra.ContainsKey("resource") && extra["resource"] != (int) resNode.Resource) return false;
					if (extra.ContainsKey("amount") && extra["amount"] > resNode.Value) return false;
					return true;
				};
			case "m":
				return node=>
				{
					if (!(node is ServerData.Map.Nodes.MissionNode)) return false;
					if (extra.ContainsKey("level") && extra["level"] != node.Level) return false;
					return true;
				};
			case "c":
				return node=>
				{
					var characterNode = node as ServerData.Map.Nodes.CharacterNode;
					if (characterNode == null) return false;
					if (characterNode.CharacterId == Character.Instance.id) return false;
					if (extra.ContainsKey("level") && extra["level"] != node.Level) return false;
					return true;
				};
			case "l":
				return node=>
				{
					if (!(node is ServerData.Map.Nodes.LandmarkNode)) return false;
					return true;
				};
			default:
				// ClosestNode checks the type letter before calling here, so it never reaches this
				// branch.
				return null;
		}
	}

	/// <summary>
	/// Only type "m" is accepted. The type token has no '=', so the key=value parser skips it, and
	/// the remaining key=value arguments become request parameters. On success, the reply is read
	/// as a WorldTile and the camera moves to it.
	/// </summary>
	string MakeNode(params string[] args)
	{
		if (args.Length == 0)
		{
			return "must specify a type. M -> mission";
		}

		string nodeType = args[0].ToLower();
		var validTypes = new string[] { "m" };

		if (!System.Array.Exists(validTypes, e => e == nodeType))
		{
			return "Invalid node type: " + nodeType + ". M -> mission";
		}

		var m = StandardGet("spawn_mission").OnSuccess(r =>
		{
			JsonSerializable.ISerializable tile = new WorldTile();
			r.DeserializeInto(tile);
			MapCamera.Instance.Goto((WorldTile) tile, null);
		});

		var kvp = new Dictionary<string, string>();
		ParseKeyValueCheats(args, ref kvp);

		foreach (var pair in kvp)
		{
			m.Param(pair.Key, pair.Value);
		}

		m.Send();

		return string.Empty;
	}

	/// <summary>
	/// Every operation except "list" needs a building id, and that building must implement
	/// IWellnessCenter. "slot" needs exactly three arguments: operation, building id and survivor
	/// id.
	/// </summary>
	string Wellness(params string[] args)
	{
		if (args.Length == 0) return "must specify an operation";

		ServerData.Buildings.IBuilding building = null;
		ServerData.Buildings.IWellnessCenter wellness;
		string operation = args[0];

		if (operation != "list")
		{
			if (args.Length == 1) return "must specify an id";

			int id;
			int.TryParse(args[1], out id);
			if (!Character.Instance.BuildingManager.TryGetBuilding(id, ref building)) return "couldn't find wellness center";
			wellness = building as ServerData.Buildings.IWellnessCenter;
			if (wellness == null) return "couldn't find wellness center";
		}

		switch (operation)
		{
			case "list":
				BuildingManager manager = Character.Instance.BuildingManager;
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				// Only buildings of the concrete WellnessCenter type are listed. Each shows id,
				// symbol, occupant (or "none") and time left (or "N/A" when there is no production
				// timer). AppendFormat adds no newline, so entries run together on one line.
				foreach (ServerData.Buildings.IBuilding b in manager.Buildings)
				{
					var center = b as WellnessCenter;
					if (center != null)
					{
						string occupantName = "none";
						if (center.slot.GetOccupant() != null)
						{
							occupantName = center.slot.GetOccupant().Name();
						}

						AlvaTra.Timer timer = b.GetProductionTimer();
						string timeRemaining = "N/A";
						if (timer != null)
						{
							timeRemaining = timer.secondsRemaining.FormatSecondsFromNow();
						}

						sb.AppendFormat("{0} - {1} - {2} - {3}", b.Id(), b.Symbol(), occupantName, timeRemaining);
					}
				}

				Wenzil.Console.Console.Log(sb.ToString());
				break;

			case "slot":
				if (args.Length != 3) return "must specify a survivor id";

				int survivorId;
				int.TryParse(args[2], out survivorId);
				SurvivorBase survivor = Character.Instance.survivors.Find(s => s.id == survivorId);
				if (survivor == null) return "couldn't find survivor";

				// These requests bypass StandardGet and StandardPost, so the busy flag is set here
				// by hand before passing the standard callbacks.
				BaseCommands.asynchCommandInProcess = true;
				WellnessMessages.Produce(building.Id(), survivor, false, StandardSuccess, StandardFailure);
				break;

			case "complete":
				AlvaTra.Timer pt = building.GetProductionTimer();
				if (pt == null) return "can't complete.";

				BaseCommands.asynchCommandInProcess = true;

				// Any argument after the id selects ForceComplete. Without one, Complete is only
				// attempted when the timer is not incomplete.
				if (args.Length > 2)
				{
					pt.ForceComplete(StandardSuccess, StandardFailure);
				}
				else
				{
					if (pt.IsIncomplete) return "can't complete.";
					pt.Complete(StandardSuccess, StandardFailure);
				}
				break;
		}

		return string.Empty;
	}

	/// <summary>
	/// Landmarks come from GameData instead of Character. Only "list" produces output; other
	/// operations just validate that the id exists.
	/// </summary>
	string Landmarks(params string[] args)
	{
		var landmarkData = GameData.Instance.landmarks;
		if (args.Length == 0) return "must specify an operation";
		ServerData.Landmark.Landmark landmark = null;
		string operation = args[0];

		if (operation != "list")
		{
			if (args.Length == 1) return "must specify an id";
			int id;
			int.TryParse(args[1], out id);

			landmark = landmarkData.FindById(id);
			if (landmark == null) return "couldn't find landmark";
		}

		switch (operation)
		{
			case "list":
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (var l in landmarkData.landmarks)
				{
					sb.AppendLine(l.ToString());
				}
				Wenzil.Console.Console.Log(sb.ToString());
				break;
		}

		return string.Empty;
	}


	/// <summary>
	/// Only "list" produces output, printing each raiding party's ToString on its own line; other
	/// operations just validate the id.
	/// </summary>
	string Raids(params string[] args)
	{
		if (args.Length == 0) return "must specify an operation";

		RaidingParty raid = null;
		string operation = args[0];

		if (operation != "list")
		{
			if (args.Length == 1) return "must specify an id";
			int id;
			int.TryParse(args[1], out id);

			raid = Character.Instance.raidingParties.Find(r => r.id == id);
			if (raid == null) return "couldn't find raiding party";
		}

		switch (operation)
		{
			case "list":
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (var s in Character.Instance.raidingParties)
				{
					sb.AppendLine(s.ToString());
				}
				Wenzil.Console.Console.Log(sb.ToString());
				break;
		}

		return string.Empty;
	}

	/// <summary>
	/// The count comes from the first argument when it is numeric and is otherwise 1. The whole
	/// argument array still goes to AggroCommon, which only reads key=value tokens, so in "AGGRO 3
	/// duration=30" the 3 is not mistaken for an option.
	/// </summary>
	string Aggro(params string[] args)
	{
		int count;
		if (args.Length == 0 || !int.TryParse(args[0], out count))
		{
			count = 1;
		}
		NetMsg.Builder m = AggroCommon(count, args);
		m.Send();

		return "provoking attacks...";
	}

	/// <summary>
	/// The count comes from the third argument and defaults to 1. The x and y tokens contain no
	/// '=', so AggroCommon ignores them when parsing options.
	/// </summary>
	string AggroAt(params string[] args)
	{
		if (args.Length < 2) return "Must supply x and y coords";
		int x;
		if (!int.TryParse(args[0], out x)) return "X arg is invalid";

		int y;
		if (!int.TryParse(args[1], out y)) return "Y arg is invalid";

		int count;
		if (args.Length == 2 || !int.TryParse(args[2], out count)) count = 1;

		var m = AggroCommon(count, args);
		m.Param("x", x).Param("y", y).Send();

		return "provoking attacks...";
	}

	/// <summary>
	/// Builds the attack_me request from a copy of the global raid cheat options, so per-command
	/// options never change the global set. "duration" is set to "10" only when no global value
	/// exists. Command options are applied after that, so "duration=" drops even the default for
	/// this one request.
	/// </summary>
	NetMsg.Builder AggroCommon(int count, params string[] args)
	{
		Dictionary<string, string> cheatOptions =
			Character.Instance.RaidCheatOptions != null
				? new Dictionary<string, string>(Character.Instance.RaidCheatOptions)
				: new Dictionary<string, string>();

		if (!cheatOptions.ContainsKey("duration"))
			cheatOptions["duration"] = "10";

		ParseKeyValueCheats(args, ref cheatOptions);

		var m = StandardGet("attack_me").Param("count", count);

		foreach (var pair in cheatOptions)
		{
			// Each option is sent under a bracketed name. For example, duration=30 is sent as
			// cheat_options[duration]=30.
			m.Param(string.Format("cheat_options[{0}]", pair.Key), pair.Value);
		}
		return m;
	}

	/// <summary>
	/// Creates the global option dictionary on first use, then applies the arguments to it in place
	/// and echoes every stored option. Passing RaidCheatOptions by ref works only because it is a
	/// field, since C# ref arguments must be variables.
	/// </summary>
	string RaidGod(params string[] args)
	{
		Character.Instance.RaidCheatOptions = Character.Instance.RaidCheatOptions ?? new Dictionary<string, string>();
		ParseKeyValueCheats(args, ref Character.Instance.RaidCheatOptions);

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.AppendLine("Global raid cheats set to:");

		foreach (var pair in Character.Instance.RaidCheatOptions)
		{
			sb.AppendFormat("{0}: {1}\n", pair.Key, pair.Value);
		}

		return sb.ToString();
	}

	/// <summary>
	/// Tokens without '=' are skipped. Split cuts at every '=' but only the first two parts are
	/// used, so "a=b=c" stores a as b. Later tokens overwrite earlier ones with the same key.
	/// </summary>
	void ParseKeyValueCheats(string[] args, ref Dictionary<string, string> cheatOptions)
	{
		// NOTE: cheat format is key=value
		for (int i = 0; i < args.Length; ++i)
		{
			string arg = args[i];
			if (arg.Contains("="))
			{
				string[] cheat = arg.Split('=');
				// NOTE: key=, remove key
				if (string.IsNullOrEmpty(cheat[1]))
				{
					cheatOptions.Remove(cheat[0]);
				}
				else
				{
					cheatOptions[cheat[0]] = cheat[1];
				}
			}
		}
	}

	/// <summary>
	/// "send" asks the server for a number of test mails at a given rate in seconds; both default
	/// to 1, and a non-numeric value becomes 0.
	/// </summary>
	string Mail(params string[] args)
	{
		if (args.Length == 0) return AlvaTraCommands.Help("MAIL");

		string command = args[0];
		switch (command)
		{
			case "send":
				int toSend = 1;
				int rateSeconds = 1;

				if (args.Length >= 2) int.TryParse(args[1], out toSend);
				if (args.Length >= 3) int.TryParse(args[2], out rateSeconds);

				StandardGet("multi_mail")
					.Param("count", toSend)
					.Param("rate", rateSeconds)
					.Send();

				return string.Format("Sending {0} test message(s), 1 per {1} seconds", toSend, rateSeconds);
			default:
				return "unknown command: " + command;
		}
	}

	/// <summary>
	/// The shard id is forwarded unparsed. The reply goes to ShardTransferResponseHandler, which
	/// prints its raw text.
	/// </summary>
	string BeginShardTransfer(params string[] args)
	{
		if (args.Length == 0) return "must specify an target shard id";

		StandardPost("transfer_shard", ShardTransferResponseHandler)
			.Param("shard_id", args[0])
			.Send();

		return string.Empty;
	}

	void ShardTransferResponseHandler(NetMsg.Response response)
	{
		Wenzil.Console.Console.Log("Shard Transfer Response: " + response.rawRequest.text);
	}

	string GetConnectedShardId(params string[] args)
	{
		StandardPost("get_shard", ShardResponseHandler).Send();

		return string.Empty;
	}

	void ShardResponseHandler(NetMsg.Response response)
	{
		Wenzil.Console.Console.Log("Currently Connected To Shard: " + response.rawRequest.text);
	}

	/// <summary>
	/// All four alliance commands share AllianceResponseHandler, which logs the raw reply text. The
	/// parent and follower values are sent as typed.
	/// </summary>
	string AllianceAttach(params string[] args)
	{
		if (args.Length == 0) return "must specify a target parent";

		StandardPost("alliance_attach", AllianceResponseHandler).Param("parent", args[0]).Send();
		return string.Empty;
	}

	string AllianceDetach(params string[] args)
	{
		StandardPost("alliance_detach", AllianceResponseHandler).Send();
		return string.Empty;
	}

	string AllianceInfo(params string[] args)
	{
		StandardPost("alliance_info", AllianceResponseHandler).Send();
		return string.Empty;
	}

	string AllianceInvite(params string[] args)
	{
		if (args.Length == 0) return "must specify a target follower";

		StandardPost("alliance_invite", AllianceResponseHandler).Param("follower", args[0]).Send();
		return string.Empty;
	}

	void AllianceResponseHandler(NetMsg.Response response)
	{
		Wenzil.Console.Console.Log(response.rawRequest.text);
	}

	/// <summary>
	/// Both coordinates are required, and a non-numeric one becomes 0: "G2 10 x" goes to [10, 0].
	/// MapFade is raised before the camera move starts.
	/// </summary>
	string GoTo(params string[] args)
	{
		if (args.Length < 2) return "must include an x and y";
		int x = 0, y = 0;
		int.TryParse(args[0], out x);
		int.TryParse(args[1], out y);

		GameEventManager.Raise(GameViewEvent.MapFade);
		MapCamera.Instance.Goto(new WorldTile(x, y), null);
		return string.Format("Going to [{0}, {1}] on the map...", x, y);
	}

	/// <summary>
	/// The biome shortcuts pass fixed coordinates as strings to GoTo, reusing its parsing, and
	/// discard GoTo's own reply text.
	/// </summary>
	string GoToGeorgetown(params string[] args)
	{
		GoTo("56", "24");
		return string.Format("Going to Georgetown...");
	}

	string GoToCommercial(params string[] args)
	{
		GoTo("72", "40");
		return string.Format("Going to Commercial...");
	}

	string GoToIndustrial(params string[] args)
	{
		GoTo("40", "72");
		return string.Format("Going to Industrial...");
	}

	string GoToDowntown(params string[] args)
	{
		GoTo("40", "120");
		return string.Format("Going to Downtown...");
	}

	string GoToCondos(params string[] args)
	{
		GoTo("56", "120");
		return string.Format("Going to Condos...");
	}

	string GoToPaint(params string[] args)
	{
		GoTo("344", "552");
		return string.Format("Going to Paint Test...");
	}

	string GoToHospital(params string[] args)
	{
		GoTo("16", "6");
		return string.Format("Going to Hospital...");
	}

	string GoToSuburbs(params string[] args)
	{
		GoTo("8", "8");
		return string.Format("Going to Suburbs...");
	}

	string GoToBase(params string[] args)
	{
		MapCamera.Instance.GoToBase();
		return string.Empty;
	}

	/// <summary>
	/// Only the first argument is shown as floaty text; any further arguments are ignored.
	/// </summary>
	string ShowFloatyText(string[] args)
	{
		if( args.Length > 0)
		{
			GameEventManager.Raise(new HudFloatyMessage(){floatyMessage = args[0]});
		}
		return string.Empty;
	}

	/// <summary>
	/// Raises one notification per numeric argument: 1, 2 and 3 pick the matching event, and any
	/// other number raises the one-line event. Non-numeric tokens are skipped. For example, "NF 1 2
	/// 5 x" raises one-line, two-line and one-line.
	/// </summary>
	string ShowNotifications(string[] args)
	{
		if(args.Length == 0)
		{
			return string.Empty;
		}

		int liner;
		for(var i = 0; i < args.Length; i++)
		{
			if(int.TryParse(args[i], out liner))
			{
				switch(liner)
				{
					case 1:
						GameEventManager.Raise(_oneLiner);
						break;
					case 2:
						GameEventManager.Raise(_twoLiner);
						break;
					case 3:
						GameEventManager.Raise(_threeLiner);
						break;
					default:
						GameEventManager.Raise(_oneLiner);
						break;
				}
			}
		}
		return string.Empty;

	}

	/// <summary>
	/// Serializes the whole Character.Instance to JSON and posts it with a tag, which defaults to
	/// "tag".
	/// </summary>
	string ClientData(params string[] args)
	{
		var serialized = Json.Serialize(JsonSerializable.Serialize(Character.Instance));

		StandardPost("client_data")
			.Param("tag", args.Length > 0 && args[0] != null ? args[0] : "tag")
			.AddJsonData("data", serialized)
			.Send();

		return string.Empty;
	}

	string GodMode(params string[] args)
	{
		Character.Instance.GodMode = !Character.Instance.GodMode;
		return string.Format("GodMode {0}", Character.Instance.GodMode ? "enabled" : "disabled");
	}

	/// <summary>
	/// Enabling starts the first move at once. Disabling kills the running sequence and resets the
	/// step, so the next enable begins with a large jump.
	/// </summary>
	string Flyover(params string[] args)
	{
		_flyoverEnabled = !_flyoverEnabled;
		if (_flyoverEnabled)
		{
			StartFlyover();
		}
		else
		{
			KillFlyover();
		}
		return (_flyoverEnabled ? "Enabling" : "Disabling")+" flyover mode";
	}

	/// <summary>
	/// Any map input within the last 100 frames kills the running move but leaves _flyoverEnabled
	/// set. Once 100 frames pass without input, the next frame finds no sequence and restarts the
	/// flyover. Nothing happens while MapCamera.Instance is null.
	/// </summary>
	void Update()
	{
		if (MapCamera.Instance != null)
		{
			if(Time.frameCount - MapCamera.Instance.lastInputFrame < 100)
			{
				KillFlyover();
			}
			else if(_flyoverEnabled && _mapCameraRailsSeq == null)
			{
				StartFlyover();
			}
		}
	}

	/// <summary>
	/// Picks the next target around the previous one and hands the camera the distance between
	/// them. It then chains itself through OnComplete, so moves follow each other until
	/// KillFlyover. DOTween's Kill does not fire OnComplete unless asked to complete, so a killed
	/// sequence does not reschedule itself.
	/// </summary>
	void StartFlyover()
	{
		IntVector2 bounds;
		var largeTransition = false;
		if (_flyoverStep == 0)
		{
			largeTransition = true;
			bounds = _bigJumpBounds;
		}
		else
		{
			bounds = _smallJumpBounds;
		}
		var target = _flyoverTarget;
		_flyoverTarget = ChooseTargetOnMap(target, bounds);
		_mapCameraRailsSeq = MapCamera.Instance.MakeGotoSequence(new WorldTile(_flyoverTarget.x, _flyoverTarget.y), IntVector2.Distance(target, _flyoverTarget), largeTransition);
		_mapCameraRailsSeq.OnComplete(StartFlyover);

		// Advances 0, 1, 2, 3, then back to 0.
		_flyoverStep = (_flyoverStep + 1) % _numSteps;
	}

	/// <summary>
	/// First shifts the window centre so the window [centre - bounds/2, centre + bounds/2] stays
	/// between 0 and the upper limits 512 in x and 1024 in y. It then picks a random tile inside
	/// that window. From (0, 0) with bounds 20, the centre moves to 10 and Random.Range(0, 20)
	/// yields 0 to 19, because the integer overload excludes its maximum. From x = 510, the centre
	/// becomes 502 and x falls in 492 to 511.
	/// </summary>
	IntVector2 ChooseTargetOnMap(IntVector2 currentPos, IntVector2 bounds)
	{
		var tempTarget = new IntVector2(currentPos.x + System.Math.Max(0, -(currentPos.x - bounds.x/2)) - System.Math.Max(0, -(512 - (currentPos.x + bounds.x/2))),
																		currentPos.y + System.Math.Max(0, -(currentPos.y - bounds.y/2)) - System.Math.Max(0, -(1024 - (currentPos.y + bounds.y/2))));
		return new IntVector2(UnityEngine.Random.Range(tempTarget.x - bounds.x/2, tempTarget.x + bounds.x/2),
																	UnityEngine.Random.Range(tempTarget.y - bounds.y/2, tempTarget.y + bounds.y/2));
	}

	/// <summary>
	/// Resetting the step makes the next started flyover open with a large transition.
	/// </summary>
	void KillFlyover()
	{
		if(_mapCameraRailsSeq != null)
		{
			_mapCameraRailsSeq.Kill();
			_mapCameraRailsSeq = null;
		}

		_flyoverStep = 0;
	}

	/// <summary>
	/// "CRASH" calls Crashlytics.Crash. "ERROR" throws an exception out of this handler to whatever
	/// invoked the command. Any other argument only logs the first line.
	/// </summary>
	static string CrashlyticsTest(params string[] args)
	{
		Wenzil.Console.Console.Log("Crashlytics");

		if (args.Length > 0)
		{
			if (string.Equals(args[0], "CRASH", System.StringComparison.OrdinalIgnoreCase))
			{
				Wenzil.Console.Console.Log("Crashing App!");
				Crashlytics.Crash();
			}
			else if (string.Equals(args[0], "ERROR", System.StringComparison.OrdinalIgnoreCase))
			{
				Wenzil.Console.Console.Log("Throwing Exception!");
				throw new System.Exception("CRASHLYTICS TEST EXCEPTION");
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Toggles the FPS overlay the same way Performance toggles its UI: it destroys an existing
	/// FPSDisplay's GameObject or creates a new host for one.
	/// </summary>
	static string Status(params string[] args)
	{

		FPSDisplay status = FindObjectOfType<FPSDisplay>();

		if(status != null)
		{
			DestroyImmediate(status.gameObject);
		}
		else
		{
			GameObject go = new GameObject();
			go.AddComponent<FPSDisplay>();
		}

		return string.Empty;
	}

	/// <summary>
	/// Arguments come in resource and amount pairs. Enum.Parse is case-insensitive, and it throws
	/// on an unknown resource name. A non-numeric amount becomes 0, because TryParse overwrites the
	/// initial 1. All pairs go out as one exchange request.
	/// </summary>
	string Exchange(params string[] args)
	{
		if (args.Length == 0 || args.Length % 2 != 0) return "Must give pairs of resource and amount";

		var costs = new System.Collections.Generic.List<ServerData.Commerce.ICommerceCost>();
		for (int i = 0; i < args.Length; i += 2)
		{
			ResourceDescription.Type resourceType = (ResourceDescription.Type) System.Enum.Parse(typeof(ResourceDescription.Type), args[i], true);
			var desc = GameData.Instance.GetResource(resourceType);
			int amount = 1;
			int.TryParse(args[i + 1], out amount);
			costs.Add(desc.MakeCost(amount));
		}

		BaseCommands.asynchCommandInProcess = true;
		ItemMessages.ExchangeResources(costs, StandardSuccess, StandardFailure);
		return "Attempting exchange";
	}

	/// <summary>
	/// "refresh" requests the active offers. The result goes to the Unity log through Debug.Log,
	/// not to the console.
	/// </summary>
	string Offers(params string[] args)
	{
		if (args.Length == 0) return "Must specify an offers command";

		string operation = args[0];

		if (operation == "refresh")
		{
			CommerceMessages.ActiveOffers(
				(response) => { Debug.Log("Refresh offers success: " + response.ToString()); },
				(response) => { Debug.Log("Refresh offers failed: " + response.ToString()); });

			return "Attempting offers refresh";
		}

		return "Invalid offers command";
	}

	/// <summary>
	/// The chain parameter is only sent when an argument is given.
	/// </summary>
	string MoveToNextObjective(params string[] args)
	{
		var builder = StandardPost("move_to_next_objective");

		if(args.Length > 0)
		{
			builder.Param("chain", args[0]);
		}

		builder.Send();

		return "Attempting to Move To Next Objective";
	}

	/// <summary>
	/// One argument is sent as the objective alone. Two arguments are sent as chain, then
	/// objective.
	/// </summary>
	string MoveToObjective(params string[] args)
	{
		var builder = StandardPost("move_to_objective");
		if(args.Length < 1)
		{
			return "Needs at least a objective symbol";
		}

		string message = string.Empty;
		if(args.Length == 1)
		{
			builder.Param("objective", args[0]);
			message = string.Format("Attempting to move to objective {0} on main chain", args[0]);
		}
		else
		{
			builder.Param("chain", args[0]);
			builder.Param("objective", args[1]);
			message = string.Format("Attempting to move to objective {1} on {0} chain", args[0], args[1]);
		}

		builder.Send();

		return message;
	}

	string CompleteObjective(params string[] args)
	{
		var builder = StandardPost("fake_complete_objective");

		if(args.Length > 0)
		{
			builder.Param("chain", args[0]);
		}

		builder.Send();

		return "Attempting to Fake the Completion of an Objective";
	}

	/// <summary>
	/// Starts the chain test as a coroutine on this component and returns at once, while the test
	/// keeps running over later frames.
	/// </summary>
	string RunChainCompleteTest(params string[] args)
	{
		StartCoroutine(ChainCompleteTest());
		return "Running Routine";
	}

	/// <summary>
	/// Finds the objective chain whose symbol is "main"; if several match, the last one wins. It
	/// suppresses the story overlay and presses the avatar button. Then, while the chain has an
	/// active objective, it fake-completes it, marks it read, presses claim and marks the next one
	/// read, with fixed waits of 1, 1 and 2 seconds, about 4 seconds per objective. The overlay is
	/// re-enabled when the loop ends.
	/// </summary>
	IEnumerator ChainCompleteTest()
	{
		var chr = Character.Instance;
		ObjectiveChain mainObjectiveChain = null;
		var progressDisplay = HudPanel.Instance.progressDisplay;

		for(var i = 0; i < chr.objectiveChains.Count; i++)
		{
			if(chr.objectiveChains[i].symbol == "main")
			{
				mainObjectiveChain = chr.objectiveChains[i];
			}
		}

		progressDisplay.disableStoryTalkOverlay = true;

		progressDisplay.avatarBtn.onClick.Invoke();

		while(!ReferenceEquals(mainObjectiveChain.activeObjective, null))
		{
			yield return null;
			// Called with no arguments, so no chain parameter is sent.
			CompleteObjective();
			yield return new WaitForSeconds(1f);
			mainObjectiveChain.activeObjective.MarkAsRead();
			yield return new WaitForSeconds(1f);
			progressDisplay.claimBtn.onClick.Invoke();
			yield return new WaitForSeconds(2f);
			mainObjectiveChain.activeObjective.MarkAsRead();
		}

		progressDisplay.disableStoryTalkOverlay = false;
	}

	/// <summary>
	/// The AlvaTraCommands lookup is cached after the first successful find. While none exists,
	/// every access searches again and returns null.
	/// </summary>
	AlvaTraCommands BaseCommands
	{
		get
		{
			alvatraCommands = alvatraCommands ?? FindObjectOfType<AlvaTraCommands>();
			return alvatraCommands;
		}
	}

	/// <summary>
	/// Default success callback: it logs and clears the busy flag set when the request was built.
	/// </summary>
	void StandardSuccess(NetMsg.Response response)
	{
		Wenzil.Console.Console.Log("Request succeeded");
		BaseCommands.asynchCommandInProcess = false;
	}

	/// <summary>
	/// Default error callback: it logs the raw response text and clears the busy flag.
	/// </summary>
	void StandardFailure(NetMsg.Response response)
	{
		Wenzil.Console.Console.Log("Request failed:");
		Wenzil.Console.Console.Log(response.rawRequest.text);
		BaseCommands.asynchCommandInProcess = false;
	}

	/// <summary>
	/// Sets the busy flag while building the request, before anything is sent. Callers add their
	/// parameters and must call Send themselves.
	/// </summary>
	NetMsg.Builder StandardGet(string action)
	{
		BaseCommands.asynchCommandInProcess = true;
		return NetMsg.Get("admin/" + action)
			.OnSuccess(StandardSuccess)
			.OnError(StandardFailure);
	}

	/// <summary>
	/// A supplied success callback takes the place of StandardSuccess. Errors go to StandardFailure
	/// either way.
	/// </summary>
	NetMsg.Builder StandardPost(string action, NetMsg.CallbackDelegate successCallback = null)
	{
		BaseCommands.asynchCommandInProcess = true;
		successCallback = successCallback ?? StandardSuccess;

		return NetMsg.Post("admin/" + action)
			.OnSuccess(successCallback)
			.OnError(StandardFailure);
	}

	/// <summary>
	/// A minimal overlay that draws a grey bar across the top of the screen, showing frame time and
	/// frames per second.
	/// </summary>
	public class FPSDisplay : MonoBehaviour
	{
		float deltaTime;

		Texture2D background;

		void Update()
		{
			// Keeps an exponential moving average, moving 10% toward each new frame time. For
			// example, 0.016 followed by a 0.026 s frame gives 0.017.
			this.deltaTime += (Time.deltaTime - this.deltaTime) * 0.1f;
		}

		void OnGUI()
		{
			InitBackground();

			// The bar height is 2% of the screen height using integer division, so a 1080-pixel
			// screen gives 21 pixels. The font size uses the same value.
			Rect position = new Rect(0, 0, Screen.width, Screen.height * 2 / 100);
			GUI.Box(position, background);

			// Styling
			GUIStyle textStyle = new GUIStyle();
			Rect textPosition = new Rect(0, 0, Screen.width, Screen.height * 2 / 100);
			textStyle.alignment = TextAnchor.UpperLeft;
			textStyle.fontSize = Screen.height * 2 / 100;
			textStyle.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1.0f);

			float msec = this.deltaTime * 1000.0f;
			float fps = 1.0f / this.deltaTime;
			// Shows milliseconds with one decimal and fps rounded to a whole number, both taken
			// from the smoothed frame time.
			string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

			GUI.Label(textPosition, text, textStyle);
		}

		/// <summary>
		/// Creates the 1x1 grey texture only once; Apply uploads the pixel so it can be drawn.
		/// </summary>
		void InitBackground()
		{
			if (background == null)
			{
				background = new Texture2D(1, 1);
				background.SetPixel(0, 0, Color.grey);
				background.Apply();
			}
		}
	}
}
