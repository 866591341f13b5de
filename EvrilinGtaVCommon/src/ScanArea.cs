/*
 * Holds the start point, direction, heading tolerance and maximum distance that describe a scan
 * area.
 */
using GTA.Math;

namespace Evrilin.GtaV.Common
{
    public class ScanArea
    {
        public Vector3 GeneralScanAreaDirection { get; set; }
        public float HeadingTolerance { get; set; }
        public float MaximumDistance { get; set; }
        public Vector3 StartPosition { get; set; }
    }
}
