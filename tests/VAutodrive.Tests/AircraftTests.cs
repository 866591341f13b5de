/*
 * Tests the aircraft autopilot and autoland by sending text commands to the scripted game host and
 * asserting on the lines it prints. Each test restarts the host, spawns an aircraft as vehicle 2
 * and seats the player at its controls. It then presses keys, moves the vehicle or advances ticks.
 * It matches the printed mission tasks, subtitles and landing gear states along the way, and for a
 * landing follows it from start to touchdown.
 */
using Xunit;

namespace VAutodrive.Tests
{
    /// <summary>
    /// Jobs 13 and 14: the aircraft autopilot and autoland, through KeyHandling.
    /// </summary>
    public class AircraftTests
    {
        /// <summary>
        /// Seat -1 is the driver's seat, so the player starts at the controls; restarting the host
        /// first keeps the spawned aircraft at handle 2, as every assertion expects.
        /// </summary>
        private static void InAircraft(string model, string position)
        {
            ModHost.Start();
            ModHost.Run("spawn " + model + " " + position, "seat player 2 -1");
        }

        [Fact]
        public void JInAHelicopterFliesToTheWaypointAtItsHeightWithTheGearRetracted()
        {
            // The helicopter is spawned at 151 m, yet the asserted mission height is 150; gear
            // state 3 is what the host prints for the retracted gear.
            InAircraft("maverick", "0 0 151");

            var output = ModHost.Run("waypoint 500 500 0", "key J");

            Assert.Contains("landing gear: vehicle 2 (maverick) state 3", output);
            Assert.Contains("task: ped 1 (player_zero) TASK_HELI_MISSION(vehicle 2 (maverick), 0, 0, 500, 500, 150, 4,", output);
        }

        [Fact]
        public void LLandsAHelicopterOnTheHelipadOfTheBlipMapUnderTheWaypoint()
        {
            InAircraft("maverick", "0 0 150");
            // Ctrl+Shift+A is pressed before the waypoint is set, and the waypoint lies on the
            // LSIA helipad, so the landing names that pad; the next test, without it, lands at a
            // bare waypoint.
            ModHost.Run("key Ctrl+Shift+A", "waypoint -1145.4805 -2865.0203 13.661566");

            var landing = ModHost.Run("key L");
            // Moving the helicopter onto the pad and ticking once lets the running landing notice
            // it has arrived, report it and end driving.
            var landed = ModHost.Run("move 2 -1145.4805 -2865.0203 13.661566", "tick");

            Assert.Contains("landing gear: vehicle 2 (maverick) state 0", landing);
            Assert.Contains("TASK_HELI_MISSION(vehicle 2 (maverick), 0, 0, -1145.48, -2865.02, 13.66, 20, 22.73, 0, 150,", landing);
            Assert.Contains("subtitle: Landing at Helipad LSIA.", landing);
            Assert.Contains("subtitle: Landed.", landed);
            Assert.False(DrivingData.DrivingIsActive);
        }

        [Fact]
        public void LLandsAHelicopterAtTheWaypointWithoutBlipMap()
        {
            InAircraft("maverick", "0 0 150");

            var output = ModHost.Run("waypoint 100 200 0", "key L");

            Assert.Contains("TASK_HELI_MISSION(vehicle 2 (maverick), 0, 0, 100, 200, 0, 20,", output);
            Assert.Contains("subtitle: Landing at NotDecoratedBlip.", output);
        }

        [Fact]
        public void LLandsAPlaneOnTheRunwayWhoseApproachIsNearest()
        {
            InAircraft("shamal", "2000 4000 300");
            // L only acts while the autopilot runs (see LInAPlaneWithoutAutopilotIsIgnored), so J
            // and a wait come first.
            ModHost.Run("waypoint 0 0 0", "key J", "wait 300");

            var approach = ModHost.Run("key L");
            // Reaching the approach point at 1281, 4463, 60 switches from the approach mission to
            // a runway landing between two runway points, with the gear lowered (state 0).
            var landing = ModHost.Run("move 2 1281 4463 60", "tick");
            var landed = ModHost.Run("move 2 1900 4700 43", "tick");

            Assert.Contains("subtitle: Landing on Appr McKenzie Rwy07.", approach);
            Assert.Contains("TASK_PLANE_MISSION(vehicle 2 (shamal), 0, 0, 1281.49, 4463.84, 60.55,", approach);
            Assert.Contains("landing gear: vehicle 2 (shamal) state 0", landing);
            Assert.Contains("TASK_PLANE_LAND(vehicle 2 (shamal), 1706.09, 4640.15, 43.44, 2045.17, 4768.63, 41.06)", landing);
            Assert.Contains("subtitle: Landed.", landed);
        }

        [Fact]
        public void PlaneOnAutopilotShowsTheAutolandKeyUntilItEnds()
        {
            InAircraft("shamal", "2000 4000 300");

            Assert.Contains("help: Press L to land.", ModHost.Run("waypoint 0 0 0", "key J", "tick"));
            ModHost.Run("wait 300", "key J", "tick");
            // The second J ends the autopilot, and the help text is cleared with it.
            Assert.Null(GTA.Host.HelpText);
        }

        [Fact]
        public void OnlyASeaplaneLandsOnWater()
        {
            // Both models start at the same spot near Lake Vinewood, and only the dodo picks the
            // lake runway.
            InAircraft("dodo", "1000 -80 100");
            ModHost.Run("waypoint 0 0 0", "key J", "wait 300");
            Assert.Contains("Landing on Appr Lake Vinewood Rwy28.", ModHost.Run("key L"));

            // InAircraft restarts the host, so the shamal run does not see the dodo.
            InAircraft("shamal", "1000 -80 100");
            ModHost.Run("waypoint 0 0 0", "key J", "wait 300");
            Assert.DoesNotContain("Lake Vinewood", ModHost.Run("key L"));
        }

        [Fact]
        public void VtolAndBlimpAreNotYetSupported()
        {
            InAircraft("avashut", "0 0 100");
            Assert.Contains("subtitle: ~y~VTOL autoland not yet supported!~w~", ModHost.Run("key L"));

            InAircraft("blimp", "0 0 100");
            Assert.Contains("subtitle: ~y~Blimp autoland not yet supported!~w~", ModHost.Run("key L"));
        }

        [Fact]
        public void LInAPlaneWithoutAutopilotIsIgnored()
        {
            InAircraft("shamal", "2000 4000 300");

            Assert.DoesNotContain("Landing", ModHost.Run("key L"));
        }

        [Fact]
        public void EndingInTheAirGivesThePlayerTheControls()
        {
            // With AlwaysDriveYourself off a driver ped 3 is created; on the ground WarpPlayerBack
            // off keeps that driver (see AutopilotTests), but in the air it is still deleted and
            // the player retakes the driver's seat.
            ModHost.Start(configuration =>
            {
                configuration.AlwaysDriveYourself = false;
                configuration.WarpPlayerBack = false;
            });
            ModHost.Run("spawn maverick 0 0 150", "seat player 2 -1", "waypoint 500 500 0", "key J", "wait 300");

            var output = ModHost.Run("key J");

            Assert.Contains("deleted: ped 3", output);
            Assert.Contains("seat: ped 1 (player_zero) in vehicle 2 (maverick) seat -1", output);
        }
    }
}
