/*
 * Each test builds its own model from parsed JSON through the helpers at the bottom: Load,
 * LoadTimer and LoadSurvivor run JsonSerializable.Deserialize in kMerge mode on a fresh object,
 * and Objects and Id read the raw dictionaries so expectations come from the same data the model
 * was filled from. Only the timer and saved-character tests sign in through TestGame and use the
 * shared Character.Instance. Seed supplies the full new-player reply from a data file next to the
 * test binaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlvaTra;
using ServerData.Buildings;
using Xunit;

/// <summary>
/// The data layer every model rests on: a new player's character as the server sends it loads into Character, later
/// partial replies merge into it, kReplace rebuilds, timers count down from the server's offsets and price their
/// speed-up, the rarity caps of the formula classes, the empty chapter of a finished story chain, the reading rules
/// (enums, skipped elements) the models use, and the saved character the CLIENTDATA command sends (stat ids kept).
/// </summary>
public class DataLayerTests
{
	[Fact]
	public void NewPlayersCharacter_LoadsEveryPartTheServerSends()
	{
		// The raw seed is kept beside the loaded character, so every expected value comes from the
		// file rather than from numbers written into the test.
		IDictionary<string, object> seed = Seed();
		Character character = Load(seed);

		// Convert.ToInt32 is needed because MiniJSON hands back integer numbers as long, not int.
		Assert.Equal(Convert.ToInt32(seed["level"]), character.level);
		Assert.Equal((string)seed["display_name"], character.displayName);
		foreach (IDictionary<string, object> raw in Objects(seed, "survivors").Concat(Objects(seed, "council")))
		{
			// The clazz string decides the lookup: "Council" entries are found with
			// FindCouncilMember and the rest with FindSurvivor; the IsType check then shows the
			// right subclass was built.
			SurvivorBase survivor = raw["clazz"].Equals("Council") ? character.FindCouncilMember(Id(raw)) : character.FindSurvivor(Id(raw));
			Assert.IsType(raw["clazz"].Equals("Council") ? typeof(Council) : typeof(Survivor), survivor);
			Assert.Equal((string)raw["clazz"], survivor.clazz.ToString());
			Assert.Equal((string)raw["name"], survivor.name);
			Assert.Equal(Objects(raw, "stats").Count, survivor.stats.Count);
		}
		// Assert.Equal on sequences also checks order, so buildings must load in the order the
		// seed lists them.
		Assert.Equal(Objects(seed, "buildings").Select(b => Id(b)), character.BuildingManager.Buildings.Select(b => b.Id()));
		Assert.Equal(Objects(seed, "buildings").Select(b => (BuildingType)Convert.ToInt32(b["type"])), character.BuildingManager.Buildings.Select(b => b.Type()));
		Assert.Equal(Objects(seed, "builders").Select(b => (string)b["builder_type"]), character.builders.Select(b => b.builderType.ToString()));
		Assert.Equal(Objects(seed, "items").Select(i => Convert.ToInt32(i["quantity"])), character.ItemInventory.Items.Select(i => i.Quantity));
		Assert.Equal(Objects(seed, "items").Select(i => Convert.ToInt32(i["archetype_id"])), character.ItemInventory.Items.Select(i => i.ArchetypeId));
		Assert.Equal(Objects(seed, "timers").Count, character.timers.Count);
		// Each resource's seed key is its enum name lower-cased, for example Type.Salvage reads
		// "salvage".
		foreach (ResourceDescription.Type type in new[] { ResourceDescription.Type.Salvage, ResourceDescription.Type.Fuel, ResourceDescription.Type.Food, ResourceDescription.Type.Lumber, ResourceDescription.Type.Ammo })
		{
			Assert.Equal(Convert.ToInt32(seed[type.ToString().ToLowerInvariant()]), character.GetResource(type));
		}
		Assert.Equal(Convert.ToInt32(seed["free_timer_speedup_seconds"]), character.freeTimerSpeedupSeconds);
	}

	[Fact]
	public void PartialReply_MergesIntoTheCharacter_ById_AndDeletesWhatItMarks()
	{
		Character character = Load(Seed());
		// These values and references are taken before the merge so the Same and Equal checks
		// below can show what was updated in place and what was left alone.
		int level = character.level;
		int food = character.GetResource(ResourceDescription.Type.Food);
		int maxFortification = character.fortifications.max;
		ServerData.Fortifications fortifications = character.fortifications;
		SurvivorBase omar = character.FindSurvivor(2);
		string omarName = omar.name;
		int survivorCount = character.survivors.Count;
		List<SurvivorBase> council = character.council;
		bool survivorsChanged = false;
		bool councilChanged = false;
		character.SurvivorsChanged += () => survivorsChanged = true;
		character.CouncilChanged += () => councilChanged = true;

		// The timer is already due, so this character schedules no completion check under the shared notification key.
		JsonSerializable.Deserialize(character, Json(@"{
			""salvage"": 1234,
			""fortifications"": {""current"": 40},
			""survivors"": [
				{""id"": 2, ""status"": ""on_raid"", ""damage"": 5},
				{""id"": 77, ""clazz"": ""Sniper"", ""name"": ""Nia""},
				{""id"": 3, ""deleted"": true}
			],
			""timers"": [{""id"": 9, ""owner_type"": ""Building"", ""owner_id"": 1, ""seconds_remaining"": -5}]
		}"), JsonSerializable.ListMode.kMerge);

		Assert.Equal(1234, character.GetResource(ResourceDescription.Type.Salvage));
		// Food is absent from the reply, so its value must survive the merge unchanged.
		Assert.Equal(food, character.GetResource(ResourceDescription.Type.Food));
		Assert.Equal(level, character.level);
		Assert.Same(fortifications, character.fortifications);
		// A nested object merges too: current becomes 40 while max keeps its loaded value.
		Assert.Equal(40, character.fortifications.current);
		Assert.Equal(maxFortification, character.fortifications.max);
		// Survivors merge by id into the existing instance; the name is kept because the reply did
		// not send one.
		Assert.Same(omar, character.FindSurvivor(2));
		Assert.Equal(SurvivorBase.Status.on_raid, omar.status);
		Assert.Equal(5, ((Survivor)omar).damage);
		Assert.Equal(omarName, omar.name);
		Assert.Null(character.FindSurvivor(3));
		// One survivor removed (id 3) and one appended (id 77) leave the count as it was.
		Assert.Equal(survivorCount, character.survivors.Count);
		Assert.Equal(77, character.survivors[character.survivors.Count - 1].id);
		Assert.IsType<Survivor>(character.survivors[character.survivors.Count - 1]);
		// The reply has no council key, so the council list is the same instance and
		// CouncilChanged is not raised.
		Assert.Same(council, character.council);
		Assert.True(survivorsChanged);
		Assert.False(councilChanged);

		// After the merge the character holds exactly one timer.
		Timer timer = Assert.Single(character.timers);
		bool deleted = false;
		timer.Deleted += () => deleted = true;
		// A delete marker needs only the id; it removes the timer and raises its Deleted event.
		JsonSerializable.Deserialize(character, Json(@"{""timers"": [{""id"": 9, ""deleted"": true}]}"), JsonSerializable.ListMode.kMerge);
		Assert.True(deleted);
		Assert.Empty(character.timers);
	}

	[Fact]
	public void ReplaceMode_RebuildsListsAndNestedObjectsAfresh()
	{
		Character character = Load(Seed());
		SurvivorBase omar = character.FindSurvivor(2);
		ServerData.Fortifications fortifications = character.fortifications;

		JsonSerializable.Deserialize(character, Json(@"{
			""survivors"": [{""id"": 2, ""clazz"": ""Guard"", ""rarity"": 3}],
			""fortifications"": {""current"": 40}
		}"), JsonSerializable.ListMode.kReplace);

		SurvivorBase fresh = Assert.Single(character.survivors);
		// kReplace builds a new survivor even for a known id, so fields the reply left out, such
		// as name, are back at their defaults.
		Assert.NotSame(omar, fresh);
		Assert.Null(fresh.name);
		Assert.Equal(3, fresh.rarity);
		Assert.NotSame(fortifications, character.fortifications);
		// The fortifications object is rebuilt too, so max falls to 0 where a merge would have
		// kept it.
		Assert.Equal(0, character.fortifications.max);
	}

	[Fact]
	public void TimerTimeLeft_FollowsTheClockFromTheServersOffset_AndPricesTheSpeedup()
	{
		// Signing in gives Character.Instance the server's freeTimerSpeedupSeconds, which sets the
		// free window used below.
		TestGame.SignIn();
		int free = Character.Instance.freeTimerSpeedupSeconds;
		DateTime start = DateTime.UtcNow;
		// The three timers straddle the free window: 100 s beyond it, 1 s inside it, and already
		// past due.
		Timer running = LoadTimer("Building", free + 100);
		Timer inWindow = LoadTimer("Building", free - 1);
		Timer done = LoadTimer("Builder", -1);

		Assert.False(running.IsComplete);
		Assert.Equal(Timer.TimerState.InProgressAction, running.State);
		float before = running.SecondsFromFree;
		System.Threading.Thread.Sleep(300);
		float after = running.SecondsFromFree;
		// The time left falls by the 300 ms slept at least, and by no more than the clock has moved since the timer
		// was read in (a millisecond more for the float's rounding), however slowly the machine runs.
		float since = (float)(DateTime.UtcNow - start).TotalSeconds + 0.001f;
		Assert.InRange(before, 100f - since, 100f);
		Assert.InRange(before - after, 0.25f, since);

		// A timer inside the free window reads 0 seconds from free and can be completed at once.
		Assert.Equal(0f, inWindow.SecondsFromFree);
		Assert.Equal(Timer.TimerState.Completeable, inWindow.State);
		Assert.True(inWindow.IsCompletable);

		Assert.True(done.IsComplete);
		Assert.Equal(Timer.TimerState.Complete, done.State);
		// A finished timer costs no premium to speed up.
		Assert.Equal(0, done.SpeedupAmmoAmount);

		// 61 s left costs ceil(61 * 0.05) = 4 premium; read at once, before a whole second has gone.
		Timer priced = LoadTimer("Building", 61);
		Assert.Equal(4, priced.SpeedupAmmoAmount);
	}

	[Fact]
	public void Promotion_StopsAtTheSurvivorAndCouncilMaxRarity()
	{
		// Rarity 6 is the cap for both a survivor and a council member; 5 still allows promotion.
		Assert.False(LoadSurvivor(@"{""id"": 1, ""clazz"": ""Sniper"", ""rarity"": 5}").AtMaxRarity);
		Assert.True(LoadSurvivor(@"{""id"": 1, ""clazz"": ""Sniper"", ""rarity"": 6}").AtMaxRarity);
		Assert.False(LoadSurvivor(@"{""id"": 2, ""clazz"": ""Council"", ""rarity"": 5}").AtMaxRarity);
		Assert.True(LoadSurvivor(@"{""id"": 2, ""clazz"": ""Council"", ""rarity"": 6}").AtMaxRarity);
	}

	[Fact]
	public void StoryChain_PastItsLastObjective_HandsOutAChapterWithAnEmptyRequirementsDescription()
	{
		// A chain past its last objective comes back completed, with no active objective.
		Character character = Load(Json(@"{""objective_chains"": [{""id"": 1, ""symbol"": ""main"", ""status"": ""completed"", ""active_objective"": null}]}"));

		ObjectiveChain chain = character.ObjectiveChainForSymbol("main");
		// The chain is complete although it has no active objective.
		Assert.True(chain.IsComplete());
		// The story panels show this text as the current chapter's description.
		Assert.Equal(string.Empty, chain.CurrentChapter.GetRequirementsDescription());
	}

	[Fact]
	public void ReplyReading_TakesEnumsByNameOrNumber_KeepsAnUnknownName_AndSkipsAnElementWithoutAClass()
	{
		// The lower-case name still maps to Builder, so enum names match without regard to case.
		Timer timer = LoadTimer("builder", 10);
		Assert.Equal(Timer.OwnerType.Builder, timer.ownerType);
		// A number is taken as the enum's value: 1 gives Building.
		JsonSerializable.Deserialize(timer, Json(@"{""owner_type"": 1}"), JsonSerializable.ListMode.kMerge);
		Assert.Equal(Timer.OwnerType.Building, timer.ownerType);
		Assert.False(timer.IsComplete);
		// An unknown name leaves ownerType as it was, while a null seconds_remaining makes the
		// timer complete.
		JsonSerializable.Deserialize(timer, Json(@"{""owner_type"": ""nowhere"", ""seconds_remaining"": null}"), JsonSerializable.ListMode.kMerge);
		Assert.Equal(Timer.OwnerType.Building, timer.ownerType);
		Assert.True(timer.IsComplete);

		Character character = Load(Seed());
		int count = character.survivors.Count;
		// Id 50 has no clazz and is skipped; only id 51 is added, hence one more survivor.
		JsonSerializable.Deserialize(character, Json(@"{""survivors"": [{""id"": 50, ""name"": ""nobody""}, {""id"": 51, ""clazz"": ""Guard""}]}"), JsonSerializable.ListMode.kMerge);
		Assert.Equal(count + 1, character.survivors.Count);
		Assert.Null(character.FindSurvivor(50));
		Assert.NotNull(character.FindSurvivor(51));
	}

	[Fact]
	public void SavedCharacter_AsTheClientDataCommandSendsIt_NamesEachSurvivorStatByItsNumericId()
	{
		TestGame.SignIn();
		// Serializing and then parsing again with MiniJSON lets the checks see exactly the text
		// the command would send.
		IDictionary<string, object> saved = Json(MiniJSON.Json.Serialize(JsonSerializable.Serialize(Character.Instance)));

		List<IDictionary<string, object>> survivors = Objects(saved, "survivors");
		Assert.NotEmpty(survivors);
		foreach (IDictionary<string, object> survivor in survivors)
		{
			List<StatEntry> stats = Character.Instance.FindSurvivor(Id(survivor)).stats;
			Assert.NotEmpty(stats);
			// Ids are compared as boxed long because that is how MiniJSON reads integers; the
			// sequence comparison also checks that stat order is kept.
			Assert.Equal(stats.Select(stat => (object)(long)stat.id), Objects(survivor, "stats").Select(stat => stat["id"]));
		}
	}

	/// <summary>The server stand-in's seed for a new player's character, parsed as NetMsg parses a reply.</summary>
	static IDictionary<string, object> Seed()
	{
		// AppContext.BaseDirectory finds the Data folder in the test output directory, so the file
		// must be copied there at build time.
		return Json(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "new_character.json")));
	}

	static IDictionary<string, object> Json(string text)
	{
		// The cast expects a JSON object at the top level; an array or a scalar makes it throw.
		return (IDictionary<string, object>)MiniJSON.Json.Deserialize(text);
	}

	/// <summary>A character of its own (not the shared one), filled as NetMsg fills a root from a reply.</summary>
	static Character Load(IDictionary<string, object> data)
	{
		// A new Character rather than Character.Instance keeps these merges from touching the
		// signed-in player's data.
		Character character = new Character();
		JsonSerializable.Deserialize(character, data, JsonSerializable.ListMode.kMerge);
		return character;
	}

	static Timer LoadTimer(string ownerType, float secondsRemaining)
	{
		// Values are given the types MiniJSON would produce, long for integers and double for
		// seconds; supports_free_speedup is on so the free window applies.
		Timer timer = new Timer();
		JsonSerializable.Deserialize(timer, new Dictionary<string, object>
		{
			{ "id", 1L }, { "owner_type", ownerType }, { "owner_id", 1L }, { "seconds_remaining", (double)secondsRemaining },
			{ "supports_free_speedup", true }, { "original_duration", 200L }
		}, JsonSerializable.ListMode.kMerge);
		return timer;
	}

	static SurvivorBase LoadSurvivor(string json)
	{
		IDictionary<string, object> data = Json(json);
		// The factory picks the subclass from clazz first; Deserialize then fills its fields from
		// the same data.
		SurvivorBase survivor = SurvivorBase.Factory(data);
		JsonSerializable.Deserialize(survivor, data, JsonSerializable.ListMode.kMerge);
		return survivor;
	}

	static List<IDictionary<string, object>> Objects(IDictionary<string, object> data, string key)
	{
		// Throws if the key is missing or its list holds anything other than objects.
		return ((IList<object>)data[key]).Cast<IDictionary<string, object>>().ToList();
	}

	static int Id(IDictionary<string, object> data)
	{
		// The id may be long or double in parsed data; Convert.ToInt32 accepts either.
		return Convert.ToInt32(data["id"]);
	}
}
