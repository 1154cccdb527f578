/*
 * Brings a prefab-defined set of objects into the scene, initializes them, then reports
 * completion. The static entry loads a manager prefab by name from Resources, obtains it through
 * FindOrInstantiate and makes sure it has this component. The manager then obtains each listed
 * object and collects every IInitializable in their hierarchies. It initializes them for either
 * the logged-in or the pre-login state and waits in a coroutine until they are ready. It then runs
 * the callback and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Belsavel.Core.GameContext;

namespace Belsavel.Core.Initialization
{

    public class InitializableObjectManager : MonoBehaviour
    {

        [SerializeField]
        private GameObject[] _objects = null;
        /// <summary>
        /// Starts as an empty action, so completion can run it when no callback was given.
        /// </summary>
        System.Action _completeCallback = () => {};

        public static void InstantiateAndInitializeObjects(string managerPrefabName, bool didLogin, Transform parent = null, System.Action callback = null)
        {
            var managerObject = ((GameObject)Resources.Load(managerPrefabName)).FindOrInstantiate();
            if (managerObject != null)
            {
                var manager = managerObject.GetOrAddComponent<InitializableObjectManager>();
                manager.InstantiateAndInitializeObjects(parent, didLogin, callback);
            }
        }

        void InstantiateAndInitializeObjects(Transform parent, bool didLogin, System.Action callback = null)
        {
            if (callback != null)
            {
                _completeCallback = callback;
            }
            List<IInitializable> initializables = new List<IInitializable>();
            foreach (GameObject gameObject in _objects)
            {
                GameObject instance = gameObject.FindOrInstantiate();
                // Renamed to the source prefab's name and placed under the given parent; a null
                // parent puts it at the scene root.
                instance.name = gameObject.name;
                instance.transform.parent = parent;
                initializables.AddRange(instance.GetComponentsInChildren<IInitializable>());
            }

            // All objects are obtained and collected before any initialization call runs.
            foreach (IInitializable initializable in initializables)
            {
                if (didLogin)
                {
                    initializable.Initialize();
                }
                else
                {
                    initializable.InitializeBeforeLogin();
                }
            }

            StartCoroutine(WaitForInitialization(initializables));
        }

        IEnumerator WaitForInitialization(List<IInitializable> initializables)
        {
            yield return StartCoroutine(new WaitForInitialization(initializables));
            _completeCallback();
            // Destroys the manager's own GameObject; the initialized objects stay.
            Destroy(gameObject);
        }
    }

}
