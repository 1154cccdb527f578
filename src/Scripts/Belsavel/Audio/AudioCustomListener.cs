/*
 * Plays a sound whenever the Messenger event named EventName fires, using ActionForAudio instead
 * of AudioFilename when it is set.
 */
using UnityEngine;

namespace Belsavel.Audio
{
    public class AudioCustomListener : MonoBehaviour {
        public string EventName;
        public string AudioFilename;
        public string ActionForAudio;

        void Awake()
        {
            if (!string.IsNullOrEmpty(EventName))
            {
                Messenger.AddListener(EventName, OnEventListener);
            }
            else
            {
                // Without an event name there is nothing to listen for, so the component removes
                // itself.
                Destroy(this);
            }
        }

        void OnDestroy()
        {
            // The listener is removed under the current EventName, so the name must still match
            // the one used in Awake.
            if(!string.IsNullOrEmpty(EventName))
            { 
                Messenger.RemoveListener(EventName, OnEventListener);
            }
        }

        void OnEventListener()
        {
            if(string.IsNullOrEmpty(ActionForAudio))
            {
                AudioController.Instance.PlaySFX(AudioFilename);
            }
            else
            {
                AudioController.Instance.PlaySFXForAction(ActionForAudio);
            }    
        }
    }
}
