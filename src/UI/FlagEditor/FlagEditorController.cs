using ServerData.Map.Characters;

using System;
using System.Collections;
using System.Collections.Generic;

namespace UI.FlagEditor
{

    /// <summary>
    /// Controller for the flag editor.  The controller is responsible for
    /// updating the model and view when events are received.  The controller
    /// can have model and view set from multiple directions.  I.e. the view
    /// may pass itself to the controller, which will in turn reference the
    /// controller's model; alternately, the controller may build a model and
    /// pass it to a newly created view.
    /// </summary>
    public class FlagEditorController : IDisposable, IFlagEditorController
    {
        public FlagEditorController(IFlagEditorModel model, IFlagEditorView view)
        {
            // Model and view must be non-null; the model's events are subscribed immediately.
            Model = model;
            View = view;

            Model.ItemsChanged += OnItemsChanged;
            Model.SelectionsChanged += OnSelectionsChanged;
        }

        public IFlagEditorModel Model { get; private set; }
        public IFlagEditorView View { get; private set; }

        /// <summary>
        /// Unsubscribes from the model so it no longer calls into this controller or its view; call
        /// it when the editor is torn down.
        /// </summary>
        public void Dispose()
        {
            Model.ItemsChanged -= OnItemsChanged;
            Model.SelectionsChanged -= OnSelectionsChanged;
        }

        public void InitializeSelections(FlagData data)
        {
            Model.FlagData = data;
        }

        /// <summary>
        /// Called when the player has updated the selections.
        /// </summary>
        public void SubmitSelections()
        {
            // Only texture and palette choices are sent; the last two arguments are always null.
            CharacterMessages.UpdateFlag(Model.FlagData.textureChoices, Model.FlagData.paletteChoices, null, null);
        }

        /// <summary>
        /// Sets the model to work in texture or color mode.
        /// </summary>
        public void SetMode(Mode mode)
        {
            Model.Mode = mode;
        }

        /// <summary>
        /// Called when the view is shown.
        /// </summary>
        public void ShowView()
        {
            // Shows the current items with the first one selected, regardless of the model's
            // existing choice.
            View.ShowItems(Model.Items, 0);
        }

        /// <summary>
        /// Called when the view is hidden.
        /// </summary>
        public void HideView()
        {
            View.Hide();
        }

        /// <summary>
        /// Called by the view when the player chooses an item.
        /// </summary>
        public void ChooseItem(IFlagEditorItem item, int index)
        {
            Model.ChooseItem(index);
        }

        /// <summary>
        /// Respond to the ItemsChanged event from the model.
        /// </summary>
        private void OnItemsChanged(IList<IFlagEditorItem> items, int selection)
        {
            View.ShowItems(items, selection);
        }

        /// <summary>
        /// Respond to the SelectionsChanged event from the model.
        /// </summary>
        private void OnSelectionsChanged(FlagData selections)
        {
            View.PreviewSelections(selections);
        }
    }
}
