namespace UI.HUD.Builders
{
    using UnityEngine;

    /// <summary>
    /// Create MVC and provide access for HUD to do actions.
    /// </summary>
    public class HUDBuilderLoader : MonoBehaviour
    {
        // public references
        public HUDBuilderView hudBuilderView;

        private HUDBuilderModel _HUDBuilderModel;
        private HUDBuilderController _HUDBuilderController;

        #region LifeCycle
        void Awake()
        {
            // The model subscribes to Character and GameData events here, so OnDestroy must
            // dispose it or those singletons keep calling into a dead view.
            _HUDBuilderModel = new HUDBuilderModel(Character.Instance, GameData.Instance);

            // Built after the model so the controller can hook the model's update event when it is
            // created.
            _HUDBuilderController = new HUDBuilderController(_HUDBuilderModel, hudBuilderView);
        }

        void OnDestroy()
        {
            // Clean up our model as we leave the scene, just to be safe.
            if (_HUDBuilderModel != null)
            {
                // Unhooks the model from Character and GameData events; without it the handlers
                // outlive this object.
                _HUDBuilderModel.Dispose();
            }

            // Clean up our controller as we leave the scene
            if (_HUDBuilderController != null)
            {
                _HUDBuilderController.Dispose();
            }
        }
        #endregion
    }
}
