using Core.Utility.GameEvents;
using Game;
using UI.HUD;
using UnityEngine;

/// <summary>
/// The HUD over the map and the base: it starts the header and the footer, switches both with
/// the view, and keeps the objective display in step with the character's objective chains.
/// </summary>
public class HudPanel : MonoBehaviour
{
    public HudHeader header;
    public HudFooter footer;
    public ProgressDisplay progressDisplay;

    private static HudPanel sInstance = null;
    /// <summary>
    /// Null until the HUD's Awake has run.
    /// </summary>
    public static HudPanel Instance { get { return sInstance; } }

    private void Awake()
    {
        sInstance = this;
    }

    /// <summary>
    /// Runs after every Awake in the scene, so the character and the header and footer references
    /// are in place.
    /// </summary>
    private void Start()
    {
        header.Init();
        footer.Init();
        SetView(GameController.State);

        // Both are removed in OnDestroy.
        Character.Instance.ObjectiveChainsChanged += OnObjectiveChainsChanged;
        GameEventManager.AddListener<GameViewEvent>(OnGameViewEvent);

        progressDisplay.UpdateMainObjectiveDisplay();
    }

    private void OnDestroy()
    {
        Character.Instance.ObjectiveChainsChanged -= OnObjectiveChainsChanged;
        GameEventManager.RemoveListener<GameViewEvent>(OnGameViewEvent);

        if (sInstance == this)
        {
            sInstance = null;
        }
    }

    private void OnGameViewEvent(GameViewEvent viewEvent)
    {
        SetView(viewEvent.ViewState);
    }

    /// <summary>
    /// Any state other than the base, including Initializing, shows the map buttons.
    /// </summary>
    private void SetView(GameState state)
    {
        if (state == GameState.BASE)
        {
            header.SetBaseView();
            footer.SetBaseView();
        }
        else
        {
            header.SetMapView();
            footer.SetMapView();
        }
    }

    private void OnObjectiveChainsChanged()
    {
        progressDisplay.UpdateMainObjectiveDisplay();
    }

    /// <summary>
    /// The kill_walker reply gives the rewards as a "rewards" list beside the changed character.
    /// They fly to the HUD from the spot on screen where the last walker was killed.
    /// </summary>
    public static void OnKillWalkerSuccess(NetMsg.Response response)
    {
        ServerData.Reward.EphemeralResponse data = new ServerData.Reward.EphemeralResponse();
        response.DeserializeInto(data);

        if (!data.HasRewards())
        {
            return;
        }

        // The kill position is on the map; its place in the map camera's view is put at the same
        // place in the view of the camera that draws the HUD.
        Vector3 viewportPosition = MapCamera.Instance.cam.WorldToViewportPoint(Wanderer.lastKillPosition);
        Camera uiCamera = UIParticleCamera.instance.cam;
        Vector3 position = uiCamera.ViewportToWorldPoint(new Vector3(viewportPosition.x, viewportPosition.y, uiCamera.nearClipPlane));

        GameEventManager.Raise(new SpawnCollectEffectAtPositionEvent(data.rewards.ToArray(), position));
    }
}
