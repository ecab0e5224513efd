/*
 * Declares the flag editor view; ShowItems and PreviewSelections match the ItemsChanged and
 * SelectionsChanged handler signatures, so either can subscribe directly.
 */
using System.Collections.Generic;
using ServerData.Map.Characters;

namespace UI.FlagEditor
{
    public interface IFlagEditorView
    {
        IFlagEditorController Controller { get; set; }
        void ShowItems(IList<IFlagEditorItem> items, int selection);
        void PreviewSelections(FlagData selections);
        void Hide();
    }
}
