/*
 * Geometry helpers for placing and aiming things in the world. GetNextPositionOnStreet walks
 * outward through road nodes until it finds a free one. The heading methods turn vectors into
 * headings where 0 points along +Y and 90 along -X. RotationToDirection goes the other way, so
 * heading 90 and rotation Z 90 both mean (-1, 0). TargetPositionIsWithinArea combines these
 * headings with a 2D distance to test a wedge-shaped area. All instances share one static lock,
 * and because C# lets the same thread re-enter a lock, the nested locked calls don't deadlock.
 */
using System;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;

namespace Evrilin.GtaV.Common
{
    public class CommonVectorFunctions
    {
        private static readonly object SyncLock = new object();

        public static Vector3 GetNextPositionOnStreet(Vector3 position)
        {
            OutputArgument positionOut = new OutputArgument();
            OutputArgument headingOut = new OutputArgument();

            // Nodes 1 to 39 are tried in order of closeness, and the first one with nothing in a
            // 5-unit box around it is snapped to the ground with ToGround. If every node is
            // occupied, the input position comes back unchanged.
            for (int nodeCounter = 1; nodeCounter < 40; nodeCounter++)
            {
                Function.Call(Hash.GET_NTH_CLOSEST_VEHICLE_NODE_WITH_HEADING, position.X, position.Y, position.Z,
                    nodeCounter, positionOut, headingOut, 1, 3.0f, 0);

                var nextPosition = positionOut.GetResult<Vector3>();

                bool isPointOccupied = Function.Call<bool>(Hash.IS_POINT_OCCUPIED, nextPosition.X, nextPosition.Y,
                    nextPosition.Z, 5f, 5f, 5f, 0);

                if (isPointOccupied)
                {
                    continue;
                }

                position = nextPosition.ToGround();
                break;
            }

            return position;
        }

        /// <summary>
        ///     Will turn the direction into a heading (maybe 0-360)
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public float DirectionToHeading(Vector3 direction)
        {
            lock (SyncLock)
            {
                return LineToHeading(new Vector3(0.0f, 0.0f, 0.0f), direction);
            }
        }

        /// <summary>
        ///     Will calculate the heading from position1 to position 2
        /// </summary>
        /// <returns></returns>
        public float LineToHeading(Vector3 position1, Vector3 position2)
        {
            lock (SyncLock)
            {
                // Atan2 measures the angle from +X. Subtracting 90 and then wrapping negatives
                // puts 0 on +Y and keeps the result in [0, 360). Example: direction (1, 0) gives 0
                // - 90 = -90, which wraps to 270, while (0, 1) gives 0.
                var heading = (float)(Math.Atan2(position2.Y - position1.Y, position2.X - position1.X) * 180 / Math.PI);

                heading -= 90;

                if (heading < 0)
                {
                    heading += 360;
                }

                return heading;
            }
        }

        public Vector3 RotationToDirection(Vector3 rotation)
        {
            float z = DegreeToRadian(rotation.Z);
            float x = DegreeToRadian(rotation.X);
            // Pitch comes from rotation.X and yaw from rotation.Z, and the cosine of the pitch
            // shrinks the horizontal part. Rotation (0, 0, 0) gives (0, 1, 0).
            float horizontalLength = Math.Abs((float)Math.Cos(x));

            return new Vector3(
                (float)(-Math.Sin(z) * horizontalLength),
                (float)(Math.Cos(z) * horizontalLength),
                (float)Math.Sin(x));
        }

        public bool TargetPositionIsWithinArea(Vector3 position, ScanArea area)
        {
            lock (SyncLock)
            {
                float desiredHeading = DirectionToHeading(area.GeneralScanAreaDirection);
                float actualHeading = LineToHeading(area.StartPosition, position);
                bool isWithinDistance = position.DistanceTo2D(area.StartPosition) <= area.MaximumDistance;
                bool isWithinHeading = IsWithinHeadingTolerance(desiredHeading, actualHeading,
                    area.HeadingTolerance);

                return isWithinDistance && isWithinHeading;
            }
        }

        private static float DegreeToRadian(float degrees)
        {
            return degrees*0.0174532924f;
        }

        private static bool IsWithinHeadingTolerance(float desiredHeading, float actualHeading, float toleranceDegrees)
        {
            if ((desiredHeading < 0) || (desiredHeading > 360))
            {
                throw new ArgumentOutOfRangeException("desiredHeading");
            }

            if ((actualHeading < 0) || (actualHeading > 360))
            {
                throw new ArgumentOutOfRangeException("actualHeading");
            }

            if ((toleranceDegrees < 0) || (toleranceDegrees > 180))
            {
                throw new ArgumentOutOfRangeException("toleranceDegrees");
            }

            // The difference is taken across 0/360, so desired 350 with tolerance 20 accepts 330
            // to 360 and 0 to 10.
            float difference = Math.Abs(actualHeading - desiredHeading) % 360;

            return Math.Min(difference, 360 - difference) <= toleranceDegrees;
        }
    }
}
