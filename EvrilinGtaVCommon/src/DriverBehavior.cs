/*
 * A plain bag of settings, read by Extensions.SetDriverBehavior, which passes each property to a
 * driver native.
 */
namespace Evrilin.GtaV.Common
{
    public class DriverBehavior
    {
        public float Ability { get; set; }

        public float Aggressiveness { get; set; }

        public bool SteersAroundObjects { get; set; }

        public bool SteersAroundPeds { get; set; }

        public bool SteersAroundVehicles { get; set; }
    }
}
