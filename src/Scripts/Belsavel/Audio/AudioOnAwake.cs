/*
 * Plays a sound once when the component wakes, through PlaySFXForAction if ActionForAudio is set
 * and otherwise by playing AudioFilename through PlaySFX.
 */
using UnityEngine;

namespace Belsavel.Audio
{
    public class AudioOnAwake : MonoBehaviour
    {
        public string AudioFilename;
        public string ActionForAudio;

        void Awake()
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
