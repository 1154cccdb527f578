/*
 * Picks a per-region background material and scales its renderer to cover the main camera's view.
 * SetupForRegion loads the material by region number and remembers that region so the same one is
 * not loaded twice. Clear destroys the material and forgets the region. FitBackground sizes and
 * places the renderer from the camera's orthographic size and the screen aspect.
 */
using UnityEngine;

using Belsavel.Core;

namespace Belsavel.Game
{
    public class AppBackgroundController : MonoBehaviour
	{        
        public MeshRenderer backgroundRenderer;

        /// <summary>
        /// Region whose material was last requested; 0 means none, which Clear restores.
        /// </summary>
        private int _regionId;

        public void SetupForRegion(int regionId)
        {
            // Non-positive ids and a repeat of the current region return without reloading.
            if(regionId <= 0 || _regionId == regionId)
            {
                return;
            }

            _regionId = regionId;

            // The "00" format pads to at least two digits, e.g. region 3 gives
            // "region03_gameboard_bg_material" and 123 gives "region123_gameboard_bg_material".
            string materialName = "region" + _regionId.ToString("00") + "_gameboard_bg_material";

            backgroundRenderer.enabled = true;
			MaterialLoader.LoadMaterialOnObjectWithRenderer (gameObject, materialName, backgroundRenderer, null);     
        }

        public void Clear()
        {
            // Resetting the id after destroying the material lets a later SetupForRegion call with
            // the same region load it again.
            Object.DestroyImmediate(backgroundRenderer.material);
            _regionId = 0;
        }

        public void FitBackground()
		{
			if (Camera.main != null)
			{
				float rectHeight = Camera.main.orthographicSize * 2.0f;
				// The multiplication by rectHeight makes this float math, so the aspect is not
				// truncated by integer division.
				float rectWidth = rectHeight * Screen.width / Screen.height;

				// The larger of height and width gives a square scale that covers both dimensions,
				// e.g. size 5 on a 1920x1080 screen gives height 10, width 17.78, size 17.78.
				float size = Mathf.Max(rectHeight, rectWidth);

				Vector3 position = Camera.main.transform.position;
				position.z = 0;

				backgroundRenderer.transform.localScale = new Vector3(size, size, 1.0f);
				// The y offset is half the excess of size over height, -3.89 in the example above,
				// added to the camera position with its z dropped.
				backgroundRenderer.transform.position = new Vector3(0.0f, (rectHeight-size)/2.0f, backgroundRenderer.transform.position.z) + position;
			}
		}
    }
}
