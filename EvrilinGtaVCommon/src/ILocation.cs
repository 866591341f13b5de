using Evrilin.GtaV.Common;

namespace Evrilin.GtaV.Common
{
    /// <summary>
    /// Describes a location by an id, X, Y and Z coordinates, and a target name.
    /// </summary>
    public interface ILocation
    {
        int Id { get; set; }
        float X { get; set; }
        float Y { get; set; }
        float Z { get; set; }
        string TargetName { get; set; }
    }
}
