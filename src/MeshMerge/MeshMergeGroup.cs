/*
 * Collects meshes that share one material and layer into an ordered list of MeshMergeSets,
 * starting with one set. AddMeshFilter puts a mesh into the first set that accepts it, or appends
 * a new set, and returns a MergedMeshData holding the set's position in the list and the mesh's
 * vertex range. Unmerge, disable and reenable use that stored position to reach the same set
 * again. Sets are only appended here, so stored positions stay valid.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Belsavel.Core.MeshMerge
{
    public class MeshMergeGroup
    {
        private List<MeshMergeSet> _mergeSets;

        //
        // MeshMergeGroup
        //

        public MeshMergeGroup(Material material, string groupKey, int groupLayer)
        {
            GroupMaterial = material;
            GroupKey = groupKey;
            GroupLayer = groupLayer;
            _mergeSets = new List<MeshMergeSet>();

            // Every group should should always have one merge set since we can't possibly start off with a Merge Group without any MeshMergeSets.
            CreateNewMeshMergeSet();
        }

        /// <summary>
        /// Returns the live list itself, which MeshMergeManager indexes to check and rebuild
        /// individual sets.
        /// </summary>
        public List<MeshMergeSet> MergeSets
        {
            get
            {
                return _mergeSets;
            }
        }

        public Material GroupMaterial { get; private set; }
        public string GroupKey { get; private set; }
        public int GroupLayer { get; private set; }
        
        public bool AddMeshFilter(MeshFilter meshFilter, out MergedMeshData mergedData)
        {
            // Declared outside the loop so that, after a break, it holds the index of the
            // accepting set. Otherwise it ends equal to Count.
            int mergeSetIndex = 0;
            MeshMergeSet mergeSet;
            for (mergeSetIndex = 0; mergeSetIndex < _mergeSets.Count; mergeSetIndex++)
            {
                mergeSet = _mergeSets[mergeSetIndex];
                if (mergeSet.CanAddMeshFilter(meshFilter))
                {
                    break;
                }
            }

            // If none of the MeshMergeSets can take the MeshFilter, create a new one to add it to.
            if (mergeSetIndex >= _mergeSets.Count)
            {
                // Example: if two sets both refuse the mesh, the loop ends at 2, and the new set
                // is appended at index 2, which the next line then picks up.
                CreateNewMeshMergeSet();
            }

            MeshMergeSet activeMergeSet = _mergeSets[mergeSetIndex];
            int meshFilterVertexOffset;
            int meshFilterVertexCount;
            if (activeMergeSet.CanAddMeshFilter(meshFilter))
            {
                activeMergeSet.AddMeshFilter(meshFilter, out meshFilterVertexOffset, out meshFilterVertexCount);
                mergedData = new MergedMeshData(this.GroupKey, mergeSetIndex, meshFilterVertexOffset, meshFilterVertexCount);
                return true;
            }

            // Reached when the chosen set refuses the mesh, even if it was just created. A set
            // created for the mesh is kept in the list.
            mergedData = null;
            return false;
        }

        public void UnmergeMergedMesh(MergedMeshData mergedData)
        {
            // MergeSetIndex must be a valid position in _mergeSets, because the List indexer
            // throws for an out-of-range index.
            MeshMergeSet mergeSet = _mergeSets[mergedData.MergeSetIndex];
            if (mergeSet != null)
            {
                mergeSet.UnmergeMergedMesh(mergedData);
            }
        }

        public void DisableMerge(MergedMeshData mergedData)
        {
            MeshMergeSet mergeSet = _mergeSets[mergedData.MergeSetIndex];
            if (mergeSet != null)
            {
                mergeSet.DisableMerge(mergedData);
            }
        }

        public void ReenableMerge(MergedMeshData mergedData, MeshFilter meshFilter)
        {
             MeshMergeSet mergeSet = _mergeSets[mergedData.MergeSetIndex];
             if (mergeSet != null)
             {
                 mergeSet.ReenableMerge(mergedData, meshFilter);
             }
        }

        public void Merge()
        {
            for (int i = 0; i < _mergeSets.Count; i++)
            {
                MeshMergeSet mergeSet = _mergeSets[i];
                mergeSet.Merge();
            }
        }

        //
        // Helper methods
        //

        private MeshMergeSet CreateNewMeshMergeSet()
        {
            MeshMergeSet newMergeSet = new MeshMergeSet(GroupMaterial, GroupLayer);
            _mergeSets.Add(newMergeSet);

            return newMergeSet;
        }
    }
}
