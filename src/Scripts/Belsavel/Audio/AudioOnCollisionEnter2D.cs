/*
 * Plays a sound each time the required Collider2D starts a 2D collision, using ActionForAudio
 * through PlaySFXForAction when set and AudioFilename through PlaySFX otherwise.
 */
using UnityEngine;

namespace Belsavel.Audio
{
    [RequireComponent(typeof(Collider2D))]
    public class AudioOnCollisionEnter2D : MonoBehaviour {
        public string AudioFilename;
        public string ActionForAudio;

        void OnCollisionEnter2D(Collision2D coll)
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
