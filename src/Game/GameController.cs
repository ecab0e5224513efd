using System;
using Core.Utility.GameEvents;

namespace Game
{
    /// <summary>
    /// Knows which view the game shows, the map or the base, and announces each change. A
    /// GameViewEvent switches the view; on the map it also sends the map camera to what the event
    /// targets.
    /// </summary>
    public static class GameController
    {
        public static event Action<GameState> GameStateChanged;

        private static GameState sState;

        /// <summary>
        /// Runs on first use, which is no later than the first GameViewEvent built, since building
        /// one reads State.
        /// </summary>
        static GameController()
        {
            GameEventManager.AddListener<GameViewEvent>(OnGameViewEvent);
        }

        /// <summary>
        /// Setting a different state raises GameStateChanged; setting the same one does nothing.
        /// </summary>
        public static GameState State
        {
            get { return sState; }
            set
            {
                if (sState != value)
                {
                    sState = value;
                    if (GameStateChanged != null)
                    {
                        GameStateChanged(sState);
                    }
                }
            }
        }

        private static void OnGameViewEvent(GameViewEvent viewEvent)
        {
            State = viewEvent.ViewState;

            if (viewEvent.ViewState == GameState.MAP && MapCamera.Instance != null)
            {
                MapCamera.Instance.HandleGameViewEvent(viewEvent);
            }
        }
    }
}
