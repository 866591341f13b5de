/*
 * Hands vehicles with an empty driver seat near the player to generated drivers, who cruise away
 * in them. TriggerVehicleMovers collects vehicles with GetAbandonedVehiclesAround, gives each new
 * one a driver in GenerateVehicleMovers, and keeps earlier vehicles in the same tracking list.
 * While drivers are tracked, a Tick handler calls ReleaseVehicleMoversWhenOffScreen, which drops
 * each pair once DeleteWhenOffScreen removed it. The handler unsubscribes itself when no driver
 * remains. _vehiclesToMove and _vehicleMovers are the state these steps share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrilin.GtaV.Common;
using GTA;

namespace VAutodrive
{
    public class VehicleMoversHandling : Script
    {
        /// <summary>
        /// Static, so all instances share one lock. Only TriggerVehicleMovers takes it; the Tick
        /// handler runs without it.
        /// </summary>
        private static readonly object SyncLock = new object();

        private readonly List<Ped> _vehicleMovers;
        /// <summary>
        /// Not readonly, because TriggerVehicleMovers replaces it with a fresh list on each call.
        /// </summary>
        private List<Vehicle> _vehiclesToMove;

        public VehicleMoversHandling()
        {
            _vehicleMovers = new List<Ped>();
            Interval = CommonFunctions.SHORT_INTERVAL;
            _vehiclesToMove = new List<Vehicle>();
        }

        /// <summary>
        /// True only while TriggerVehicleMovers holds the lock.
        /// </summary>
        public bool WorkInProgress { get; private set; }

        internal void TriggerVehicleMovers()
        {
            lock (SyncLock)
            {
                WorkInProgress = true;
                UI.ShowSubtitle("Vehicle movers called.", 3000);
                // Vehicles moved earlier stay tracked until they are released.
                var vehiclesMovedEarlier = _vehiclesToMove.ToList();
                _vehiclesToMove.Clear();
                // Replaced before GenerateVehicleMovers runs, so only the newly found vehicles get
                // drivers in this call. The earlier ones are appended afterwards only so that they
                // stay tracked for release.
                _vehiclesToMove = GetAbandonedVehiclesAround();
                GenerateVehicleMovers();
                _vehiclesToMove.AddRange(vehiclesMovedEarlier);
                WorkInProgress = false;
            }
        }

        /// <summary>
        /// Repairs and cleans every live, non-burning vehicle in the perimeter except the player's
        /// current one, including vehicles it does not return. The repair comes before the
        /// IsDriveable test, so a damaged vehicle that the repair makes driveable can qualify.
        /// </summary>
        private static List<Vehicle> GetAbandonedVehiclesAround()
        {
            var vehiclesAround =
                CommonFunctions.GetVehiclesSafe(Game.Player.Character, ConfigurationHandling.Configuration.VehicleMoversPerimeter)
                    .Where(vehicle => !vehicle.IsOnFire && vehicle.IsAlive && (vehicle != Game.Player.Character.CurrentVehicle))
                    .ToArray();

            var vehiclesToReturn = new List<Vehicle>();
            if (vehiclesAround.Length == 0) return vehiclesToReturn;

            foreach (var vehicle in vehiclesAround)
            {
                vehicle.Repair();
                vehicle.DirtLevel = 0f;

                // Returned only when the driver seat is empty, the vehicle is driveable and it is
                // not the player's last vehicle.
                if (vehicle.IsSeatFree(VehicleSeat.Driver) && vehicle.IsDriveable && (vehicle != Game.Player.LastVehicle))
                {
                    vehiclesToReturn.Add(vehicle);
                }
            }

            return vehiclesToReturn;
        }

        private static void OverrideDrivingBehaviorForEmergencyVehicles(Ped ped)
        {
            // Waits 500 ms before reading the siren. Only a siren that is already on switches the
            // driver to a cruise at corrected speed 65 that ignores traffic laws.
            Script.Wait(500);
            if (ped.CurrentVehicle.SirenActive)
            {
                ped.Task.CruiseWithVehicle(ped.CurrentVehicle,
                    CommonFunctions.CorrectedSpeed(65f),
                    CommonFunctions.ObeyTrafficLaws(false));
            }
        }

        /// <summary>
        /// Closes the doors and releases the driver to the game. Unless an emergency vehicle's siren
        /// is on, the driver cruises at the movers' speed. AlwaysKeepTask keeps the cruise order in
        /// place.
        /// </summary>
        private static void VehicleMoverDrive(Ped vehicleMover, Vehicle vehicle)
        {
            vehicle.CloseAllDoors(false);
            vehicleMover.MarkAsNoLongerNeeded();

            if (CommonObjects.EmergencyVehicles.Any(model => vehicle.Model == model))
            {
                OverrideDrivingBehaviorForEmergencyVehicles(vehicleMover);
            }
            // Reads the siren again after the emergency override. A vehicle with its siren on
            // keeps the fast cruise and is not given the configured speed.
            if (!vehicle.SirenActive)
            {
                vehicleMover.Task.CruiseWithVehicle(vehicle,
                    CommonFunctions.CorrectedSpeed(ConfigurationHandling.Configuration.VehicleMoversSpeed),
                    CommonFunctions.ObeyTrafficLaws(ConfigurationHandling.Configuration.VehicleMoversObeyTrafficLaws));
            }
            vehicleMover.AlwaysKeepTask = true;
        }

        private void GenerateVehicleMovers()
        {
            foreach (var vehicle in _vehiclesToMove.Where(CommonFunctions.VehicleExists))
            {
                if (vehicle == Game.Player.LastVehicle) continue;

                var ped = vehicle.CreateRandomDriver();
                _vehicleMovers.Add(ped);

                if (!CommonFunctions.PedExists(ped)) continue;

                Script.Yield();
                VehicleMoverDrive(ped, vehicle);
            }

            if (_vehiclesToMove.Count > 0)
            {
                // Subscribed whenever the list is not empty, including vehicles carried over from
                // earlier calls, so release checks run every tick.
                Tick += HandleVehicleMovers;
            }
        }

        private void HandleVehicleMovers(object sender, EventArgs e)
        {
            ReleaseVehicleMoversWhenOffScreen();
            // The handler stays subscribed while any driver is tracked; the vehicle list is not
            // checked here.
            if (_vehicleMovers.Count > 0) return;

            Tick -= HandleVehicleMovers;
        }

        private void ReleaseVehicleMoversWhenOffScreen()
        {
            if (_vehiclesToMove == null) return;
            if (_vehiclesToMove.Count <= 0) return;

            // Loops over a copy because entries are removed inside the loop. A vehicle and its
            // driver are dropped from tracking once DeleteWhenOffScreen deleted them, or once the
            // vehicle no longer exists.
            foreach (var vehicle in _vehiclesToMove.ToList())
            {
                // A vehicle that no longer exists gives a null rider, and the Remove calls below
                // still drop that vehicle from tracking.
                var rider = CommonFunctions.VehicleExists(vehicle) ? vehicle.GetPedOnSeat(VehicleSeat.Driver) : null;

                if (CommonFunctions.VehicleExists(vehicle) && !CommonFunctions.DeleteWhenOffScreen(vehicle, Game.Player.Character.Position, rider, 50f)) continue;

                _vehicleMovers.Remove(rider);
                _vehiclesToMove.Remove(vehicle);
            }
        }
    }
}
