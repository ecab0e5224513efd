using TMPro;
using UnityEngine;

namespace UI.FloatyText
{
    /// <summary>
    /// One spawned floaty text. It moves from its start by the data's offset over its duration,
    /// playing its effects, then resets them and deactivates itself, which returns it to the
    /// DisablePool it came from.
    /// </summary>
    public class FloatyText : MonoBehaviour
    {
        public TextMeshProUGUI TextField;

        private IFloatyTextEffect[] _effects;
        private Vector3 _startLocalPosition;
        private Vector3 _offset;
        private float _duration;
        private float _elapsed;

        private void Awake()
        {
            if (TextField == null)
            {
                TextField = this.FindOrCreate<TextMeshProUGUI>();
            }
        }

        /// <summary>
        /// Starts showing the data; the object must already sit at its start position.
        /// </summary>
        public void Show(FloatyTextData data, float duration)
        {
            TextField.text = data.Text;
            this.FindOrCreate<TextStylerTWD>().SetStyle(data.Style, TextField);

            _effects = data.Effects;
            _startLocalPosition = transform.localPosition;
            _offset = data.RelativeStartPosition;
            _duration = duration;
            _elapsed = 0;

            for (int i = 0; i < _effects.Length; i++)
            {
                _effects[i].Initialize(this);
            }
            UpdateEffects(0);
        }

        private void Update()
        {
            // Nothing to play until Show, e.g. on the prefab itself.
            if (_effects == null)
            {
                return;
            }

            _elapsed += Time.deltaTime;
            float lerpTime = Mathf.Clamp01(_elapsed / _duration);
            UpdateEffects(lerpTime);

            if (lerpTime >= 1)
            {
                Finish();
            }
        }

        private void UpdateEffects(float lerpTime)
        {
            transform.localPosition = _startLocalPosition + _offset * lerpTime;
            for (int i = 0; i < _effects.Length; i++)
            {
                _effects[i].UpdateEffect(lerpTime);
            }
        }

        private void Finish()
        {
            for (int i = 0; i < _effects.Length; i++)
            {
                _effects[i].ResetEffect();
            }
            _effects = null;
            gameObject.SetActive(false);
        }
    }
}
