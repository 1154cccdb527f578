using UnityEngine;

namespace Belsavel.Core.MeshMerge
{
    public class MergedMeshData
    {
        public MergedMeshData(string mergeGroupKey, int mergeSetIndex, int vertexOffset, int vertexCount)
        {
            MergeGroupKey = mergeGroupKey;
            MergeSetIndex = mergeSetIndex;
            VertexOffset = vertexOffset;
            VertexCount = vertexCount;
        }

        // MergeGroup that this Mesh belongs to.
        public string MergeGroupKey { get; private set; }

        // MergeSet that this Mesh belongs to.
        public int MergeSetIndex { get; private set; }

        // Offset from the beginning of the Vertex Array in MergeSet.
        public int VertexOffset { get; private set; }

        // Current Vertex Count of the Mesh.
        public int VertexCount { get; private set; }

        /// <summary>
        /// Only the offset can change after construction. Offset 120 with VertexCount 24 covers
        /// vertices 120 to 143 of its set.
        /// </summary>
        public void UpdateVertexOffset(int vertexOffset)
        {
            VertexOffset = vertexOffset;
        }
    }
}
