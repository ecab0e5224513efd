using System.Collections.Generic;
using ServerData.Map.Characters;

namespace UI.FlagEditor
{
    /// <summary>
    /// Operation modes controlling the state of the flag editor.
    /// </summary>
    public enum Mode
    {
        /// <summary>
        /// Invalid holds 0, so an unset Mode is Invalid rather than a real editing mode.
        /// </summary>
        Invalid,
        FlagPattern,
        FlagColor,
        Icon,
        IconColor,
        Text,
        TextColor
    }

    /// <summary>
    /// Data model backing the flag editor.
    /// </summary>
    public interface IFlagEditorModel
    {
        /// <summary>
        /// Gets or sets the flag data for the editor.
        /// </summary>
        FlagData FlagData { get; set; }
        /// <summary>
        /// These are the choices for the current Mode. ChooseItem takes an index into this list.
        /// </summary>
        IList<IFlagEditorItem> Items { get; }
        /// <summary>
        /// Changing Mode changes which Items are offered, and ItemsChanged announces that change.
        /// </summary>
        Mode Mode { get; set; }
 
        /// <summary>
        /// Triggers when the list of selectable items has changed.
        /// </summary>
        event FlagEditorItemsChangedHandler ItemsChanged;

        /// <summary>
        /// Triggers when the flag selections have changed.
        /// </summary>
        event FlagEditorSelectionsChangedHandler SelectionsChanged;

        /// <summary>
        /// Called when a flag editor item has been chosen to modify 
        /// the selected flag information.
        /// </summary>
        /// <param name="index"></param>
        void ChooseItem(int index);
    }
}
