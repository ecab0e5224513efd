/*
 * Turns taps on the map into selections while the game is in the map state. The component enables
 * itself only for GameState.MAP, stays subscribed to state changes from Awake to OnDestroy, and
 * hooks TouchManager finger events while enabled.
 */
using Game;
using UnityEngine;

namespace Map.Input
{
    public partial class MapTouchManager : MonoBehaviour
    {
        public Camera TouchCamera;
        public Ray ray;
        public LayerMask clickMask;

        private bool isFingerDownOverUI = false;

        void Awake()
        {
            GameController.GameStateChanged += OnGameStateChanged;

            TouchManager.EnsureExists();
        }

        void OnDestroy()
        {
            GameController.GameStateChanged -= OnGameStateChanged;
        }

        private void OnEnable()
        {
            TouchManager.OnFingerTap += OnFingerTap;
            TouchManager.OnFingerDown += OnFingerDown;
        }

        private void OnDisable()
        {
            TouchManager.OnFingerTap -= OnFingerTap;
            TouchManager.OnFingerDown -= OnFingerDown;
        }

        void OnGameStateChanged(GameState newGameState)
        {
            enabled = (newGameState == GameState.MAP);
        }

        void OnFingerDown(InputFinger finger)
        {
            // Recorded at press time so a tap is also rejected when the finger started over UI but
            // lifted elsewhere.
            isFingerDownOverUI = (finger.IsOverGui || finger.IsOverAnyButton());
        }

        public void OnFingerTap(InputFinger finger)
        {   
            if (isFingerDownOverUI == true || finger.IsOverGui || finger.IsOverAnyButton())
            {
                return;
            }

            // Only exactly unpinched input selects, so taps during a pinch zoom are ignored.
            if (TouchManager.PinchScale == 1.0f)
            {
                DoSelect(finger);
            }
        }
    }
}
