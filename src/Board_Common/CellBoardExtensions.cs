/*
 * Converts positions, distances, rectangles and rotations between server units and client world
 * units, where one client unit is 120 server units. The vector conversions also swap the x and z
 * axes and leave y unscaled, and the vector pair is written so that one undoes the other. The
 * scalar and rect conversions scale and round to whole numbers, so small server values can
 * collapse to zero. Rotations are carried as whole degrees about the vertical axis.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
    public static class CellBoardExtensions
    {
        /// <summary>
        /// One client unit equals 120 server units; every conversion below multiplies or divides by
        /// this ratio.
        /// </summary>
        public const float SERVER_TO_CLIENT_SCALE_RATIO = 1f/120f;

        public static Vector3 ServerToClientVector(this Vector3 vector)
        {
            return CellBoardExtensions.ServerToClientVector(vector.x, vector.y, vector.z);
        }

        /// <summary>
        /// Example: server (240, 5, 360) gives client (3, 5, 2), because z becomes x, x becomes z,
        /// and y is added back unscaled through Vector3.up.
        /// </summary>
        public static Vector3 ServerToClientVector(float x, float y, float z)
        {
            //NOTE: server coordinates have x and z swapped relative to the client
            return new Vector3(z * SERVER_TO_CLIENT_SCALE_RATIO, 0, x * SERVER_TO_CLIENT_SCALE_RATIO) 
                + y * Vector3.up;
        }

        /// <summary>
        /// Rounds to the nearest whole client unit, so for example 250 server units gives 2 and
        /// anything below 60 gives 0.
        /// </summary>
        public static int ServerToClientDistance(int serverDistance)
        {
            return Mathf.RoundToInt(serverDistance * SERVER_TO_CLIENT_SCALE_RATIO);
        }

        public static int ClientToServerDistance(int clientDistance)
        {
            // Dividing by the ratio multiplies by 120, so 3 client units gives 360 server units.
            return Mathf.RoundToInt(clientDistance / SERVER_TO_CLIENT_SCALE_RATIO);
        }

        public static Vector3 ClientToServerVector(Vector3 vector)
        {
            return ClientToServerVector(vector.x, vector.y, vector.z);
        }

        /// <summary>
        /// Inverse of ServerToClientVector: client (3, 5, 2) gives server (240, 5, 360), with y
        /// again passed through unscaled.
        /// </summary>
        public static Vector3 ClientToServerVector(float x, float y, float z)
        {
            //NOTE: server coordinates have x and z swapped relative to the client
            return new Vector3(z, 0, x)
                / SERVER_TO_CLIENT_SCALE_RATIO
                + y * Vector3.up;
        }

        public static int ClientToServerRotation(Quaternion rotation)
        {
            // Only the yaw is kept; pitch and roll are dropped.
            float rotY = rotation.eulerAngles.y;

            // eulerAngles.y lies in [0, 360), but rounding can reach 360 (for example 359.6), so
            // the modulo folds that back to 0.
            return Mathf.RoundToInt(rotY) % 360;
        }

        public static Quaternion ServerToClientRotation(int rotation)
        {
            return Quaternion.AngleAxis(rotation, Vector3.up);
        }

        /// <summary>
        /// Unlike the vector conversions, x and z are not swapped here; each value is scaled and
        /// rounded on its own, so (120, 240, 360, 600) gives (1, 2, 3, 5).
        /// </summary>
        public static Rect ServerToClientRect(float x, float z, float width, float height)
        {
            return new Rect(
                Mathf.RoundToInt(x * SERVER_TO_CLIENT_SCALE_RATIO),
                Mathf.RoundToInt(z * SERVER_TO_CLIENT_SCALE_RATIO),
                Mathf.RoundToInt(width * SERVER_TO_CLIENT_SCALE_RATIO),
                Mathf.RoundToInt(height * SERVER_TO_CLIENT_SCALE_RATIO)
            );
        }

        public static IntRect ServerToClientIntRect(float x, float z, float width, float height)
        {
            return new IntRect(
                Mathf.RoundToInt(x * SERVER_TO_CLIENT_SCALE_RATIO),
                Mathf.RoundToInt(z * SERVER_TO_CLIENT_SCALE_RATIO),
                Mathf.RoundToInt(width * SERVER_TO_CLIENT_SCALE_RATIO),
                Mathf.RoundToInt(height * SERVER_TO_CLIENT_SCALE_RATIO)
                );
        }

        /// <summary>
        /// Any direction not listed falls through to 0, the same as Down.
        /// </summary>
        public static int RotationDegreesForDirection(Direction direction)
        {
            switch (direction)
            {
                case Direction.Down:
                    return 0;
                case Direction.Left:
                    return 90;
                case Direction.Up:
                    return 180;
                case Direction.Right:
                    return 270;
                default:
                    return 0;
            }
        }
    }
}
