/*
 * Plain settable options implementing IConfigurationContainer: the vehicle movers' perimeter,
 * speed and traffic-law flag, driver model choices, a KeyContainer list and an integer Version. It
 * has no logic and no defaults of its own, so unset values stay false, zero or null.
 */
using System.Collections.Generic;
using Evrilin.GtaV.Common;

namespace VAutodrive
{
    public class ConfigurationContainer : IConfigurationContainer
    {
        public bool AllowRandomDriverModel { get; set; }

        public bool AlwaysDriveYourself { get; set; }

        public bool VehicleMoversObeyTrafficLaws { get; set; }

        public float VehicleMoversPerimeter { get; set; }

        public float VehicleMoversSpeed { get; set; }

        public string DriverModel { get; set; }

        public bool InvisibleDriver { get; set; }

        public bool KillEnemies { get; set; }

        public List<KeyContainer> Keys { get; set; }

        public bool QuickRelease { get; set; }

        public bool StopOnStreet { get; set; }

        public bool WarpPlayerBack { get; set; }

        public int Version { get; set; }
    }
}
