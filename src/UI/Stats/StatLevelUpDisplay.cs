/*
 * Shows one stat's gain at level up: an icon, a title, the current value and the increase to
 * nextMax, then animates the value counting up. Play builds a DOTween sequence, Stop kills it and
 * jumps the text to the final number, and IsPlaying reports whether the sequence is still running.
 * SetStat must be called before Play or Stop, since without a stat they leave the text unchanged.
 */
using Core.UISystem;
using UnityEngine;
using DG.Tweening;

namespace UI.Stats
{
    public class StatLevelUpDisplay : AnimationBase
    {
        public WebSprite Icon;
        public TMPro.TMP_Text NameLabel;
        public TMPro.TMP_Text ValueLabel;
        public TMPro.TMP_Text LevelUpValue;

        private StatEntry Stat;

        private Sequence _countSequence;

        public float AnimationDelay = 0.25f;
        public float AnimationTime = 0.5f;

        public void SetStat(StatEntry stat)
        {
            Stat = stat;

            Icon.ImageRef = stat.StatIcon;
            NameLabel.text = StatItem.GetStatTitle(stat.stat);
            ValueLabel.text = ((int)stat.value).ToString();
            // The value is truncated before subtracting, so value 12.7 with nextMax 15 shows "12"
            // and " +3".
            LevelUpValue.text = " +" + (Stat.nextMax - (int)Stat.value).ToString();
        }

        private void OnDisable()
        {
            Icon.ImageRef = null;
        }

        public override bool IsPlaying
        {
            get
            {
                return _countSequence != null && _countSequence.IsPlaying();
            }
        }

        public override void Play()
        {
            if (Stat != null)
            {
                ClearSequence();
                _countSequence = CreateCountUpSequence(ValueLabel, (int)Stat.value, Stat.nextMax);
                _countSequence.Play();
            }
        }

        public override void Stop()
        {
            ClearSequence();
            ValueLabel.rectTransform.localScale = Vector3.one;
            if (Stat != null)
            {
                ValueLabel.text = Stat.nextMax.ToString();
            }
        }

        private void ClearSequence()
        {
            if (_countSequence != null)
            {
                _countSequence.Kill();
                _countSequence = null;
            }
        }

        private Sequence CreateCountUpSequence(TMPro.TMP_Text text, int currStat, int newStat)
        {
            Sequence sequence = DOTween.Sequence();
            // The label grows to 1.3 over 0.2s at the delay and shrinks back when the count ends;
            // with the defaults these happen at 0.25s and 0.75s.
            sequence.Insert(AnimationDelay, text.rectTransform.DOScale(1.3f, 0.2f));
            sequence.Insert(AnimationDelay + AnimationTime, text.rectTransform.DOScale(1.0f, 0.2f));

            Tweener statCount = DOTween.To(() =>
            {
                return currStat;
            }, x =>
            {
                // The setter rewrites the text only when the integer changes, and it updates the
                // captured currStat so the getter follows the count.
                if (x != currStat)
                {
                    currStat = x;
                    text.text = currStat.ToString();
                }
            }, newStat, AnimationTime);

            sequence.Insert(AnimationDelay, statCount);

            return sequence;
        }
    }
}
