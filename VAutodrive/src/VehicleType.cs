namespace VAutodrive
{
    /// <summary>
    /// The kind of aircraft a blip of the blip map is meant for.
    /// </summary>
    public enum VehicleType
    {
        Heli,
        Plane,
        WaterAirPlane
    }
}
