/*
 * Plays one sound when Unity reports that the object's renderer has become visible, and another
 * when it becomes invisible; an empty file name skips that case.
 */
using UnityEngine;

namespace Belsavel.Audio
{
    public class AudioOnVisibility : MonoBehaviour
    {
        public string AudioFilenameWhenVisible;
        public string AudioFilenameWhenInvisible;

        void OnBecameVisible()
        {
            if (string.IsNullOrEmpty(AudioFilenameWhenVisible))
            {
                return;
            }
            AudioController.Instance.PlaySFX(AudioFilenameWhenVisible);
        }

        void OnBecameInvisible()
        {
            if (string.IsNullOrEmpty(AudioFilenameWhenInvisible))
            {
                return;
            }
            AudioController.Instance.PlaySFX(AudioFilenameWhenInvisible);
        }
    }
}
