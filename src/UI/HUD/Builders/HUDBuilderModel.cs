namespace UI.HUD.Builders
{
    using System;
    using System.Collections.Generic;
    using AlvaTra;

    /// <summary>
    /// HUD Builder manages the Character's builders that are hired and available.
    /// </summary>
    public class HUDBuilderModel : IDisposable
    {
        public Action OnBuilderModelUpdated;

        private readonly Character _character;
        private readonly GameData _gameData;

        // list that stores currently available builders. No modification should be directly done to these builders.
        private readonly List<Builder> _availableBuilders = new List<Builder>();

        // list that stores builders that are unavailable. No modification should be directly done to these builders.
        private readonly List<Builder> _unavailableBuilders = new List<Builder>();

        #region Model
        public HUDBuilderModel(Character theCharacter, GameData gameData)
        {
            _character = theCharacter;
            _gameData = gameData;

            // Both builder and timer changes re-split the lists, since a rented builder leaves the
            // available list when its time runs out.
            _character.BuildersChanged += OnBuildersUpdated;
            _character.TimersChanged += OnBuildersUpdated;

            // Game data loading re-runs the split too, so the view fills once data arrives even if
            // no builder event fires.
            _gameData.Loaded += OnLoadedGameData;
        }

        public void Dispose()
        {
            // Must mirror the constructor's subscriptions exactly; any handler left attached keeps
            // this model reachable from the singletons.
            _character.BuildersChanged -= OnBuildersUpdated;
            _character.TimersChanged -= OnBuildersUpdated;
            _gameData.Loaded -= OnLoadedGameData;
        }

        private void OnLoadedGameData(GameData gameData)
        {
            OnBuildersUpdated();
        }

        /// <summary>
        /// Use to update builders from outside the HUDBuilderModel.
        /// </summary>
        public void ForceUpdate()
        {
            OnBuildersUpdated();
        }

        /// <summary>
        /// Callback when character builders have been updated. Updates the separation between available and unavailable builders.
        /// </summary>
        private void OnBuildersUpdated()
        {
            //reset out lists.
            _availableBuilders.Clear();
            // Both lists are rebuilt from scratch each time, so a builder can never appear twice
            // or in both lists.
            _unavailableBuilders.Clear();

            //Go through the builders and sort them between the two lists.
            for (int i = 0; i < _character.builders.Count; i++)
            {
                Builder currentBuilder = _character.builders[i];
                // PlayerStart builders are always available; rented ones only while time remains,
                // so a rental at exactly zero seconds counts as unavailable.
                if (currentBuilder.builderType == BuilderType.PlayerStart || ((currentBuilder.builderType == BuilderType.Rented) && (currentBuilder.secondsRemaining.SecondsFromNow > 0)))
                {
                    _availableBuilders.Add(currentBuilder);
                    continue;
                }
                _unavailableBuilders.Add(currentBuilder);
            }

            // Trigger an event as we've made changes to our builders
            if (OnBuilderModelUpdated != null)
            {
                // Fires after both lists are complete, so listeners always read a consistent
                // split.
                OnBuilderModelUpdated();
            }
        }
        
        /// <summary>
        /// Retrieves list of available builders for the view.
        /// </summary>
        public List<Builder> GetAvailableBuilders()
        {
            // Returns the live list, not a copy; it is cleared and refilled on the next update, so
            // callers should not hold it or change it.
            return _availableBuilders;
        }

        /// <summary>
        /// Retrieves list of unavailable builders for the view.
        /// </summary>
        public List<Builder> GetUnavailableBuilders()
        {
            return _unavailableBuilders;
        }
        #endregion
    }
}
