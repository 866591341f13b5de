/*
 * Describes one runway by its airport name, label, start and end points, and the decorator for its
 * approach point.
 */
using GTA.Math;

namespace VAutodrive
{
    internal class Runway
    {
        internal string Airport { get; set; }

        internal BlipDecorator ApproachPoint { get; set; }

        internal string Rwy { get; set; }

        internal Vector3 RwyStart { get; set; }

        internal Vector3 RwyEnd { get; set; }
    }
}
