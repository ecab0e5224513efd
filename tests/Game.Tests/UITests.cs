/*
 * Builds minimal scene objects in code and checks the UI framework's panel layering, UI lock,
 * escape handling, error panel, button sounds, toasts, HUD messages and collect effects. Each test
 * drives the objects through UIMgr, direct calls or the game event bus, then pumps frames until
 * the asynchronous work settles. Each test destroys what it created in a finally block, so nothing
 * stays behind for the next test. The error panel and collect effect tests first call
 * TestGame.SignIn to get server replies and game data.
 */
using System.Collections.Generic;
using System.Threading;
using Core.Utility.GameEvents;
using TMPro;
using UI.HUD;
using UI.Notifications;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The UI framework that every screen stands on: UIMgr's layers (going to a panel enters it and exits the one it
/// replaces, a modal layer and the UI lock make the panels below inactive and give them back, escape reaches only the
/// top layer), a panel that shows a model (the error panel showing a server error reply), and the feedback on top:
/// button sounds (a set of one clip plays, a set of two alternates), the toasts (those queued around a deactivation still
/// show), the HUD message (a second one stays up for its own show time) and the collect effects (an item reward's icon
/// comes from the consumable atlas).
/// </summary>
public class UITests
{
	/// <summary>A panel as the scene holds it: its own object with a Canvas; it wakes, registers with UIMgr and goes under /UIRoot.</summary>
	static T MakePanel<T>(List<GameObject> made) where T : UIPanel
	{
		// The object is recorded in made before any component is added, so DestroyAll still
		// removes it if an AddComponent call throws.
		GameObject go = new GameObject(typeof(T).Name);
		made.Add(go);
		// The Canvas is added first, so it already exists when AddComponent<T> wakes the panel.
		go.AddComponent<Canvas>();
		return go.AddComponent<T>();
	}

	static Button AddButton(UIPanel panel, string name)
	{
		GameObject go = new GameObject(name);
		// Parenting under the panel puts the button in the panel's hierarchy, where the tests
		// watch its active state follow the panel entering and exiting.
		go.transform.SetParent(panel.transform);
		return go.AddComponent<Button>();
	}

	/// <summary>Runs the frames in which the panels start and UIPanel.InitState hides the unopened ones.</summary>
	static void StartPanels(params UIPanel[] panels)
	{
		// TestGame.Pump fails the test with "timed out" if any panel is still uninitialized after
		// its default 10 seconds.
		TestGame.Pump(() => System.Array.TrueForAll(panels, p => p.isInitialized));
	}

	static bool Interactable(UIPanel panel)
	{
		// A panel without a CanvasGroup counts as not interactable, and so does one whose group
		// lacks either flag.
		CanvasGroup group = panel.GetComponent<CanvasGroup>();
		return group != null && group.interactable && group.blocksRaycasts;
	}

	static void DestroyAll(List<GameObject> made)
	{
		foreach (GameObject go in made)
		{
			// DestroyImmediate removes the objects now rather than at the end of the frame, before
			// another test runs.
			Object.DestroyImmediate(go);
		}
	}

	[Fact]
	public void GotoPanel_EntersThePanel_AndExitsTheOneItReplacesOnItsLayer()
	{
		List<GameObject> made = new List<GameObject>();
		try
		{
			InsertCanvasPanel first = MakePanel<InsertCanvasPanel>(made);
			first.closeBtn = AddButton(first, "Close");
			BaseUpgradePanel second = MakePanel<BaseUpgradePanel>(made);
			GameObject secondContent = new GameObject("Content");
			secondContent.transform.SetParent(second.transform);
			StartPanels(first, second);
			// InitState has already hidden the unopened panel's close button, so entering must
			// show it again.
			Assert.False(first.closeBtn.gameObject.activeSelf);
			int exits = 0;
			first.OnExited += () => exits++;

			Assert.Same(first, UIMgr.Instance.GotoPanel(typeof(InsertCanvasPanel)));
			Assert.True(first.Entered);
			Assert.True(first.closeBtn.gameObject.activeSelf);
			Assert.True(Interactable(first));

			// Both panels sit on the same layer, so entering the second replaces the first:
			// OnExited fires exactly once and the first loses interactivity.
			UIMgr.Instance.GotoPanel(typeof(BaseUpgradePanel));
			Assert.True(second.Entered);
			Assert.True(secondContent.activeSelf);
			Assert.True(Interactable(second));
			Assert.False(first.Entered);
			Assert.Equal(1, exits);
			Assert.False(first.closeBtn.gameObject.activeSelf);
			Assert.False(Interactable(first));
		}
		finally
		{
			DestroyAll(made);
		}
	}

	[Fact]
	public void ModalPopupAndUILock_MakePanelsInactive_AndUnlockAndClosingGiveThemBack()
	{
		List<GameObject> made = new List<GameObject>();
		try
		{
			InsertCanvasPanel panel = MakePanel<InsertCanvasPanel>(made);
			panel.closeBtn = AddButton(panel, "Close");
			PopupCanvasPanel popup = MakePanel<PopupCanvasPanel>(made);
			popup.closeBtn = AddButton(popup, "Close");
			StartPanels(panel, popup);
			panel.Open();
			popup.Open();
			// The popup's modal layer leaves the panel below entered but not interactable.
			Assert.True(Interactable(popup));
			Assert.False(Interactable(panel));
			Assert.True(panel.Entered);

			// Locking takes interactivity from every panel, the top popup included, without
			// exiting any of them.
			UIMgr.Instance.IsUILocked = true;
			try
			{
				Assert.False(Interactable(popup));
				Assert.False(Interactable(panel));
				Assert.True(popup.Entered);
			}
			finally
			{
				// The inner finally unlocks even when an assertion fails, and the outer finally
				// repeats it, so a failed test never leaves UIMgr locked.
				UIMgr.Instance.IsUILocked = false;
			}
			Assert.True(Interactable(popup));
			Assert.False(Interactable(panel));

			// Invoking onClick behaves like a tap: the popup exits and the modal layer gives
			// interactivity back to the panel below.
			popup.closeBtn.onClick.Invoke();
			Assert.False(popup.Entered);
			Assert.True(Interactable(panel));
		}
		finally
		{
			UIMgr.Instance.IsUILocked = false;
			DestroyAll(made);
		}
	}

	[Fact]
	public void EscapeKey_ReachesOnlyTheTopLayer_AndNothingWhileLocked()
	{
		List<GameObject> made = new List<GameObject>();
		try
		{
			InsertCanvasPanel panel = MakePanel<InsertCanvasPanel>(made);
			// One button serves as both the close and the escape button, so an escape that reaches
			// a panel closes it.
			panel.closeBtn = panel.EscapeButton = AddButton(panel, "Close");
			PopupCanvasPanel popup = MakePanel<PopupCanvasPanel>(made);
			popup.closeBtn = popup.EscapeButton = AddButton(popup, "Close");
			StartPanels(panel, popup);
			panel.Open();
			popup.Open();

			// The lock is set quietly, and the escape pressed while locked must leave the popup
			// entered.
			UIMgr.Instance.LockUIQuiet();
			UIMgr.Instance.OnEscapeKeyPressed();
			UIMgr.Instance.IsUILocked = false;
			Assert.True(popup.Entered);

			// With the lock off, the first escape closes only the popup, the top layer, and leaves
			// the panel entered.
			UIMgr.Instance.OnEscapeKeyPressed();
			Assert.False(popup.Entered);
			Assert.True(panel.Entered);

			// Once the popup is gone the panel is the top layer, so the next escape closes it.
			UIMgr.Instance.OnEscapeKeyPressed();
			Assert.False(panel.Entered);
		}
		finally
		{
			UIMgr.Instance.IsUILocked = false;
			DestroyAll(made);
		}
	}

	[Fact]
	public void ErrorPanel_ShowsTheServerErrorReply_AndItsCloseButtonClosesIt()
	{
		TestGame.SignIn();
		ErrorPanel panel = null;
		try
		{
			// An inverted area of interest is refused with 400 and the message "invalid AOI"; the map's own requests
			// hand such replies to ErrorPanel.DoStandardError, which builds the panel from its prefab.
			MapMessages.GetMapDataForAOIRange(3, 0, 1, 0, r => { }, ErrorPanel.DoStandardError);
			// The assignment inside the lambda keeps the found panel so the finally block can
			// destroy it even when a later assertion fails.
			TestGame.Pump(() => (panel = UIMgr.Instance.FindPanel<ErrorPanel>()) != null && panel.Entered);
			StartPanels(panel);

			Assert.Equal(LanguageManager.Get("Error400"), panel.Title.text);
			// The label is the localized text followed by a line with the server's message, here
			// "\n- invalid AOI".
			Assert.Equal(LanguageManager.Get("Error400Text") + "\n- invalid AOI", panel.ErrorLabel.text);
			Assert.True(panel.ErrorLabel.gameObject.activeInHierarchy);
			Assert.True(Interactable(panel));

			panel.CloseButton.onClick.Invoke();
			Assert.False(panel.Entered);
			Assert.False(panel.ErrorLabel.gameObject.activeInHierarchy);
		}
		finally
		{
			if (panel != null)
			{
				Object.DestroyImmediate(panel.gameObject);
			}
		}
	}

	[Fact]
	public void ButtonSounds_ASetOfOneClipPlaysWithoutFreezing_AndASetOfTwoAlternates()
	{
		AudioGroupManager audio = new GameObject("AudioGroupManager").AddComponent<AudioGroupManager>();
		try
		{
			// Empty arrays give the manager no mixer groups or blends to touch while playing.
			audio.mixerGroups = new AudioGroupManager.MixGroup[0];
			audio.mixBlends = new AudioGroupManager.MixBlend[0];
			UIButtonSoundSet sounds = ScriptableObject.CreateInstance<UIButtonSoundSet>();
			sounds.pressedClips = new ClipSet { clips = new List<AudioClip> { new AudioClip() } };
			sounds.highlightedClips = new ClipSet { clips = new List<AudioClip> { new AudioClip(), new AudioClip() } };

			// A set starts with lastUsedClip 0, the only index that a set of one clip has.
			Thread play = new Thread(() => audio.PlayJukeboxClip(sounds, sounds.pressedClips)) { IsBackground = true };
			play.Start();
			Assert.True(play.Join(2000));
			// With two clips the index alternates: from the starting 0 it goes to 1, then back to
			// 0.
			audio.PlayJukeboxClip(sounds, sounds.highlightedClips);
			Assert.Equal(1, sounds.highlightedClips.lastUsedClip);
			audio.PlayJukeboxClip(sounds, sounds.highlightedClips);
			Assert.Equal(0, sounds.highlightedClips.lastUsedClip);
		}
		finally
		{
			Object.DestroyImmediate(audio.gameObject);
		}
	}

	[Fact]
	public void NotificationToasts_QueuedAroundADeactivation_AreShownOnceActiveAgain()
	{
		GameObject toast = new GameObject("Toast", typeof(RectTransform));
		GameObject root = new GameObject("Notifications", typeof(RectTransform));
		try
		{
			Notification prefab = toast.AddComponent<Notification>();
			prefab.MessageLabel = toast.AddComponent<TextMeshProUGUI>();
			GameObject image = new GameObject("Image");
			image.transform.SetParent(toast.transform);
			prefab.Image = image.AddComponent<WebSprite>();
			NotificationController controller = root.AddComponent<NotificationController>();
			controller.QueueView = root.AddComponent<UISlideInQueueView>();
			controller.NotificationRoot = root.GetComponent<RectTransform>();
			controller.StandardTextNotificationPrefab = prefab;
			// A 0.05 second gap lets all three toasts appear well within the two seconds pumped
			// below.
			controller.TimeBetweenNotifications = 0.05f;

			GameEventManager.Raise(new NotificationGameEvent("first"));
			GameEventManager.Raise(new NotificationGameEvent("second"));
			// Two toasts are queued before the deactivation and one after it, and all three must
			// show once the root is active again.
			root.SetActive(false);
			root.SetActive(true);
			GameEventManager.Raise(new NotificationGameEvent("third"));

			// The result of RunUntil is not asserted: if fewer than three toasts appear, the array
			// comparison below fails instead.
			FramePump.RunUntil(() => root.GetComponentsInChildren<Notification>().Length == 3, 2f);
			Assert.Equal(new[] { "first", "second", "third" }, System.Array.ConvertAll(root.GetComponentsInChildren<Notification>(), n => n.Text));
		}
		finally
		{
			Object.DestroyImmediate(root);
			Object.DestroyImmediate(toast);
		}
	}

	[Fact]
	public void HudMessagePanel_ASecondMessageShownDuringTheFirst_StaysUpForItsOwnShowTime()
	{
		HudMessagePanel panel = HudMessagePanel.instance;
		try
		{
			HudMessagePanel.Build().Message("first").ShowTime(0.3f).FadeTime(0.05f).Show();
			FramePump.RunFor(0.15f);
			// The second message comes 0.15 s into the first one's 0.3 s show time plus 0.05 s
			// fade.
			HudMessagePanel.Build().Message("second").ShowTime(2f).FadeTime(0.05f).Show();
			// At 0.95 s the first message's 0.35 s would long be over, so the panel must still be
			// up only because of the second's 2 s.
			FramePump.RunFor(0.8f);

			Assert.True(panel.Entered);
			Assert.Equal("second", panel.messageTxt.text);
		}
		finally
		{
			panel.Close();
			Object.DestroyImmediate(panel.gameObject);
		}
	}

	[Fact]
	public void CollectEffectForAnItemReward_FliesToTheInventoryWithTheIconFromTheConsumableAtlas()
	{
		TestGame.SignIn();
		ServerData.Reward crate = new ServerData.Reward { type = ServerData.Reward.Type.Item, Symbol = "crate_food_500", Quantity = 1 };
		GameObject hud = new GameObject("HUD");
		GameObject prefabs = new GameObject("prefabs");
		// Under an inactive parent the prefab is inactive in the hierarchy, so FindObjectsOfType,
		// which skips inactive objects, sees only spawned effects.
		prefabs.SetActive(false);
		try
		{
			CollectEffect prefab = new GameObject("CollectEffect").AddComponent<CollectEffect>();
			prefab.transform.SetParent(prefabs.transform, false);
			prefab.SpriteRenderer = prefab.gameObject.AddComponent<SpriteRenderer>();
			// The resource atlas holds the resources' icons, the consumable atlas the items'.
			Sprite resourceIcon = Sprite.Create(null, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
			// The resource atlas holds a sprite named after the food resource's icon, so the
			// effect would show that sprite and not itemIcon if the item's icon came from this
			// atlas.
			resourceIcon.name = GameData.Instance.GetResource(ResourceDescription.Type.Food).icon.file;
			Sprite itemIcon = Sprite.Create(null, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
			itemIcon.name = crate.icon.file;
			CollectEffectFactory factory = hud.AddComponent<CollectEffectFactory>();
			factory.CollectPrefab = prefab;
			factory.IconAtlas = ScriptableObject.CreateInstance<SpriteAtlasInfo>();
			factory.IconAtlas.atlas = new Texture2D(1, 1);
			factory.IconAtlas.sprites = new[] { resourceIcon };
			factory.ConsumableAtlas = ScriptableObject.CreateInstance<SpriteAtlasInfo>();
			factory.ConsumableAtlas.atlas = new Texture2D(1, 1);
			factory.ConsumableAtlas.sprites = new[] { itemIcon };
			CollectEffectController controller = hud.AddComponent<CollectEffectController>();
			controller.settings = ScriptableObject.CreateInstance<CollectEffectAnimationSettings>();
			controller.settings.CurveBank = new[] { AnimationCurve.Linear(0f, 0f, 1f, 1f) };
			GameObject inventory = new GameObject("inventory");
			inventory.transform.SetParent(hud.transform, false);
			CollectEffectSpawner spawner = hud.AddComponent<CollectEffectSpawner>();
			spawner.EffectFactory = factory;
			spawner.Controller = controller;
			spawner.InventoryTarget = inventory.AddComponent<CollectEffectTarget>();

			// Raising the event makes the spawner build the reward's effect through the factory,
			// and the assertion below checks it at once.
			GameEventManager.Raise(new SpawnCollectEffectAtPositionEvent(new[] { crate }, Vector3.zero));

			Assert.Same(itemIcon, Assert.Single(Object.FindObjectsOfType<CollectEffect>()).SpriteRenderer.sprite);
		}
		finally
		{
			// Spawned effects are looked up again and destroyed one by one because the finally
			// block holds no reference to them.
			foreach (CollectEffect effect in Object.FindObjectsOfType<CollectEffect>())
			{
				Object.DestroyImmediate(effect.gameObject);
			}
			Object.DestroyImmediate(hud);
			Object.DestroyImmediate(prefabs);
		}
	}
}
