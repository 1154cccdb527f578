/*
 * Integer 2D vector with value equality, basic arithmetic and scaling. It supplies the unit
 * constants and a static factory used by IntRect for its corners. Equality, Equals and the hash
 * all derive from the two components, so instances work as dictionary keys.
 */
using System;

namespace Belsavel.Core
{
    [Serializable]
    public struct IntVector2 : IEquatable<IntVector2>
    {
        public int x;
        public int y;

        /// <summary>
        /// Static readonly fields hold shared copies; since the struct is mutable, callers get a
        /// copy and cannot change these constants.
        /// </summary>
        public static readonly IntVector2 Zero = new IntVector2(0, 0);
        public static readonly IntVector2 One = new IntVector2(1, 1);
        public static readonly IntVector2 Right = new IntVector2(1, 0);
        public static readonly IntVector2 Up = new IntVector2(0, 1);

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Factory equivalent to the constructor, used as IntVector2.Of(x, y) for shorter call
        /// sites.
        /// </summary>
        public static IntVector2 Of(int x, int y)
        {
            return new IntVector2(x, y);
        }

        public static IntVector2 operator +(IntVector2 a, IntVector2 b)
        {
            return new IntVector2(a.x + b.x, a.y + b.y);
        }

        public static IntVector2 operator -(IntVector2 a, IntVector2 b)
        {
            return new IntVector2(a.x - b.x, a.y - b.y);
        }

        /// <summary>
        /// Scaling is defined for both operand orders; the vector-first overload delegates here so
        /// both give the same result, e.g. 3 * (1,2) = (3,6).
        /// </summary>
        public static IntVector2 operator *(int scale, IntVector2 vector)
        {
            return new IntVector2(scale * vector.x, scale * vector.y);
        }

        public static IntVector2 operator *(IntVector2 vector, int scale)
        {
            return scale * vector;
        }

        public static bool operator ==(IntVector2 a, IntVector2 b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(IntVector2 a, IntVector2 b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Routes through the == operator so the typed, object and operator comparisons can never
        /// disagree.
        /// </summary>
        public bool Equals(IntVector2 other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is IntVector2 && Equals((IntVector2)obj);
        }

        /// <summary>
        /// (x * 397) ^ y separates (1,0) from (0,1), which a plain XOR of the components would
        /// collide.
        /// </summary>
        public override int GetHashCode()
        {
            return (x * 397) ^ y;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
