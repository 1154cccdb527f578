/*
 * Plays a sound whenever another collider enters the required Collider's 3D trigger, using
 * ActionForAudio when set and AudioFilename otherwise.
 */
using UnityEngine;

namespace Belsavel.Audio
{
    [RequireComponent(typeof(Collider))]
    public class AudioOnTriggerEnter : MonoBehaviour
    {
        public string AudioFilename;
        public string ActionForAudio;

        void OnTriggerEnter(Collider other)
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
