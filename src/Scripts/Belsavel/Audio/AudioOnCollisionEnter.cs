/*
 * Plays a sound each time the required Collider starts a 3D collision, using ActionForAudio
 * through PlaySFXForAction when set and AudioFilename through PlaySFX otherwise.
 */
using UnityEngine;

namespace Belsavel.Audio
{
    [RequireComponent(typeof(Collider))]
    public class AudioOnCollisionEnter : MonoBehaviour
    {
        public string AudioFilename;
        public string ActionForAudio;

        void OnCollisionEnter(Collision collision)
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
