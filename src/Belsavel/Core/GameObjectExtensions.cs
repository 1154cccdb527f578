using UnityEngine;

namespace Belsavel.Core
{
    public static class GameObjectExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }

        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.GetOrAddComponent<T>();
        }

        public static T GetRequiredComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                Debug.LogError("Required component " + typeof(T).Name + " is missing on " + gameObject.name, gameObject);
            }
            return component;
        }

        public static T GetRequiredComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.GetRequiredComponent<T>();
        }

        public static void RemoveComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component != null)
            {
                Object.Destroy(component);
            }
        }

        public static GameObject FindOrInstantiate(this GameObject prefab)
        {
            if (prefab == null)
            {
                return null;
            }

            GameObject sceneInstance = GameObject.Find(prefab.name);
            if (sceneInstance != null)
            {
                return sceneInstance;
            }

            return (GameObject)Object.Instantiate(prefab);
        }

        public static GameObject AddChild(this Transform parent, string name)
        {
            return parent.AddChild(name, Vector3.zero);
        }

        public static GameObject AddChild(this Transform parent, string name, Vector3 localPosition)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent;
            child.transform.localPosition = localPosition;
            child.transform.localRotation = Quaternion.identity;
            child.transform.localScale = Vector3.one;
            return child;
        }

        public static void DestroyAllObjectsInScene()
        {
            foreach (GameObject gameObject in Object.FindObjectsOfType<GameObject>())
            {
                if (gameObject.transform.parent == null)
                {
                    Object.Destroy(gameObject);
                }
            }
        }
    }
}
