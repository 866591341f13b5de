/*
 * Holds the shared autodrive state as static properties (driver, vehicle, targets, speed,
 * altitude, driving style) and manages a map of landing-point blips. ToggleBlipMap reads the
 * player's current vehicle and then does one of two things. It either creates blips for helipads
 * or for airplane approach points, or it removes the blips again; _blipMapIsActive records which
 * state is current. BuildTargetBlipDecorator chooses the helicopter target from the waypoint
 * blips. Vehicle must already be set before it is called, because its fallback branches read the
 * vehicle's heading and position.
 */
using System.Collections.Generic;
using System.Linq;
using Evrilin.GtaV.Common;
using GTA;
using GTA.Math;


namespace VAutodrive
{
    internal static class DrivingData
    {
        internal static List<BlipDecorator>? BlipMap { get; private set; }

        internal static BlipDecorator HelicopterTargetBlipDecorator { get; private set; } = new BlipDecorator();

        internal static short           DesiredAltitude   { get; set; }
        internal static float           DesiredSpeed      { get; set; }
        internal static Ped?            Driver            { get; set; }
        internal static bool            DrivingIsActive   { get; set; }
        internal static DorvavioDrivingStyles DrivingStyle      { get; set; }
        internal static string          Message           { get; set; } = null!;
        internal static Vehicle?        MovingTarget      { get; set; }
        internal static VehicleRoofState RoofState         { get; set; }
        internal static Vector3         StaticTarget      { get; set; }
        internal static TypeOfTarget    TargetType        { get; set; }
        internal static Vehicle?        Vehicle           { get; set; }

        internal static void BuildTargetBlipDecorator()
        {
            // When a waypoint blip sits on a known helipad, this takes the first helipad whose
            // stored position is within 10 units of StaticTarget, measured in 2D so altitude is
            // ignored.
            if (BlipsAtWaypointContainBlipDecorator()) { HelicopterTargetBlipDecorator = new AircraftApproachData().ProvideHelipads().FirstOrDefault(blipDecorator => StaticTarget.DistanceTo2D(new Vector3(blipDecorator.PersistableData!.X, blipDecorator.PersistableData.Y, blipDecorator.PersistableData.Z)) <= 10)!; }
            else
            {
                CommonFunctions.GetBlipsAtWaypoint(out var blipsAtWaypoint);
                // With no waypoint blips, the target becomes the vehicle's own position and
                // heading, and Token stays null so there is no blip to remove later.
                if (blipsAtWaypoint == null) { HelicopterTargetBlipDecorator = new BlipDecorator { DesignatedVehicleType = VehicleType.Heli, PersistableData = new BlipDecoratorPersistableData { Heading = Vehicle!.Heading, Name = "CurrentPosition", X = Vehicle.Position.X, Y = Vehicle.Position.Y, Z = Vehicle.Position.Z }, Token = null }; }
                else { HelicopterTargetBlipDecorator = new BlipDecorator { DesignatedVehicleType = VehicleType.Heli, PersistableData = new BlipDecoratorPersistableData { Heading = Vehicle!.Heading, Name = "NotDecoratedBlip", X = blipsAtWaypoint[0].Position.X, Y = blipsAtWaypoint[0].Position.Y, Z = blipsAtWaypoint[0].Position.Z }, Token = blipsAtWaypoint[0] }; }
            }
        }

        internal static void ToggleBlipMap()
        {
            // Re-read on every toggle, so the map follows whatever the player is sitting in right
            // now.
            Vehicle = Game.Player.Character.CurrentVehicle;
            if (Vehicle == null && !_blipMapIsActive)
            {
                UI.ShowSubtitle("~y~Blip map only available while sitting in a helicopter or plane.~w~");
                return;
            }

            // Toggling while on foot with the map shown still turns the map off.
            if (Vehicle == null && _blipMapIsActive)
            {
                RemoveBlipMap();
                return;
            }

            // Blimps and the Hydra are let through here even when their model reports neither
            // helicopter nor plane.
            if (!Vehicle!.Model.IsHelicopter)
            {
                if (!Vehicle.Model.IsPlane && !Vehicle.IsBlimp() && !Vehicle.IsHydra())
                {
                    UI.ShowSubtitle("~y~Blip map only available while sitting in a helicopter or plane.~w~");
                    return;
                }
            }

            // Because && binds tighter than ||, every clause requires the map to be inactive. If
            // the map is already active, all branches fail and the final else removes it. The
            // Hydra and VTOLs are caught here, before the plane branch, so they get helipads
            // rather than runways.
            if (!_blipMapIsActive && Vehicle.Model.IsHelicopter || !_blipMapIsActive && Vehicle.IsBlimp() || !_blipMapIsActive && Vehicle.IsHydra() || !_blipMapIsActive && CommonObjects.IsVTOL(Vehicle))
            {
                BlipMap = new AircraftApproachData().ProvideHelipads();
                CreateBlipMap(BlipMap, BlipSprite.HelicopterMp, BlipColor.Green);
                _blipMapIsActive = true;
            }
            else if (!_blipMapIsActive && Vehicle.Model.IsPlane && !Vehicle.IsSeaPlane() && !Vehicle.IsHydra() && !CommonObjects.IsVTOL(Vehicle))
            {
                // The plane branch passes false here, while the seaplane branch below passes true.
                BlipMap = new AircraftApproachData().ProvideAirplaneApproachPoints(false);
                CreateBlipMap(BlipMap, BlipSprite.PlaneMp, BlipColor.Blue);
                _blipMapIsActive = true;
            }
            else if (!_blipMapIsActive && Vehicle.IsSeaPlane())
            {
                BlipMap = new AircraftApproachData().ProvideAirplaneApproachPoints(true);
                CreateBlipMap(BlipMap, BlipSprite.PlaneMp, BlipColor.Blue);
                _blipMapIsActive = true;
            }
            else { RemoveBlipMap(); }
        }

        /// <summary>
        /// Matches only on X, Y and the HelicopterMp sprite, using exact float equality; the
        /// overload below also compares Z and returns the matching blip.
        /// </summary>
        private static bool BlipsAtWaypointContainBlipDecorator()
        {
            var exists = CommonFunctions.GetBlipsAtWaypoint(out var blipsAtWaypoint);
            if (blipsAtWaypoint == null || !exists) { return false; }

            var heliPads = new AircraftApproachData().ProvideHelipads();
            foreach (var blip in blipsAtWaypoint)
            {
                if (heliPads.Any(blipDecorator => blip.Position.X == blipDecorator.PersistableData!.X && blip.Position.Y == blipDecorator.PersistableData.Y && blip.Sprite == BlipSprite.HelicopterMp)) { return true; }
            }

            return false;
        }

        /// <summary>
        /// Returns the first waypoint blip whose full position and sprite match a helipad, with
        /// null and false when nothing matches or no waypoint exists.
        /// </summary>
        private static bool BlipsAtWaypointContainBlipDecorator(out Blip? decoratorCandidate)
        {
            var exists = CommonFunctions.GetBlipsAtWaypoint(out var blipsAtWaypoint);
            if (blipsAtWaypoint == null || !exists)
            {
                decoratorCandidate = null;
                return false;
            }

            var heliPads = new AircraftApproachData().ProvideHelipads();
            foreach (var blip in blipsAtWaypoint)
            {
                if (!heliPads.Any(blipDecorator => blip.Position.X == blipDecorator.PersistableData!.X && blip.Position.Y == blipDecorator.PersistableData.Y && blip.Position.Z == blipDecorator.PersistableData.Z && blip.Sprite == BlipSprite.HelicopterMp)) { continue; }

                decoratorCandidate = blip;
                return true;
            }

            decoratorCandidate = null;
            return false;
        }

        /// <summary>
        /// Each decorator gets its own world blip, stored in Token so RemoveBlipMap can delete it
        /// later.
        /// </summary>
        private static void CreateBlipMap(IEnumerable<BlipDecorator> blipDecorators, BlipSprite typeOfBlipSprite, BlipColor blipColor)
        {
            // ReSharper disable once PossibleNullReferenceException
            foreach (var blipDecorator in blipDecorators)
            {
                blipDecorator.Token        = World.CreateBlip(new Vector3(blipDecorator.PersistableData.X, blipDecorator.PersistableData.Y, blipDecorator.PersistableData.Z));
                blipDecorator.Token.Sprite = typeOfBlipSprite;
                blipDecorator.Token.Color  = blipColor;
                blipDecorator.Token.SetBlipName(blipDecorator.PersistableData.Name);
            }
        }

        private static void RemoveBlipMap()
        {
            // Nothing to remove if the map was never built.
            if (BlipMap == null) { return; }
            foreach (var blipDecorator in BlipMap) { blipDecorator.Token?.Remove(); }
            // The list is emptied after its blips are removed, so a later toggle builds a fresh
            // list.
            BlipMap.Clear();
            _blipMapIsActive = false;
        }

        /// <summary>
        /// True while map blips are shown; it decides whether ToggleBlipMap builds the map or
        /// removes it.
        /// </summary>
        private static bool _blipMapIsActive;
    }
}
