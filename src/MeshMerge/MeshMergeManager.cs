using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Belsavel.Core.MeshMerge
{
    /// <summary>
    /// Singleton that collects merge requests, owns the merge groups by key, and tracks each
    /// component as pending or merged.
    /// </summary>
    public class MeshMergeManager : Singleton<MeshMergeManager>
    {
        //
        // Fields
        //

        [SerializeField]
        private Vector3 _maxBoundsForMergeGroup;
        [SerializeField]
        private GameObject _mergeHolderPrefab;
        [SerializeField]
        private Transform _mergedHoldersParent;

        // MergeGroups are grouped by Material, Layer and the block of the position.
        private Dictionary<string, MeshMergeGroup> _mergeGroups = new Dictionary<string, MeshMergeGroup>();
        
        // MeshMergeComponents that need to be merged on the next DelayedMerge.
        private HashSet<MeshMergeComponent> _pendingDelayedMerge = new HashSet<MeshMergeComponent>();
        
        // MeshMergeComponents that have been merged, stored in a templated Dictionary that tracks the MeshMergeComponent with its
        // MergedMeshData so we know every vertex offset it uses and the vertex count it contains. This Dictionary is used primarily for
        // destroying/removing a GameObject, thus removing the MeshMergeComponent as well and removing its geometry from its MeshMergedSet.
        private Dictionary<MeshMergeComponent, MergedMeshData> _merged = new Dictionary<MeshMergeComponent, MergedMeshData>();

        // Minimum time between merges. Merges occur typically from users placing buildings.
        // If the user is merging continuously, we do not want to do the merge every time they do since they might be placing buildings
        // quickly, and it's fine to wait to merge those pieces together.
        [SerializeField]
        private float MIN_TIME_BETWEEN_MERGES = 3.0f;

        // A percentage metric used to decide if we should regenerate a MergedSet. Do it when the count of deleted vertices in a MeshMergeSet
        // is greater than the total count of vertices multiplied by this percentage.
        [SerializeField]
        private float MAX_PERCENTAGE_DELETED_COUNT_PER_MERGESET = 0.40f;

        // A way of skipping checking if we should remake a MeshMergeSet, so it isn't done every frame.
        private int NUMBER_OF_FRAMES_TO_SKIP_BETWEEN_DELETION_CHECK = 60;

        //
        // Properties
        //        
        public static bool IsApplicationQuitting { get; private set; }
        /// <summary>
        /// Only x and z size the blocks used in the group key, and both must be non-zero. y is not
        /// used.
        /// </summary>
        public Vector3 MaxBoundsForMergeGroup { get { return _maxBoundsForMergeGroup; } }
        public GameObject MergedHolderPrefab { get { return _mergeHolderPrefab; } }
        public Transform MergedHoldersParent { get { return _mergedHoldersParent; } }

        //
        // MonoBehaviours
        //
        private void OnApplicationQuit()
        {
            // Set once and never cleared in this class. MeshMergeComponent reads it to stop
            // calling the manager during shutdown.
            IsApplicationQuitting = true;
        }

        // The Singleton base class doesn't stop the coroutine; so stop it when this object is being destroyed.
        protected override void OnDestroy()
        {
            StopAllCoroutines();
            base.OnDestroy();
        }

        private void Update()
        {
            // Skip our iteration so we're not checking every frame.
            if (Time.frameCount % NUMBER_OF_FRAMES_TO_SKIP_BETWEEN_DELETION_CHECK != 0)
            {
                return;
            }
            // With the default of 60, this runs on frames 0, 60, 120 and so on, about once a
            // second at 60 fps. Remaking a set must not add or remove groups while this enumerator
            // is live.
            Dictionary<string, MeshMergeGroup>.Enumerator meshMergeGroupsEnumerator = _mergeGroups.GetEnumerator();
            while (meshMergeGroupsEnumerator.MoveNext())
            {
                MeshMergeGroup mergeGroup = meshMergeGroupsEnumerator.Current.Value;

                // We should remake a MergedSet if there are too many vertices deleted.
                for (int mergeSetIndex = 0; mergeSetIndex < mergeGroup.MergeSets.Count; ++mergeSetIndex)
                {
                    MeshMergeSet mergeSet = mergeGroup.MergeSets[mergeSetIndex];
                    // Sets smaller than this are never remade, however many vertices were deleted.
                    const float MIN_VALID_NUM_OF_VERTICES = 13106.8f;
                    // Example: a set with TotalVertexCount 20000 at 0.40 is remade once
                    // DeletedVertexCount reaches 8000. A set of 10000 is skipped even if fully
                    // deleted.
                    if (mergeSet.DeletedVertexCount >= (mergeSet.TotalVertexCount * MAX_PERCENTAGE_DELETED_COUNT_PER_MERGESET)
                        && mergeSet.TotalVertexCount >= MIN_VALID_NUM_OF_VERTICES)
                    {
                        RemakeMergeSetInMergeGroup(mergeGroup, mergeSetIndex);
                    }
                }
            }
        }

        //
        // MeshMergeManager
        //
        public void Register(MeshMergeComponent meshMergeComponent)
        {
            // Duplicates are ignored and don't restart the timer. Each new component restarts the
            // delay, so registering at 0 s and 2 s merges at 5 s. DelayedMerge is the only
            // coroutine started here, so StopAllCoroutines cancels just that.
            if (!_pendingDelayedMerge.Contains(meshMergeComponent))
            {
                _pendingDelayedMerge.Add(meshMergeComponent);
                StopAllCoroutines();
                StartCoroutine(DelayedMerge(MIN_TIME_BETWEEN_MERGES));
            }
        }

        public void Unregister(MeshMergeComponent meshMergeComponent)
        {
            // A pending component has no geometry in any set yet, so removing it from the set is
            // all that is needed.
            if (_pendingDelayedMerge.Contains(meshMergeComponent))
            {
                // We should remove this linking to MeshMergeComponent, so if someone tries to merge it back, it won't believe it's already still merged.
                _pendingDelayedMerge.Remove(meshMergeComponent);
            }
            else if (_merged.ContainsKey(meshMergeComponent))
            {
                MeshRenderer meshRenderer = meshMergeComponent.OriginalMeshRenderer;
                MergedMeshData mergedData = _merged[meshMergeComponent];
                // If no group has the key, the entry is still removed but the renderer is left as
                // it is.
                MeshMergeGroup mergedGroup = GetGroupForGroupKey(mergedData.MergeGroupKey);
                if (mergedGroup != null)
                {
                    mergedGroup.UnmergeMergedMesh(mergedData);
                    if (meshRenderer != null)
                    {
                        meshRenderer.enabled = true;
                    }
                }
                // We should remove this linking to MeshMergeComponent, so if someone tries to merge it back, it won't believe it's already still merged.
                _merged.Remove(meshMergeComponent);
            }
        }
        
        public bool IsMerged(MeshMergeComponent meshMergeComponent)
        {
            if (_merged.ContainsKey(meshMergeComponent))
            {
                MergedMeshData mergedData = _merged[meshMergeComponent];
                MeshMergeGroup mergedGroup = GetGroupForGroupKey(mergedData.MergeGroupKey);
                if (mergedGroup != null)
                {
                    // This Merge Component has been merged into a Merge Mesh.
                    return true;
                }
            }
            return false;
        }

        public void DisableMerge(MeshMergeComponent meshMergeComponent)
        {
            // Remove the Merge Component from our pending merge set, so it won't be merged.
            if (_pendingDelayedMerge.Contains(meshMergeComponent))
            {
                // A component disabled while pending is not in _merged, so a later ReenableMerge
                // sends it through Register again.
                _pendingDelayedMerge.Remove(meshMergeComponent);
            }
            // Disable the merged geometry otherwise we would have two copies of the geometry on screen.
            else if (_merged.ContainsKey(meshMergeComponent))
            {
                MeshRenderer meshRenderer = meshMergeComponent.OriginalMeshRenderer;
                MergedMeshData mergedData = _merged[meshMergeComponent];
                // The entry stays in _merged so ReenableMerge can restore the same slot instead of
                // merging again.
                MeshMergeGroup mergedGroup = GetGroupForGroupKey(mergedData.MergeGroupKey);
                if (mergedGroup != null)
                {
                    // To disable merge, we need to disable rendering in the MergedMesh of the geometry from this GameObject.
                    mergedGroup.DisableMerge(mergedData);
                    if (meshRenderer != null)
                    {
                        // We disabled merging the geometry associated with this GameObject so the original MeshRenderer has to render it again.
                        meshRenderer.enabled = true;                        
                    }
                }
            }
        }

        public void ReenableMerge(MeshMergeComponent meshMergeComponent)
        {
            // If this component is pending a Merge Operation, no need to reenable merge since that operation can just merge this mesh.
            // It will not exist in _merged since it hasn't been merged yet by DelayedMerge. 
            if (_pendingDelayedMerge.Contains(meshMergeComponent))
            {
                return;
            }

            if (_merged.ContainsKey(meshMergeComponent))
            {
                MeshRenderer meshRenderer = meshMergeComponent.OriginalMeshRenderer;
                MergedMeshData mergedData = _merged[meshMergeComponent];
                MeshMergeGroup mergedGroup = GetGroupForGroupKey(mergedData.MergeGroupKey);
                // Without a renderer nothing is restored, and the merged slot stays disabled.
                if (mergedGroup != null && meshRenderer != null)
                {
                    mergedGroup.ReenableMerge(mergedData, meshRenderer.gameObject.GetComponent<MeshFilter>());
                    meshRenderer.enabled = false;
                }
            }
            else
            {
                // The component is neither pending nor merged, for example it was disabled while
                // pending, so it is queued for the next delayed merge.
                Register(meshMergeComponent);
            }            
        }

        //
        // Helper methods (for use internally in this class and debugging)
        //
        private string GetGroupKeyForMaterialAndPosition(Material material, Vector3 position, int layer)
        {
            Vector3 maxBoundsForMergeGroup = MeshMergeManager.Instance.MaxBoundsForMergeGroup;

            // The idea here is to prevent merging materials together from grids too far apart, so the key holds the block of the position
            // on a grid of MaxBoundsForMergeGroup sized cells.
            string materialName = material.shader.name;
            // Only the shader name, main texture name and layer name separate materials. Materials
            // that differ only in other properties share a group, which keeps the material it was
            // created with.
            if (material.mainTexture != null)
            {
                materialName += material.mainTexture.name;
            }

            // If we have two GameObjects that have the same material but are on different layers, we need to split the mesh so it uses a different
            // MergeGroup. If not, one GameObject would try to show on a different layer than the other.
            materialName += LayerMask.LayerToName(layer);

            string key = materialName;
            // Example with MaxBoundsForMergeGroup.x of 10: x 25.7 truncates to 25, 25 / 10 = 2.5,
            // ceiling 3. x 30.2 gives 3.0, so both land in block 3. Key shape: names + ":" +
            // blockX + "," + blockZ.
            key += ":" + Mathf.Ceil((int)position.x / maxBoundsForMergeGroup.x) + "," + Mathf.Ceil((int)position.z / maxBoundsForMergeGroup.z);
            return key;
        }

        /// <summary>
        /// create is true only from DelayedMerge; every other lookup goes by the stored group key.
        /// </summary>
        private MeshMergeGroup GetGroupForMeshRenderer(MeshRenderer meshRenderer, bool create = false)
        {
            // If we don't have a sharedMaterial, this GameObject should not be merged, so there's no MeshMergeGroup to return.
            if (meshRenderer.sharedMaterial == null)
            {
                return null;
            }

            // Try to get the group based on the material and the block grid position.
            string groupKey = GetGroupKeyForMaterialAndPosition(meshRenderer.sharedMaterial, meshRenderer.transform.position, meshRenderer.gameObject.layer);
            // The key comes from the position at merge time and is stored in MergedMeshData, so
            // moving the object later doesn't change its group.
            if (_mergeGroups.ContainsKey(groupKey))
            {
                return _mergeGroups[groupKey];
            }
            else if (create)
            {
                // Our group doesn't exist but the caller wants us to create the MeshMergeGroup.
                MeshMergeGroup newGroup = new MeshMergeGroup(meshRenderer.sharedMaterial, groupKey, meshRenderer.gameObject.layer);
                _mergeGroups[groupKey] = newGroup;
                return newGroup;
            }
            return null;
        }

        private MeshMergeGroup GetGroupForGroupKey(string groupKey)
        {
            MeshMergeGroup group = null;
            _mergeGroups.TryGetValue(groupKey, out group);
            return group;
        }

        // Merging is delayed so that users who quickly place or delete buildings don't trigger a merge every time.
        private IEnumerator DelayedMerge(float delaySeconds)
        {
            // After this yield the loop runs within one frame. The loop must not change
            // _pendingDelayedMerge, or the HashSet enumerator throws.
            yield return new WaitForSeconds(delaySeconds);

            HashSet<MeshMergeComponent>.Enumerator enumerator = _pendingDelayedMerge.GetEnumerator();
            while (enumerator.MoveNext())
            {
                MeshMergeComponent meshMergeComponent = enumerator.Current;
                MeshRenderer meshRenderer = meshMergeComponent.OriginalMeshRenderer;

                MeshFilter meshFilter = meshMergeComponent.OriginalMeshFilter;
                if (meshFilter == null)
                {
                    // Without a MeshFilter there is no geometry to merge.
                    continue;
                }

                // Components with no shared material, or refused by every set, keep their renderer
                // on. The Clear below means they are not retried until registered again.
                MeshMergeGroup mergeGroup = GetGroupForMeshRenderer(meshRenderer, true);
                if (mergeGroup != null)
                {
                    MergedMeshData mergedData = null;
                    if (mergeGroup.AddMeshFilter(meshFilter, out mergedData) && mergedData != null)
                    {
                        _merged[meshMergeComponent] = mergedData;
                        // Turn off rendering since we've merged it.
                        meshRenderer.enabled = false;
                    }
                }
            }

            // Rebuild the merged meshes of every group.
            Dictionary<string, MeshMergeGroup>.Enumerator enumeratorMergeGroups = _mergeGroups.GetEnumerator();
            while (enumeratorMergeGroups.MoveNext())
            {
                // Every group is rebuilt, including groups that received nothing new.
                MeshMergeGroup meshMergeGroup = enumeratorMergeGroups.Current.Value;
                meshMergeGroup.Merge();
            }

            // Clear out our set so other components can be merged.
            _pendingDelayedMerge.Clear();
        }

        /// <summary>
        /// Collects every merged entry in this set by MeshFilter. The MergedMeshData values are the
        /// same instances held in _merged, so changes made to them during the rebuild show there
        /// too.
        /// </summary>
        private void RemakeMergeSetInMergeGroup(MeshMergeGroup mergeGroup, int mergeSetIndex)
        {
            // Map out all the MeshFilters in our MergedMeshSet to their MergedMeshData so we can recreate the MergedMeshSet and update their vertex offsets
            // properly using the new MergedMeshSet and their MergedMeshData.
            Dictionary<MeshFilter, MergedMeshData> meshFilterToMergedMeshData = new Dictionary<MeshFilter, MergedMeshData>();
            Dictionary<MeshMergeComponent, MergedMeshData>.Enumerator mergedEnumerator = _merged.GetEnumerator();
            while (mergedEnumerator.MoveNext())
            {
                // The Key for Merged is the MeshMergeComponent, while the Value is the MergedMeshData that links it to its place in the MergedMeshSet.
                MeshMergeComponent mergeComponent = mergedEnumerator.Current.Key;
                MergedMeshData mergedData = mergedEnumerator.Current.Value;
                if (mergedData.MergeGroupKey == mergeGroup.GroupKey
                    && mergedData.MergeSetIndex == mergeSetIndex)
                {
                    MeshFilter meshFilter = mergeComponent.OriginalMeshFilter;
                    // Add throws ArgumentException if two merged components share one MeshFilter.
                    meshFilterToMergedMeshData.Add(meshFilter, mergedData);
                }                
            }

            // Regenerate the MergedMeshSet.
            MeshMergeSet mergeSet = mergeGroup.MergeSets[mergeSetIndex];
            mergeSet.RecreateFromMergedDatas(meshFilterToMergedMeshData);
        }
    }
}
