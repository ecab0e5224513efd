/*
 * Declares a flag editor choice that is either a color or a texture set onto a RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.FlagEditor
{
    public interface IFlagEditorItem
    {
        bool IsColor { get; }
        Color Color { get; }
        bool SetTexture(RawImage image);
    }
}
