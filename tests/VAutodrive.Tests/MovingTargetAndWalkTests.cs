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
            ModHost.Run("spawn blista 0 0 0", "seat player 2 -1", "spawn sheriff 100 0 0", "waypoint 100 0 0");

            var start = ModHost.Run("key Ctrl+J");
            var followed = ModHost.Run("move 3 150 0 0", "tick");
            var end = ModHost.Run("key Ctrl+J");

            Assert.Contains("task: ped 1 (player_zero) drive vehicle 2 (blista) to (100, 0, 0)", start);
            Assert.Contains("subtitle: Following SHERIFF.", start);
            Assert.Contains("task: ped 1 (player_zero) drive vehicle 2 (blista) to (150, 0, 0)", followed);
            Assert.Contains("task: ped 1 (player_zero) none", end);
        }

        [Fact]
        public void CtrlJWithoutVehicleAtTheWaypointStartsNothing()
        {
            ModHost.Start();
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

            var walk = ModHost.Run("key J");
            var faster = ModHost.Run("key Right");
            var arrived = ModHost.Run("move player 100 0 0", "tick");

            Assert.Contains("task: ped 1 (player_zero) TASK_FOLLOW_NAV_MESH_TO_COORD(100, 0, 0, 1,", walk);
            Assert.Contains("TASK_FOLLOW_NAV_MESH_TO_COORD(100, 0, 0, 2,", faster);
            Assert.Contains("subtitle: Running to the waypoint.", faster);
            Assert.Contains("task: ped 1 (player_zero) none", arrived);
            Assert.Contains("subtitle: Arrived at the waypoint.", arrived);
        }

        [Fact]
        public void JOnFootWithoutWaypointOnlyAsksForOne()
        {
            ModHost.Start();

            var output = ModHost.Run("key J", "key Right");

            Assert.Contains("subtitle: ~y~Please set a waypoint first.~w~", output);
            Assert.DoesNotContain("task:", output);
        }

        [Fact]
        public void ShiftJMovesThePlayerToAFreePassengerSeat()
        {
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

            ModHost.Start();
            ModHost.Run("spawn bati 0 0 0", "seat player 2 -1", "spawn a_m_y_hipster_01 0 0 0", "seat 3 2 0");
            Assert.Contains("subtitle: ~y~No free passenger seat.~w~", ModHost.Run("key Shift+J"));
        }
    }
}
