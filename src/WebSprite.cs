/*
 * Loads a sprite named by an ImageRef from an asset bundle and shows it on the sibling Image, with
 * optional loading and error sprites. Setting ImageRef, enabling the component or calling
 * LoadImage stops any running load and drops the previous bundle operation. It then starts
 * DownloadTexture, which works out bundle and asset names, waits for the async load and builds or
 * copies a sprite. SetSprite swaps sprites, destroys the ones this component created, and fades
 * the image in when it first gets a sprite.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class WebSprite : MonoBehaviour
{
	[Tooltip ("Image to use while loading, if any")]
	public Sprite loadingImage;

	[Tooltip ("Image to use when there is an error loading the image")]
	public Sprite errorImage;

	private Image			_imageCom;
	public Image ImageCom
	{
		get {
			if (_imageCom == null)
			{
				_imageCom = GetComponent<Image>();
			}
			return _imageCom;
		}
	}

	private RectTransform	_imageTrans;
	private Sprite			_currentSprite;
	private string			_file;

	private ImageRef		_ref;

	IEnumerator				downloadRoutine;

	/// <summary>
	/// The bundle load behind the current sprite; SetLoadingAssetBundle unloads it when it is
	/// replaced.
	/// </summary>
	AssetBundleLoadAssetOperation _loadingBundleOp;
	public void UnloadAssetNow()
	{
		if (_currentSprite != null && _currentSprite.texture != null)
		{
			GetComponent<CanvasRenderer>().SetAlpha(0f);
			Resources.UnloadAsset(_currentSprite.texture);
		}
	}

	public ImageRef ImageRef
	{
		get
		{
			return _ref;
		}
		set
		{
			// Assigning null over null does nothing.
			if (_ref == value && value == null)
				return;

			// Reloads only when the new ref is not equivalent to the old one or names another
			// file; in edit mode the ref is only stored.
			if (!global::ImageRef.Equivalent(_ref, value) ||
			    _file != value.file)
			{
				_ref = value;
				_file = value != null ? value.file : string.Empty;

				if (Application.isPlaying)
					LoadImage();
			}
		}
	}

	// Use this for initialization
	void Awake ()
	{
        // Without a loading sprite, the image stays invisible until the real sprite arrives.
        if (loadingImage == null)
        {
            GetComponent<CanvasRenderer>().SetAlpha(0f);
        }
    }

	private void UnloadSprite()
	{
		// The loading and error sprites are never destroyed here, only sprites this component
		// made.
		if (_currentSprite != null &&
			_currentSprite != loadingImage &&
			_currentSprite != errorImage)
		{
			DestroyImmediate(_currentSprite);
			_currentSprite = null;
		}
    }

	private void UnloadAsset()
    {
		SetLoadingAssetBundle(null);
	}

	private void SetSprite(Sprite sprite, float x = 0, float y = 0)
	{
		// A null sprite hides the image and frees the current sprite; LoadImage with no
		// loadingImage ends here.
		if (sprite == null)
		{
			GetComponent<CanvasRenderer>().SetAlpha(0f);
			UnloadSprite();
			return;
		}

		if (sprite == _currentSprite)
			return;

		// True when nothing with a texture was shown before, so only the first real sprite fades
		// in.
		bool becameVisible = (_currentSprite == null ||
							  _currentSprite.texture == null)
						  && sprite != null;

		UnloadSprite();

		_currentSprite = sprite;

		// A zero offset leaves the anchored position untouched.
		if (x != 0f || y != 0f)
			SetAnchorPosition(x,y);

		ImageCom.sprite = sprite;

		if (becameVisible)
		{
			// CrossFadeAlpha runs on scaled time, so while time is paused the alpha is set
			// directly instead.
			if (Time.timeScale > 0f)
			{
				ImageCom.CrossFadeAlpha(1f, 0.25f, false);
			}
			else
			{
				GetComponent<CanvasRenderer>().SetAlpha(1f);
			}
        }
    }

	private void SetAnchorPosition(float x, float y)
	{
		if (_imageTrans == null)
		{
			_imageTrans = GetComponent<RectTransform>();
		}
		_imageTrans.anchoredPosition = new Vector2(x,y);
	}

	void OnEnable()
	{
		if (Application.isPlaying)
		{
			LoadImage();
		}
		else
		{
			// In edit mode only the loading sprite is shown; no load starts.
			SetSprite(loadingImage);
		}
	}

	void StopMyCoroutine()
	{
		if (downloadRoutine != null)
		{
			StopCoroutine (downloadRoutine);
			downloadRoutine = null;
		}
	}

	void OnDisable()
	{
		// The coroutine is stopped first so it cannot set a sprite after the bundle and sprite are
		// released.
		StopMyCoroutine();
		UnloadAsset();
		UnloadSprite();
	}

	public void LoadImage()
	{
		StopMyCoroutine();
		UnloadAsset();
		SetSprite(loadingImage);

		// The loading sprite is set even while inactive, but the load starts only when active and
		// enabled, since the coroutine needs a running object.
		if (!isActiveAndEnabled)
			return;

		if (_ref != null && !string.IsNullOrEmpty(_ref.file))
		{
			downloadRoutine = DownloadTexture();
			StartCoroutine(downloadRoutine);
		}
	}

	private void GetAssetBundleNames(out string assetName, out string assetBundleName)
	{
		// Without atlas info the names come from the file path, and everything from the first dot
		// on is dropped: "/ui/icons/star.png" gives bundle "ui_icons_star" and asset "star".
		if (string.IsNullOrEmpty(_ref.spriteAtlasInfo))
		{
			assetBundleName = _ref.file;
			if (assetBundleName.Contains("."))
				assetBundleName = assetBundleName.Substring(0, assetBundleName.IndexOf("."));
			assetName = assetBundleName;
			if (assetName.Contains("/"))
				assetName = assetName.Substring(assetName.LastIndexOf("/") + 1);
			if (assetBundleName[0] == '/')
				assetBundleName = assetBundleName.Substring(1);
			assetBundleName = assetBundleName.Replace("/", "_");
		}
		else
		{
			// With atlas info, the bundle and the asset share that name, and _ref.file names a
			// sprite inside the atlas.
			assetName = _ref.spriteAtlasInfo;
			assetBundleName = _ref.spriteAtlasInfo;
		}
	}



	void SetLoadingAssetBundle(AssetBundleLoadAssetOperation bundle)
	{
		// Unload is skipped when no AssetBundleManager instance exists.
		if (_loadingBundleOp != null && SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.exists)
		{
			_loadingBundleOp.Unload();
		}

		_loadingBundleOp = bundle;
	}

	IEnumerator DownloadTexture()
	{
		string assetName;
		string assetBundleName;
		GetAssetBundleNames(out assetName, out assetBundleName);

		AssetBundleLoadAssetOperation op = SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.LoadAssetAsync(assetBundleName, assetName);
		// Stored at once, even when null, so a later reload or disable unloads it.
		SetLoadingAssetBundle(op);

		if (op == null)
		{
			Debug.LogError("Could not find " + assetName + " in " + assetBundleName);
			UnloadAsset();
			SetSprite(errorImage);
			yield break;
		}

		while (!op.IsDone())
			yield return null;

		Sprite sprite = null;
		if (!string.IsNullOrEmpty(_ref.spriteAtlasInfo))
		{
			SpriteAtlasInfo sai = op.GetAsset() as SpriteAtlasInfo;
			if (sai != null)
			{
				Sprite asprite = sai.Find(_ref.file);
				if (asprite == null)
				{
					Debug.LogError("Could not find " + _ref.file + " in " + assetBundleName);
					UnloadAsset();
					SetSprite(errorImage);
					yield break;
				}
				// The atlas sprite is copied so UnloadSprite can destroy the copy without touching
				// the atlas.
				sprite = Instantiate(asprite);
			}
			else
			{
				Debug.LogError("SpriteAtlasInfo not found trying to find " + _ref.file + " in " + assetBundleName);
				yield break;
			}
		}
        else
        {
            var tex = op.GetAsset() as Texture2D;
            if (tex == null)
            {
                UnloadAsset();
                SetSprite(errorImage);
                Debug.LogError("Could not find " + assetName + " in " + assetBundleName);
                yield break;
            }
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector3.zero);
            sprite.name = assetName;
        }
        // A new ImageRef assigned in play mode would have restarted this coroutine through
        // LoadImage, so _ref still matches the request here.
        SetSprite(sprite, _ref.xOffset, _ref.yOffset);
	}
}
