/*
 * Plays a sound when its view begins to show. It subscribes in Awake to a ViewShowHideHelper on
 * the same GameObject, adding the helper if needed, and unsubscribes in OnDestroy. ActionForAudio
 * takes precedence over AudioFilename.
 */
using System;
using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;


namespace Belsavel.Audio
{
    public class AudioOnShow : MonoBehaviour, IViewShowBeginSubscriber {

        public String AudioFilename;
        public String ActionForAudio;

        private void Awake()
        {
            this.GetOrAddComponent<ViewShowHideHelper>().Subscribe(this);
        }

        private void OnDestroy()
        {
            // GetComponent is enough here because Awake added the helper if it was missing.
            GetComponent<ViewShowHideHelper>().Unsubscribe(this);
        }

        public void OnViewShowBegin(GameObject view)
        {
            if (String.IsNullOrEmpty(ActionForAudio))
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
