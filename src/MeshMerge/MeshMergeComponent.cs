using Belsavel.CellBoard;

using UnityEngine;

namespace Belsavel.Core.MeshMerge
{
    // MeshMergeComponent
    //
    // An individual piece of an object's geometry to be managed in a mesh merge group.
    public class MeshMergeComponent : MonoBehaviour
    {
        // MeshRenderer
        //
        // Reference to the object's MeshRenderer component.
        public MeshRenderer OriginalMeshRenderer { get; private set; }

        // MeshFilter
        //
        // Reference to the object's MeshFilter component.
        public MeshFilter OriginalMeshFilter { get; private set; }

        // IsRegisteredForMerge
        // 
        // Indicator if this component has registered itself with the MeshMergeManager.
        public bool IsRegisteredForMerge { get; private set; }

        //
        // MonoBehaviour
        //

        // Awake
        //
        // Setup any references.
        private void Awake()
        {
            // Either may be null if the GameObject lacks that component. The manager skips
            // components that have no MeshFilter.
            OriginalMeshRenderer = gameObject.GetComponent<MeshRenderer>();
            OriginalMeshFilter = gameObject.GetComponent<MeshFilter>();
        }

        // OnEnable
        //
        // Register with the MeshMergeManager for merging, or reenable merge if previously merged.
        private void OnEnable()
        {
            // IsRegisteredForMerge stays true once set, so every later enable goes through
            // ReenableMerge instead of registering again.
            if (!IsRegisteredForMerge)
            {
                MeshMergeManager.Instance.Register(this);
                IsRegisteredForMerge = true;
            }
            else
            {
                MeshMergeManager.Instance.ReenableMerge(this);
            }
        }

        // OnDisable
        //
        // If registered for merge, disable the merge.
        private void OnDisable()
        {
            // OnDisable also runs during shutdown. DisableMerge checks IsApplicationQuitting so
            // the manager is not called then.
            DisableMerge();
        }

        // OnDestroy
        //
        // Unregister this component from MeshMergeManager upon destruction.
        private void OnDestroy()
        {
            if (IsRegisteredForMerge)
            {
                // Drops the pending entry, or removes the merged geometry from its set and shows
                // the original renderer again.
                MeshMergeManager.Instance.Unregister(this);
            }
        }

        //
        // MeshMergeComponent
        //

        // IsMerged
        //
        // Pass-through call to check if this component has been merged.
        public bool IsMerged()
        {
            // True only while the manager holds merge data whose group still exists.
            return MeshMergeManager.Instance.IsMerged(this);
        }

        // DisableMerge
        //
        // Pass-through call to disable merge for this component.
        public void DisableMerge()
        {
            if (IsRegisteredForMerge && !MeshMergeManager.IsApplicationQuitting)
            {
                MeshMergeManager.Instance.DisableMerge(this);
            }
        }

        // ReenableMerge
        //
        // Pass-through call to reenable merging for this component.
        public void ReenableMerge()
        {
            if (IsRegisteredForMerge)
            {
                MeshMergeManager.Instance.ReenableMerge(this);
            }
        }
    }
}
