/*
 * Plays a sound when the attached Button is clicked. If ActionForAudio is set it is played through
 * PlaySFXForAction; otherwise AudioFileName is played through PlaySFX.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.Audio
{
    [RequireComponent(typeof(Button))]
    public class AudioButtonClick : MonoBehaviour
    {
        [SerializeField]
        private String _audioFileName;

        [SerializeField]
        private String _actionForAudio;

        public String AudioFileName
        {
            get { return _audioFileName; }
            set { _audioFileName = value; }
        }

        public String ActionForAudio
        {
            get
            {
                return _actionForAudio;
            }
            set
            {
                _actionForAudio = value;
            }
        }

        void Awake()
        {
            // RequireComponent guarantees a Button is present, so the listener is added once when
            // the component wakes.
            GetComponent<Button>().onClick.AddListener(OnClickEvent);
        }

        public void OnClickEvent()
        {
            if (String.IsNullOrEmpty(ActionForAudio))
            {
                AudioController.Instance.PlaySFX(AudioFileName);
            }
            else
            {
                AudioController.Instance.PlaySFXForAction(ActionForAudio);
            }
        }
    }
}
