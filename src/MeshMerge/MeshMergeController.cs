using System.Collections.Generic;

using Belsavel.CellBoard;

using UnityEngine;

namespace Belsavel.Core.MeshMerge
{
    // The Belsavel.Core.MeshMerge package merges meshes that share the same material into combined meshes, which reduces the number
    // of draw calls for objects in the user's city that use the same material. Meshes are grouped by material, layer and position
    // block, so one huge merged mesh doesn't hurt culling.
    //
    // MeshMergeController sits on a Belsavel.CellBoard.Cell GameObject. Once the Cell's item has loaded, it attaches a MeshMergeComponent
    // to every MeshRenderer of the loaded item, and it can register, unregister, disable or reenable merging for all of them at once.
    public class MeshMergeController : MonoBehaviour
    {
        private CellItem _cellItemReference;
        private bool _hasDisabledMerge;
        private List<MeshMergeComponent> _meshMergeComponents = new List<MeshMergeComponent>();

        private int DisableMergeRefCount { get; set; }

        //
        // MonoBehaviour
        //

        // Awake
        //
        // Cache the CellItem of our Cell and listen for it to finish loading.
        private void Awake()
        {
            // cell.item must already be set here, because the subscription below dereferences it.
            Cell cell = gameObject.GetRequiredComponent<Cell>();
            _cellItemReference = cell.item;

            // The MeshMergeComponents are added to the loaded item's GameObject, so that has to wait until the CellItem has loaded it.
            _cellItemReference.CellItemLoaded += HandleCellItemLoaded;
            _hasDisabledMerge = false;
        }

        private void HandleCellItemLoaded()
        {
            if (_cellItemReference.LoadedItem != null)
            {
                // GetComponentsInChildren without includeInactive skips inactive children, so
                // their renderers get no MeshMergeComponent.
                MeshRenderer[] meshRenderers = _cellItemReference.LoadedItem.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshRenderers.Length; ++i)
                {
                    // Adding the component to an active GameObject runs its Awake and OnEnable at
                    // once, and OnEnable registers it with the manager.
                    _meshMergeComponents.Add(meshRenderers[i].gameObject.GetOrAddComponent(typeof(MeshMergeComponent)) as MeshMergeComponent);
                }
            }
        }

        // OnDestroy
        //
        // Remove ourselves from the event we subscribed to ensure no errant behaviour errrors.
        private void OnDestroy()
        {
            _cellItemReference.CellItemLoaded -= HandleCellItemLoaded;
        }

        //
        // MeshMergeController
        //

        // Register
        //
        // Loop through our child MeshRenderers for MeshMergeComponents and register them with the singleton MeshMergeManager.
        public void Register()
        {
            for (int i = 0; i < _meshMergeComponents.Count; ++i)
            {
                // Unity's == reports destroyed components as null, so those are skipped. Inactive
                // ones are left to register themselves from OnEnable.
                if (_meshMergeComponents[i] != null 
                    && _meshMergeComponents[i].gameObject.activeInHierarchy)
                {
                    MeshMergeManager.Instance.Register(_meshMergeComponents[i]);
                }
            }
        }

        // Unregister
        //
        // Loop through our child MeshRenderers for MeshMergeComponents and unregister them from the singleton MeshMergeManager.
        public void Unregister()
        {
            for (int i = 0; i < _meshMergeComponents.Count; ++i)
            {
                if (_meshMergeComponents[i] != null)
                {
                    MeshMergeManager.Instance.Unregister(_meshMergeComponents[i]);
                }
            }
        }

        // DisableMerge
        //
        // Remember that merging was disabled and disable merging for every MeshMergeComponent we have tracked.
        public void DisableMerge()
        {
            _hasDisabledMerge = true;
            // Each DisableMerge must be paired with a ReenableMerge. After two disables, the first
            // reenable leaves the count at 1 and returns early; the second brings it to 0 and
            // re-enables.
            DisableMergeRefCount++;
            for (int i = 0; i < _meshMergeComponents.Count; ++i)
            {
                if (_meshMergeComponents[i] != null)
                {
                    _meshMergeComponents[i].DisableMerge();
                }
            }
        }

        // ReenableMerge
        //
        // Reenable merging for every MeshMergeComponent we have tracked, unless the disable ref count keeps it disabled.
        public void ReenableMerge()
        {
            // If DisableMerge was never called, the count is left untouched and components are
            // re-enabled directly. An extra reenable clamps the count at 0.
            if (_hasDisabledMerge)
            {
                DisableMergeRefCount--;
                if (DisableMergeRefCount > 0)
                {
                    return;
                }
                else if (DisableMergeRefCount < 0)
                {
                    DisableMergeRefCount = 0;
                }
            }
            // Each component ignores this unless it registered itself from OnEnable.
            for (int i = 0; i < _meshMergeComponents.Count; ++i)
            {
                if (_meshMergeComponents[i] != null)
                {
                    _meshMergeComponents[i].ReenableMerge();
                }
            }
        }
    }
}
