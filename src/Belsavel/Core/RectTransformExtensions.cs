/*
 * RectTransform helpers for getting the first child and testing world-space overlap.
 */
using UnityEngine;

namespace Belsavel.Core
{
    public static class RectTransformExtensions
    {
        public static RectTransform FirstChild(this RectTransform parent)
        {
            // Null when there are no children or the first child is not a RectTransform.
            return parent.childCount > 0 ? parent.GetChild(0) as RectTransform : null;
        }

        public static bool IsChildOverlapping(this RectTransform parent, RectTransform child)
        {
            // Edges that only touch do not count, because Rect.Overlaps is exclusive by default.
            return WorldRect(parent).Overlaps(WorldRect(child));
        }

        private static Rect WorldRect(RectTransform rectTransform)
        {
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            // Unity returns corners bottom-left first and top-right third, so corners 0 and 2 give
            // the bounds; for a rotated rectangle this is the box through those two corners.
            return Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
        }
    }
}
