/*
 * Runs a world-map vignette. Setup stores the message, sorting order and unlock state, collects
 * and hides the speech bubbles, and for an unlocked vignette loads its animations and listens for
 * taps. Unlock loads the animations with autoplay, which adds an unlock effect, plays a sound and
 * starts the scripted conversation after two seconds. The unlock callback fires when the
 * conversation ends, or right away when there is nothing to play. The conversation coroutine shows
 * each script line in its character's bubble for that line's delay, and a tap skips ahead.
 */
using UnityEngine;
using Belsavel.Core;
using UnityEngine.UI;
using System.Collections.Generic;
using Belsavel.Audio;
using UnityEngine.Events;

namespace Belsavel.Game
{
    [DisallowMultipleComponent]
    public class WorldMapVignetteController : MonoBehaviour
    {
        public int levelId;

        /// <summary>
        /// SetupConversation appends to this list from the five bubble fields on every call,
        /// skipping nulls. A list index matches a character position only when no earlier bubble
        /// field is empty.
        /// </summary>
        private List<WorldMapSpeechBubble> _speechBubbles = new List<WorldMapSpeechBubble>();
        public List<SpriteRenderer> _animationPlaceholders;

        [Header("Character Speech Bubbles:")]
        [Tooltip("1st character's bubble")]
        public WorldMapSpeechBubble speechBubble1;
        [Tooltip("2nd character's bubble")]
        public WorldMapSpeechBubble speechBubble2;
        [Tooltip("3rd character's bubble")]
        public WorldMapSpeechBubble speechBubble3;
        [Tooltip("4th character's bubble")]
        public WorldMapSpeechBubble speechBubble4;
        [Tooltip("5th character's bubble")]
        public WorldMapSpeechBubble speechBubble5;

        /// <summary>
        /// This is the highest local Y among the collected bubbles. It starts at 0 and only rises
        /// through Mathf.Max, so it is never negative.
        /// </summary>
        public float SpeechBubblesMaxYOffset {get {return _speechBubblesMaxYOffset;}}
        private float _speechBubblesMaxYOffset;

        [Tooltip("An invisible button needs to be placed in front of the animated scene")]
        public Button invisibleButton;

        private WorldMapVignetteMessage _message;
        private int _sortingOrder;
        private bool _unlocked;

        /// <summary>
        /// A value of -1 means no line has been reached. SpeedupConversation adds one to find the
        /// line to jump to.
        /// </summary>
        private int _currentScriptIndex = -1;

        private System.Action _unlockCallback;

        public bool Unlocked {get {return _unlocked;}}

        public void Setup(WorldMapVignetteMessage message, int sortingOrder, bool unlocked)
        {
            // A null message only hides bubbles that were already collected; the previous message,
            // sorting order and unlock state are kept.
            if (message == null)
            {
                ResetConversation();
                return;
            }
            _message = message;
            _sortingOrder = sortingOrder;
            _unlocked = unlocked;

            SetupConversation();

            // Locked vignettes get neither animations nor the tap listener until Unlock is called.
            if (_unlocked)
            {
                SetupAnimations(false);
                if (invisibleButton != null)
                {
                    invisibleButton.onClick.AddListener(OnTap);
                }
            }
        }

        public void SetupLocked()
        {
            ResetConversation();
        }

        public void Unlock(System.Action callback = null)
        {
            // The new callback replaces any earlier one, and OnUnlock runs it at most once.
            _unlockCallback = callback;

            _unlocked = true;
            SetupAnimations(true);
            if (invisibleButton != null)
            {
                invisibleButton.onClick.AddListener(OnTap);
            }
        }

        private void OnUnlock()
        {
            // The callback is cleared after it runs, so later OnUnlock calls, such as those from
            // further taps, do nothing.
            if (_unlockCallback != null)
            {
                _unlockCallback();
                _unlockCallback = null;
            }
        }

        private void DisablePlaceholders()
        {
            if (_animationPlaceholders != null)
            {
                for (int i=0; i<_animationPlaceholders.Count; i++)
                {
                    if(_animationPlaceholders[i] != null)
                    {
                        _animationPlaceholders[i].enabled = false;
                    }
                }
            }
        }

        private void SetupAnimations(bool autoplay)
        {
            // With no animations to load, the unlock completes immediately.
            if (_message == null || _message.animationNames == null || _message.animationNames.Count == 0)
            {
                OnUnlock();
                return;
            }

            // This flag is shared by every load callback, so with autoplay only the first
            // animation to finish loading triggers the unlock effect and conversation. The others
            // only get their sorting offset.
            bool unlockStarted = false;
            for (int i=0; i<_message.animationNames.Count; i++)
            {
                PrefabLoader.InstantiateOnObject(gameObject, _message.animationNames[i], (loadedObject) =>
                    {
                        // A failed load is skipped. If every load fails, OnUnlock is never reached
                        // through this method.
                        if (loadedObject != null) 
                        {
                            loadedObject.OffsetRenderersSortingOrderInRange(_sortingOrder);
                            if (autoplay)
                            {
                                if (unlockStarted) return;
                                unlockStarted = true;
                                string placeholderName = AssetRegistry.Instance.GetAssetName("WORLD_MAP_SCENE_UNLOCK");
                                PrefabLoader.InstantiateOnObject(gameObject, placeholderName, (loadedObject2) =>
                                    {
                                        DisablePlaceholders();
                                        Singleton<AudioController>.Instance.PlaySFX("sfx_level_progress.wav");

                                        // The conversation starts after two seconds. If it cannot
                                        // start, the unlock completes immediately.
                                        if (StartConversation(0, 2.0f) == false)
                                        {
                                            OnUnlock();
                                        }
                                    }
                                );
                            }
                            else
                            {
                                // Without autoplay, each loaded animation disables placeholders
                                // and calls OnUnlock, but the callback still runs only once
                                // because OnUnlock clears it.
                                DisablePlaceholders();
                                OnUnlock();
                            }
                        }
                    }
                );
            }
        }

        private void SetupConversation()
        {
            const string SortingLayerName = "WorldMapRegion";

            if (speechBubble1 != null) _speechBubbles.Add(speechBubble1);
            if (speechBubble2 != null) _speechBubbles.Add(speechBubble2);
            if (speechBubble3 != null) _speechBubbles.Add(speechBubble3);
            if (speechBubble4 != null) _speechBubbles.Add(speechBubble4);
            if (speechBubble5 != null) _speechBubbles.Add(speechBubble5);

            if (_speechBubbles != null)
            {
                for (int i=0; i<_speechBubbles.Count; i++)
                {
                    Canvas bubbleCanvas = _speechBubbles[i].canvas;
                    if (bubbleCanvas != null)
                    {
                        bubbleCanvas.overrideSorting = true;
                        bubbleCanvas.sortingLayerName = SortingLayerName;
                        // The canvas's own sorting order is kept and shifted by the vignette's
                        // order; for example, 3 with a vignette order of 100 becomes 103.
                        bubbleCanvas.sortingOrder += _sortingOrder;
                    }

                    _speechBubbles[i].Hide();

                    // Bubbles are hidden as they are collected, so none show until a script line
                    // names their position.
                    _speechBubblesMaxYOffset = Mathf.Max(_speechBubblesMaxYOffset, _speechBubbles[i].transform.localPosition.y);
                }
            }
        }

        private void ResetConversation()
        {
            if (_speechBubbles != null)
            {
                for (int i=0; i<_speechBubbles.Count; i++)
                {
                    _speechBubbles[i].Hide();
                }
            }
        }

        private bool StartConversation(int scriptIndex = 0, float initialDelay = 0)
        {
            // Returns false without starting anything when the message, bubbles or scripts are
            // missing. An empty script list still returns true, and the coroutine then just resets
            // the bubbles and completes the unlock.
            if (_message == null || _speechBubbles == null || _speechBubbles.Count == 0 || _message.scripts == null)
            {
                return false;
            }
            StartCoroutine(ContinueConversation(scriptIndex, initialDelay));
            return true;
        }

        private System.Collections.IEnumerator ContinueConversation(int scriptIndex, float initialDelay = 0)
        {
            const float transitionDelay = 0.5f;

            yield return new WaitForSeconds(initialDelay);
            for (int i=scriptIndex; i<_message.scripts.Count; i++)
            {
                _currentScriptIndex = i;

                WorldMapVignetteScriptMessage scriptMessage = _message.scripts[i];
                // Script delays are in milliseconds, so 2500 shows the line for 2.5 seconds.
                float delay = scriptMessage.delay / 1000f;

                ShowSpeechBubble(scriptMessage.characterPosition, scriptMessage.script);
                yield return new WaitForSeconds(delay);

                // Passing null hides the bubble, and a half-second gap follows before the next
                // line.
                ShowSpeechBubble(scriptMessage.characterPosition, null);
                yield return new WaitForSeconds(transitionDelay);
            }

            ResetConversation();
            OnUnlock();
        }

        private void SpeedupConversation()
        {
            // Stopping every coroutine on this component cancels the running conversation before
            // it jumps ahead.
            StopAllCoroutines();
            ResetConversation();

            _currentScriptIndex++;
            if (_message != null && _message.scripts != null && _currentScriptIndex >=0 && _currentScriptIndex < _message.scripts.Count)
            {
                StartConversation(_currentScriptIndex);
            }
            else
            {
                _currentScriptIndex = -1;
                OnUnlock();
            }
        }

        private void RestartConversation()
        {
            // Cancels the running conversation and replays it from the first line with no initial
            // delay.
            StopAllCoroutines();
            ResetConversation();

            _currentScriptIndex = -1;
            StartConversation();
        }

        private void ShowSpeechBubble(int characterPosition, string text)
        {
            // Positions past the collected bubbles are ignored. A negative position is not checked
            // here and makes the list indexer throw.
            if (_speechBubbles == null || characterPosition >= _speechBubbles.Count)
            {
                return;
            }

            WorldMapSpeechBubble sb = _speechBubbles[characterPosition];
            if (!string.IsNullOrEmpty(text))
            {
                // Show starts the pop animation, and setting Text then resizes the bubble to fit
                // the line's length.
                sb.Show();
                sb.Text = text;
            }
            else
            {
                sb.Hide();
            }
        }

        private void OnTap()
        {
            // Each tap skips the current line, or finishes or restarts the conversation depending
            // on _currentScriptIndex.
            SpeedupConversation();
        }
    }
}
