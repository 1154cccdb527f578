/*
 * Applies an optional sorting layer and order to the attached TrailRenderer once, at Start.
 */
using UnityEngine;

namespace Belsavel.Core
{
    [RequireComponent(typeof(TrailRenderer))]
    public class TrailRendererSortingOrder : MonoBehaviour
    {
        public string sortingLayerName;
        public int sortingOrderInLayer;
        
        void Start()
        {
            TrailRenderer trailRenderer = GetComponent<TrailRenderer>();
            
            if (!string.IsNullOrEmpty(sortingLayerName))
            {
                trailRenderer.sortingLayerName = sortingLayerName;
            }
            
            // An order of 0 is treated as unset, so the renderer keeps its own order and 0 cannot
            // be applied explicitly.
            if (sortingOrderInLayer != 0)
            {
                trailRenderer.sortingOrder = sortingOrderInLayer;
            }
        }
    }
}
