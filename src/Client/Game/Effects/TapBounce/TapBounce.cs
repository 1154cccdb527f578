/*
 * Squash-and-stretch bounce played when the object is tapped. StartJiggle sets the jiggle to 1,
 * turns the component on and disables the cell's mesh merge. Each Update lowers the jiggle by a
 * fixed step and scales the object around its starting scale. Once the jiggle reaches 0,
 * StopJiggle turns the component off and re-enables the merge.
 */
using UnityEngine;

namespace Belsavel.Core
{
    public class TapBounce : MonoBehaviour
    {
        public float jiggleAmount;

        private float _proceduralJiggle;
        private static float _JIGGLE_FADE_SPEED = .08f;
        private static float _JIGGLE_FREQUNECY = Mathf.PI*4f;
        private static float _TIME_DELTA = .01666f;
        private Vector3 startScale;

        private Belsavel.CellBoard.Cell _cell;

        void Start() 
        { 
            startScale = transform.localScale; 
            _cell = this.gameObject.GetComponent<Belsavel.CellBoard.Cell>();
            
            // Stays disabled until a tap, so Update costs nothing while the object is idle.
            enabled = false; // No update
        }

        void Update() 
        {

            if (_proceduralJiggle == 0f)
            {
                StopJiggle();
                return;
            }

            // Fades by a fixed 0.08 per frame, not per second, so a bounce reaches 0 after 13
            // frames whatever the frame rate.
            _proceduralJiggle = Mathf.Max(_proceduralJiggle - _JIGGLE_FADE_SPEED, 0f);

            float jiggle = Mathf.Cos(_proceduralJiggle * _JIGGLE_FREQUNECY) * _TIME_DELTA * jiggleAmount;
            jiggle *= _proceduralJiggle;

            transform.localScale = new Vector3
            (
                startScale.x + jiggle,
                startScale.y - jiggle,
                startScale.z + jiggle
            );
        }

        void OnObjectTapEnded()
        {
             StartJiggle();
        }

        public void StartJiggle()
        {
            _proceduralJiggle = 1f;
            
            // The merge is only disabled when the component was off, so repeated taps during a
            // bounce don't disable it again.
            if (!enabled && _cell != null && _cell.MeshMergeController != null)
            {
                _cell.MeshMergeController.DisableMerge();
            }
            enabled = true;
        }

        public void StopJiggle()
        {
            enabled = false;
            
            if (_cell != null && _cell.MeshMergeController != null)
            {
                _cell.MeshMergeController.ReenableMerge();
            }
        }
    }
}
