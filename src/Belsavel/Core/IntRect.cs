/*
 * Integer rectangle for grid-style geometry, with half-open bounds so that xMax and yMax lie just
 * outside the rectangle. Containment, overlap and adjacency tests all follow that convention, so
 * two rectangles sharing an edge never overlap but can be adjacent. It converts to a Unity Rect
 * and hands its corners out as IntVector2 values, and compares by value on all four fields.
 */
using System;
using UnityEngine;

namespace Belsavel.Core
{
    [Serializable]
    public struct IntRect : IEquatable<IntRect>
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public IntRect(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public int xMin
        {
            get { return x; }
        }

        public int xMax
        {
            get { return x + width; }
        }

        public int yMin
        {
            get { return y; }
        }

        public int yMax
        {
            get { return y + height; }
        }

        public IntVector2 min
        {
            get { return IntVector2.Of(xMin, yMin); }
        }

        public IntVector2 max
        {
            get { return IntVector2.Of(xMax, yMax); }
        }

        public Rect floatRect
        {
            get { return new Rect(x, y, width, height); }
        }

        /// <summary>
        /// Half-open test: a rectangle (0,0,2,2) contains (1,1) but not (2,1), because x must be
        /// below xMax.
        /// </summary>
        public bool Contains(IntVector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        /// <summary>
        /// Strict inequalities mean rectangles that only share an edge do not overlap; (0,0,2,2)
        /// and (2,0,2,2) fail because other.xMin 2 is not below xMax 2.
        /// </summary>
        public bool Overlaps(IntRect other)
        {
            return other.xMin < xMax && other.xMax > xMin && other.yMin < yMax && other.yMax > yMin;
        }

        /// <summary>
        /// True only for non-overlapping rectangles that share an edge segment of positive length.
        /// (0,0,2,2) and (2,0,2,2) are adjacent through touchX, while (2,2,1,1) touches only a
        /// corner: its y range fails 2 &lt; 2 and its x range fails 2 &lt; 2, so both flags are
        /// false.
        /// </summary>
        public bool Adjacent(IntRect other)
        {
            if (Overlaps(other))
            {
                return false;
            }
            bool touchX = (other.xMin == xMax || other.xMax == xMin) && other.yMin < yMax && other.yMax > yMin;
            bool touchY = (other.yMin == yMax || other.yMax == yMin) && other.xMin < xMax && other.xMax > xMin;
            return touchX || touchY;
        }

        public bool Equals(IntRect other)
        {
            return x == other.x && y == other.y && width == other.width && height == other.height;
        }

        public override bool Equals(object obj)
        {
            return obj is IntRect && Equals((IntRect)obj);
        }

        /// <summary>
        /// Mixes all four fields with the multiplier 397, so rectangles that differ only in size
        /// hash differently; equal rectangles always hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            return ((x * 397 ^ y) * 397 ^ width) * 397 ^ height;
        }

        public override string ToString()
        {
            return "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")";
        }
    }
}
