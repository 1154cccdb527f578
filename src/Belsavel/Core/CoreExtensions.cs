using System;
using UnityEngine;

namespace Belsavel.Core
{
    public static class CoreExtensions
    {
        public static bool EqualsVector3(this Vector3 vector, Vector3 other)
        {
            return Mathf.Approximately(vector.x, other.x) && Mathf.Approximately(vector.y, other.y) && Mathf.Approximately(vector.z, other.z);
        }

        public static T GetAttribute<T>(this Type type) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(type, typeof(T));
        }

        public static int Clamp(this int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static bool Contains(this Rect rect, Rect other)
        {
            return other.xMin >= rect.xMin && other.xMax <= rect.xMax && other.yMin >= rect.yMin && other.yMax <= rect.yMax;
        }
    }
}
