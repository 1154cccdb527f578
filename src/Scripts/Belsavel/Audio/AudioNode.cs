/*
 * Controls one sound on its own AudioSource, which is created on the first Init. The clip is
 * fetched asynchronously through AudioController.GetAsycAudioAsset on Play and cached until the
 * file name changes or StopAndFlush runs. Unless Unmanaged is set, the node registers with the
 * controller in Init. It is then destroyed with its GameObject when a non-looping clip finishes or
 * loading fails.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Audio
{
    /*
     * Allows controller of audio playback for a single sound based on the Unity audio system
     */
    public class AudioNode : MonoBehaviour
    {
        private AudioController _audioController;

        private string      _audioFileName;
        private AudioClip   _cachedClip;

        private AudioSource _source;

        private float       _nominalVolume          = 1.0f;
        private float       _masterVolume           = 1.0f;
        private bool        _loop                   = false;

        /// <summary>
        /// True between Play and Stop or Pause; a clip that finishes loading is played only while
        /// this is set.
        /// </summary>
        private bool        _shouldPlay             = false;

        public float Volume
        {
            get
            {
                if (_source)
                {
                    return _source.volume;
                }

                return 0f;
            }
        }

        public float Progress
        {
            get
            {
                if (_source == null || _cachedClip == null)
                {
                    return 0.0f;
                }

                // Example: 22050 samples played of a 44100-sample clip gives 0.5.
                return (float)_source.timeSamples / (float)_cachedClip.samples;
            }
        }

        public bool IsFinished
        {
            get
            {
                // Progress is 0 until a clip is cached, so a node still waiting for its clip never
                // counts as finished.
                return !_loop && Progress >= 1.0f;
            }            
        }

        public bool IsPlaying
        {
            get
            {
                return _source != null && _source.isPlaying;
            }
        }

        public string FileName
        {
            get
            {
                return _audioFileName;
            }
        }

        /// <summary>
        /// Set before Init to keep the node out of the controller's registry and to keep it alive
        /// after a failed load.
        /// </summary>
        public bool Unmanaged = false;

        public void Init(AudioController controller, string audioName, bool loop)
        {
            _audioController = controller;

            _loop = loop;
            if (_source == null)
            {
                _source = gameObject.AddComponent<AudioSource>();
                _source.loop = _loop;
            }

            //Skip if it's the same audio clip
            if (_audioFileName != audioName)
            {
                // A new name stops playback and drops the old clip so that the next Play loads the
                // new file; the same name keeps the cached clip.
                _audioFileName = audioName;
                StopAndFlush();
            }

            if (!Unmanaged)
            {
                _audioController.RegisterAudioNode(this);
            }
        }

        public void RewindAudio()
        {
            if (!_source)
            {
                return;
            }
            _source.time = 0;
        }

        public void Play(float delay = 0.0f)
        {
            if (!_source)
            {
                return;
            }

            // Without a cached clip the controller loads it and calls OnAudioAssetLoadResponse,
            // which caches the clip and calls Play again with the same delay; a source already
            // playing is not restarted.
            _shouldPlay = true;

            //Black magic here: the audioclip is requested via the audiocontroller
            if (_cachedClip == null)
            {
                //Can happen if preloading fails, forcus reloading may succeed
                _audioController.GetAsycAudioAsset(_audioFileName, delay, OnAudioAssetLoadResponse); 
            }
            else if (!_source.isPlaying)
            {
                _source.clip = _cachedClip;
                _source.PlayDelayed(delay);
            }
        }

        public void Stop()
        {
            if (_source)
            {
                _source.Stop();
            }
            // Clearing the flag keeps a clip that is still loading from starting when it arrives.
            _shouldPlay = false;
        }

        public void StopAndFlush()
        {
            Stop();
            _cachedClip = null;
            if (_source)
            {
                _source.clip = null;
            }
        }

        public void Pause()
        {
            if (_source)
            {
                _source.Pause();
            }            
            _shouldPlay = false;
        }

        //Sets the nominal volume for this audio node, alters actual volume        
        public void SetVolume(float newVolume)
        {
            SetVolume(newVolume, _masterVolume);
        }

        public void SetVolume(float newVolume, float masterVolume)
        {
            // Negative volumes clamp to 0, and the source plays at nominal times master volume;
            // for example, 0.5 with master 0.8 gives 0.4.
            newVolume = Mathf.Max(0f, newVolume);
            _nominalVolume = newVolume;
            ChangeMasterVolume(masterVolume);
        }

        //alters volume settings for this node
        public void ChangeMasterVolume(float masterVolume)
        {
            _masterVolume = masterVolume;
            if (_source)
            {
                _source.volume = _nominalVolume*_masterVolume;
            }
        }

        private void Update()
        {
            // Checked every frame, so a finished non-looping node removes itself.
            if (IsFinished)
            {
                OnAudioClipFinished();
            }
        }

        void OnAudioAssetLoadResponse(AudioClip clip, float delay)
        {
            if (clip == null)
            {
                // When loading fails, unmanaged nodes stay in place and managed ones clean up.
                if (!Unmanaged)
                {
                    CleanUp();
                }
                return;
            }

            if (!_shouldPlay)
            {
                return;
            }

            _cachedClip = clip;
            Play(delay);
        }

        void OnAudioClipFinished()
        {          
            CleanUp();
        }

        void CleanUp()
        {
            if (_audioController != null)
            {
                _audioController.UnregisterAudioNode(this);
            }
            // Destroys the whole GameObject, not only this component.
            Destroy(gameObject);
        }
    }

}
