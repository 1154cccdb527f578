/*
 * Extension helpers for Unity GameObjects, Components and Transforms: fetching a component or
 * adding it when absent, walking the child hierarchy to set layers or find objects by name,
 * creating and destroying objects, and adjusting renderer sorting layers and orders. The Component
 * overloads forward to the owning GameObject. The string-array helper resolves type names and then
 * uses the type-based GetOrAddComponent. The recursive helpers descend depth first through
 * Transform children.
 */
using UnityEngine;

namespace Belsavel.Core
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Adds a T only when GetComponent finds none, so repeated calls return the same component
        /// and do not stack duplicates.
        /// </summary>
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

        /// <summary>
        /// Unlike GetOrAddComponent this never adds anything: when T is missing it logs an error
        /// naming the type and the object, passes the object as log context, and returns null, so
        /// callers still need a null check.
        /// </summary>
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

        /// <summary>
        /// Does nothing when no T is present; Object.Destroy defers the actual removal until the
        /// end of the current frame.
        /// </summary>
        public static void RemoveComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component != null)
            {
                Object.Destroy(component);
            }
        }

        /// <summary>
        /// Non-generic form for types known only at runtime, as used by
        /// GetOrAddComponentsFromStringArray.
        /// </summary>
        public static Component GetOrAddComponent(this GameObject gameObject, System.Type type)
        {
            Component component = gameObject.GetComponent(type);
            if (component == null)
            {
                component = gameObject.AddComponent(type);
            }
            return component;
        }

        /// <summary>
        /// A null array yields an empty array. Each name is resolved with Type.GetType, so it must
        /// be namespace-qualified, and assembly-qualified for types outside this assembly and
        /// mscorlib. Names that do not resolve, or that resolve to non-Component types, are logged
        /// and skipped, so for {"A", "B"} where only A resolves to a Component the result has one
        /// element.
        /// </summary>
        public static Component[] GetOrAddComponentsFromStringArray(this GameObject gameObject, string[] typeNames)
        {
            var components = new System.Collections.Generic.List<Component>();
            if (typeNames == null)
            {
                return components.ToArray();
            }
            foreach (string typeName in typeNames)
            {
                System.Type type = System.Type.GetType(typeName);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogWarning("Unknown component type: " + typeName);
                    continue;
                }
                components.Add(gameObject.GetOrAddComponent(type));
            }
            return components.ToArray();
        }

        public static void SetLayerRecursively(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.SetLayerRecursively(layer);
            }
        }

        /// <summary>
        /// Each child's name is checked before its subtree is searched, and only then is the next
        /// child tried. If the parent has children A, which holds a grandchild X, and X, the
        /// grandchild under A is returned. The parent itself is never compared, and null means no
        /// match.
        /// </summary>
        public static Transform FindRecursively(this Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                if (child.name == name)
                {
                    return child;
                }
                Transform found = child.FindRecursively(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps the Transform search and returns null instead of throwing when no descendant
        /// matches.
        /// </summary>
        public static GameObject FindRecursively(this GameObject parent, string name)
        {
            Transform found = parent.transform.FindRecursively(name);
            return found != null ? found.gameObject : null;
        }

        /// <summary>
        /// Returns null for a null prefab. GameObject.Find only sees active objects with that name;
        /// a new instance is made only when none is found. Its name is reset to the prefab's so the
        /// "(Clone)" suffix is dropped and later calls find this instance.
        /// </summary>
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

            GameObject instance = Object.Instantiate(prefab);
            instance.name = prefab.name;
            return instance;
        }

        /// <summary>
        /// Places the new child at the parent's local origin.
        /// </summary>
        public static GameObject AddChild(this Transform parent, string name)
        {
            return parent.AddChild(name, Vector3.zero);
        }

        /// <summary>
        /// The local values are assigned after parenting, so they are relative to the parent
        /// whatever its own transform is: identity rotation and unit scale.
        /// </summary>
        public static GameObject AddChild(this Transform parent, string name, Vector3 localPosition)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent;
            child.transform.localPosition = localPosition;
            child.transform.localRotation = Quaternion.identity;
            child.transform.localScale = Vector3.one;
            return child;
        }

        /// <summary>
        /// Only root objects are destroyed, and their children go with them. FindObjectsOfType
        /// returns active objects only, so inactive roots are left in place.
        /// </summary>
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

        /// <summary>
        /// LayerMask.NameToLayer returns -1 for an unknown name, and that value is passed on
        /// unchanged.
        /// </summary>
        public static void SetLayerRecursively(this GameObject gameObject, string layerName)
        {
            gameObject.SetLayerRecursively(LayerMask.NameToLayer(layerName));
        }

        public static bool HasComponent<T>(this GameObject gameObject) where T : Component
        {
            return gameObject.GetComponent<T>() != null;
        }

        /// <summary>
        /// Destruction is deferred to the end of the frame, so the children stay in place while the
        /// loop enumerates them.
        /// </summary>
        public static void DestroyAllChildren(this GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform)
            {
                Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the transform is not a RectTransform.
        /// </summary>
        public static RectTransform AsRectTransform(this Transform transform)
        {
            return transform as RectTransform;
        }

        /// <summary>
        /// includeInactive is true, so this covers inactive descendants as well as this object's
        /// own renderer.
        /// </summary>
        public static void SetSortingLayerInChildren(this GameObject gameObject, string sortingLayerName)
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingLayerName = sortingLayerName;
            }
        }

        /// <summary>
        /// Renderers whose order lies in the inclusive range move to the single given order. With
        /// range 10 to 20 and order 5, orders 10, 15 and 20 become 5, while 9 and 21 are left as
        /// they are.
        /// </summary>
        public static void SetRenderersSortingOrderInRange(this GameObject gameObject, int sortingOrder, int minSortingOrder, int maxSortingOrder)
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                if (renderer.sortingOrder >= minSortingOrder && renderer.sortingOrder <= maxSortingOrder)
                {
                    renderer.sortingOrder = sortingOrder;
                }
            }
        }

        /// <summary>
        /// The default bounds select every renderer. With offset 100 and min 0, orders -1, 0 and 7
        /// become -1, 100 and 107.
        /// </summary>
        public static void OffsetRenderersSortingOrderInRange(this GameObject gameObject, int offset, int minSortingOrder = int.MinValue, int maxSortingOrder = int.MaxValue)
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                if (renderer.sortingOrder >= minSortingOrder && renderer.sortingOrder <= maxSortingOrder)
                {
                    renderer.sortingOrder += offset;
                }
            }
        }
    }
}
