/*
 * Shows one flag editor choice as either a solid color Image or a texture RawImage. SetItem turns
 * on the matching object; a color counts as loaded at once. For a texture, Update asks the item to
 * fill the RawImage every frame until SetTexture returns true.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.FlagEditor
{
    public class FlagEditorItemDisplay : MonoBehaviour
    {
        public Image Image;
        public RawImage TextureImage;
        public Button Button;

        /// <summary>
        /// False means Update keeps calling SetTexture; SetItem resets it so each new texture item
        /// is polled from scratch.
        /// </summary>
        private bool _textureLoaded;

        private IFlagEditorItem Item { get; set; }

        public void SetItem(IFlagEditorItem item)
        {
            _textureLoaded = false;
            Item = item;
            if (item.IsColor)
            {
                Image.gameObject.SetActive(true);
                Image.color = item.Color;
                TextureImage.gameObject.SetActive(false);
                _textureLoaded = true;
            }
            else
            {
                Image.gameObject.SetActive(false);
                TextureImage.gameObject.SetActive(true);
            }
        }

        public void UpdateImage(Texture2D resolved)
        {
            TextureImage.texture = resolved;
        }

        public void Update()
        {
            if (!_textureLoaded)
            {
                // Update reads Item, so SetItem has to run before this component's first frame.
                _textureLoaded = Item.SetTexture(TextureImage);
            }
        }
    }
}
