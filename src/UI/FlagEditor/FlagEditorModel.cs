using ServerData.Map.Characters;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace UI.FlagEditor
{

    /// <summary>
    /// Model for the flag editor.  Holds a copy of the flag being edited and
    /// the items offered for the current mode: the pattern and icon images and
    /// the palette colours that FlagManager renders flags with.  The player's
    /// own flag only changes when the server answers the submit.
    /// </summary>
    public class FlagEditorModel : IDisposable, IFlagEditorModel
    {
        public event FlagEditorItemsChangedHandler ItemsChanged;
        public event FlagEditorSelectionsChangedHandler SelectionsChanged;

        private FlagData _flagData;
        private Mode _mode;
        private readonly List<IFlagEditorItem> _items = new List<IFlagEditorItem>();

        /// <summary>
        /// Setting keeps a copy, so choices made in the editor never touch the
        /// flag that was passed in.
        /// </summary>
        public FlagData FlagData
        {
            get { return _flagData; }
            set
            {
                _flagData = (FlagData)value.Clone();

                if (SelectionsChanged != null)
                {
                    SelectionsChanged(_flagData);
                }
            }
        }

        public IList<IFlagEditorItem> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Rebuilds the items for the new mode and announces them with the
        /// index the flag currently uses in that mode.
        /// </summary>
        public Mode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                BuildItems();

                if (ItemsChanged != null)
                {
                    ItemsChanged(_items, GetSelection());
                }
            }
        }

        /// <summary>
        /// The index is stored as it is: for images it is the index into
        /// FlagManager's image list, for colours the x of the palette pixel.
        /// The flag's background takes its first palette colour from the flag
        /// colour mode; Text and Invalid choose nothing.
        /// </summary>
        public void ChooseItem(int index)
        {
            switch (_mode)
            {
                case Mode.FlagPattern:
                    _flagData.backgroundTextureIndex = index;
                    break;
                case Mode.FlagColor:
                    _flagData.backgroundPaletteIndex0 = index;
                    break;
                case Mode.Icon:
                    _flagData.iconTextureIndex = index;
                    break;
                case Mode.IconColor:
                    _flagData.iconPaletteIndex = index;
                    break;
                case Mode.TextColor:
                    _flagData.textPaletteIndex = index;
                    break;
                default:
                    return;
            }

            if (SelectionsChanged != null)
            {
                SelectionsChanged(_flagData);
            }
        }

        /// <summary>
        /// Unloads the images the items have loaded.
        /// </summary>
        public void Dispose()
        {
            ClearItems();
        }

        private int GetSelection()
        {
            switch (_mode)
            {
                case Mode.FlagPattern:
                    return _flagData.backgroundTextureIndex;
                case Mode.FlagColor:
                    return _flagData.backgroundPaletteIndex0;
                case Mode.Icon:
                    return _flagData.iconTextureIndex;
                case Mode.IconColor:
                    return _flagData.iconPaletteIndex;
                case Mode.TextColor:
                    return _flagData.textPaletteIndex;
            }
            return 0;
        }

        /// <summary>
        /// The images and palettes live on the scene's FlagManager; without one
        /// there is nothing to offer and the list stays empty.
        /// </summary>
        private void BuildItems()
        {
            ClearItems();

            if (!SingletonMonoBehaviour<FlagManager, DontCreateOnRequest>.exists)
            {
                return;
            }

            FlagManager flagManager = SingletonMonoBehaviour<FlagManager, DontCreateOnRequest>.instance;
            switch (_mode)
            {
                case Mode.FlagPattern:
                    AddImageItems(flagManager.backgroundImages);
                    break;
                case Mode.FlagColor:
                    AddColorItems(flagManager.backgroundPalette);
                    break;
                case Mode.Icon:
                    AddImageItems(flagManager.iconImages);
                    break;
                case Mode.IconColor:
                    AddColorItems(flagManager.iconPalette);
                    break;
                case Mode.TextColor:
                    AddColorItems(flagManager.textPalette);
                    break;
            }
        }

        private void AddImageItems(string[] images)
        {
            for (int i = 0; i < images.Length; i++)
            {
                _items.Add(new ImageItem(images[i]));
            }
        }

        /// <summary>
        /// FlagManager reads its palettes along row 0, one colour per pixel.
        /// </summary>
        private void AddColorItems(Texture2D palette)
        {
            for (int x = 0; x < palette.width; x++)
            {
                _items.Add(new ColorItem(palette.GetPixel(x, 0)));
            }
        }

        private void ClearItems()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                ImageItem imageItem = _items[i] as ImageItem;
                if (imageItem != null)
                {
                    imageItem.Unload();
                }
            }
            _items.Clear();
        }

        /// <summary>
        /// A palette colour.
        /// </summary>
        private class ColorItem : IFlagEditorItem
        {
            public ColorItem(Color color)
            {
                Color = color;
            }

            public bool IsColor { get { return true; } }
            public Color Color { get; private set; }

            public bool SetTexture(RawImage image)
            {
                return true;
            }
        }

        /// <summary>
        /// A pattern or icon image, loaded from its asset bundle the first time
        /// a display asks for it, in the same way FlagManager loads them.
        /// </summary>
        private class ImageItem : IFlagEditorItem
        {
            private readonly string _assetName;
            private AssetBundleLoadAssetOperation _loadOperation;

            public ImageItem(string assetName)
            {
                _assetName = assetName;
            }

            public bool IsColor { get { return false; } }
            public Color Color { get { return Color.white; } }

            /// <summary>
            /// Returns false until the image has loaded; the display asks again
            /// every frame.
            /// </summary>
            public bool SetTexture(RawImage image)
            {
                if (_loadOperation == null)
                {
                    _loadOperation = SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.LoadAssetAsync(_assetName, _assetName);
                }

                if (!_loadOperation.IsDone())
                {
                    return false;
                }

                image.texture = AssetBundleManager.ConvertObject<Texture2D>(_loadOperation.GetAsset());
                return true;
            }

            public void Unload()
            {
                if (_loadOperation != null)
                {
                    _loadOperation.Unload();
                    _loadOperation = null;
                }
            }
        }
    }
}
