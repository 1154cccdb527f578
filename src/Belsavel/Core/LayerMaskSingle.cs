/*
 * Serializable wrapper holding one Unity layer index and exposing it as a single-bit mask.
 */
using System;
using UnityEngine;

namespace Belsavel.Core
{
    [Serializable]
    public class LayerMaskSingle
    {
        [SerializeField]
        private int _layerIndex = 0;

        public int valueIndex
        {
            get { return _layerIndex; }
            // Clamped to 0–31 so the shift below stays within a 32-bit int.
            set { _layerIndex = Mathf.Clamp(value, 0, 31); }
        }

        public int value
        {
            // Index 5 gives 1 << 5 = 32.
            get { return 1 << _layerIndex; }
        }
    }
}
