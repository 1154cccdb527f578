/*
 * Sizes a speech bubble and makes it pop in. Awake records the rect's size and scale, first
 * enlarging it by half when the font downgrade flag is set. Setting Text grows the rect from that
 * recorded size in proportion to the string length. Show turns on the image and text and starts a
 * short scale animation, which Update advances each frame until the damped, oscillating scale
 * lands on exactly 1. At that point the recorded scale is restored and the animation stops. Hide
 * only turns off the visuals and leaves a running animation going.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;
using UnityEngine.UI;

namespace Belsavel.Game
{
    public class WorldMapSpeechBubble : MonoBehaviour
    {
        private RectTransform _rectTransform;
        private float _animationDuration = 0.4f;
        private Rect _defaultSize;
        private Vector3 _defaultScale;

        private float _timeParameter;
        private float _endTime;
        private bool _isAnimating;

        public Image bubbleImage;
        public FontController bubbleText;
        public Canvas canvas;

        public string Text
        {
            set
            {
                if (bubbleText != null)
                {
                    Resize(value.Length);
                    bubbleText.text = value;
                }
            }
        }

        void Awake()
        {
            // The cast only works when this object has a RectTransform; a plain Transform throws
            // InvalidCastException here.
            _rectTransform = (RectTransform)gameObject.transform;

            // This enlargement happens before the size is recorded, so the 1.5x size becomes the
            // base that Resize and Reset work from.
            if (Singleton<Belsavel.Core.AppConstants.SharedConstants>.Instance.IsFontsDowngradeRequired)
            {
                _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _rectTransform.rect.width * 1.5f);
                _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _rectTransform.rect.height * 1.5f);
                RectTransform textTransform = (RectTransform)bubbleText.gameObject.transform;
                textTransform.offsetMin = new Vector2(20, -20);
                textTransform.offsetMax = new Vector2(-20, 40);
            }

            // These recorded values are the baseline for every later Resize and for the end of
            // each pop animation.
            _defaultSize = _rectTransform.rect;
            _defaultScale = _rectTransform.localScale;
        }

        private void Resize(int characterCount)
        {
            // Width grows by 1/40 of the default per character. For example, 40 characters give
            // scale 2, so the width doubles and the height becomes 2 × 0.7 = 1.4 times the
            // default.
            float scale = 1 + characterCount / 40f;

            _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _defaultSize.width * scale);
            _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _defaultSize.height * scale * 0.7f); // Note: This makes the aspect ratio 10:7 instead of the original
        }

        private void Reset() {
            // Restores the width and height recorded in Awake, which undoes any Resize.
            _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _defaultSize.width);
            _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _defaultSize.height);
        }

        public void Show()
        {
            if (bubbleImage != null)
            {
                bubbleImage.enabled = true;
            }
            if (bubbleText != null)
            {
                bubbleText.gameObject.SetActive(true);
            }

            // The animation starts even when the image or text references are missing, because
            // only the rect's scale is animated.
            StartAnimating();
        }

        public void Hide()
        {
            if (bubbleImage != null)
            {
                bubbleImage.enabled = false;
            }
            if (bubbleText != null)
            {
                bubbleText.gameObject.SetActive(false);
            }
        }

        void Update()
        {
            if (!_isAnimating)
            {
                return;
            }
            ContinueAnimating();
        }

        private void StartAnimating()
        {
            // Stores an absolute end time, and ContinueAnimating turns it into progress that runs
            // from 0 to 1.
            _endTime = Time.time + _animationDuration;
            _isAnimating = true;
        }

        private void ContinueAnimating()
        {
            // Progress is 1 minus the fraction of time left, capped at 1. With a 0.4 s duration
            // and 0.1 s left, progress is 0.75.
            _timeParameter = Mathf.Min(1f, 1 - (_endTime - Time.time) / _animationDuration);

            float scale = AnimatedScale;
            // An exact comparison with 1 still ends the animation, because AnimatedScale snaps its
            // envelope to 0 late in the animation and then returns exactly 1.
            if (scale != 1)
            {
                _rectTransform.localScale = Vector3.Scale(_defaultScale, new Vector3(scale, scale, scale));
            }
            else
            {
                _rectTransform.localScale = _defaultScale;
                _isAnimating = false;
            }
        }

        private float AnimatedScale
        {
            get
            {
                // The envelope (1 − t)^4 shrinks to 0 as t reaches 1. It drops below 0.01 once t
                // passes about 0.684, roughly 0.27 s into the 0.4 s animation.
                float k = Mathf.Pow((1 - _timeParameter), 4);
                if (k < 0.01f) k = 0; // Snap to 0 when value is small enough so that growth/decay can be stopped.
                // The scale swings ±20% around 1, with the cosine turning 10 radians over the
                // whole animation. At t = 0 the scale is 1.2, and at t = 0.5 it is about 1 +
                // 0.2·cos(5)·0.0625 ≈ 1.0035.
                float scale = 1 + 0.2f * Mathf.Cos(_timeParameter * 10) * k;
                return scale;
            }
        }
    }
}
