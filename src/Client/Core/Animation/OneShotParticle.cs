/*
 * On enable, waits as long as its longest child particle system can run, then either pools the
 * object under prefabName and limit or destroys it.
 */
using UnityEngine;

namespace Belsavel.Core
{
    public class OneShotParticle : MonoBehaviour
    {
        public string prefabName;
        public int limit;
        public bool shouldPool;

        void OnEnable()
        {
            ParticleSystem[] sysArr = GetComponentsInChildren<ParticleSystem>();
            float maxDuration = 0;
            for (int i = 0; i < sysArr.Length; ++i)
            {
                // Each system's span is its duration plus start delay plus start lifetime, so 2 +
                // 0.5 + 1 waits 3 seconds.
                maxDuration = Mathf.Max(sysArr[i].duration + sysArr[i].startDelay + sysArr[i].startLifetime, maxDuration);
            }   
            
            Invoke("DestroyThisObject", maxDuration);
        }

        void DestroyThisObject()
        {
            if (shouldPool)
            {
                ObjectPool.Instance.AddObject(this.gameObject, prefabName, limit);
            }
            else
            {
                Object.Destroy(this.gameObject);
            }
        }
    }
}
