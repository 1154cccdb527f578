/*
 * Drives the in-puzzle HUD from a PuzzleViewController: Configure pulls score, moves, stars, boss
 * hitpoints and pause-button visibility into change-checking setters, so repeated calls only
 * rewrite widgets whose value moved. Start needs Configure to have set the controller first. It
 * then publishes the moves label's world position, builds the recipe views, shows or hides the
 * boss bar, loads the character rig and platform image, and sets the recording icon. Boss damage
 * is animated by a coroutine that walks the slider toward maxValue minus the current hitpoints.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Belsavel.UI;
using Belsavel.Core;
using System.Collections.Generic;

namespace Belsavel.Game.UI
{
    public class PuzzleView : MonoBehaviour, IConfigurable<PuzzleViewController>
    {
        [SerializeField] private FontController _scoreText;
        [SerializeField] private FontController _movesText;
        public GameObject boostsHolder;

        [SerializeField] private FontController _bossHitpointsText;
        [SerializeField] private Slider _bossHitpointsBar;
        [SerializeField] private GameObject _character;
        [SerializeField] private Image _characterPlatform;

        [SerializeField] private Toggle[] _stars;

        [SerializeField] private GameObject _recipeGridHolder;
        [SerializeField] private Button _pauseButton;

        [SerializeField] private GameObject _replayKitRecordingIcon;

        [SerializeField] private float _progressBarSpeed;
        private bool _progressBarMoving;

        private PuzzleViewController _controller;

        /// <summary>
        /// Static, so it holds the position from the most recently started PuzzleView; it is in the
        /// main camera's world space, not the canvas space.
        /// </summary>
        public static Vector3 movesTextWorldPosition;

        /// <summary>
        /// -1 makes the first Score differ from any non-negative score, so the label is written on
        /// the first Configure.
        /// </summary>
        private int _score = -1;
        private int Score
        {
            set
            {
                if (value != _score)
                {
                    _score = value;
                    _scoreText.text = value.ToString();
                }
            }
        }

        /// <summary>
        /// Starts at 0, so a first Moves of 0 leaves the label's existing text in place.
        /// </summary>
        private int _moves;
        private int Moves
        {
            set
            {
                if (value != _moves)
                {
                    _moves = value;
                    _movesText.text = value.ToString();
                }
            }
        }

        /// <summary>
        /// -1 marks hitpoints as not yet known; the setter ignores -1 and never stores it.
        /// </summary>
        private int _bossHP = -1;
        private int BossHP
        {
            get
            {
                return _bossHP;
            }
            set
            {
                // Initial setup, only want to do this once
                if (_bossHP == -1 && value != -1)
                {
                    _bossHitpointsBar.maxValue = _controller.GetMaxBossHitpoints();
                    _bossHitpointsBar.value = 0;
                }

                if (value != _bossHP && value != -1)
                {
                    _bossHP = value;
                    HitpointsUpdated();
                }
            }
        }

        private int _starCount;
        private int Stars
        {
            set
            {
                if (value != _starCount)
                {
                    _starCount = value;
                    // Toggles are numbered from 1, so with three stars and value 2 the first two
                    // are on and the third is off.
                    int i = 1;
                    foreach (var star in _stars)
                    {
                        star.isOn = i <= value;
                        i++;
                    }
                }
            }

        }

        //--------------------------------------------------------------------------------
        void Start()
        {
            Canvas canvas = GetComponentInParent<Canvas>();

            RectTransform movesRect = (RectTransform)_movesText.transform;

            // Converts the label's position through the canvas camera to screen pixels, then into
            // the main camera's world, so code working in that camera's space can use it.
            Vector3 movesLocalScreenPoint = canvas.worldCamera.WorldToScreenPoint(movesRect.position);
            movesTextWorldPosition = Camera.main.ScreenToWorldPoint(movesLocalScreenPoint);

            _controller.SetupRecipeViews(_recipeGridHolder);

            if (_controller.IsBossMode())
            {
                _bossHitpointsBar.gameObject.SetActive(true);
                _bossHitpointsText.gameObject.SetActive(true);

                // Refreshes the text and starts the bar animation for hitpoints already set by
                // Configure.
                HitpointsUpdated();
            }
            else
            {
                _bossHitpointsBar.gameObject.SetActive(false);
                _bossHitpointsText.gameObject.SetActive(false);
            }

            LoadCharacterRig(_controller.GetCharacterRigName());

            _characterPlatform.AsyncLoadSprite(
                GetPlatformImageName(_controller.GetLevelType())
            );

            if (_controller.IsReplayKitAvailable() && _controller.IsRecording())
            {
                _replayKitRecordingIcon.SetActive(true);
            }
            else
            {
                _replayKitRecordingIcon.SetActive(false);
            }
        }

        //--------------------------------------------------------------------------------
        public void Configure(PuzzleViewController inputController)
        {
            _controller = inputController;
            Score = _controller.GetCurrentScore();
            Moves = _controller.GetCurrentMoves();
            Stars = _controller.GetCurrentStars();
            BossHP = _controller.GetCurrentBossHitpoints();
            _pauseButton.gameObject.SetActive(_controller.GetPauseButtonEnabled());
        }

        //--------------------------------------------------------------------------------
        void HitpointsUpdated()
        {
            // Skips when the object is inactive, because Unity cannot start a coroutine on an
            // inactive object; the text is then left as it was.
            if (gameObject == null || gameObject.activeInHierarchy == false)
                return;

            // The _progressBarMoving flag keeps to a single coroutine; a running one re-reads
            // _bossHP each frame, so later hits are picked up without starting another.
            if (!_progressBarMoving && _bossHitpointsBar.value != (_bossHitpointsBar.maxValue - _bossHP))
            {
                StartCoroutine(MoveProgressBar(_bossHitpointsBar));
            }

            // The bar and text show damage dealt, not hitpoints left: with maxValue 100 and
            // _bossHP 70 the text reads "30/100".
            _bossHitpointsText.text = (_bossHitpointsBar.maxValue - _bossHP) + "/" + _bossHitpointsBar.maxValue;
        }

        //--------------------------------------------------------------------------------
        IEnumerator MoveProgressBar(Slider slider)
        {
            _progressBarMoving = true;

            do
            {
                float targetValue = slider.maxValue - _bossHP;
                // Step size is scaled by frame time; with speed 50 and a 0.02 s frame the bar
                // moves 1 unit, clamped so it never passes the target.
                float delta = Time.deltaTime * _progressBarSpeed;

                if (targetValue > slider.value)
                {
                    slider.value = Mathf.Min(slider.value + delta, targetValue);
                }
                else if (targetValue < slider.value)
                {
                    slider.value = Mathf.Max(slider.value - delta, targetValue);
                }
                else
                {
                    // The loop ends only after a frame in which the value already equals the
                    // target, so one extra frame is yielded after arriving.
                    _progressBarMoving = false;
                }
                yield return new WaitForEndOfFrame();
            } while (_progressBarMoving);
        }

        //--------------------------------------------------------------------------------
        private void LoadCharacterRig(string prefabName)
        {
            // The rig loads asynchronously; the callback resets the child to the holder's origin,
            // scales it by 40, and puts it on the UI layer and the BoardCharacter sorting layer.
            PrefabLoader.InstantiateOnObject(_character, prefabName, delegate(GameObject loadedObject)
            {
                loadedObject.transform.localPosition = Vector3.zero;
                loadedObject.transform.localScale = new Vector3(40.0f, 40.0f, 40.0f);
                loadedObject.transform.localRotation = Quaternion.identity;

                loadedObject.SetLayerRecursively("UI");
                loadedObject.SetSortingLayerInChildren("BoardCharacter");
            });

            // Scale and offset are applied to the holder right away, without waiting for the load;
            // the offset is added, so each call shifts the holder further.
            _character.transform.localScale = GetCharacterRigScale(prefabName);
            _character.transform.localPosition += GetCharacterRigOffset(prefabName);
        }

        //--------------------------------------------------------------------------------
        private string GetPlatformImageName(LevelType levelType)
        {
            // Level types not listed fall through to the penguin platform image.
            switch (levelType)
            {
                case LevelType.Recipe:
                    return "character_platform_penguin.png";
                case LevelType.Glass:
                    return "character_platform_cat.png";
                case LevelType.Drop:
                    return "character_platform_walrus.png";
                case LevelType.Boss:
                    return "character_platform_yeti.png";
            }

            //default
            return "character_platform_penguin.png";
        }

        //--------------------------------------------------------------------------------
        private Vector3 GetCharacterRigScale(string characterName)
        {
            // Only the walrus and yeti scales differ by orientation; names other than the four
            // rigs get unit scale here and zero offset from GetCharacterRigOffset.
            if (DeviceUtils.IsGamePortraitOrientation())
            {
                if (characterName == "PenguinRig")
                {
                    return new Vector3(0.5f, 0.5f, 0.5f);
                }
                if (characterName == "CatRig")
                {
                    return new Vector3(0.8f, 0.8f, 0.8f);
                }
                if (characterName == "WalrusRig")
                {
                    return new Vector3(1.0f, 1.0f, 1.0f);
                }
                if (characterName == "YetiRig")
                {
                    return new Vector3(40.0f, 40.0f, 40.0f);
                }
            }
            else
            {
                if (characterName == "PenguinRig")
                {
                    return new Vector3(0.5f, 0.5f, 0.5f);
                }
                if (characterName == "CatRig")
                {
                    return new Vector3(0.8f, 0.8f, 0.8f);
                }
                if (characterName == "WalrusRig")
                {
                    return new Vector3(0.9f, 0.9f, 0.9f);
                }
                if (characterName == "YetiRig")
                {
                    return new Vector3(36.0f, 36.0f, 36.0f);
                }
            }

            //Default
            return new Vector3(1.0f, 1.0f, 1.0f);
        }

        //--------------------------------------------------------------------------------
        private Vector3 GetCharacterRigOffset(string characterName)
        {
            // Offsets are in the holder's local units and differ for every rig between portrait
            // and landscape, e.g. the penguin is shifted by +40 on y in portrait but -70 in
            // landscape.
            if (DeviceUtils.IsGamePortraitOrientation())
            {
                if (characterName == "PenguinRig")
                {
                    return new Vector3(-20.0f, 40.0f, 0.0f);
                }
                if (characterName == "CatRig")
                {
                    return new Vector3(-50.0f, -25.0f, 0.0f);
                }
                if (characterName == "WalrusRig")
                {
                    return new Vector3(0.0f, -50.0f, 0.0f);
                }
                if (characterName == "YetiRig")
                {
                    return new Vector3(0.0f, -180.0f, 0.0f);
                }
            }
            else
            {
                if (characterName == "PenguinRig")
                {
                    return new Vector3(-20.0f, -70.0f, 0.0f);
                }
                if (characterName == "CatRig")
                {
                    return new Vector3(-50.0f, -150.0f, 0.0f);
                }
                if (characterName == "WalrusRig")
                {
                    return new Vector3(0.0f, -165.0f, 0.0f);
                }
                if (characterName == "YetiRig")
                {
                    return new Vector3(0.0f, -290.0f, 0.0f);
                }
            }

            //Default
            return new Vector3(0.0f, 0.0f, 0.0f);
        }

        //--------------------------------------------------------------------------------
        public void PauseButtonPressed()
        {
            _controller.PauseGameplay();
        }

    }
}
