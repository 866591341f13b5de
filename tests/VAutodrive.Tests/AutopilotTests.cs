/*
 * Tests the ground autopilot by starting the scripted host with chosen settings, seating the
 * player in a blista with a waypoint 300 m east and pressing the mod's keys. Starting a drive
 * creates a driver ped 3 unless the player drives himself. The assertions follow that driver's
 * printed task, the player's seat and the subtitles through the start, key changes, arrival and
 * the end of the drive.
 */
using System;
using Xunit;

namespace VAutodrive.Tests
{
    /// <summary>
    /// Jobs 2 to 6 and 11: the autopilot on the ground, through KeyHandling as the host drives it.
    /// </summary>
    public class AutopilotTests
    {
        /// <summary>
        /// The task line printed when the created driver, of the default model, is sent to the
        /// waypoint; tests append the speed and style they expect.
        /// </summary>
        private const string CreatedDriverDrives = "task: ped 3 (ig_lamardavis) drive vehicle 2 (blista) to (300, 0, 0)";

        /// <summary>
        /// AlwaysDriveYourself is set to false before configure runs, so a created driver is the
        /// default, yet a test can still turn it back on, as
        /// PlayerDrivesHimselfWithAlwaysDriveYourself does.
        /// </summary>
        private static void InCarWithWaypoint(Action<ConfigurationContainer> configure = null)
        {
            ModHost.Start(configuration =>
            {
                configuration.AlwaysDriveYourself = false;
                configure?.Invoke(configuration);
            });
            ModHost.Run("spawn blista 0 0 0", "seat player 2 -1", "waypoint 300 0 0");
        }

        [Fact]
        public void CreatedDriverDrivesToTheWaypointAndGivesTheWheelBackOnArrival()
        {
            InCarWithWaypoint();

            var start = ModHost.Run("key J");
            // Moving the car onto the waypoint and ticking once makes the drive notice its
            // arrival.
            var arrival = ModHost.Run("move 2 300 0 0", "tick");

            // At the start the player moves to passenger seat 0, freeing seat -1 for the created
            // driver.
            Assert.Contains("seat: ped 1 (player_zero) in vehicle 2 (blista) seat 0", start);
            Assert.Contains(CreatedDriverDrives + " at 22.73 style 1074528683", start);
            Assert.Contains("subtitle: Arrived at Street 0.", arrival);
            Assert.Contains("deleted: ped 3 (ig_lamardavis)", arrival);
            Assert.Contains("seat: ped 1 (player_zero) in vehicle 2 (blista) seat -1", arrival);
            Assert.False(DrivingData.DrivingIsActive);
        }

        [Fact]
        public void WithoutWaypointNothingStarts()
        {
            InCarWithWaypoint();

            // The waypoint is cleared after setup, so J finds none and neither a task nor a ped
            // may appear.
            var output = ModHost.Run("waypoint off", "key J");

            Assert.Contains("subtitle: ~y~Please set a waypoint first.~w~", output);
            Assert.DoesNotContain("task:", output);
            Assert.DoesNotContain("created:", output);
        }

        [Fact]
        public void JAgainEndsTheDrive()
        {
            InCarWithWaypoint();
            // The wait lets the drive run before the second J ends it.
            ModHost.Run("key J", "wait 300");

            var output = ModHost.Run("key J");

            Assert.Contains("task: ped 3 (ig_lamardavis) none", output);
            Assert.Contains("native: BRING_VEHICLE_TO_HALT(vehicle 2 (blista)", output);
            Assert.Contains("deleted: ped 3", output);
        }

        [Fact]
        public void WithoutWarpPlayerBackTheCreatedDriverStays()
        {
            InCarWithWaypoint(configuration => configuration.WarpPlayerBack = false);
            ModHost.Run("key J", "wait 300");

            var output = ModHost.Run("key J");

            // Without WarpPlayerBack the driver is neither deleted nor replaced by the player on
            // seat -1.
            Assert.DoesNotContain("deleted:", output);
            Assert.DoesNotContain("seat -1", output);
        }

        [Fact]
        public void PlayerDrivesHimselfWithAlwaysDriveYourself()
        {
            InCarWithWaypoint(configuration => configuration.AlwaysDriveYourself = true);

            var output = ModHost.Run("key J");

            Assert.DoesNotContain("created:", output);
            Assert.Contains("task: ped 1 (player_zero) drive vehicle 2 (blista) to (300, 0, 0)", output);
        }

        [Fact]
        public void StopOnStreetStopsOnTheStreetNextToTheWaypoint()
        {
            InCarWithWaypoint(configuration => configuration.StopOnStreet = true);

            // The waypoint lies 40 m off the street at (300, 40, 0), yet the task still targets
            // (300, 0, 0), the street position next to it.
            var output = ModHost.Run("waypoint 300 40 0", "key J");

            Assert.Contains(CreatedDriverDrives, output);
        }

        [Fact]
        public void ModelThatCannotBeMadeGivesARandomDriverWhenAllowed()
        {
            InCarWithWaypoint(configuration => configuration.DriverModel = "no_such_model");

            var output = ModHost.Run("key J");

            // Only the "a_" prefix of the random model is matched.
            Assert.Contains("created: ped 3 (a_", output);
            Assert.Contains("task: ped 3 (a_", output);
        }

        [Fact]
        public void ModelThatCannotBeMadeLetsThePlayerDriveWithoutRandomDrivers()
        {
            InCarWithWaypoint(configuration =>
            {
                configuration.DriverModel = "no_such_model";
                configuration.AllowRandomDriverModel = false;
            });

            var output = ModHost.Run("key J");

            // With random models forbidden no ped is created, and the player takes both the wheel
            // and the drive task himself.
            Assert.DoesNotContain("created:", output);
            Assert.Contains("seat: ped 1 (player_zero) in vehicle 2 (blista) seat -1", output);
            Assert.Contains("task: ped 1 (player_zero) drive", output);
        }

        [Fact]
        public void SpeedKeysChangeTheSpeedButNeverBelowZero()
        {
            InCarWithWaypoint();
            ModHost.Run("key J");

            // Right raises the speed from 22.73 to 27.27; Ctrl+Left and Ctrl+Right then step by
            // one mph, from 59 to 60.
            Assert.Contains(CreatedDriverDrives + " at 27.27", ModHost.Run("key Right"));
            Assert.Contains("subtitle: Speed: 59 mph", ModHost.Run("key Ctrl+Left"));
            Assert.Contains("subtitle: Speed: 60 mph", ModHost.Run("key Ctrl+Right"));
            // Seven Left presses more than use up 60 mph, so the last subtitle shows the speed
            // held at 0 rather than going negative, and DesiredSpeed confirms it.
            var slowest = ModHost.Run("key Left", "key Left", "key Left", "key Left", "key Left", "key Left", "key Left");
            Assert.EndsWith("subtitle: Speed: 0 mph" + Environment.NewLine, slowest);
            Assert.Equal(0f, DrivingData.DesiredSpeed);
        }

        [Fact]
        public void StyleKeysStepThroughTheStylesAndStopAtTheEnds()
        {
            InCarWithWaypoint();
            ModHost.Run("key J");

            // Shift+Left shows Normal, and the next Shift+Right re-issues the task with another
            // style value; three more presses run past the last style, which stays Reckless
            // without an error line.
            Assert.Contains("subtitle: Driving style: Normal", ModHost.Run("key Shift+Left"));
            Assert.Contains(CreatedDriverDrives + " at 22.73 style 1074528575", ModHost.Run("key Shift+Right"));
            ModHost.Run("key Shift+Right", "key Shift+Right");
            var pastTheEnd = ModHost.Run("key Shift+Right");
            Assert.Contains("subtitle: Driving style: Reckless", pastTheEnd);
            Assert.DoesNotContain("error", pastTheEnd);
        }

        [Fact]
        public void HornAndSirenOnlyWhileTheAutopilotDrives()
        {
            InCarWithWaypoint();

            // Before J the horn key does nothing.
            Assert.DoesNotContain("horn:", ModHost.Run("key E"));
            ModHost.Run("key J");
            Assert.Contains("horn: vehicle 2 (blista)", ModHost.Run("key E"));
            Assert.Contains("siren on: vehicle 2 (blista)", ModHost.Run("key S"));
        }

        [Fact]
        public void MovementKeyWithQuickReleaseGivesThePlayerTheWheel()
        {
            InCarWithWaypoint(configuration => configuration.QuickRelease = true);
            ModHost.Run("key J");

            // W is a movement key; with QuickRelease it ends the drive at once and hands back the
            // driver's seat.
            var output = ModHost.Run("key W");

            Assert.Contains("deleted: ped 3", output);
            Assert.Contains("seat: ped 1 (player_zero) in vehicle 2 (blista) seat -1", output);
        }

        [Fact]
        public void MovementKeyWithoutQuickReleaseOnlyReminds()
        {
            InCarWithWaypoint();
            ModHost.Run("key J");

            var output = ModHost.Run("key W");

            Assert.Contains("subtitle: ~y~Vehicle is still on autopilot.~w~", output);
            Assert.True(DrivingData.DrivingIsActive);
        }

        [Fact]
        public void PlayerLeavingTheVehicleEndsTheDrive()
        {
            InCarWithWaypoint();
            ModHost.Run("key J");

            // Moving the player 10 m away takes him out of the car, and the next tick ends the
            // drive.
            var output = ModHost.Run("player 0 10 0", "tick");

            Assert.Contains("task: ped 3 (ig_lamardavis) none", output);
            Assert.False(DrivingData.DrivingIsActive);
        }

        [Fact]
        public void KillEnemiesKillsEnemiesButSparesPlayerCharacters()
        {
            InCarWithWaypoint(configuration => configuration.KillEnemies = true);
            // Ped 3 is a hostile gang member and ped 4 a player character who is shooting; only
            // the first may be killed on the tick.
            ModHost.Run("spawn g_m_y_ballasout_01 20 0 0", "set 3 hostile", "spawn player_one 30 0 0", "set 4 shooting", "key J");

            var output = ModHost.Run("tick");

            Assert.Contains("killed: ped 3", output);
            Assert.DoesNotContain("killed: ped 4", output);
        }
    }
}
