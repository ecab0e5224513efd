using UnityEngine;

namespace UI.FlagEditor
{

    /// <summary>
    /// Loads a FlagEditor from a prefab.  Individual UI elements should be
    /// kept in the FlagEditor prefab.
    /// </summary>
    public class FlagEditorLoader : MonoBehaviour
    {
        public FlagEditorView View;
        public FlagEditorPanel Panel;

        private FlagEditorModel Model { get; set; }
        private FlagEditorController Controller { get; set; }

        private void Start()
        {
            Model = new FlagEditorModel();
            // The controller is created in Start, so the panel and view have no controller before
            // then.
            Controller = new FlagEditorController(Model, View);
            Panel.Controller = Controller;
            View.Controller = Controller;
        }

        private void OnDestroy()
        {
            // Both the model and controller are disposed with the loader, which unhooks the
            // controller's model events.
            Model.Dispose();
            Controller.Dispose();
        }
    }
}
