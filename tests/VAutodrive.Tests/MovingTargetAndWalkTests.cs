/*
 * Tests autowalk, the seat switch and following a vehicle at the waypoint, using host commands to
 * build a small world and then pressing J with or without modifiers. Entity numbers follow spawn
 * order, with the player as ped 1, so "seat player 2 -1" puts the player in the driver seat of the
 * first spawned vehicle. Each test starts from the default settings unless it changes them, and
 * checks the printed task, seat and subtitle lines.
 */
using GTA;
using Xunit;

namespace VAutodrive.Tests
{
    /// <summary>
    /// Jobs 7, 8 and 15: autowalk, the seat switch and moving target navigation, through KeyHandling.
    /// </summary>
    public class MovingTargetAndWalkTests
    {
        [Fact]
        public void CtrlJFollowsTheVehicleAtTheWaypoint()
        {
            ModHost.Start();
            // The sheriff becomes vehicle 3, and the waypoint sits on it.
            ModHost.Run("spawn blista 0 0 0", "seat player 2 -1", "spawn sheriff 100 0 0", "waypoint 100 0 0");

            var start = ModHost.Run("key Ctrl+J");
            // Moving vehicle 3 and ticking retargets the drive, from (100, 0, 0) to (150, 0, 0).
            var followed = ModHost.Run("move 3 150 0 0", "tick");
            // A second Ctrl+J stops following and clears the player's task.
            var end = ModHost.Run("key Ctrl+J");
            ModHost.Run("waypoint 150 0 0", "wait 300", "key Ctrl+J");
            // Following is restarted, and vehicle 3 is then deleted directly, so the next tick
            // finds it gone, clears the task and sets DrivingIsActive to false.
            ModHost.Capture(() => World.Entities[3].Delete());
            var gone = ModHost.Run("tick");

            Assert.Contains("task: ped 1 (player_zero) drive vehicle 2 (blista) to (100, 0, 0)", start);
            Assert.Contains("subtitle: Following SHERIFF.", start);
            Assert.Contains("task: ped 1 (player_zero) drive vehicle 2 (blista) to (150, 0, 0)", followed);
            Assert.Contains("task: ped 1 (player_zero) none", end);
            Assert.Contains("subtitle: ~y~The vehicle to follow is gone.~w~", gone);
            Assert.Contains("task: ped 1 (player_zero) none", gone);
            Assert.False(DrivingData.DrivingIsActive);
        }

        [Fact]
        public void CtrlJWithoutVehicleAtTheWaypointStartsNothing()
        {
            ModHost.Start();
            // The waypoint at 300 is far from the sheriff at 100, so no vehicle counts as being at
            // the waypoint.
            ModHost.Run("spawn blista 0 0 0", "seat player 2 -1", "spawn sheriff 100 0 0", "waypoint 300 0 0");

            var output = ModHost.Run("key Ctrl+J");

            Assert.Contains("subtitle: ~y~Please set a waypoint on the vehicle to follow.~w~", output);
            Assert.DoesNotContain("task:", output);
        }

        [Fact]
        public void JOnFootWalksToTheWaypointAtThePaceChosen()
        {
            ModHost.Start();
            ModHost.Run("player 0 0 0", "waypoint 100 0 0");

            // The fourth argument of TASK_FOLLOW_NAV_MESH_TO_COORD is the pace. Walking starts at
            // 1, Left at the lowest pace stays at 1 without error, and each Right raises it.
            // Sprinting is 3, which the later J reuses.
            var walk = ModHost.Run("key J");
            var slowest = ModHost.Run("key Left");
            var faster = ModHost.Run("key Right");
            ModHost.Run("key Right");
            var fastest = ModHost.Run("key Right");
            // Putting the player on the waypoint and ticking detects arrival and clears the task.
            var arrived = ModHost.Run("move player 100 0 0", "tick");
            var again = ModHost.Run("wait 300", "key J");

            Assert.Contains("task: ped 1 (player_zero) TASK_FOLLOW_NAV_MESH_TO_COORD(100, 0, 0, 1,", walk);
            Assert.Contains("TASK_FOLLOW_NAV_MESH_TO_COORD(100, 0, 0, 1,", slowest);
            Assert.Contains("subtitle: Walking to the waypoint.", slowest);
            Assert.Contains("TASK_FOLLOW_NAV_MESH_TO_COORD(100, 0, 0, 2,", faster);
            Assert.Contains("subtitle: Running to the waypoint.", faster);
            Assert.Contains("subtitle: Sprinting to the waypoint.", fastest);
            Assert.DoesNotContain("error", slowest + fastest);
            Assert.Contains("task: ped 1 (player_zero) none", arrived);
            Assert.Contains("subtitle: Arrived at the waypoint.", arrived);
            Assert.Contains("TASK_FOLLOW_NAV_MESH_TO_COORD(100, 0, 0, 3,", again);
        }

        [Fact]
        public void JOnFootWithoutWaypointOnlyAsksForOne()
        {
            ModHost.Start();

            // Right with no walk under way changes nothing and starts no task.
            var output = ModHost.Run("key J", "key Right");

            Assert.Contains("subtitle: ~y~Please set a waypoint first.~w~", output);
            Assert.DoesNotContain("task:", output);
        }

        [Fact]
        public void ShiftJMovesThePlayerToAFreePassengerSeat()
        {
            // With AlwaysDriveYourself off, the player can leave the wheel once J has started the
            // autopilot, and Shift+J moves them to passenger seat 1.
            ModHost.Start(configuration => configuration.AlwaysDriveYourself = false);
            ModHost.Run("spawn blista 0 0 0", "seat player 2 -1", "waypoint 300 0 0", "key J");

            var output = ModHost.Run("key Shift+J");

            Assert.Contains("seat: ped 1 (player_zero) in vehicle 2 (blista) seat 1", output);
        }

        [Fact]
        public void ShiftJKeepsThePlayerWhoDrivesOnAutopilotOrFindsNoSeat()
        {
            ModHost.Start();
            ModHost.Run("spawn blista 0 0 0", "seat player 2 -1", "waypoint 300 0 0", "key J");
            Assert.Contains("subtitle: ~y~You are driving on autopilot yourself and stay at the wheel.~w~", ModHost.Run("key Shift+J"));

            // The bati has a single passenger seat, and the hipster (ped 3) takes it, so there is
            // no seat to move to.
            ModHost.Start();
            ModHost.Run("spawn bati 0 0 0", "seat player 2 -1", "spawn a_m_y_hipster_01 0 0 0", "seat 3 2 0");
            Assert.Contains("subtitle: ~y~No free passenger seat.~w~", ModHost.Run("key Shift+J"));
        }
    }
}
