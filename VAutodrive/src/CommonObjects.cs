/*
 * Holds shared values: a fixed array of emergency vehicle models that VehicleMoversHandling checks
 * for siren handling, a settable menu flag, and a display-name test for a vehicle.
 */
using GTA;
using GTA.Native;

namespace VAutodrive
{
    internal static class CommonObjects
    {
        internal static readonly VehicleHash[] EmergencyVehicles =
        {
            VehicleHash.Ambulance,
            VehicleHash.FireTruk,
            VehicleHash.Police,
            VehicleHash.Police2,
            VehicleHash.Police3,
            VehicleHash.Police4,
            VehicleHash.Policeold1,
            VehicleHash.Policeold2,
            VehicleHash.Policet,
            VehicleHash.Pranger,
            VehicleHash.Predator,
            VehicleHash.Riot,
            VehicleHash.Sheriff,
            VehicleHash.Sheriff2
        };

        internal static bool MenuHandlingInProgress { get; set; }

        /// <summary>
        /// Lower-cases the display name before comparing it with four fixed names, so the match
        /// ignores case; any other name returns false.
        /// </summary>
        internal static bool IsVTOL(Vehicle vehicle)
        {
            return vehicle.DisplayName.ToLower() == "avashut" ||
                   vehicle.DisplayName.ToLower() == "motojet" ||
                   vehicle.DisplayName.ToLower() == "hbike" ||
                   vehicle.DisplayName.ToLower() == "shuttlec";
        }
    }
}
