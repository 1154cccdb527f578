/*
 * Small static helpers on Unity and .NET types: tolerant vector equality, attribute lookup,
 * integer clamping, a closest-point query that keeps the caller's height, and rectangle
 * containment.
 */
using System;
using UnityEngine;

namespace Belsavel.Core
{
    public static class CoreExtensions
    {
        /// <summary>
        /// Compares each component with Mathf.Approximately, so tiny float differences still count
        /// as equal.
        /// </summary>
        public static bool EqualsVector3(this Vector3 vector, Vector3 other)
        {
            return Mathf.Approximately(vector.x, other.x) && Mathf.Approximately(vector.y, other.y) && Mathf.Approximately(vector.z, other.z);
        }

        /// <summary>
        /// Returns null when the type carries no attribute of type T.
        /// </summary>
        public static T GetAttribute<T>(this Type type) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(type, typeof(T));
        }

        /// <summary>
        /// The min test runs first, so when min is above max, low values give min: Clamp(5, 10, 0)
        /// returns 10.
        /// </summary>
        public static int Clamp(this int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// For a BoxCollider, the point is clamped inside the box in its local space, so the result
        /// follows the box's rotation and scale. Other colliders fall back to ClosestPointOnBounds,
        /// which uses the axis-aligned world bounds. In both cases y is then replaced by the
        /// input's y.
        /// </summary>
        public static Vector3 ClosestPointOnObjectOrientedBoundsWithFixedY(this Collider collider, Vector3 position)
        {
            Vector3 closest;
            BoxCollider box = collider as BoxCollider;
            if (box != null)
            {
                Vector3 local = box.transform.InverseTransformPoint(position);
                Vector3 min = box.center - box.size * 0.5f;
                Vector3 max = box.center + box.size * 0.5f;
                local = new Vector3(Mathf.Clamp(local.x, min.x, max.x), Mathf.Clamp(local.y, min.y, max.y), Mathf.Clamp(local.z, min.z, max.z));
                closest = box.transform.TransformPoint(local);
            }
            else
            {
                closest = collider.ClosestPointOnBounds(position);
            }
            closest.y = position.y;
            return closest;
        }

        /// <summary>
        /// True when other lies wholly inside rect, edges included, so a rect contains itself.
        /// </summary>
        public static bool Contains(this Rect rect, Rect other)
        {
            return other.xMin >= rect.xMin && other.xMax <= rect.xMax && other.yMin >= rect.yMin && other.yMax <= rect.yMax;
        }
    }
}
