/*
 * Renders customizable flags into cells of shared virtual-texture sheets and hands out pooled flag
 * objects that display them. GetFlag hashes the text and flag data into an id, reuses or creates a
 * reference-counted FlagEntry for that id, starts async loads of its icon and background, and
 * gives the spawned object the sheet material and the mesh for its cell. Update renders the entry
 * into its cell once both loads finish, and also serves one pending preview. RemoveFlag, called
 * with the id from GetFlag, drops the count and frees the cell when it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FlagManager : SingletonMonoBehaviour<FlagManager, DontCreateOnRequest>
{
	/// <summary>
	/// The sheet is split into gridSize by gridSize cells, so Start builds 16 meshes, one per cell.
	/// </summary>
	private const int gridSize = 4;
	/// <summary>
	/// Passed with gridSize and RGB565 when a new entry asks the virtual texture manager for a
	/// render location.
	/// </summary>
	private const int pageSize = 1024;

	public Mesh flagMesh;
	/// <summary>
	/// Filled in Start and indexed as y * gridSize + x, matching GetMesh.
	/// </summary>
	private Mesh[] flags;
	public Material flagMaterial;
	public FlagRig renderRig;
	public GameObject prototype;

	public Texture2D iconPalette;
	public Texture2D backgroundPalette;
	public Texture2D textPalette;

	public string[] backgroundImages;
	public string[] iconImages;

	/// <summary>
	/// State for one outstanding preview: RenderPreview fills it and Update renders it and clears
	/// the two load operations.
	/// </summary>
	private AssetBundleLoadAssetOperation previewIconOp;
	private AssetBundleLoadAssetOperation previewBackgroundOp;
	private RenderTexture previewBuffer;
	private string previewText;
	private ServerData.Map.Characters.FlagData previewFlagData;

	/// <summary>
	/// Render state shared by all flag objects with the same id; refCount counts live GetFlag
	/// results, and the load operations stay set until the entry is rendered or removed.
	/// </summary>
	public class FlagEntry : ClassPool<FlagEntry>
	{
		public int refCount;
		public int id;
		public VirtualTexturePageManager.RenderDesc renderDesc;
		public string text;
		public ServerData.Map.Characters.FlagData flagData;
		public AssetBundleLoadAssetOperation iconOp;
		public AssetBundleLoadAssetOperation backgroundOp;
	}

	public override void Awake()
	{
		base.Awake();
		// Fills the FlagEntry pool with 150 objects before any flag is requested.
		ClassPool<FlagEntry>.Preallocate(150);
	}

	/// <summary>
	/// Live entries, searched linearly by id in FindEntry; each is linked in through its own
	/// poolNode.
	/// </summary>
	private LinkedList<FlagEntry> entries = new LinkedList<FlagEntry>();
	/// <summary>
	/// One material per sheet, cloned from flagMaterial with _MainTex set to that sheet, so every
	/// flag on a sheet shares it.
	/// </summary>
	private Dictionary<VirtualTexturePageManager.Sheet, Material> materials = new Dictionary<VirtualTexturePageManager.Sheet, Material>();

	private FlagEntry FindEntry(int id)
	{
		for(LinkedListNode<FlagEntry> iter = entries.First; iter != null; iter = iter.Next)
		{
			FlagEntry entry = iter.Value;
		
			if (entry.id == id)
				return entry;
		}

		return null;
	}

	private void Start()
	{
		// Each cell spans a quarter of the sheet on each axis.
		float uvStride = 1.0f / gridSize;

		flags             = new Mesh[gridSize * gridSize];
		Vector3[] verts   = flagMesh.vertices;
		int[]     tris    = flagMesh.triangles;
		Vector3[] normals = flagMesh.normals;
		Vector4[] tangents= flagMesh.tangents;
		Vector2[] uvs     = flagMesh.uv;
		Color[] colors    = flagMesh.colors;

		for(int j = 0; j < gridSize; ++j)
		{
			for(int i = 0; i < gridSize; ++i)
			{
				Mesh newMesh = new Mesh();
				newMesh.vertices  = verts;
				newMesh.triangles = tris;
				newMesh.normals   = normals;
				newMesh.tangents  = tangents;
				newMesh.colors    = colors;
				newMesh.uv        = uvs;

				// uv2 squeezes the 0 to 1 UVs into cell (i, j): for i = 2, j = 1, a UV of (0.5,
				// 0.5) becomes (0.125 + 0.5, 0.125 + 0.25) = (0.625, 0.375). The first UV set
				// stays unchanged.
				Vector2[] newUVs = new Vector2[uvs.Length];
				for(int uvidx = 0; uvidx < uvs.Length; ++uvidx)
				{
					Vector2 uvA = uvs[uvidx];
					uvA.x /= gridSize;
					uvA.y /= gridSize;
					uvA.x += i * uvStride;
					uvA.y += j * uvStride;
					newUVs[uvidx] = uvA;
				}

				newMesh.uv2 = newUVs;
				newMesh.Optimize();
				newMesh.RecalculateBounds();
				// Passing true frees the CPU-side copy, so the mesh data can no longer be read
				// from script afterwards.
				newMesh.UploadMeshData(true);

				flags[j * gridSize + i] = newMesh;
			}
		}

		// Warms the HidePool with 32 flag prototypes for GetFlag to spawn from.
		SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Preallocate(prototype, 32);

		// The prefab reference is replaced by the clone, which Render then drives.
		renderRig = Instantiate(renderRig);
		renderRig.transform.position = new Vector3(0.0f, 1000.0f, 0.0f);
		renderRig.transform.Rotate(-90.0f, 180.0f, 0.0f);
	}

	private Mesh GetMesh(int x, int y)
	{
		// Cell coordinates outside 0 to 3 fall to the nearest edge cell.
		x = Mathf.Clamp(x, 0, 3);
		y = Mathf.Clamp(y, 0, 3);

		return flags[y * gridSize + x];
	}

	public GameObject GetFlag(string text, ServerData.Map.Characters.FlagData flagData, out int id)
	{
		int bgColor0 = flagData.backgroundPaletteIndex0;
		int bgColor1 = flagData.backgroundPaletteIndex1;
		int bgColor2 = flagData.backgroundPaletteIndex2;
		int bgIndex = flagData.backgroundTextureIndex;
		int iconColor = flagData.iconPaletteIndex;
		int iconIndex = flagData.iconTextureIndex;
		int textColor = flagData.textPaletteIndex;

		// Indices are clamped before hashing, so an out-of-range value hashes and loads as the
		// nearest allowed one.
		iconIndex = Mathf.Clamp(iconIndex, 0, iconImages.Length - 1);
		iconColor = Mathf.Clamp(iconColor, 0, iconPalette.width);
		bgIndex = Mathf.Clamp(bgIndex, 0, backgroundImages.Length - 1);
		bgColor0 = Mathf.Clamp(bgColor0, 0, backgroundPalette.width);
		bgColor1 = Mathf.Clamp(bgColor1, 0, backgroundPalette.width);
		bgColor2 = Mathf.Clamp(bgColor2, 0, backgroundPalette.width);
		textColor = Mathf.Clamp(textColor, 0, textPalette.width);

		int hash = 0;
		// Multiplication binds tighter than ^, so each weighted field is XORed into the weighted
		// text hash; identical text and clamped data give the same id and therefore share one
		// entry and sheet cell.
		hash = text.GetHashCode() * 17 ^ bgColor0 * 31 ^ bgColor1 * 33 ^ bgColor2 * 37 ^ bgIndex * 13 ^ iconColor * 7 ^ iconIndex * 9 ^ textColor * 19;
		id = hash;

		// A new flag object is spawned on every call, even when the entry already exists.
		GameObject newGO = SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Spawn(prototype);
		FlagEntry ent = FindEntry(hash);
		if (ent == null)
		{
			// A new entry gets a sheet cell and starts loading its icon and background; Update
			// renders it once both loads finish.
			ent = ClassPool<FlagEntry>.Spawn();
			entries.AddLast(ent.poolNode);
			ent.id = hash;
			ent.flagData = flagData;
			ent.text = text;
			VirtualTexturePageManager.RenderDesc desc = SingletonMonoBehaviour<VirtualTexturePageManager, DontCreateOnRequest>.instance.GetRenderLocation("flags", pageSize, gridSize, RenderTextureFormat.RGB565);
			ent.renderDesc = desc;
			ent.iconOp = SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.LoadAssetAsync(iconImages[iconIndex], iconImages[iconIndex]);
			ent.backgroundOp = SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.LoadAssetAsync(backgroundImages[bgIndex], backgroundImages[bgIndex]);
			if (materials.ContainsKey(ent.renderDesc.sheet) == false)
			{
				Material mat = new Material(flagMaterial);
				materials.Add(ent.renderDesc.sheet, mat);
				mat.SetTexture("_MainTex", ent.renderDesc.texture);
			}
		}

		// Each call adds one reference, to be matched by one RemoveFlag call with the same id.
		ent.refCount++;
		// The prototype's first child carries the renderer and filter.
		Transform flagTrans = newGO.transform.GetChild(0);
		MeshRenderer rend = flagTrans.GetComponent<MeshRenderer>();
		MeshFilter filt = flagTrans.GetComponent<MeshFilter>();

		rend.sharedMaterial = materials[ent.renderDesc.sheet];
		// The uvRect origin picks the cell: x = 0.75 gives round(0.75 * 4) = 3, so the mesh whose
		// uv2 maps into column 3 is used.
		filt.sharedMesh = GetMesh(Mathf.RoundToInt(ent.renderDesc.uvRect.x * gridSize), Mathf.RoundToInt(ent.renderDesc.uvRect.y * gridSize));

		return newGO;
	}

	public void RenderPreview(string text, ServerData.Map.Characters.FlagData flagData, RenderTexture buffer)
	{
		// Only one preview is pending at a time; a new call replaces the stored parameters and
		// unloads the previous loads.
		previewBuffer     = buffer;
		previewText       = text;
		previewFlagData   = flagData;

		if (previewIconOp != null) previewIconOp.Unload();
		if (previewBackgroundOp != null) previewBackgroundOp.Unload();

		string iconPath   = iconImages[flagData.iconTextureIndex];
		string bgPath     = backgroundImages[flagData.backgroundTextureIndex];

		// Update watches these two operations and renders into the whole buffer when both are
		// done.
		previewIconOp     = SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.LoadAssetAsync(iconPath, iconPath);
		previewBackgroundOp = SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.LoadAssetAsync(bgPath, bgPath);
	}

	public void Render(string text, ServerData.Map.Characters.FlagData flagData, Texture2D icon, Texture2D background, RenderTexture buffer, Rect uvRect)
	{
		// Colors are read from row 0 of each palette texture at the clamped index.
		int iconColor = Mathf.Clamp(flagData.iconPaletteIndex, 0, iconPalette.width);
		int bgColor0  = Mathf.Clamp(flagData.backgroundPaletteIndex0, 0, backgroundPalette.width);
		int bgColor1  = Mathf.Clamp(flagData.backgroundPaletteIndex1, 0, backgroundPalette.width);
		int bgColor2  = Mathf.Clamp(flagData.backgroundPaletteIndex2, 0, backgroundPalette.width);
		int textColor = Mathf.Clamp(flagData.textPaletteIndex, 0, textPalette.width);

		renderRig.textMesh.text      = text;
		renderRig.textMesh.color     = textPalette.GetPixel(textColor, 0);
		// The rig's shared material is changed in place, so each call overwrites the textures and
		// colors of the previous render.
		Material renderMat = renderRig.quadRenderer.sharedMaterial;
		renderMat.SetTexture("_IconTex", icon);
		renderMat.SetTexture("_BackgroundTex", background);
		renderMat.SetColor("_IconColor", iconPalette.GetPixel(iconColor, 0));
		renderMat.SetColor("_BackgroundColor0", backgroundPalette.GetPixel(bgColor0, 0));
		renderMat.SetColor("_BackgroundColor1", backgroundPalette.GetPixel(bgColor1, 0));
		renderMat.SetColor("_BackgroundColor2", backgroundPalette.GetPixel(bgColor2, 0));
		renderRig.renderCam.targetTexture = buffer;
		// The viewport is set to uvRect, so the render lands only in that cell of the target; the
		// preview passes (0, 0, 1, 1) to fill its buffer.
		renderRig.renderCam.rect = uvRect;
		// Renders at once instead of waiting for the camera's normal render in the frame.
		renderRig.renderCam.Render();
	}

	private void Update()
	{
		// The preview is cleared after it renders, so it is drawn only once.
		if (previewIconOp != null && previewBackgroundOp != null)
		{
			if (previewIconOp.IsDone() && previewBackgroundOp.IsDone())
			{
				Texture2D bg = AssetBundleManager.ConvertObject<Texture2D>(previewBackgroundOp.GetAsset());
				Texture2D icon = AssetBundleManager.ConvertObject<Texture2D>(previewIconOp.GetAsset());
				Render(previewText, previewFlagData, icon, bg, previewBuffer, new Rect(0, 0, 1, 1));

				previewIconOp.Unload();
				previewBackgroundOp.Unload();
				previewIconOp = null;
				previewBackgroundOp = null;
			}
		}

		LinkedListNode<FlagEntry> iter = entries.First;
		while(iter != null)
		{
			FlagEntry ent = iter.Value;
			// The next node is taken before the entry is handled.
			iter = iter.Next;

			if (ent.backgroundOp != null && ent.iconOp != null)
			{
				if (ent.backgroundOp.IsDone() && ent.iconOp.IsDone())
				{
					Texture2D bg = AssetBundleManager.ConvertObject<Texture2D>(ent.backgroundOp.GetAsset());
					Texture2D icon = AssetBundleManager.ConvertObject<Texture2D>(ent.iconOp.GetAsset());
					Render(ent.text, ent.flagData, icon, bg, ent.renderDesc.texture, ent.renderDesc.uvRect);

					ent.iconOp.Unload();
					ent.backgroundOp.Unload();
					ent.iconOp = null;
					ent.backgroundOp = null;
					// At most one entry is rendered per frame; the rest wait for later frames.
					break;
				}
			}
		}
	}

	public void RemoveFlag(GameObject go, int id)
	{
		//look for our entry associated with this flag id
		FlagEntry ent = FindEntry(id);
		if (ent != null)
		{
			ent.refCount--;
			//When our last user closes a flag, we need to do some cleanup for other memory.
			if (ent.refCount <= 0)
			{
				// Loads still held here belong to an entry that Update has not rendered yet.
				if (ent.backgroundOp != null || ent.iconOp != null)
				{
					ent.backgroundOp.Unload();
					ent.iconOp.Unload();
					ent.backgroundOp = null;
					ent.iconOp = null;
				}

				// Frees the entry's sheet cell; FindEntry no longer finds it, so a later GetFlag
				// with the same id builds a fresh entry.
				entries.Remove(ent.poolNode);
				SingletonMonoBehaviour<VirtualTexturePageManager, DontCreateOnRequest>.instance.Release(ent.renderDesc, false);
			}

			//remove the rendering mesh before we recycle the flag instance
			go.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh = null;
			// The object is recycled whether or not other references to the entry remain.
			SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Recycle(go);
		}
		else
		{
			// With an unknown id the object is left as it is, not recycled.
			Debug.Log("Can't find flag : " + id);
		}
	}
}
