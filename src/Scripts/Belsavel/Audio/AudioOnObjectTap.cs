/*
 * Plays a sound when OnObjectTapEnded is invoked, using ActionForAudio over AudioFilename when
 * set. OnObjectTapEnded is not a Unity message, so it runs only when other code calls it.
 */
using UnityEngine;
using Belsavel.Core.Input;

namespace Belsavel.Audio
{
    public class AudioOnObjectTapEnded : MonoBehaviour
    {
        public string AudioFilename;
        public string ActionForAudio;

        void OnObjectTapEnded()
        {
            if (string.IsNullOrEmpty(ActionForAudio))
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
