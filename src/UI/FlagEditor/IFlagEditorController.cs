using System.Collections.Generic;
using ServerData.Map.Characters;

namespace UI.FlagEditor
{
    /// <summary>
    /// Event handler signal when items have changed.
    /// </summary>
    /// <param name="items"></param>
    /// <param name="selection"></param>
    public delegate void FlagEditorItemsChangedHandler(IList<IFlagEditorItem> items, int selection);

    /// <summary>
    /// Event handler signal when selections have changed.
    /// </summary>
    /// <param name="selections"></param>
    public delegate void FlagEditorSelectionsChangedHandler(FlagData selections);

    /// <summary>
    /// Flag editing flows through this controller: selections are initialized from FlagData,
    /// changed per Mode through ChooseItem, then sent with SubmitSelections. HideView only hides
    /// the view and submits nothing.
    /// </summary>
    public interface IFlagEditorController
    {
        /// <summary>
        /// Initializes the selections from the current flag information.
        /// </summary>
        void InitializeSelections(FlagData data);

        /// <summary>
        /// Submit information to the backend.
        /// </summary>
        void SubmitSelections();

        /// <summary>
        /// Changes the current mode of the flag editor.
        /// </summary>
        /// <param name="mode"></param>
        void SetMode(Mode mode);

        /// <summary>
        /// Sets the selection index based on what's being chosen.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        void ChooseItem(IFlagEditorItem item, int index);

        /// <summary>
        /// Hides the overall flag edit view.
        /// </summary>
        void HideView();
    }
}
