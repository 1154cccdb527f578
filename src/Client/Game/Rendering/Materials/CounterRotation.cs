/*
 * Each LateUpdate sets this object's local Euler angles to the negation of another transform's
 * angles, using its parent when none is assigned.
 */
using UnityEngine;

namespace Belsavel.Core
{
    public class CounterRotation : MonoBehaviour
    {
        public Transform transformToCounter;

        void Start()
        {
            if (transformToCounter == null)
            {
                transformToCounter = transform.parent;
            }
        }

        void LateUpdate()
        {
            transform.localEulerAngles = new Vector3(
                -transformToCounter.localEulerAngles.x,
                -transformToCounter.localEulerAngles.y,
                -transformToCounter.localEulerAngles.z);

        }
    }
}
