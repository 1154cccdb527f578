/*
 * Loads an audio file through the asset manager, then waits frame by frame until the audio
 * controller's callback reports the clip ready. If the loaded asset is not an audio clip, it ends
 * at once without asking the audio controller.
 */
using System.Collections;
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.Audio
{
    public class AudioLoadingProcess : IAsyncProcess
    {
        private string _filename;

        public AudioLoadingProcess(string filename)
        {
            _filename = filename;
        }

        public IEnumerator Process()
        {
            AssetLoadRequest request = AssetManager.Instance.LoadAsset(_filename, true);
            if (!request.IsFinished)
            {
                yield return request;
            }

            if (request.Asset<AudioClip>() == null)
            {
                yield break;
            }

            bool cached = false;
            AudioController.Instance.GetAsycAudioAsset(_filename, 0f, delegate { cached = true; });
            while (!cached)
            {
                yield return null;
            }
        }
    }
}
