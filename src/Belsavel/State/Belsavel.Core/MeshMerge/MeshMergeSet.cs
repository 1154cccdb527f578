using UnityEngine;
using System.Collections.Generic;

namespace Belsavel.Core.MeshMerge
{   
    /// <summary>
    /// Group of meshFilters that can be merged together, as well as the resulting merged mesh.
    /// </summary>
    public class MeshMergeSet
    {
        public Transform MergedHolder { get; private set; }
        public MeshFilter CombinedMeshFilter { get; private set; }
        
        public int TotalVertexCount { get; private set; }
        public int DeletedVertexCount { get; private set; } // combined mesh will get loaded with 0,0,0s as a result of some merging and deleting. Resulting weird mesh can cause issues

        private HashSet<MeshFilter> _meshFiltersStagedForMerge; // to be merged the next Merge call. Once merged, the staged set becomes empty again.

        public const int MAX_VERTS_PER_MERGE_SET = 65534; // vert limit before mesh needs to use Int32. Store below limit.

        /// <summary>
        /// Creates the holder under the manager's parent. CombinedMeshFilter comes from the prefab
        /// and is null if the prefab has no MeshFilter.
        /// </summary>
        public MeshMergeSet(Material material, int layer)
        {
            _meshFiltersStagedForMerge = new HashSet<MeshFilter>();

            MergedHolder = GameObject.Instantiate(MeshMergeManager.Instance.MergedHolderPrefab).transform;
            MergedHolder.parent = MeshMergeManager.Instance.MergedHoldersParent.transform;

            MeshRenderer renderer = MergedHolder.gameObject.GetOrAddComponent<MeshRenderer>();
            renderer.sharedMaterial = material;

            CombinedMeshFilter = MergedHolder.gameObject.GetComponent<MeshFilter>();

            MergedHolder.gameObject.SetLayerRecursively(layer);
        }

        /// <summary>
        /// Accepts a filter only if it is not already staged, has a mesh, and keeps the total below
        /// MAX_VERTS_PER_MERGE_SET. E.g. at 65000 vertices a 533-vertex mesh fits, but a 534-vertex
        /// mesh does not, since 65534 is not below 65534.
        /// </summary>
        public bool CanAddMeshFilter(MeshFilter meshFilter)
        {
            return !_meshFiltersStagedForMerge.Contains(meshFilter) &&
                   meshFilter.sharedMesh != null &&
                   TotalVertexCount + meshFilter.sharedMesh.vertexCount < MAX_VERTS_PER_MERGE_SET;
        }
        /// <summary>
        /// vertexOffset is the running vertex total before this mesh. Both outs are 0 when the
        /// filter is rejected, so a zero count means nothing was staged.
        /// </summary>
        public void AddMeshFilter(MeshFilter meshFilter, out int vertexOffset, out int vertexCount)
        {
            if (!CanAddMeshFilter(meshFilter))
            {
                vertexOffset = vertexCount = 0;
                return;
            }

            _meshFiltersStagedForMerge.Add(meshFilter);

            vertexOffset = TotalVertexCount;
            vertexCount = meshFilter.sharedMesh.vertexCount;

            // The total grows at staging time, before Merge runs, so later limit checks already
            // count staged meshes.
            TotalVertexCount += meshFilter.sharedMesh.vertexCount;
        }

        /// <summary>
        /// Hides the range and counts its vertices as deleted. They stay in the combined mesh as
        /// zeroed entries until RecreateFromMergedDatas drops them.
        /// </summary>
        public void UnmergeMergedMesh(MergedMeshData mergedData)
        {
            DisableMerge(mergedData);
            
            DeletedVertexCount += mergedData.VertexCount;
        }
        /// <summary>
        /// Collapses the range to the origin so it draws nothing, without removing vertices, so
        /// other ranges keep their offsets. Returns early if there is no filter or the range runs
        /// past the end of the mesh.
        /// </summary>
        public void DisableMerge(MergedMeshData mergedData)
        {
            if (CombinedMeshFilter == null)
                return;
                
            Mesh mesh = CombinedMeshFilter.sharedMesh;
            int vertexOffset = mergedData.VertexOffset;
            int vertexCount = mergedData.VertexCount;

            if (mesh.vertexCount < vertexOffset + vertexCount)
                return;

            // Mesh.vertices returns a copy, so the edit only takes effect when the array is
            // assigned back.
            Vector3[] verts = mesh.vertices;
            for (int i = 0; i < vertexCount; i++)
            {
                verts[vertexOffset + i] = Vector3.zero;
            }
            mesh.vertices = verts;
        }
        /// <summary>
        /// Restores a range by moving the filter's local vertices into world space, the same space
        /// CombineMeshes used. Skipped if the filter is gone or its vertex count no longer matches
        /// the range.
        /// </summary>
        public void ReenableMerge(MergedMeshData mergedData, MeshFilter meshFilter)
        {
            Mesh mesh = CombinedMeshFilter.sharedMesh;
            int vertexOffset = mergedData.VertexOffset;
            int vertexCount = mergedData.VertexCount;

            if (meshFilter == null || vertexCount != meshFilter.sharedMesh.vertexCount || mesh.vertexCount < vertexOffset + vertexCount)
                return;

            Vector3[] verts = mesh.vertices;
            Matrix4x4 localToWorldMat = meshFilter.gameObject.transform.localToWorldMatrix;
            Vector3[] localVerts = meshFilter.sharedMesh.vertices;

            for (int i = 0; i < meshFilter.sharedMesh.vertexCount; i++)
            {
                verts[vertexOffset + i] = localToWorldMat.MultiplyPoint3x4(localVerts[i]);
            }

            mesh.vertices = verts;
        }


        /// <summary>
        /// Rebuilds the combined mesh from the current combined mesh plus every staged filter, then
        /// destroys the old mesh.
        /// </summary>
        public void Merge()
        {
            // No new meshFilters to merge.
            if (_meshFiltersStagedForMerge.Count == 0)
                return;

            List<MeshFilter> allFiltersToCombine = new List<MeshFilter>();
            // Include existing one into the set of meshes to be combined if it is valid.
            // Othwerwise, the existing mesh would be discarded.
            if (CombinedMeshFilter != null &&
                CombinedMeshFilter.sharedMesh != null)
                allFiltersToCombine.Add(CombinedMeshFilter);
            // combine any new meshes staged for merge.
            foreach (MeshFilter meshFilter in _meshFiltersStagedForMerge)
                allFiltersToCombine.Add(meshFilter);

            CombineInstance[] combine = new CombineInstance[allFiltersToCombine.Count];
            for (int i = 0; i < allFiltersToCombine.Count; i++)
            {
                combine[i].mesh = allFiltersToCombine[i].sharedMesh;
                combine[i].transform = allFiltersToCombine[i].gameObject.transform.localToWorldMatrix;
            }
            // Kept aside so it is destroyed only after CombineMeshes, because it can still be a
            // source in the combine array.
            Mesh previousMesh = CombinedMeshFilter.sharedMesh;
            CombinedMeshFilter.mesh = new Mesh();
            CombinedMeshFilter.sharedMesh.CombineMeshes(combine);
            if (previousMesh != null)
                Object.Destroy(previousMesh);

            // Need to re-calculate bounds since our combined mesh may change
            // Sine SpriteRenderer uses this value, need to make sure this is recalculated. Data needed for static batching are also calculated in this function too.
            CombinedMeshFilter.sharedMesh.RecalculateBounds();

            // With the set cleared, a later call with nothing staged returns at the top.
            _meshFiltersStagedForMerge.Clear();
        }

        /// <summary>
        /// Rebuilds from the surviving source filters only, dropping zeroed ranges, and reassigns
        /// offsets in dictionary order. E.g. meshes of 100, 40 and 60 vertices get offsets 0, 100
        /// and 140. Does nothing when no combined mesh exists.
        /// </summary>
        public void RecreateFromMergedDatas(Dictionary<MeshFilter, MergedMeshData> mergedMeshDatas)
        {
            if (CombinedMeshFilter != null &&
                CombinedMeshFilter.sharedMesh != null)
            {
                CombineInstance[] combine = new CombineInstance[mergedMeshDatas.Count];

                int vertexOffsetCounter = 0;
                int i = 0;
                foreach (KeyValuePair<MeshFilter, MergedMeshData> kv in mergedMeshDatas)
                {
                    MeshFilter meshFilter = kv.Key;
                    MergedMeshData mergedMeshData = kv.Value;

                    combine[i].mesh = meshFilter.sharedMesh;
                    combine[i].transform = meshFilter.gameObject.transform.localToWorldMatrix;

                    mergedMeshData.UpdateVertexOffset(vertexOffsetCounter);
                    vertexOffsetCounter += meshFilter.sharedMesh.vertexCount;
                    
                    i++;
                }

                // E.g. 500 counted with 120 deleted leaves 380.
                TotalVertexCount -= DeletedVertexCount;  // not accounting for weird vertexes at the end 
                DeletedVertexCount = 0;                  // have to wait for recreation of meshdata obj

                Mesh previousMesh = CombinedMeshFilter.sharedMesh;
                CombinedMeshFilter.mesh = new Mesh();
                CombinedMeshFilter.sharedMesh.CombineMeshes(combine);
                Object.Destroy(previousMesh);

                // Bounds must follow the new vertex set, as in Merge.
                CombinedMeshFilter.sharedMesh.RecalculateBounds();                
            }
        }
    }
}
