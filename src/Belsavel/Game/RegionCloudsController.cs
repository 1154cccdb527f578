/*
 * Sizes a cloud overlay over the top part of a region. The first SetupClouds call creates a
 * RectTransform child and asks PrefabLoader to load the clouds prefab onto it, stretching the
 * loaded object to fill that child. Every call then resizes the child to cover the given fraction
 * of the region's height.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Game
{
    // Covers the top part of a region that has no levels yet with clouds
    public class RegionCloudsController : MonoBehaviour
    {
        public const string CLOUDS_PREFAB_NAME = "WorldMapRegionClouds";

        private RectTransform _clouds;

        public void SetupClouds(float width, float height, float percentageCovered)
        {
            // Clamping keeps the overlay between empty and full height; e.g. 1.5 becomes 1 and
            // -0.2 becomes 0.
            percentageCovered = Mathf.Clamp01(percentageCovered);

            if (_clouds == null)
            {
                // The child is created once and reused on later calls, so repeated setups don't
                // stack cloud objects.
                var cloudsObject = new GameObject("RegionClouds", typeof(RectTransform));
                _clouds = cloudsObject.GetComponent<RectTransform>();
                _clouds.SetParent(transform, false);
                PrefabLoader.InstantiateOnObject(cloudsObject, CLOUDS_PREFAB_NAME, delegate(GameObject loadedObject)
                {
                    var loadedTransform = loadedObject != null ? loadedObject.transform as RectTransform : null;
                    if (loadedTransform != null)
                    {
                        // Stretch anchors with a zero sizeDelta make the prefab follow the child's
                        // size as later calls change it.
                        loadedTransform.anchorMin = Vector2.zero;
                        loadedTransform.anchorMax = Vector2.one;
                        loadedTransform.sizeDelta = Vector2.zero;
                    }
                });
            }

            // anchored to the region's top edge, reaching down the covered part
            _clouds.anchorMin = new Vector2(0.5f, 0.5f);
            _clouds.anchorMax = new Vector2(0.5f, 0.5f);
            _clouds.pivot = new Vector2(0.5f, 1f);
            _clouds.sizeDelta = new Vector2(width, height * percentageCovered);
            // With a centred anchor and a top pivot, y = height / 2 puts the overlay's top on the
            // region's top edge; e.g. height 800 and 0.25 covered gives a 200-tall overlay from y
            // 400 down to y 200 about the centre.
            _clouds.anchoredPosition = new Vector2(0f, height / 2f);
            // The overlay is hidden when nothing is covered.
            _clouds.gameObject.SetActive(percentageCovered > 0f);
        }
    }
}
