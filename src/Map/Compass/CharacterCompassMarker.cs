/*
 * Shows one character on a compass as an icon with a distance label. SetCharacter subscribes to
 * the character's location changes and re-raises them as PositionChanged, so the compass can ask
 * for a refresh. UpdateMarker places and rotates the icon and writes the distance into whichever
 * of two labels suits the icon's direction. The arrow button moves the map camera to the base.
 */
using System;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

namespace Map.Compass
{
    public class CharacterCompassMarker : MonoBehaviour, ICompassMarker
    {

        #region Inspector

            public Button ArrowButton;
            public RectTransform Icon;
            /// <summary>
            /// Show and Hide both fill these on first use, so either can be called first.
            /// </summary>
            private GameObject iconGameObject;
            public TMP_Text DistanceLabel;
            private GameObject distanceLabelGameObject;
            public TMP_Text DistanceLabelFlipped;
            private GameObject flippedLabelGameObject;

        #endregion

        /// <summary>
        /// Only SetCharacter changes this. TargetPosition dereferences it, so a character must be
        /// set before the position is read.
        /// </summary>
        private Character _character;

        #region Interface Implementation

            public event Action PositionChanged;

            private void Start()
            {
                ArrowButton.onClick.AddListener(Select);
            }

            /// <summary>
            /// When the character is despawned (such as after a raid), 
            /// we need to reset our character object to avoid memory leaks.
            /// </summary>
            private void OnDestroy()
            {
                SetCharacter(null);
            }

            public Vector3 TargetPosition
            {
                // Throws a NullReferenceException while no character is set.
                get { return _character.worldTile.ToWorldPositionCentered(); }
            }

            public void Show()
            {
                if (iconGameObject == null)
                {
                    iconGameObject = Icon.gameObject;
                }
                iconGameObject.SetActive(true);
            }

            public void Hide()
            {
                if (iconGameObject == null)
                {
                    iconGameObject = Icon.gameObject;
                }
                iconGameObject.SetActive(false);
            }

            /// <summary>
            /// position is the icon's local offset on the compass. Only its direction feeds the
            /// angle. toTargetTarget.magnitude × 3.33 is shown as meters: a magnitude of 100 reads
            /// "333 m", and 600 reads "2.0 km".
            /// </summary>
            public void UpdateMarker(Vector3 position, Vector3 toTargetTarget)
            {
                Icon.localPosition = position;
                // position is a value copy, so normalising it leaves the icon's placement
                // untouched. A zero vector stays zero and gives an angle of 0.
                position.Normalize();

                var angle = Mathf.Atan2(position.y, position.x) * Mathf.Rad2Deg;
                Icon.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

                var distanceInMeters = toTargetTarget.magnitude * 3.33f;
                // Atan2 returns −180 to 180 degrees. Angles past ±90 point into the left half,
                // where the flipped label is shown in place of the normal one. For example, a
                // position of (−1, 0) gives 180° and uses the flipped label.
                if (angle < -90 || angle > 90)
                {
                    TryCacheLabels();
                    distanceLabelGameObject.SetActive(false);
                    flippedLabelGameObject.SetActive(true);
                    DistanceLabelFlipped.text = GetDistanceString(distanceInMeters);
                }
                else
                {
                    TryCacheLabels();
                    flippedLabelGameObject.SetActive(false);
                    distanceLabelGameObject.SetActive(true);
                    DistanceLabel.text = GetDistanceString(distanceInMeters);
                }
            }

        #endregion

        private void TryCacheLabels()
        {
            if (distanceLabelGameObject == null)
                distanceLabelGameObject = DistanceLabel.gameObject;
            if (flippedLabelGameObject == null)
                flippedLabelGameObject = DistanceLabelFlipped.gameObject;
        }

        /// <summary>
        /// The old character is unsubscribed before the new one is stored, so a replaced character
        /// no longer calls this marker. Passing the same character again leaves a single
        /// subscription, and passing null only unsubscribes.
        /// </summary>
        public void SetCharacter(Character character)
        {
            if (_character != null)
            {
                _character.CharacterLocationChanged -= OnLocationChanged;
            }

            _character = character;

            if (_character != null)
            {
                _character.CharacterLocationChanged += OnLocationChanged;
            }
        }

        /// <summary>
        /// The tile argument is not used. Listeners are told only that the position changed and
        /// read it back through TargetPosition.
        /// </summary>
        private void OnLocationChanged(WorldTile tile)
        {
            if (PositionChanged != null)
            {
                PositionChanged();
            }
        }

        private void Select()
        {
            MapCamera.Instance.GoToBase();
        }

        /// <summary>
        /// The cutoff is strict: 999 stays "999 m" and 1000 becomes "1.0 km".
        /// </summary>
        private string GetDistanceString(float distanceInMeters)
        {
            if (distanceInMeters < 1000) // 1km;
            {
                return distanceInMeters.ToString("0") + " m";
            }
            return (distanceInMeters / 1000).ToString("0.0") + " km";
        }
    }
}
