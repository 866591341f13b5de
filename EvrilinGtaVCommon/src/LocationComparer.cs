/*
 * Orders locations by horizontal distance from the position given at construction, nearest first.
 * The Z of both sides is ignored.
 */
using System.Collections.Generic;
using GTA.Math;

namespace Evrilin.GtaV.Common
{
    public class LocationComparer : Comparer<ILocation>
    {
        private readonly Vector3 _currentPosition;

        public LocationComparer(Vector3 currentPosition)
        {
            _currentPosition = currentPosition;
        }

        public override int Compare(ILocation x, ILocation y)
        {
            // If either side is null the result is -1, which treats x as smaller whichever one is
            // null.
            if (x == null || y == null)
            {
                return -1;
            }
            var xPosition = new Vector3(x.X, x.Y, x.Z);
            var yPosition = new Vector3(y.X, y.Y, y.Z);

            return xPosition.DistanceTo2D(_currentPosition).CompareTo(yPosition.DistanceTo2D(_currentPosition));
        }
    }
}
