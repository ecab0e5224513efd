namespace UI.HUD.Builders
{
    using System;

    /// <summary>
    /// Redraws the HUD builder view whenever the model re-splits the character's builders.
    /// </summary>
    public class HUDBuilderController : IDisposable
    {
        private readonly HUDBuilderModel _hudBuilderModel;
        private readonly HUDBuilderView _hudBuilderView;

        public HUDBuilderController(HUDBuilderModel theModel, HUDBuilderView theView)
        {
            _hudBuilderModel = theModel;
            _hudBuilderView = theView;

            _hudBuilderModel.OnBuilderModelUpdated += OnBuilderModelUpdated;

            // The character and game data are usually loaded before the HUD, so no builder event
            // may come for a while; the first split is asked for here.
            _hudBuilderModel.ForceUpdate();
        }

        public void Dispose()
        {
            _hudBuilderModel.OnBuilderModelUpdated -= OnBuilderModelUpdated;
        }

        private void OnBuilderModelUpdated()
        {
            _hudBuilderView.UpdateView(_hudBuilderModel);
        }
    }
}
