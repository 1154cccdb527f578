/*
 * Plays a sound whenever another 2D collider enters the required Collider2D trigger, using
 * ActionForAudio through PlaySFXForAction when set and AudioFilename otherwise.
 */
using UnityEngine;

namespace Belsavel.Audio
{
    [RequireComponent(typeof(Collider2D))]
    public class AudioOnTriggerEnter2D : MonoBehaviour
    {
        public string AudioFilename;
        public string ActionForAudio;

        void OnTriggerEnter2D(Collider2D other)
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
