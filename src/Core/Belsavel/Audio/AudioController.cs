/*
 * Plays background music and sound effects, each through an AudioNode component on its own child
 * GameObject. One unmanaged node is reused for music, while every sound-effect call creates a new
 * node. Registered nodes receive SFX master-volume changes and are destroyed by UnloadAll. Clips
 * are cached by filename, with .wav added when the name has no extension. The music master volume
 * is saved to PlayerPrefs and restored in Awake, but the SFX master volume is held only in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.AppConstants;
using UnityEngine;


namespace Belsavel.Audio
{
    public class AudioController : Singleton<AudioController>
    {
        /// <summary>
        /// Receives the loaded clip along with the delay given when the load was requested.
        /// </summary>
        public delegate void OnRetrieveAudioAsset(AudioClip clip, float delay);

        private AudioNode _sourceMusic;
        /// <summary>
        /// Filled through RegisterAudioNode and UnregisterAudioNode; SFX volume changes and
        /// teardown act on this set.
        /// </summary>
        private HashSet<AudioNode> _availableSFXSources;
        private Dictionary<string, AudioClip> _cacheClips;
        /// <summary>
        /// The frame number of each file's last play, used by PlaySFXNoOverlap.
        /// </summary>
        private Dictionary<string, int> _lastPlayedSFX = new Dictionary<string, int>();

        private float _masterVolumeMusic = 1.0f;
        private float _masterVolumeSFX = 1.0f;

        private const string MASTER_VOLUME_MUSIC = "MasterVolumeMusic";

        public AudioClip introMusic;

        #region Properties

        public float MasterVolumeMusic
        {
            get { return _masterVolumeMusic; }
        }

        public float MasterVolumeSFX
        {
            get { return _masterVolumeSFX; }
        }

        #endregion


        #region MonoBehaviour

        void Awake()
        {
            _cacheClips = new Dictionary<string, AudioClip>();
            _availableSFXSources = new HashSet<AudioNode>();

            // Caching the intro clip under its validated name lets a lookup by filename find it
            // without a load.
            if (introMusic != null)
            {
                string introFile = ValidateAudioFilename(introMusic.name);
                _cacheClips[introFile] = introMusic;
            }

            // Must exist before SetMasterVolumeMusic below, which calls into it.
            _sourceMusic = CreateNewSource("music_source", true);

            //Cache the volume setting
            SetMasterVolumeMusic(PlayerPrefs.GetFloat(MASTER_VOLUME_MUSIC, 1.0f));

            if (introMusic != null)
            {
                AudioController.Instance.PlayBGMusic(introMusic.name);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Also unloads every cached clip through Resources.UnloadAsset, introMusic included; the
        /// music node itself is only stopped.
        /// </summary>
        public void UnloadAll()
        {
            this.StopBGMusic();

            foreach (var source in _availableSFXSources)
            {
                UnityEngine.Object.Destroy(source.gameObject);
            }
            _availableSFXSources.Clear();

            foreach (var cacheClip in _cacheClips)
            {
                Resources.UnloadAsset(cacheClip.Value);
            }

            _cacheClips.Clear();
        }

        public void PlayBGMusic(string filename, bool forceReplay = true)
        {
            PlayBGMusic(filename, 1.0f, forceReplay);
        }

        /// <summary>
        /// Names are validated before they are compared, so theme and theme.wav match; without
        /// forceReplay a track that is already playing keeps playing.
        /// </summary>
        private void PlayBGMusic(string filename, float volume, bool forceReplay)
        {
            filename = ValidateAudioFilename(filename);
            if (_sourceMusic.IsPlaying)
            {
                if (!forceReplay && (_sourceMusic.FileName == filename))
                {
                    return;
                }
                StopBGMusic();
            }

            _sourceMusic.Init(this, filename, true);
            _sourceMusic.SetVolume(volume, MasterVolumeMusic);
            _sourceMusic.Play();
        }

        /// <summary>
        /// Adds .wav only when no dot appears anywhere in the name: click becomes click.wav, and
        /// click.ogg stays unchanged.
        /// </summary>
        private string ValidateAudioFilename(string filename)
        {
            if (!filename.Contains("."))
            {
                filename += ".wav";
            }

            return filename;
        }

        public void StopBGMusic()
        {
            _sourceMusic.StopAndFlush();
        }

        /// <summary>
        /// The clamped value is stored and saved, so a negative input is written to PlayerPrefs as
        /// 0.
        /// </summary>
        public void SetMasterVolumeMusic(float newVolume)
        {
            _masterVolumeMusic = Mathf.Max(0f, newVolume);
            _sourceMusic.ChangeMasterVolume(newVolume);

            PlayerPrefs.SetFloat(MASTER_VOLUME_MUSIC, _masterVolumeMusic);
        }

        /// <summary>
        /// An action with no mapped file plays no sound.
        /// </summary>
        public void PlaySFXForAction(string action, float volume = 1f)
        {
            if (Singleton<SharedConstants>.Instance.AudioFileForAction.ContainsKey(action))
            {
                PlaySFX(Singleton<SharedConstants>.Instance.AudioFileForAction[action], volume);
            }
        }

        /// <summary>
        /// Plays nothing at zero volume; otherwise it creates a fresh node on each call and passes
        /// the filename as given, without ValidateAudioFilename.
        /// </summary>
        public void PlaySFX(string filename, float volume = 1.0f, float delay = 0)
        {
            if (volume <= 0f || MasterVolumeSFX <=0f)
            {
                return;
            }

            if (!String.IsNullOrEmpty(filename))
            {
                AudioNode source = CreateNewSource("source_" + filename);
                source.Init(this, filename, false);
                source.SetVolume(volume, MasterVolumeSFX);
                source.Play(delay);
            }
        }

        /// <summary>
        /// Plays only if more than period frames have passed since the last play: a last play at
        /// frame 100 with period 10 blocks frame 110 and allows frame 111.
        /// </summary>
        public void PlaySFXNoOverlap(string filename, int period = 10, float volume = 1.0f)
        {
            int lastFrame = _lastPlayedSFX.GetValueOrDefault(filename);
            int currentFrame = Time.frameCount;
            if (currentFrame - lastFrame > period)
            {
                PlaySFX(filename, volume);
                _lastPlayedSFX[filename] = Time.frameCount;
            }
        }

        /// <summary>
        /// Unlike the music volume, this value is not written to PlayerPrefs.
        /// </summary>
        public void SetMasterVolumeSFX(float newVolume)
        {
            _masterVolumeSFX = Mathf.Max(0f, newVolume);

            foreach (var source in _availableSFXSources)
            {
            	source.ChangeMasterVolume(MasterVolumeSFX);
            }
        }

        /// <summary>
        /// A cached clip reaches the callback immediately, within this call; otherwise a coroutine
        /// loads the clip and calls back later.
        /// </summary>
        public void GetAsycAudioAsset(string filename, float delay, OnRetrieveAudioAsset callback)
        {
            filename = ValidateAudioFilename(filename);

            if (_cacheClips.ContainsKey(filename))
            {
                if (callback != null)
                {
                    callback(_cacheClips[filename], delay);
                }
            }
            else
            {
                StartCoroutine(StartLoadingNewAudioAsset(filename, delay, callback));
            }
        }

        private IEnumerator StartLoadingNewAudioAsset(string filename, float delay, OnRetrieveAudioAsset callback)
        {

            var assetLoadRequest = AssetManager.Instance.LoadAsset(filename, true);
            if (!assetLoadRequest.IsFinished)
            {
                yield return StartCoroutine(assetLoadRequest);
            }
            var clip = assetLoadRequest.Asset<AudioClip>();
            // A failed load ends here, and the callback is never invoked.
            if (clip == null)
            {
                yield break;
            }
            yield return null;

            if (clip)
            {
                // A load of the same file may have finished during the waits; the clip cached
                // first wins, so every caller gets the same instance.
                if (_cacheClips.ContainsKey(filename))
                {
                    clip = _cacheClips[filename];
                }
                else
                {
                    _cacheClips.Add(filename, clip);
                }
            }

            if (callback != null)
            {
                callback(clip, delay);
            }
        }

        public void RegisterAudioNode(AudioNode node)
        {
            if (_availableSFXSources.Contains(node))
            {
                return;
            }

            _availableSFXSources.Add(node);
        }

        public void UnregisterAudioNode(AudioNode node)
        {
            if (!_availableSFXSources.Contains(node))
            {
                return;
            }

            _availableSFXSources.Remove(node);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Parents the new node under this controller's transform, so destroying the controller
        /// also destroys its nodes.
        /// </summary>
        private AudioNode CreateNewSource(string name, bool unmanaged = false)
        {
            GameObject obj = new GameObject(name);
            obj.transform.SetParent(transform);

            var newSource = obj.AddComponent<AudioNode>();
            newSource.Unmanaged = unmanaged;

            return newSource;
        }

        #endregion

        /// <summary>
        /// Maps the user's on/off setting to a master volume of 1 or 0, which also saves the music
        /// choice to PlayerPrefs.
        /// </summary>
        public void UpdateMusicVolumeWithUserSettings()
        {
            UserInfo userInfo = UserInfo.Instance;
            SetMasterVolumeMusic(userInfo.MusicSoundEnabled ? 1f : 0f);
        }

        public void UpdateSFXVolumeWithUserSettings()
        {
            UserInfo userInfo = UserInfo.Instance;
            SetMasterVolumeSFX(userInfo.EffectsSoundEnabled ? 1f : 0f);
        }
    }
}
