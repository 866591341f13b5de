using System;
using System.Linq;
using Evrilin.GtaV.Common;
using GTA;
using GTA.Math;
using GTA.Native;

namespace VAutodrive
{
    /// <summary>
    /// Drives, flies, follows and lands the player's vehicle. KeyHandling flips AutodriveRequested
    /// before each toggle; the state of a drive is kept in DrivingData.
    /// </summary>
    internal class Autopilot
    {
        /// <summary>
        /// Meters from the target within which a drive has arrived.
        /// </summary>
        private const float ARRIVAL_DISTANCE = 5f;
        private const int HELI_MISSION_GOTO = 4;
        private const int HELI_MISSION_LAND = 20;
        private const int PLANE_MISSION_GOTO = 4;
        /// <summary>
        /// Meters from the runway's approach point at which the plane is given the landing.
        /// </summary>
        private const float APPROACH_DISTANCE = 200f;

        /// <summary>
        /// The declared order of DorvavioDrivingStyles, which ChangeDrivingStyle steps through.
        /// </summary>
        private static readonly DorvavioDrivingStyles[] DrivingStyles =
        {
            DorvavioDrivingStyles.Normal,
            DorvavioDrivingStyles.Rushed,
            DorvavioDrivingStyles.AvoidTrafficExtremely,
            DorvavioDrivingStyles.Reckless
        };

        private readonly KeyHandling _keyHandling;
        private Vector3 _aim;
        private bool _approachReached;
        private bool _driverCreated;
        private Vector3? _helipad;
        private Runway? _runway;

        internal Autopilot(KeyHandling keyHandling)
        {
            _keyHandling = keyHandling;
            DrivingData.DesiredSpeed = 50f;
            DrivingData.DrivingStyle = DorvavioDrivingStyles.Normal;
            keyHandling.Tick += (sender, e) => OnTick();
        }

        internal bool AutodriveRequested { get; set; }

        internal bool ToggleInProgress { get; private set; }

        private bool IsLanding => _helipad.HasValue || _runway != null;

        internal void BailOut()
        {
            Disengage(true);
        }

        /// <summary>
        /// Steps by the given number of styles in their declared order, stopping at the ends.
        /// </summary>
        internal void ChangeDrivingStyle(int step)
        {
            if (!DrivingData.DrivingIsActive) { return; }

            var index = Math.Max(0, Math.Min(DrivingStyles.Length - 1, Array.IndexOf(DrivingStyles, DrivingData.DrivingStyle) + step));
            DrivingData.DrivingStyle = DrivingStyles[index];
            if (!IsLanding) { GiveTask(); }
            UI.ShowSubtitle("Driving style: " + DrivingData.DrivingStyle);
        }

        internal void ChangeSpeed(bool faster)
        {
            ChangeSpeedBy(faster ? 10f : -10f);
        }

        internal void ChangeSpeedFine(bool faster)
        {
            ChangeSpeedBy(faster ? 1f : -1f);
        }

        internal void Honk()
        {
            if (!DrivingData.DrivingIsActive) { return; }

            DrivingData.Vehicle!.SoundHorn(1000);
        }

        internal void ToggleAutopilot()
        {
            ToggleInProgress = true;
            if (AutodriveRequested) { StartToWaypoint(); }
            // Ending in the air always gives the player the controls.
            else if (DrivingData.DrivingIsActive) { Disengage(IsAircraft(DrivingData.Vehicle)); }
            ToggleInProgress = false;
        }

        /// <summary>
        /// Follows the vehicle nearest to the waypoint. The aim is renewed every tick the target
        /// has moved.
        /// </summary>
        internal void ToggleMovingTargetNavigation()
        {
            ToggleInProgress = true;
            if (AutodriveRequested) { StartToMovingTarget(); }
            else if (DrivingData.DrivingIsActive) { Disengage(IsAircraft(DrivingData.Vehicle)); }
            ToggleInProgress = false;
        }

        internal void ToggleSiren()
        {
            if (!DrivingData.DrivingIsActive) { return; }

            DrivingData.Vehicle!.SirenActive = !DrivingData.Vehicle.SirenActive;
        }

        /// <summary>
        /// A helicopter lands on the helipad of the blip map under the waypoint, else at the
        /// waypoint, else where it is. A plane on autopilot flies to the nearest runway's approach
        /// point, then lands on that runway.
        /// </summary>
        internal void TriggerLanding()
        {
            if (!DrivingData.DrivingIsActive)
            {
                if (!TakeControl()) { return; }
                AutodriveRequested = true;
                DrivingData.DrivingIsActive = true;
            }

            var vehicle = DrivingData.Vehicle!;
            var speed = CommonFunctions.CorrectedSpeed(DrivingData.DesiredSpeed);
            if (vehicle.Model.IsHelicopter)
            {
                DrivingData.StaticTarget = CommonFunctions.GetWaypoint()?.Position ?? vehicle.Position;
                DrivingData.BuildTargetBlipDecorator();
                var pad = DrivingData.HelicopterTargetBlipDecorator.PersistableData;
                _helipad = new Vector3(pad.X, pad.Y, pad.Z);
                HelicopterHandling.SetRetractableGearState(vehicle, RetractableGearState.Deployed);
                Function.Call(Hash.TASK_HELI_MISSION, DrivingData.Driver, vehicle, 0, 0, pad.X, pad.Y, pad.Z,
                    HELI_MISSION_LAND, speed, 0f, pad.Heading, 0, 0, -1f, 0);
                UI.ShowSubtitle("Landing at " + pad.Name + ".");
                return;
            }

            var approachData = new AircraftApproachData();
            var approachPoint = approachData.ProvideAirplaneApproachPoints(vehicle.IsSeaPlane())
                .OrderBy(point => vehicle.Position.DistanceTo2D(new Vector3(point.PersistableData.X, point.PersistableData.Y, point.PersistableData.Z)))
                .First();
            _runway = approachData.Runways.First(runway => runway.ApproachPoint == approachPoint);
            _approachReached = false;
            Function.Call(Hash.TASK_PLANE_MISSION, DrivingData.Driver, vehicle, 0, 0, approachPoint.PersistableData.X,
                approachPoint.PersistableData.Y, approachPoint.PersistableData.Z, PLANE_MISSION_GOTO, speed, 0f, -1f,
                approachPoint.PersistableData.Z, approachPoint.PersistableData.Z);
            UI.ShowSubtitle("Landing on " + approachPoint.PersistableData.Name + ".");
        }

        private static bool IsAircraft(Vehicle? vehicle)
        {
            return CommonFunctions.VehicleExists(vehicle) && (vehicle!.Model.IsHelicopter || vehicle.Model.IsPlane);
        }

        private void ChangeSpeedBy(float step)
        {
            if (!DrivingData.DrivingIsActive) { return; }

            DrivingData.DesiredSpeed = Math.Max(0f, DrivingData.DesiredSpeed + step);
            if (!IsLanding) { GiveTask(); }
            UI.ShowSubtitle("Speed: " + DrivingData.DesiredSpeed + " mph");
        }

        /// <summary>
        /// Clears the driver's task. A created driver gives the wheel back to the player when asked
        /// to or with WarpPlayerBack; otherwise it is left to the game.
        /// </summary>
        private void Disengage(bool giveWheelBack)
        {
            var vehicle = DrivingData.Vehicle;
            var driver = DrivingData.Driver;
            var player = Game.Player.Character;

            if (CommonFunctions.PedExists(driver)) { driver!.Task.ClearAll(); }
            if (CommonFunctions.VehicleExists(vehicle))
            {
                if (!IsAircraft(vehicle)) { Function.Call(Hash.BRING_VEHICLE_TO_HALT, vehicle, 3f, 1, false); }
                vehicle!.RoofState = DrivingData.RoofState;
            }

            if (_driverCreated && CommonFunctions.PedExists(driver))
            {
                if (player.IsInVehicle(vehicle) && (giveWheelBack || ConfigurationHandling.Configuration.WarpPlayerBack))
                {
                    driver!.Delete();
                    CommonFunctions.WarpIntoVehicle(player, vehicle, -1);
                }
                else { driver!.MarkAsNoLongerNeeded(); }
            }

            TaskMediator.AbortDisplayHelpText();
            _driverCreated = false;
            _helipad = null;
            _runway = null;
            DrivingData.Driver = null;
            DrivingData.DrivingIsActive = false;
            AutodriveRequested = false;
        }

        /// <summary>
        /// Gives the drive, aircraft at the height they had when the autopilot started, and shows
        /// where it goes.
        /// </summary>
        private void Engage()
        {
            var vehicle = DrivingData.Vehicle!;
            if (IsAircraft(vehicle))
            {
                DrivingData.DesiredAltitude = CommonFunctions.RoundToFactor((short)vehicle.Position.Z, 10);
                HelicopterHandling.SetRetractableGearState(vehicle, RetractableGearState.Retracted);
            }
            if (vehicle.Model.IsPlane)
            {
                TaskMediator.DisplayHelpText("Press " + _keyHandling.GetAutolandKeyName() + " to land.", false);
            }

            DrivingData.DrivingIsActive = true;
            GiveTask();
            UI.ShowSubtitle(DrivingData.Message);
        }

        private void GiveTask()
        {
            var vehicle = DrivingData.Vehicle!;
            var speed = CommonFunctions.CorrectedSpeed(DrivingData.DesiredSpeed);
            _aim = DrivingData.TargetType == TypeOfTarget.MovingTarget ? DrivingData.MovingTarget!.Position : DrivingData.StaticTarget;

            if (vehicle.Model.IsHelicopter)
            {
                Function.Call(Hash.TASK_HELI_MISSION, DrivingData.Driver, vehicle, 0, 0, _aim.X, _aim.Y, DrivingData.DesiredAltitude,
                    HELI_MISSION_GOTO, speed, ARRIVAL_DISTANCE, -1f, DrivingData.DesiredAltitude, DrivingData.DesiredAltitude, -1f, 0);
            }
            else if (vehicle.Model.IsPlane)
            {
                Function.Call(Hash.TASK_PLANE_MISSION, DrivingData.Driver, vehicle, 0, 0, _aim.X, _aim.Y, DrivingData.DesiredAltitude,
                    PLANE_MISSION_GOTO, speed, 0f, -1f, DrivingData.DesiredAltitude, DrivingData.DesiredAltitude);
            }
            else { DrivingData.Driver!.Task.DriveTo(vehicle, _aim, ARRIVAL_DISTANCE, speed, (int)DrivingData.DrivingStyle); }
        }

        /// <summary>
        /// Ends a drive that has arrived, lost its vehicle or its player, renews the aim on a moving
        /// target and leads a landing to its end.
        /// </summary>
        private void OnTick()
        {
            if (!DrivingData.DrivingIsActive) { return; }

            var vehicle = DrivingData.Vehicle;
            if (!CommonFunctions.VehicleExists(vehicle) || !Game.Player.Character.IsInVehicle(vehicle))
            {
                Disengage(false);
                return;
            }

            if (ConfigurationHandling.Configuration.KillEnemies) { Autokill.KillEnemiesAround(); }

            if (_helipad.HasValue)
            {
                if (vehicle!.Position.DistanceTo(_helipad.Value) < ARRIVAL_DISTANCE && vehicle.Speed < 1f)
                {
                    UI.ShowSubtitle("Landed.");
                    Disengage(false);
                }
            }
            else if (_runway != null) { OnTickLandingPlane(vehicle!, _runway); }
            else if (DrivingData.TargetType == TypeOfTarget.MovingTarget)
            {
                if (!CommonFunctions.VehicleExists(DrivingData.MovingTarget))
                {
                    UI.ShowSubtitle("~y~The vehicle to follow is gone.~w~");
                    Disengage(false);
                }
                else if (DrivingData.MovingTarget!.Position.DistanceTo(_aim) > ARRIVAL_DISTANCE) { GiveTask(); }
            }
            else if (!IsAircraft(vehicle) && vehicle!.Position.DistanceTo2D(DrivingData.StaticTarget) < ARRIVAL_DISTANCE)
            {
                UI.ShowSubtitle("Arrived at " + DrivingData.StaticTarget.GetStreetNameAtPosition() + ".");
                Disengage(false);
            }
        }

        /// <summary>
        /// Near the approach point the plane is given the landing from RwyStart towards RwyEnd;
        /// stopped on that runway, the autopilot ends.
        /// </summary>
        private void OnTickLandingPlane(Vehicle vehicle, Runway runway)
        {
            var approach = runway.ApproachPoint.PersistableData;
            if (!_approachReached && vehicle.Position.DistanceTo(new Vector3(approach.X, approach.Y, approach.Z)) < APPROACH_DISTANCE)
            {
                _approachReached = true;
                HelicopterHandling.SetRetractableGearState(vehicle, RetractableGearState.Deployed);
                Function.Call(Hash.TASK_PLANE_LAND, DrivingData.Driver, vehicle, runway.RwyStart.X, runway.RwyStart.Y,
                    runway.RwyStart.Z, runway.RwyEnd.X, runway.RwyEnd.Y, runway.RwyEnd.Z);
                return;
            }

            var onRunway = vehicle.Position.DistanceTo2D(runway.RwyStart) + vehicle.Position.DistanceTo2D(runway.RwyEnd) <=
                           runway.RwyStart.DistanceTo2D(runway.RwyEnd) + ARRIVAL_DISTANCE &&
                           Math.Abs(vehicle.Position.Z - runway.RwyStart.Z) < ARRIVAL_DISTANCE;
            if (_approachReached && onRunway && vehicle.Speed < 1f)
            {
                UI.ShowSubtitle("Landed.");
                Disengage(false);
            }
        }

        /// <summary>
        /// Follows the vehicle nearest to the waypoint; without one nothing starts.
        /// </summary>
        private void StartToMovingTarget()
        {
            var waypoint = CommonFunctions.GetWaypoint();
            DrivingData.MovingTarget = waypoint == null
                ? null
                : World.GetNearbyVehicles(waypoint.Position, 10f)
                    .Where(vehicle => vehicle != Game.Player.Character.CurrentVehicle)
                    .OrderBy(vehicle => vehicle.Position.DistanceTo2D(waypoint.Position))
                    .FirstOrDefault();
            if (DrivingData.MovingTarget == null)
            {
                UI.ShowSubtitle("~y~Please set a waypoint on the vehicle to follow.~w~");
                AutodriveRequested = false;
            }
            else if (TakeControl())
            {
                DrivingData.TargetType = TypeOfTarget.MovingTarget;
                DrivingData.Message = "Following " + DrivingData.MovingTarget.DisplayName + ".";
                Engage();
            }
        }

        /// <summary>
        /// Sets the waypoint as the target, on the street next to it with StopOnStreet, and starts.
        /// Without a waypoint nothing starts.
        /// </summary>
        private void StartToWaypoint()
        {
            var waypoint = CommonFunctions.GetWaypoint();
            if (waypoint == null)
            {
                UI.ShowSubtitle("~y~Please set a waypoint first.~w~");
                AutodriveRequested = false;
                return;
            }
            if (!TakeControl()) { return; }

            DrivingData.TargetType = TypeOfTarget.StaticTarget;
            DrivingData.StaticTarget = ConfigurationHandling.Configuration.StopOnStreet && DrivingData.Vehicle!.Model.IsGroundVehicle()
                ? CommonVectorFunctions.GetNextPositionOnStreet(waypoint.Position)
                : waypoint.Position;
            DrivingData.Message = "Autopilot heading to " + DrivingData.StaticTarget.GetStreetNameAtPosition() + ".";
            Engage();
        }

        /// <summary>
        /// Takes the player's vehicle and puts a driver at its wheel: the player with
        /// AlwaysDriveYourself, else a ped that already drives, else a created driver of DriverModel
        /// (or a random one with AllowRandomDriverModel) while the player moves to a free passenger
        /// seat. With no driver to be had or no free seat, the player drives.
        /// </summary>
        private bool TakeControl()
        {
            var player = Game.Player.Character;
            var vehicle = player.CurrentVehicle;
            if (!CommonFunctions.VehicleExists(vehicle))
            {
                UI.ShowSubtitle("~y~The autopilot is only available in a vehicle.~w~");
                AutodriveRequested = false;
                return false;
            }

            DrivingData.Vehicle = vehicle;
            DrivingData.RoofState = vehicle.RoofState;
            DrivingData.Driver = player;
            var pedAtWheel = vehicle.GetPedOnSeat(VehicleSeat.Driver);
            var seat = vehicle.GetFreePassengerSeat();
            if (CommonFunctions.PedExists(pedAtWheel) && pedAtWheel != player) { DrivingData.Driver = pedAtWheel; }
            else if (!ConfigurationHandling.Configuration.AlwaysDriveYourself && seat != -3)
            {
                CommonFunctions.WarpIntoVehicle(player, vehicle, seat);
                var driver = CommonFunctions.CreatePedOnSeat(vehicle, -1, new Model(ConfigurationHandling.Configuration.DriverModel));
                if (driver == null && ConfigurationHandling.Configuration.AllowRandomDriverModel)
                {
                    driver = CommonFunctions.CreateRandomPedOnSeat(vehicle, -1);
                }

                if (CommonFunctions.PedExists(driver))
                {
                    _driverCreated = true;
                    driver.IsVisible = !ConfigurationHandling.Configuration.InvisibleDriver;
                    driver.BlockPermanentEvents = true;
                    DrivingData.Driver = driver;
                }
                else { CommonFunctions.WarpIntoVehicle(player, vehicle, -1); }
            }

            DrivingData.Driver.SetDriverBehavior(new DriverBehavior
            {
                Ability = 1f,
                Aggressiveness = 0f,
                SteersAroundObjects = true,
                SteersAroundPeds = true,
                SteersAroundVehicles = true
            });
            return true;
        }
    }
}
