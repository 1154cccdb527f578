/*
 * Moves a pooled blaster effect toward targetPosition, then fades it out and hands it back to the
 * object pool. A static list holds every enabled blaster so that overlapping ones can hide their
 * particles. Each instance runs a two-phase Update: it travels until it is within 0.1 units of the
 * target, then waits for its particle systems to die before pooling.
 */
using UnityEngine;
using System.Collections.Generic;
using Belsavel.Core;

public class BlasterController : MonoBehaviour 
{
    [ReadOnly()]
    public Vector3 targetPosition;
    [HideInInspector]
    public bool shouldCleanup;
    [SerializeField]
    private GameObject _snowSpike;
    [SerializeField]
    private float _speed;
    private ParticleSystem[] _childSystems;

    /// <summary>
    /// Registration order matters: in Update a blaster compares itself only against those enabled
    /// before it.
    /// </summary>
    private static List<BlasterController> _blasterControllers = new List<BlasterController>();

    void OnEnable() 
    {
        // State is reset on every enable, so a reused instance starts travelling again with
        // emission and the spike mesh turned on.
        shouldCleanup = false;
        _childSystems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem system in _childSystems)
        {
            system.enableEmission = true;
        }
        _snowSpike.GetComponent<MeshRenderer>().enabled = true;
        _blasterControllers.Add(this);
    }

    void OnDisable()
    {
        _blasterControllers.Remove(this);
    }
	
    void Update() 
    {
        if(shouldCleanup)
        {
            // This flag is set true when any child system is still alive, so the object is pooled
            // only once every system has finished.
            bool shouldActuallyCleanup = false;
            foreach (ParticleSystem system in _childSystems)
            {
                if(system.IsAlive())
                {
                    shouldActuallyCleanup = true;
                    break;
                }
            }

            if(!shouldActuallyCleanup)
            {
                var assetName  = AssetRegistry.Instance.GetAssetName("ROW_BLASTER_ARM");
                // The object is filed under the registry name for ROW_BLASTER_ARM, with 6 passed
                // to the pool; if the pool rejects it, the object is destroyed instead.
                bool success = Singleton<ObjectPool>.Instance.AddObject(gameObject, assetName, 6);
                if (!success)
                {
                    Destroy(gameObject);
                }
            }
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * _speed);

            SetActive(true);
            // Only blasters earlier in the list are checked. Within 0.1 units of one of them, this
            // blaster hides its particle renderers so that stacked effects draw once.
            foreach(BlasterController otherBlasterController in _blasterControllers)
            {
                if(otherBlasterController == this)
                {
                    break;
                }

                if(Vector3.Distance(otherBlasterController.transform.position, transform.position) < .1f)
                {
                    SetActive(false);
                    break;
                }
            }

            if (Vector3.Distance(targetPosition, transform.position) < .1f)
            {
                shouldCleanup = true;
                foreach (ParticleSystem system in _childSystems)
                {
                    system.enableEmission = false;
                }
                _snowSpike.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }

    public void SetActive(bool active)
    {
        foreach (ParticleSystem system in _childSystems)
        {
            system.GetComponent<ParticleSystemRenderer>().enabled = active;
        }
    }
}
