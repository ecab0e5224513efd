/*
 * Streams a 32 by 64 grid of map regions in and out of memory around a camera. Each frame, Update
 * projects the viewport onto the ground plane to get a render rectangle of blocks, plus a loading
 * rectangle one block wider on every side, both clamped to the grid. UpdateLoadingBounds requests
 * regions in a square spiral outward from the block under the view centre. Per frame, it unloads
 * at most one finished region outside the rectangle and initialises at most one newly finished
 * load. Loaded regions share one linked list; their transforms are unpacked, possibly on a worker
 * thread, and drawn as persistent meshes keyed by region id while inside the render rectangle.
 */
using CielaSpike;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Validation;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Responsible for coordination of when map regions should
/// be loaded into memory.
/// </summary>

public class VirtualizeScene : MonoBehaviour
{
    /// <summary>
    /// Grid size in regions; region ids are x + y * sizeX, so they run from 0 to 2047.
    /// </summary>
    public const int sizeX = 32;
    public const int sizeY = 64;
    /// <summary>
    /// World units per region side and per tile, so one region spans 16 tiles per side.
    /// </summary>
    public const float blockSize = 160.0f;
    public const float tileSize = 10.0f;
    public Material gridOverlay;

    [Required(1, "missing camera", true, false)]
    public Camera SceneCamera;

    /// <summary>
    /// Each callback is null-checked before it is invoked with the affected region.
    /// </summary>
    public UnityAction<Region> OnCellLoad;
    public UnityAction<Region> OnCellUnload;
    public UnityAction<Region> OnCellVisibilityChange;
    public UnityAction OnBoundsChanged;

    GameObject rootPrefab;

    private int GetID(int regionX, int regionY) { return regionX + regionY * sizeX; }
    private int GetID(RegionVector loc) { return GetID(loc.x, loc.y); }

    /// <summary>
    /// Bounds and RenderBounds receive ComputeBounds output each frame; the public properties hold
    /// the last rectangle applied. Judging by InBounds, x and y are inclusive minimums and z and w
    /// are exclusive maximums.
    /// </summary>
    IntVector4 Bounds = new IntVector4();
    public IntVector4 loadingBounds { get; private set; }

    IntVector4 RenderBounds = new IntVector4();
    public IntVector4 renderBounds { get; private set; }

    public WorldTile bottomLeftViewTile { get; private set; }
    public IntVector2 centerViewBlock { get; private set; }

    public bool ready { get; private set; }
    /// <summary>
    /// Creates one Region per grid cell, with a bundle name of rootName plus coordinates; cell
    /// (3,5) gets "map_3_5" and id 3 + 5 * 32 = 163. Setting ready lets Update start streaming.
    /// </summary>
    public void Begin()
    {
        ready = true;
        for (int x = 0; x < sizeX; x++)
            for (int y = 0; y < sizeY; y++)
            {
                Region newCell = new Region();
                // Each region owns its list node, so joining or leaving loadedCells needs no
                // search and no new node.
                newCell.loadedCellNode = new LinkedListNode<Region>(newCell);
                string bundleName = rootName + x + "_" + y;
                newCell.bundleName = bundleName;
                RegionVector loc = new RegionVector(x, y);
                newCell.loc = loc;
                cells[GetID(loc)] = newCell;
            }
    }

    private bool _drawGrid;
    public bool drawGrid
    {
        get { return _drawGrid; }
        set
        {
            // Acts only in play mode and only when the value actually changes.
            if (_drawGrid == value || !Application.isPlaying)
                return;

            _drawGrid = value;
            if (_drawGrid)
            {
                GameObject newGrid = GameObject.CreatePrimitive(PrimitiveType.Plane);
                DestroyImmediate(newGrid.GetComponent<MeshCollider>());
                newGrid.transform.SetParent(transform);
                newGrid.name = "debug_grid";
                // Unity's default plane is 10 units square, so scale 512 by 1024 makes it 5120 by
                // 10240, which is the grid's full extent (32 * 160 by 64 * 160) centred at (2560,
                // 0, 5120).
                newGrid.transform.position = new Vector3(2560, 0, 5120);
                newGrid.transform.localScale = new Vector3(512, 1, 1024);
                MeshRenderer mr = newGrid.GetComponent<MeshRenderer>();
                mr.sharedMaterial = gridOverlay;
                // Fades the overlay's _Alpha in over half a second with DOTween.
                gridOverlay.DOFloat(1, "_Alpha", .5f);
            }
            else
            {
                Transform debugGrid = transform.FindChild("debug_grid");
                if (debugGrid != null)
                {
                    // The grid object is destroyed only after the fade-out completes.
                    gridOverlay.DOFloat(0, "_Alpha", .5f)
                        .OnComplete(() =>
                        {
                            DestroyImmediate(debugGrid.gameObject);
                        });
                }
            }
        }
    }

    /// <summary>
    /// The world manager instance.
    /// </summary>
    static public VirtualizeScene instance { get; private set; }

    // Layer that tags all pieces of virtual world geometry.
    public static int sDrawLayer = 21;

    /// <summary>
    /// Init world manager on Start.
    /// </summary>
    IEnumerator Start()
    {
        // Sets instance here, in Start.
        instance = this;

        // Outside the full game, an unready bundle manager is initialised with a default config
        // and polled once per frame. Begin runs only afterwards, so Update does nothing until
        // bundles can load.
        if (!GameInit.isFullGame && !AssetBundleManager.instance.isReady)
        {
           // Init asset bundle manager with default path
           var config = new AssetConfig();
           AssetBundleManager.instance.Init(config);
           while (!AssetBundleManager.instance.isReady)
               yield return null;
        }

        Begin();
    }

    /// <summary>
    /// Intersect a ray with the horizontal plane at the given height.
    /// </summary>
    static public Vector3 GetPointAtHeight(Ray ray, float height)
    {
        // Solving origin.y + t * direction.y = height gives t = (origin.y - height) /
        // -direction.y. For example, origin y 100, direction y -0.5 and height 0 give t = 200.
        return ray.origin + (ray.origin.y - height) / -ray.direction.y * ray.direction;
    }

    public void ComputeBounds(Camera camera, out IntVector4 newBounds, out IntVector4 newRenderBounds)
    {
        // Viewport corners are pushed 5% beyond each edge, so blocks just off screen still count
        // as in view.
        float x = .05f;
        Ray BL = camera.ViewportPointToRay(new Vector3(-x, -x, 0.0f));
        Ray TL = camera.ViewportPointToRay(new Vector3(-x, 1f + x, 0.0f));
        Ray TR = camera.ViewportPointToRay(new Vector3(1f + x, 1f + x, 0.0f));
        Ray BR = camera.ViewportPointToRay(new Vector3(1f + x, -x, 0.0f));

        Vector3 wBL = GetPointAtHeight(BL, 0);
        Vector3 wTL = GetPointAtHeight(TL, 0);
        Vector3 wTR = GetPointAtHeight(TR, 0);
        Vector3 wBR = GetPointAtHeight(BR, 0);

        // For a tilted camera the ground footprint is a trapezoid; these take its axis-aligned
        // enclosing rectangle.
        float minX = Mathf.Min(wBL.x, Mathf.Min(wTL.x, Mathf.Min(wTR.x, wBR.x)));
        float minZ = Mathf.Min(wBL.z, Mathf.Min(wTL.z, Mathf.Min(wTR.z, wBR.z)));
        float maxX = Mathf.Max(wBL.x, Mathf.Max(wTL.x, Mathf.Max(wTR.x, wBR.x)));
        float maxZ = Mathf.Max(wBL.z, Mathf.Max(wTL.z, Mathf.Max(wTR.z, wBR.z)));

        // C# casts truncate toward zero; minX 325 gives tile 32.
        bottomLeftViewTile = new WorldTile((int)(minX / tileSize), (int)(minZ / tileSize));

        Ray center = camera.ViewportPointToRay(new Vector3(.5f, .5f, 0.0f));
        Vector3 wCenter = GetPointAtHeight(center, 0);

        // The block under the screen centre, which seeds the loading spiral; a ground point (400,
        // 900) gives block (2, 5).
        centerViewBlock = new IntVector2((int)(wCenter.x / blockSize), (int)(wCenter.z / blockSize));

        // The exclusive maximum is the truncated block plus one. minX 250 and maxX 700 give x = 1
        // and z = 4 + 1 = 5, which covers blocks 1 to 4.
        newRenderBounds = new IntVector4(
            (int)(minX / blockSize),
            (int)(minZ / blockSize),
            (int)(maxX / blockSize) + 1,
            (int)(maxZ / blockSize) + 1);

        newBounds = new IntVector4(newRenderBounds);

        // The loading rectangle is the render rectangle grown by one block per side, then clamped
        // to 0..size; render (1,2,5,6) becomes (0,1,6,7). sizeX is a legal value because maximums
        // are exclusive.
        newBounds.x = Mathf.Clamp(newBounds.x - 1, 0, sizeX);
        newBounds.y = Mathf.Clamp(newBounds.y - 1, 0, sizeY);
        newBounds.z = Mathf.Clamp(newBounds.z + 1, 0, sizeX);
        newBounds.w = Mathf.Clamp(newBounds.w + 1, 0, sizeY);

        // The render rectangle is clamped without a margin.
        newRenderBounds.x = Mathf.Clamp(newRenderBounds.x, 0, sizeX);
        newRenderBounds.y = Mathf.Clamp(newRenderBounds.y, 0, sizeY);
        newRenderBounds.z = Mathf.Clamp(newRenderBounds.z, 0, sizeX);
        newRenderBounds.w = Mathf.Clamp(newRenderBounds.w, 0, sizeY);
    }

    void Update()
    {
        if (ready && SceneCamera.isActiveAndEnabled)
        {
            // Loading runs before rendering so that a region initialised this frame already has
            // its stream. UpdateRenderBounds ignores visibility for regions without one.
            ComputeBounds(SceneCamera, out Bounds, out RenderBounds);
            UpdateLoadingBounds(Bounds);
            UpdateRenderBounds(RenderBounds);
        }
    }

    public bool InVisibleBounds(RegionVector obj)
    {
        return InBounds(obj, renderBounds);
    }

    /// <summary>
    /// obj.x + 1 &gt; bounds.x means obj.x &gt;= bounds.x. With bounds (1,2,5,6), region (1,2) is
    /// inside and (5,2) is outside.
    /// </summary>
    public static bool InBounds(RegionVector obj, IntVector4 bounds)
    {
        return obj.x + 1 > bounds.x
            && obj.y + 1 > bounds.y
            && obj.x < bounds.z
            && obj.y < bounds.w;
    }

    void Load(RegionVector loc)
    {
        Load(cells[GetID(loc)]);
    }

    void Load(Region cell)
    {
        // Requests an asset named after its bundle. A non-null loadingOp marks the region as
        // requested; Visit, IsLoading and ProcessLoading all test it.
        cell.loadingOp = AssetBundleManager.instance.LoadAssetAsync(cell.bundleName, cell.bundleName);
        // The region joins loadedCells at request time, so the list also holds regions still in
        // flight.
        loadedCells.AddLast(cell.loadedCellNode);

        // The empty template is created once, on first use, and placed away from the map.
        if (rootPrefab == null)
        {
            rootPrefab = new GameObject("map_root");
            rootPrefab.transform.position = new Vector3(-1000f, 0, -1000f);
        }

        cell.root = HidePool.instance.Spawn(rootPrefab);
        // Places the root at the block centre; region (2,3) goes to (400, 0, 560).
        cell.root.transform.position = new Vector3(cell.loc.x * blockSize + (blockSize * .5f), 0, cell.loc.y * blockSize + (blockSize * .5f));
    }

    /// <summary>
    /// Return true if there is any loading still in progress.
    /// </summary>
    public bool IsLoading()
    {
        // A requested region is busy until its bundle finishes and its transforms are unpacked.
        // This scans every one of the 2048 cells.
        for (int i = 0; i < cells.Length; i++)
        {
            Region cell = cells[i];
            if (cell.loadingOp != null)
            {
                if (!cell.loadingOp.IsDone() || !cell.doneUnpack)
                    return true;
            }
        }

        return false;
    }

    void Unload(RegionVector loc)
    {
        Unload(cells[GetID(loc)]);
    }

    /// <summary>
    /// Tears a region down in order: it leaves the list, unload and visibility callbacks fire,
    /// meshes are freed, any unpack task is cancelled, the root goes back to the pool, the bundle
    /// operation is unloaded, and the flags are reset. The caller checks that loadingOp is non-null
    /// first.
    /// </summary>
    void Unload(Region cell)
    {
        loadedCells.Remove(cell.loadedCellNode);
        if (OnCellUnload != null)
            OnCellUnload(cell);

        if (OnCellVisibilityChange != null && cell.isVisible)
        {
            // isVisible is cleared before the callback, so handlers see the new state.
            cell.isVisible = false;
            OnCellVisibilityChange(cell);
        }

        if (cell.drawing)
            cell.FreeDrawable();

        if (cell.loadingTask != null)
        {
            cell.loadingTask.Cancel();
            cell.loadingTask = null;
        }

        if (cell.root != null)
        {
            HidePool.instance.Recycle(cell.root);
            cell.root = null;
        }

        cell.loadingOp.Unload();

        // With loadingOp null again, a later Visit can request this region afresh.
        cell.doneLoading = false;
        cell.doneUnpack = false;
        cell.drawing = false;
        cell.isVisible = false;
        cell.loadingTask = null;
        cell.stream = null;
        cell.loadingOp = null;
        cell.navData = null;
    }

    /// <summary>
    /// Walks regions in request order and initialises those whose load finished but which are not
    /// yet initialised. doneLoading is set first so no region is initialised twice. With all false
    /// it stops after one region to spread the cost over frames; with all true it initialises every
    /// ready region and unpacks each synchronously.
    /// </summary>
    void ProcessLoading(bool all = false)
    {
        LinkedListNode<Region> node = loadedCells.First;
        while (node != null)
        {
            Region cell = node.Value;
            if (cell.loadingOp.IsDone() && !cell.doneLoading)
            {
                cell.doneLoading = true;
                GameObject prefab = AssetBundleManager.ConvertObject<GameObject>(cell.loadingOp.GetAsset());
                InitCell(cell, prefab, all);
                if (!all)
                    break;
            }

            node = node.Next;
        }
    }

    void InitCell(Region c, GameObject prefab, bool immediate = false)
    {
        // OnCellLoad fires here even when unpacking continues in the background, so doneUnpack may
        // still be false.
        c.stream = prefab.GetComponent<PrefabStream>();
        c.InitDrawable(this, immediate);

        if (OnCellLoad != null)
            OnCellLoad(c);
    }

    /// <summary>
    /// Linear search over loadedCells, which includes regions still loading; returns null for a
    /// region not requested.
    /// </summary>
    public Region GetLoadedRegion(RegionVector loc)
    {
        LinkedListNode<Region> node = loadedCells.First;
        while (node != null)
        {
            Region cell = node.Value;
            if (cell.loc == loc)
                return cell;

            node = node.Next;
        }

        return null;
    }

    void UpdateRenderBounds(IntVector4 newBounds)
    {
        LinkedListNode<Region> node = loadedCells.First;
        while (node != null)
        {
            Region cell = node.Value;
            bool ok = InBounds(cell.loc, newBounds);
            // Visibility is tracked only once a region has its stream.
            if (ok != cell.isVisible && cell.stream != null)
            {
                cell.isVisible = ok;
                if (OnCellVisibilityChange != null)
                    OnCellVisibilityChange(cell);
            }


            // DrawStream returns without setting drawing until unpacking ends, so a visible region
            // is retried every frame until it draws.
            if (cell.isVisible && !cell.drawing)
                cell.DrawStream(cell.stream, GetID(cell.loc), sDrawLayer);
            else if (!cell.isVisible && cell.drawing)
                cell.FreeDrawable();

            node = node.Next;
        }

        renderBounds = newBounds;
    }

    public void ClearLoadedRenderNodes()
    {
        // Clears the mesh ids of all 2048 regions, whether loaded or not.
        for (int x = 0; x < sizeX; x++)
            for (int y = 0; y < sizeY; y++)
            {
                int id = GetID(x, y);
                Graphics.ClearPersistentMeshes(id, null);
            }
    }

    private void OnDisable()
    {
        ClearLoadedRenderNodes();
        // Resetting drawing makes UpdateRenderBounds resubmit visible regions after the component
        // is enabled again.
        foreach (Region cell in loadedCells)
            cell.drawing = false;
    }

    bool Visit(int x, int y, IntVector4 bounds)
    {
        // Rejects cells outside the rectangle; inside it, a region is requested only if it has no
        // loadingOp yet.
        if (x < bounds.x
            || x >= bounds.z
            || y < bounds.y
            || y >= bounds.w)
            return false;

        Region cell = cells[GetID(x, y)];
        if (cell == null)
        {
            return false;
        }

        if (cell.loadingOp == null)
        {
            Load(cell);
        }

        return true;
    }

    void UpdateLoadingBounds(IntVector4 newBounds)
    {
        // The centre block is requested first, then rings of growing size around it.
        Visit(centerViewBlock.x, centerViewBlock.y, newBounds);

        // Distances from the centre block to each edge; maxDiff rings reach the farthest one. For
        // bounds (0,1,6,7) and centre (3,4): 3, 2, 3, 2, giving 3 rings.
        int diffx0 = centerViewBlock.x - newBounds.x;
        int diffx1 = newBounds.z - centerViewBlock.x - 1;

        int diffy0 = centerViewBlock.y - newBounds.y;
        int diffy1 = newBounds.w - centerViewBlock.y - 1;

        int maxDiff = Mathf.Max(Mathf.Max(diffx0, diffx1), Mathf.Max(diffy0, diffy1));

        for (int i = 0; i < maxDiff; i++)
        {
            // Ring size starts at the corner (cx+size, cy-size) and walks four legs of 2 * size
            // steps: up, left, down, then right, back to the corner. That visits all 8 * size
            // cells once. Size 1 visits (cx+1,cy), (cx+1,cy+1), (cx,cy+1), (cx-1,cy+1), (cx-1,cy),
            // (cx-1,cy-1), (cx,cy-1), (cx+1,cy-1).
            int size = (i + 1);
            int startX = centerViewBlock.x + size;
            int startY = centerViewBlock.y - size;

            int length = size * 2;
            for (int j = 0; j < length; j++)
            {
                startY++;
                Visit(startX, startY, newBounds);
            }

            for (int j = 0; j < length; j++)
            {
                startX--;
                Visit(startX, startY, newBounds);
            }

            for (int j = 0; j < length; j++)
            {
                startY--;
                Visit(startX, startY, newBounds);
            }

            for (int j = 0; j < length; j++)
            {
                startX++;
                Visit(startX, startY, newBounds);
            }
        }

        // Unload outside bounds loaded cells
        LinkedListNode<Region> node = loadedCells.First;
        while (node != null)
        {
            Region cell = node.Value;
            if (!InBounds(cell.loc, newBounds))
            {
                // Only regions whose load has completed are unloaded, at most one per frame; a
                // region still loading stays until its operation is done.
                if (cell != null && cell.loadingOp != null && cell.loadingOp.IsDone())
                {
                    Unload(cell);
                    break;
                }

            }
            node = node.Next;
        }

        // Initialises at most one finished load this frame.
        ProcessLoading(false);

        // OnBoundsChanged fires only when the != comparison reports a change and a handler is set;
        // loadingBounds takes the new value either way.
        if (loadingBounds != newBounds && OnBoundsChanged != null)
        {
            loadingBounds = newBounds;
            OnBoundsChanged();
        }
        else
            loadingBounds = newBounds;
    }

    /// <summary>
    /// State for one grid cell. A non-null loadingOp means requested, doneLoading means
    /// initialised, doneUnpack means transforms are unpacked, and drawing means meshes are
    /// submitted.
    /// </summary>
    public class Region
    {
        public string bundleName;
        public RegionVector loc;
        public AssetBundleLoadAssetOperation loadingOp;
        public GameObject root;
        public PrefabStream stream;
        public bool isVisible;
        public MapNavData navData;  

        public Task loadingTask;
        public bool drawing;
        public bool doneUnpack;
        public bool doneLoading;

        public LinkedListNode<Region> loadedCellNode;

        private int GetID()
        {
            return loc.x + loc.y * sizeX;
        }

        static void UnpackTransforms(PrefabStream.InstanceEntry[] l, Matrix4x4 parentMtx)
        {
            int count = l.Length;
            for (int i = 0; i < count; i++)
            {
                PrefabStream.InstanceEntry entry = l[i];
                int transCount = entry.trans.Length;
                for (int j = 0; j < transCount; j++)
                {
                    entry.trans[j].Unpack(parentMtx);
                }
            }
        }

        static void SubmitForDraw(PrefabStream.InstanceEntry[] l, int id, int layer)
        {
            int count = l.Length;
            for (int i = 0; i < count; i++)
            {
                PrefabStream.InstanceEntry entry = l[i];
                if (entry.prefab == null)
                {
                    UnityEngine.Debug.LogWarning("Prefab is missing in prefab stream!");
                    continue;
                }

                Mesh m;
                Material mat;
                MeshFilter mf = entry.prefab.GetComponent<MeshFilter>();
                MeshRenderer mr = entry.prefab.GetComponent<MeshRenderer>();

                m = mf.sharedMesh;
                mat = mr.sharedMaterial;

                PackedTransform[] packed = entry.trans;
                int transLength = packed.Length;
                for (int j = 0; j < transLength; j++)
                {
                    Graphics.DrawMeshPersistent(m, mat, entry.trans[j].unpacked, 0, layer, null, false, false, id);
                }
            }
        }

        public static void DrawNow(PrefabStream.InstanceEntry[] l, Matrix4x4 parentMtx, int id, int layer)
        {
            // Unpacks, then submits, on the calling thread.
            UnpackTransforms(l, parentMtx);
            SubmitForDraw(l, id, layer);
        }

        // Main thread
        static void LoadStreamNow(
            PrefabStream.InstanceEntry[] l0,
            PrefabStream.InstanceEntry[] l1,
            PrefabStream.InstanceEntry[] l2,
            Matrix4x4 parentMtx,
            Region owner)
        {
            // l0 is always unpacked; l1 and l2 are null when the detail level leaves them out.
            UnpackTransforms(l0, parentMtx);

            if (l1 != null)
                UnpackTransforms(l1, parentMtx);

            if (l2 != null)
                UnpackTransforms(l2, parentMtx);

            owner.doneUnpack = true;
            owner.loadingTask = null;
        }

        // Thread
        static IEnumerator LoadStream(
            PrefabStream.InstanceEntry[] l0,
            PrefabStream.InstanceEntry[] l1,
            PrefabStream.InstanceEntry[] l2,
            Matrix4x4 parentMtx,
            Region owner)
        {
            // Runs on a worker thread started through StartCoroutineAsync.
            UnpackTransforms(l0, parentMtx);

            if (l1 != null)
                UnpackTransforms(l1, parentMtx);

            if (l2 != null)
                UnpackTransforms(l2, parentMtx);

            // Jumps back to Unity's main thread, so the completion flags are written where Update
            // reads them.
            yield return Ninja.JumpToUnity;

            owner.doneUnpack = true;
            owner.loadingTask = null;
        }

        public static void SetPrefabSeed(int x, int y)
        {
            // Sets Unity's global random seed from the coordinates; (3,5) gives 5 * 64 + 3 = 323.
            UnityEngine.Random.seed = y * VirtualizeScene.sizeY + x;
        }

        public void DrawStream(PrefabStream stream, int id, int layer)
        {
            // Leaves drawing false while unpacking is still pending, so the caller retries later.
            if (!doneUnpack)
                return;

            drawing = true;
            // Detail levels add up through the >= comparisons: Low draws low, Medium adds medium,
            // and High adds high, so the enum order matters.
            if (PrefabStream.detailLevel >= PrefabStream.DetailLevel.Low)
            {
                SubmitForDraw(stream.low, id, layer);
            }

            if (PrefabStream.detailLevel >= PrefabStream.DetailLevel.Medium)
            {
                SubmitForDraw(stream.medium, id, layer);
            }

            if (PrefabStream.detailLevel >= PrefabStream.DetailLevel.High)
            {
                SubmitForDraw(stream.high, id, layer);
            }
        }

        // Should only be called from main thread
        public void InitDrawable(MonoBehaviour owner, bool immediate = false)
        {
            // Reads the root's world matrix on the main thread; root must already have been
            // spawned by Load.
            Matrix4x4 roomMtx = root.transform.localToWorldMatrix;
            // Cleared so that DrawStream waits until this unpack finishes.
            doneUnpack = false;

            // Any level other than Low or Medium unpacks all three lists. The asynchronous path
            // stores its task in loadingTask so Unload can cancel it.
            if (immediate)
            {
                if (PrefabStream.detailLevel == PrefabStream.DetailLevel.Low)
                {
                    LoadStreamNow(stream.low, null, null, roomMtx, this);
                }
                else if (PrefabStream.detailLevel == PrefabStream.DetailLevel.Medium)
                {
                    LoadStreamNow(stream.low, stream.medium, null, roomMtx, this);
                }
                else
                {
                    LoadStreamNow(stream.low, stream.medium, stream.high, roomMtx, this);
                }
            }
            else
            {
                if (PrefabStream.detailLevel == PrefabStream.DetailLevel.Low)
                {
                    owner.StartCoroutineAsync(LoadStream(stream.low, null, null, roomMtx, this), out loadingTask);
                }
                else if (PrefabStream.detailLevel == PrefabStream.DetailLevel.Medium)
                {
                    owner.StartCoroutineAsync(LoadStream(stream.low, stream.medium, null, roomMtx, this), out loadingTask);
                }
                else
                {
                    owner.StartCoroutineAsync(LoadStream(stream.low, stream.medium, stream.high, roomMtx, this), out loadingTask);
                }
            }

            navData = stream.GetComponent<MapNavData>();
        }

        public void FreeDrawable()
        {
            // doneUnpack stays set, so the region can be redrawn later without unpacking again.
            drawing = false;
            Graphics.ClearPersistentMeshes(GetID(), null);
        }
    }

    /// <summary>
    /// Indexed by GetID and filled by Begin; every entry is null before Begin runs.
    /// </summary>
    Region[] cells = new Region[sizeX * sizeY];
    string rootName = "map_";
    public string missingName = "map_empty";

    /// <summary>
    /// Every requested region, in request order, until it is unloaded.
    /// </summary>
    LinkedList<Region> loadedCells = new LinkedList<Region>();
}
