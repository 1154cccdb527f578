/*
 * Serializable pair of position and rotation, with helpers to build a nullable value from an
 * optional position.
 */
using System;
using UnityEngine;

namespace Belsavel.Core
{
    [Serializable]
    public struct TransformData : IEquatable<TransformData>
    {
        public Vector3 position;
        public Quaternion rotation;

        public TransformData(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        /// <summary>
        /// Defaults the rotation to identity.
        /// </summary>
        public static TransformData? MakeNullable(Vector3? position)
        {
            return MakeNullable(position, Quaternion.identity);
        }

        public static TransformData? MakeNullable(Vector3? position, Quaternion rotation)
        {
            // No position means no transform at all, so null comes back instead of a value at the
            // origin.
            if (position == null)
            {
                return null;
            }
            return new TransformData(position.Value, rotation);
        }

        public bool Equals(TransformData other)
        {
            // Uses Unity's == operators, which compare positions and rotations approximately.
            return position == other.position && rotation == other.rotation;
        }

        public override bool Equals(object obj)
        {
            return obj is TransformData && Equals((TransformData)obj);
        }

        public override int GetHashCode()
        {
            return position.GetHashCode() ^ (rotation.GetHashCode() << 2);
        }
    }
}
