using Map.CameraBehaviours;
using UnityEngine;

public partial class MapCamera {
    /// <summary>
    /// Sits beside this camera and moves it along its zoom, through pinches and the mouse wheel.
    /// </summary>
    public MapCameraZoomer Zoomer { get; private set; }

    /// <summary>
    /// Sits beside this camera and pans the rig under a dragging finger.
    /// </summary>
    public MapCameraDragger Dragger { get; private set; }

    /// <summary>
    /// Sits beside this camera and takes it to the node a GameViewEvent asks for.
    /// </summary>
    public MapCameraTeleporter Teleporter { get; private set; }

    /// <summary>
    /// Keeps the rig over the map surface; SetPosition clamps every move with it.
    /// </summary>
    private CameraBounds Bounds { get; set; }

    /// <summary>
    /// Runs before OnEnable, which reads the clip planes of cam.
    /// </summary>
    void Awake() {
        sInstance = this;
        cam = GetComponent<Camera>();
        mapSLACamera = GetComponent<SLACamera>();

        Zoomer = GetComponent<MapCameraZoomer>();
        Dragger = GetComponent<MapCameraDragger>();
        Teleporter = GetComponent<MapCameraTeleporter>();
        Bounds = new CameraBounds(cam);
    }
}
