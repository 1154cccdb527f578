/*
 * Plays ToggleOnSFX when the required Toggle turns on and ToggleOffSFX when it turns off,
 * listening to onValueChanged from Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.UI;

namespace Belsavel.Audio
{
    [RequireComponent(typeof(Toggle))]
    public class AudioToggleClick : MonoBehaviour
    {
        [SerializeField]
        private String _toggleOnSFX;

        [SerializeField]
        private String _toggleOffSFX;

        Toggle _toggle;

        void Awake()
        {
            _toggle = GetComponent<Toggle>();
            _toggle.onValueChanged.AddListener(OnToggleEvent);
        }

        public String ToggleOnSFX
        {
            get { return _toggleOnSFX;}
            set { _toggleOnSFX = value;}
        }

        public String ToggleOffSFX
        {
            get { return _toggleOffSFX; }
            set { _toggleOffSFX = value; }
        }

        public void OnToggleEvent(bool value)
        {
            // Value changes for which WasTouched returns false are ignored, so only changes it
            // accepts make a sound.
            if (!_toggle.WasTouched()) return;

            if (value)
            {
                AudioController.Instance.PlaySFX(ToggleOnSFX);
            }
            else
            {
                AudioController.Instance.PlaySFX(ToggleOffSFX);
            }
        }
    }
}
