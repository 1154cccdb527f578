/*
 * Keeps one combined skinned mesh in step with the NPCs in the scene. Awake empties the baker and
 * the bounds list, subscribes to spawn, despawn, destruction and game context events, and sets the
 * static ready flag. Start then raises MeshBakerManagerReady for objects that were waiting. Spawns
 * add an NPC's skinned mesh object to the baker, while despawns and destruction remove it, and
 * each change reapplies the mesh and raises MeshUpdated. A game context update containing "Board"
 * empties the baker and the bounds list without calling Apply or raising MeshUpdated.
 */
using Belsavel.CellBoard.NPCs;
using Belsavel.Core.GameContext;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Belsavel.Core
{
    public class MeshBakerManager : Singleton<MeshBakerManager>
    {
        public static bool MeshBakerManagerIsReady = false;
        public static event Action<GameObject> MeshBakerManagerReady = delegate {};
        public static event Action MeshUpdated = delegate { };

        public MB3_MeshBaker meshbaker;
        public MB2_UpdateSkinnedMeshBoundsFromBounds boundsScript;

        new void Awake()
        {
            meshbaker.ClearMesh();
            boundsScript.objects = new List<GameObject>();

            AddToMeshBaker.NPCSpawned += HandleNPCSpawned;
            NPC.NPCDeSpawned += HandleNPCDeSpawned;
            NPC.GameObjectDestroyedEvent += HandleGameObjectDestroyed;
            // Set in Awake rather than Start, so an AddToMeshBaker that wakes between this Awake
            // and Start announces itself directly instead of waiting for the ready event.
            MeshBakerManagerIsReady = true;
            GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
        }

        void Start()
        {
            MeshBakerManagerReady(gameObject);
        }

        protected override void OnDestroy()
        {
            MeshBakerManagerIsReady = false;
            AddToMeshBaker.NPCSpawned -= HandleNPCSpawned;
            NPC.NPCDeSpawned -= HandleNPCDeSpawned;
            NPC.GameObjectDestroyedEvent -= HandleGameObjectDestroyed;
            GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
            base.OnDestroy();
        }

        void HandleNPCSpawned(GameObject obj)
        {
            // The spawned object must have a SkinnedMeshRenderer in its children; the first one
            // found is the one baked.
            AddBake(obj.GetComponentInChildren<SkinnedMeshRenderer>().gameObject);
        }

        void HandleNPCDeSpawned(GameObject obj)
        {
            RemoveBakeForObject(obj);
        }

        void HandleGameObjectDestroyed(NPC sender)
        {
            RemoveBakeForObject(sender.gameObject);
        }

        void RemoveBakeForObject(GameObject obj)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = obj.GetComponentInChildren<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer == null)
            {
                return;
            }
            RemoveBake(skinnedMeshRenderer.gameObject);
        }

        public void AddBake(GameObject meshRendererObject)
        {
            // Nothing stops the same object from being added twice, in which case the bounds list
            // holds it twice.
            boundsScript.objects.Add(meshRendererObject);

            meshbaker.AddDeleteGameObjects(new GameObject[] { meshRendererObject }, null, true);
            UpdateMesh();
        }

        public void RemoveBake(GameObject meshRendererObject)
        {
            // The bounds list doubles as the record of baked objects, so removing an object that
            // isn't in it does nothing. When both the despawn and the destroyed event arrive for
            // an NPC baked once, only the first removes it.
            if (boundsScript.objects.Remove(meshRendererObject))
            {
                meshbaker.AddDeleteGameObjects(null, new GameObject[] { meshRendererObject }, true);
                UpdateMesh();
            }
        }

        void UpdateMesh()
        {
            meshbaker.Apply();
            MeshUpdated();
        }

        void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
        {
            if (updatedKeys.ContainsKey("Board"))
            {
                meshbaker.ClearMesh();
                boundsScript.objects.Clear();
            }
        }

    }
}
