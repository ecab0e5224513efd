using UnityEngine;

namespace UI.FloatyText
{
    /// <summary>
    /// Spawns floaty texts from one prefab through the DisablePool. Lives in the scene; it is not
    /// created on request.
    /// </summary>
    public class FloatyTextManager : SingletonMonoBehaviour<FloatyTextManager, DontCreateOnRequest>, IFloatyTextManager
    {
        public FloatyText floatyTextPrefab;

        [Tooltip("Seconds a text stays when its data asks for no duration")]
        public float defaultDuration = 1.5f;

        public void ShowUIText(FloatyTextData floatyTextData)
        {
            ShowUIText(floatyTextData, transform);
        }

        /// <summary>
        /// UI elements already sit at world positions on the UI camera, so placing the text at the
        /// same world position puts it over the same point on screen.
        /// </summary>
        public void ShowUIText(FloatyTextData floatyTextData, Transform parent)
        {
            FloatyText floatyText = DisablePool.instance.SpawnOnParent(floatyTextPrefab, parent);
            if (floatyTextData.StartPosition.HasValue)
            {
                floatyText.transform.position = floatyTextData.StartPosition.Value;
            }
            else
            {
                floatyText.transform.localPosition = Vector3.zero;
            }

            float duration = floatyTextData.Duration > 0 ? floatyTextData.Duration : defaultDuration;
            floatyText.Show(floatyTextData, duration);
        }
    }
}
