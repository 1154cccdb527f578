/*
 * Announces its GameObject to the mesh baker once the MeshBakerManager is ready. If the manager is
 * already ready in Awake, it raises NPCSpawned immediately; otherwise it waits for
 * MeshBakerManagerReady.
 */
using UnityEngine;
using System;

namespace Belsavel.Core
{
	public class AddToMeshBaker : MonoBehaviour 
	{
        bool listeningForSpawnpoint = false;
        /// <summary>
        /// Starts with an empty delegate, so raising it needs no null check when nobody listens.
        /// </summary>
        public static event Action<GameObject> NPCSpawned = delegate {};

		// Use this for initialization
		void Awake () 
		{
            if (MeshBakerManager.MeshBakerManagerIsReady)
            {
                NPCSpawned(gameObject);
            }
            else
            {
                MeshBakerManager.MeshBakerManagerReady += HandleSpawnPointReady;
                listeningForSpawnpoint = true;
            }		
		}

        protected virtual void OnDestroy()
        {
            if (listeningForSpawnpoint)
            {
                MeshBakerManager.MeshBakerManagerReady -= HandleSpawnPointReady;
                listeningForSpawnpoint = false;
            }
        }

        /// <summary>
        /// The subscription stays after this call, so each later ready signal announces the object
        /// again until it is destroyed.
        /// </summary>
        void HandleSpawnPointReady(GameObject obj)
        {
            NPCSpawned(gameObject);
        }
    }
}
