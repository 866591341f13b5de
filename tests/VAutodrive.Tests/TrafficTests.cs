/*
 * Spawns vehicles and peds around the player with host commands, presses M, Shift+M or
 * Ctrl+Shift+A, and checks the printed tasks, deletions and blips. M gives nearby drivers a flee
 * task, except companions and emergency vehicles with the siren on. Shift+M sets driverless
 * vehicles cruising and deletes them once the player is far away. Ctrl+Shift+A toggles a blip map
 * of helipads or approaches, read from the helipad file or written there first.
 */
using System.IO;
using GTA;
using Xunit;

namespace VAutodrive.Tests
{
    /// <summary>
    /// Jobs 9, 10 and 12: fleeing drivers, vehicle movers and the blip map, through KeyHandling.
    /// </summary>
    public class TrafficTests
    {
        [Fact]
        public void MMakesDriversAroundFleeButLeavesCompanionsAndPedsOnFoot()
        {
            ModHost.Start();
            // Blista 2 is driven by ped 3, blista 4 by ped 5, who is marked as a friend, and ped 6
            // is on foot. Only ped 3 may flee.
            ModHost.Run("spawn blista 10 0 0", "spawn a_m_y_hipster_01 10 0 0", "seat 3 2 -1",
                "spawn blista 20 0 0", "spawn a_m_y_hipster_01 20 0 0", "seat 5 4 -1", "set 5 friend",
                "spawn a_m_y_hipster_01 30 0 0");

            var output = ModHost.Run("key M");

            Assert.Contains("subtitle: Causing other drivers to flee.", output);
            Assert.Contains("task: ped 3 (a_m_y_hipster_01) flee from ped 1 (player_zero)", output);
            Assert.DoesNotContain("task: ped 5", output);
            Assert.DoesNotContain("task: ped 6", output);
        }

        [Fact]
        public void EmergencyVehicleWithSirenOnKeepsCruising()
        {
            ModHost.Start();
            // The police car (2) is driven by the cop (3), and its siren is set directly on the
            // entity. M then gives that driver a cruise task at 29.55 with style 6 instead of a
            // flee task.
            ModHost.Run("spawn police 10 0 0", "spawn s_m_y_cop_01 10 0 0", "seat 3 2 -1");
            ((Vehicle)World.Entities[2]).SirenActive = true;

            var output = ModHost.Run("key M");

            Assert.Contains("task: ped 3 (s_m_y_cop_01) cruise with vehicle 2 (police) at 29.55 style 6", output);
            Assert.DoesNotContain("flee from", output);
        }

        [Fact]
        public void ShiftMSendsDriverlessVehiclesOffAndDeletesThemOutOfView()
        {
            ModHost.Start();
            // Blistas 2, 3 and 4 are spawned, and the player sits in 4 before being placed at the
            // origin. Vehicle 5 is set on fire, and vehicle 6 is a police car.
            ModHost.Run("spawn blista 10 0 0", "spawn blista 20 0 0", "spawn blista 30 0 0", "seat player 4 -1", "player 0 0 0", "spawn blista 40 0 0",
                "spawn police 50 0 0");
            ((Vehicle)World.Entities[5]).IsOnFire = true;

            // Vehicles 2, 3 and 6 are sent cruising at 15.91 with style 786603. Vehicle 4 gets no
            // driver, and the burning vehicle 5 is not touched.
            var called = ModHost.Run("key Shift+M");
            var nearby = ModHost.Run("tick");
            // Nothing is deleted while the player is near. At 500 away, the next tick deletes
            // vehicles 2 and 3.
            var away = ModHost.Run("player 500 0 0", "tick");

            Assert.Contains("subtitle: Vehicle movers called.", called);
            Assert.Contains("cruise with vehicle 2 (blista) at 15.91 style 786603", called);
            Assert.Contains("cruise with vehicle 3 (blista)", called);
            Assert.Contains("cruise with vehicle 6 (police) at 15.91 style 786603", called);
            Assert.DoesNotContain("vehicle 4 (blista) seat -1", called);
            Assert.DoesNotContain("vehicle 5", called);
            Assert.DoesNotContain("deleted:", nearby);
            Assert.Contains("deleted: vehicle 2 (blista)", away);
            Assert.Contains("deleted: vehicle 3 (blista)", away);
        }

        [Fact]
        public void BlipMapShowsHelipadsInAHelicopterAndGoesOnTheSecondPress()
        {
            ModHost.Start();
            // Without the helipad file, the first press writes the default helipads and then shows
            // them.
            File.Delete(ModHost.HelipadFile);
            ModHost.Run("spawn maverick 0 0 100", "seat player 2 -1");

            var shown = ModHost.Run("key Ctrl+Shift+A");
            var removed = ModHost.Run("key Ctrl+Shift+A");

            Assert.True(File.Exists(ModHost.HelipadFile));
            Assert.Contains("blip named: blip 1 HelicopterMp 'Helipad Yacht'", shown);
            Assert.Contains("'Helipad Michael's Tennis court'", shown);
            Assert.Contains("blip removed: blip 1", removed);
            Assert.Empty(World.Blips);
            // A second ProvideHelipads call still returns the default count, so repeated loads do
            // not add duplicates.
            var helipads = new AircraftApproachData();
            helipads.ProvideHelipads();
            Assert.Equal(DefaultData.DefaultHelipads.Count, helipads.ProvideHelipads().Count);
        }

        [Fact]
        public void BlipMapWithAHelipadFileThatCannotBeWrittenSaysSo()
        {
            ModHost.Start();
            File.Delete(ModHost.HelipadFile);
            // A directory at the file path with ".tmp" appended makes the save fail. The subtitles
            // then report both the save and the read failure, and no error text is printed.
            Directory.CreateDirectory(ModHost.HelipadFile + ".tmp");
            ModHost.Run("spawn maverick 0 0 100", "seat player 2 -1");

            var output = ModHost.Run("key Ctrl+Shift+A");
            Directory.Delete(ModHost.HelipadFile + ".tmp");

            Assert.Contains("subtitle: ~r~Helipads could not be saved. Please read the troubleshooting section in the guide.~w~", output);
            Assert.Contains("subtitle: ~r~Helipads could not be read. Please read the troubleshooting section in the guide.~w~", output);
            Assert.DoesNotContain("error", output);
        }

        [Fact]
        public void BlipMapShowsWaterApproachesToSeaplanesOnly()
        {
            ModHost.Start();
            ModHost.Run("spawn shamal 0 0 100", "seat player 2 -1");
            // A plane gets the land approaches, including McKenzie, but not Lake Vinewood.
            var plane = ModHost.Run("key Ctrl+Shift+A");
            // The next press removes the plane's map, so the dodo (vehicle 3) starts a fresh map
            // that includes the water approach.
            ModHost.Run("key Ctrl+Shift+A", "spawn dodo 0 0 100", "seat player 3 -1");
            var seaplane = ModHost.Run("key Ctrl+Shift+A");

            Assert.Contains("PlaneMp 'Appr McKenzie Rwy25'", plane);
            Assert.DoesNotContain("Lake Vinewood", plane);
            Assert.Contains("PlaneMp 'Appr Lake Vinewood Rwy28'", seaplane);
        }

        [Fact]
        public void BlipMapOnFootOrInACarOnlySaysWhereItWorks()
        {
            ModHost.Start();
            // On foot or in a car, the key only prints a subtitle and places no blips.
            var onFoot = ModHost.Run("key Ctrl+Shift+A");
            var inCar = ModHost.Run("spawn blista 0 0 0", "seat player 2 -1", "key Ctrl+Shift+A");

            Assert.Contains("subtitle: ~y~Blip map only available while sitting in a helicopter or plane.~w~", onFoot);
            Assert.Contains("subtitle: ~y~Blip map only available while sitting in a helicopter or plane.~w~", inCar);
            Assert.Empty(World.Blips);
        }
    }
}
