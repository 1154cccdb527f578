/*
 * Sends a tap on a page node to the regions controller with the inspector-set pageId; the tap is
 * ignored when no controller is set or pageId is not positive.
 */
using UnityEngine;

namespace Belsavel.Game
{
    public class PageNodeView : MonoBehaviour
    {
        public int pageId;
        public WorldMapRegionsController controller;

        public void OnPageNodeTapped()
        {
            if (controller != null && pageId > 0)
            {
                controller.OnPageNodeTapped(pageId);
            }
        }
    }
}
