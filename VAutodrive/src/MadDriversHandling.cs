/*
 * Makes hostile or neutral drivers near the player react, by scanning peds within 200 units of the
 * player. Peds whose relationship to the player is Companion, Like or Respect are skipped. Peds in
 * vehicles are told to flee from the player. Emergency vehicles that have their siren on are
 * instead set to cruise with the siren kept on.
 */
using System.Linq;
using Evrilin.GtaV.Common;
using GTA;
using GTA.Native;


namespace VAutodrive
{
    public class MadDriversHandling
    {
        internal void MakeDriversFlee()
        {
            UI.ShowSubtitle("Causing other drivers to flee.");
            var peds = CommonFunctions.GetPedsSafe(Game.Player.Character, 200);
            if (peds.Length == 0) { return; }

            foreach (var ped in peds.Where(CommonFunctions.PedExists))
            {
                if (ped.GetRelationshipWithPed(Game.Player.Character) == Relationship.Companion || ped.GetRelationshipWithPed(Game.Player.Character) == Relationship.Like || ped.GetRelationshipWithPed(Game.Player.Character) == Relationship.Respect) { continue; }
                ped.CanSwitchWeapons = true;
                if (ped.IsInVehicle()) { Flee(ped); }
            }
        }

        private static void Flee(Ped ped)
        {
            // Never touches the player or peds needed for a mission, and needs a live vehicle for
            // the later checks.
            if (!CommonFunctions.PedExists(ped) || ped == Game.Player.Character || ped.IsRequiredForMission()) { return; }
            if (!CommonFunctions.PedExists(ped) || !CommonFunctions.VehicleExists(ped.CurrentVehicle)) return;
            if (CommonObjects.EmergencyVehicles.Any(model => ped.CurrentVehicle.Model == model) && ped.CurrentVehicle.SirenActive)
            {
                OverrideDrivingBehaviorForEmergencyVehicles(ped);
                return;
            }

            // Task locking is released so ClearAll can replace the ped's current task; it is
            // locked again afterwards so the flee task is not dropped.
            ped.AlwaysKeepTask = false;
            ped.BlockPermanentEvents = false;

            ped.Task.ClearAll();
            ped.Task.FleeFrom(Game.Player.Character);
            ped.AlwaysKeepTask = true;
        }

        private static void OverrideDrivingBehaviorForEmergencyVehicles(Ped ped)
        {
            // Speed 65 is passed through CorrectedSpeed before use.
            ped.Task.CruiseWithVehicle(ped.CurrentVehicle, CommonFunctions.CorrectedSpeed(65),  6);
            ped.CurrentVehicle.SirenActive = true;
        }
    }
}
