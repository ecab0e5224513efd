using Map.CameraBehaviours;
using UnityEngine;

public partial class BlueprintBaseCamera
    {
    /// <summary>
    /// Pans the base rig under a dragging finger; switched off while a tapped building's teleport
    /// runs.
    /// </summary>
    private MapCameraDragger         CameraDragger;

    /// <summary>
    /// Takes the rig to a tapped building.
    /// </summary>
    private AbstractCameraTeleporter CameraTeleporter;

    /// <summary>
    /// Keeps the rig between SurfaceMinPosition and SurfaceMaxPosition.
    /// </summary>
    private CameraBounds             CameraBounds;

    /// <summary>
    /// Reused for every tap; DoSelect fills in the target and the callback.
    /// </summary>
    private CameraTeleportParams     cameraTeleportParams;

    /// <summary>
    /// The dragger and teleporter sit beside this camera. The rig keeps the height it starts at.
    /// </summary>
    private void Awake()
        {
        CameraDragger = GetComponent<MapCameraDragger>();
        CameraTeleporter = GetComponent<AbstractCameraTeleporter>();
        CameraBounds = new CameraBounds(cam, SurfaceMinPosition, SurfaceMaxPosition);
        cameraTeleportParams = new CameraTeleportParams { TeleportType = CameraTeleportType.Lerp };
        YPosition = transform.parent.position.y;

        // In inches: a tap whose finger ends more than a tenth of an inch from where it went down
        // selects nothing.
        selectDistanceCancel = 0.1f;
        }

    private void Start()
        {
        TouchManager.EnsureExists();

        Game.GameController.GameStateChanged += OnGameStateChanged;
        UIMgr.Instance.OnCoveredChanged += OnCoveredChanged;
        }

    private void OnDestroy()
        {
        UIMgr.Instance.OnCoveredChanged -= OnCoveredChanged;
        Game.GameController.GameStateChanged -= OnGameStateChanged;
        }
    }
