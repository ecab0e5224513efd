/*
 * Coroutine that loads the game scene. It preloads the map and UI bundles and loads the map level,
 * then the UI level. It waits for a VirtualizeScene to appear and finish loading, completes the
 * given task and fades the screen in. Last, it shows either the name panel or a chain of startup
 * popups. Each phase sets the LoadingBarPanel header and sends an analytics event tagged with
 * startup_identifier. The startup popups are callbacks in a StartupActionSequence, and each one
 * calls next to let the following popup appear.
 */
using System.Collections;
using UnityEngine;
using TalreRia;
using UnityEngine.SceneManagement;

public class GameScene
{
  public static IEnumerator LoadGame(TalreRia.Task task, MonoBehaviour mb, int startup_identifier)
  {
    LoadingBarPanel.SetHeader(null);

    new CustomEvent(mb, "Begin").Category(AutoSignInPanel.ANALYTICS_CATEGORY).Subcategory("game_scene_load").Value(startup_identifier).Send();
    // The per-frame limit is raised to 60 for the load and set back to 10 at the end.
    AssetBundleManager.maxMsPerFrame = 60f;
    
    string report = string.Empty;
    SingletonMonoBehaviour<AudioGroupManager, DontCreateOnRequest>.instance.PlayMusic(0, false);

    GameDataMessages.Index();

    var preloader = new AssetBundlePreloader();
    var scenes = new[] {"map", "ui_panels_compiled"};


    yield return preloader.BeginPreload(scenes);

    LoadingBarPanel.SetHeader("Loading Map");
    new CustomEvent(mb, "Loading Map").Category(AutoSignInPanel.ANALYTICS_CATEGORY).Subcategory("game_scene_load").Value(startup_identifier).Send();
    AssetBundleLoadOperation mapLoad = SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.LoadLevelAsync("map", "Map", false);
    while(!mapLoad.IsDone())
      yield return null;

    // The UI level load starts only after the map load reports done, so the two levels load one
    // after the other.
    AssetBundleLoadOperation uiLoad = SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.LoadLevelAsync("ui_panels_compiled", "ui_panels_compiled", true);


    LoadingBarPanel.SetHeader("Loading User Interface");
    new CustomEvent(mb, "Loading User Interface").Category(AutoSignInPanel.ANALYTICS_CATEGORY).Subcategory("game_scene_load").Value(startup_identifier).Send();
    while(!uiLoad.IsDone())
      yield return null;

    LoadingBarPanel.SetHeader("Loading Scene");
    new CustomEvent(mb, "Loading Scene").Category(AutoSignInPanel.ANALYTICS_CATEGORY).Subcategory("game_scene_load").Value(startup_identifier).Send();

    VirtualizeScene scene = null;
    // Searches each frame until a VirtualizeScene exists, then keeps waiting until it is ready and
    // no longer loading. Once it has been found, the search stops.
    while(scene == null || !scene.ready || scene.IsLoading())
    {
      if(scene == null) scene = Object.FindObjectOfType<VirtualizeScene>();
      yield return null;      
    }

    LoadingBarPanel.SetHeader("Loading task");
    // Marks the task as succeeded and then yields frames until it stops running.
    task.Success();

    while(task.IsRunning)
      yield return null;

    LoadingBarPanel.SetHeader(string.Empty);

    preloader.EndPreload();
    Debug.Log(report);

    yield return Yielders.Seconds(0.5f);

    SceneFader.FadeOutRawImage(0.5f, Color.black, 0.0f, 0.3f, DG.Tweening.Ease.InOutCubic);
    
    yield return Yielders.Seconds(0.5f);

    // Allow the fader to be used for the rest of the scene.
    SingletonMonoBehaviour<SceneFader, CreateOnRequest>.instance.locked = false;
    // Players still on the default name get the name panel, and the startup popups are not played
    // on this path.
    if (Character.Instance.isUsingDefaultName) {
      PlayerNamePanel.View();
    } else {
      CreateStartupSequence().Play();
    }

    Debug.Log("DBID: " + Account.Instance.dbid);
    task.LogAudit("GameScene.LoadGame: Complete!");
    new CustomEvent(mb, "Complete").Category(AutoSignInPanel.ANALYTICS_CATEGORY).Subcategory("game_scene_load").Value(startup_identifier).Send();
    AssetBundleManager.maxMsPerFrame = 10f;
  }

  /// <summary>
  /// Popups are added in a fixed order: message of the day, then the featured offer, then the
  /// leaderboard. The offer and the leaderboard appear only when MainObjectivePriority reaches the
  /// environment's threshold. With no motd and a priority below the threshold, the sequence is
  /// empty and Play returns at once.
  /// </summary>
  private static StartupActionSequence CreateStartupSequence()
  {
    var sequence = new StartupActionSequence();
    var account = Account.Instance;
    var character = Character.Instance;

    if(account.motd != null)
    {
      sequence.Add(ShowMotd);
    }

    if(character.MainObjectivePriority >= account.environment.featuredOfferMinimumObjPriority)
    {
      if(account.offers.FeaturedOffer != null)
      {
        sequence.Add(ShowFeaturedOffer);
      }

      sequence.Add(ShowLeaderboardPanel);
    }

    return sequence;
  }

  /// <summary>
  /// Checks motd again because the sequence runs after it was built. Both confirm and cancel call
  /// next, so the chain goes on whichever way the popup is closed.
  /// </summary>
  private static void ShowMotd(System.Action next)
  {
    var motd = Account.Instance.motd;
    if(motd == null)
    {
      next();
      return;
    }

    ConfirmationPopupPanel.Build()
      .Title(motd.title)
      .Message(motd.text)
      .UseBigConfirm(true)
      .OnCancel(next)
      .OnConfirm(next)
      .Show();
  }

  /// <summary>
  /// A missing offer calls next directly, so the leaderboard still appears.
  /// </summary>
  private static void ShowFeaturedOffer(System.Action next)
  {
    var offer = Account.Instance.offers.FeaturedOffer;
    if(offer == null)
    {
      next();
      return;
    }

    FeaturedOfferPanel.View(offer, next);
  }

  private static void ShowLeaderboardPanel(System.Action next)
  {
    LeaderboardPanel.Show(LeaderboardType.PlayerPower, next);
  }
}
