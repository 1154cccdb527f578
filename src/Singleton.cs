/*
 * Lazily shared MonoBehaviour instance per type T. Instance first finds an existing active object,
 * and otherwise creates a persistent GameObject holding the component. IsInstantiated only
 * searches and never creates.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    private bool _dontDestroyOnLoad;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                // FindObjectOfType returns active objects only, so an inactive existing instance
                // leads to a new one.
                _instance = (T)FindObjectOfType(typeof(T));
                if (_instance == null)
                {
                    GameObject singletonObject = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(singletonObject);
                    _instance = singletonObject.AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    public static bool IsInstantiated()
    {
        if (_instance == null)
        {
            // Caches a found instance, but returns false rather than creating one.
            _instance = (T)FindObjectOfType(typeof(T));
        }
        return _instance != null;
    }

    protected bool dontDestroyOnLoad
    {
        get
        {
            return _dontDestroyOnLoad;
        }
        set
        {
            _dontDestroyOnLoad = value;
            if (_dontDestroyOnLoad)
            {
                DontDestroyOnLoad(transform.root.gameObject);
            }
        }
    }

    protected virtual void OnDestroy()
    {
        // Only the stored instance clears the field, so destroying a duplicate leaves it in place.
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
