/*
 * Base for the map element at the end of a page. SetupForPage must run before taps do anything,
 * since OnPageEndTapped needs the controller and a positive target page id.
 */
using UnityEngine;

namespace Belsavel.Game
{
    // The end of a map page that leads to another page when tapped
    public abstract class PageEndView : MonoBehaviour
    {
        private WorldMapRegionsController _controller;

        public int CurrentPageId { get; private set; }

        public int OtherPageId { get; private set; }

        public void SetupForPage(WorldMapRegionsController controller, int currentPageId, int otherPageId)
        {
            _controller = controller;
            CurrentPageId = currentPageId;
            OtherPageId = otherPageId;
        }

        public void OnPageEndTapped()
        {
            // A page id of 0 or less, including the default before setup, means there is no target
            // page, so the tap is ignored.
            if (_controller != null && OtherPageId > 0)
            {
                _controller.OnPageNodeTapped(OtherPageId);
            }
        }
    }
}
