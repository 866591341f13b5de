/*
 * Drives the mod's settings menu with simulated key presses through ModHost, then checks the
 * printed menu lines and the settings file as it was last written. Each test starts from the
 * default settings. OpenAt opens the menu, moves down to one entry and queues console text for
 * entries that read a typed value. RebindFirstKeyWith goes on into the key bindings submenu and
 * offers a new combination for its first binding. The assembly disables parallel tests, so the
 * shared configuration, console redirection and host world never overlap between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Evrilin.GtaV.Common;
using Xunit;

namespace VAutodrive.Tests
{
    /// <summary>
    /// Jobs 16 and 17: the settings menu and its key bindings submenu, through MenuHandling.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Reloads the file on each access, so an assertion sees what was saved to disk and not the
        /// in-memory ConfigurationHandling.Configuration.
        /// </summary>
        private static ConfigurationContainer Saved => new XmlIo(ModHost.ConfigFile).Load<ConfigurationContainer>();

        /// <summary>
        /// index counts Down presses from the first item. The input and a newline go onto
        /// Console.In, so a prompt that reads a line gets exactly that text. For example,
        /// OpenAt(10, "abc") presses Down ten times and leaves "abc" for the perimeter prompt.
        /// </summary>
        private static string OpenAt(int index, string input = "")
        {
            ModHost.Start();
            // The reader has to be in place before Return is pressed on an entry that asks for a
            // value.
            Console.SetIn(new StringReader(input + Environment.NewLine));
            return ModHost.Run(new[] { "key Ctrl+Shift+M" }.Concat(Enumerable.Repeat("key Down", index)).ToArray());
        }

        /// <summary>
        /// Entry 5 opens the key bindings submenu. The first Return enters it and the second picks
        /// its first binding, LessAggressive, which starts as Shift+Left. The pressed combination
        /// is then offered as the new binding, and only the output of these three presses is
        /// returned.
        /// </summary>
        private static string RebindFirstKeyWith(string combination)
        {
            OpenAt(5);
            return ModHost.Run("key Return", "key Return", "key " + combination);
        }

        [Fact]
        public void ASettingIsToggledAndSaved()
        {
            var opened = OpenAt(0);

            // Return on the first item flips AllowRandomDriverModel from its default True. The
            // subtitle and the reloaded file both show False.
            var output = ModHost.Run("key Return");

            Assert.Contains("menu: VAutodrive ~b~Main configuration menu", opened);
            Assert.Contains("menu item: > Allow random driver model", opened);
            Assert.Contains("subtitle: AllowRandomDriverModel is False now.", output);
            Assert.False(Saved.AllowRandomDriverModel);
        }

        [Fact]
        public void HotKeysAreIgnoredWhileTheMenuIsOpenAndEscapeClosesIt()
        {
            OpenAt(0);
            // With the player at the wheel and a waypoint set, J is a valid autopilot key, so a
            // missing task while the menu is open comes from the menu alone.
            ModHost.Run("spawn blista 0 0 0", "seat player 2 -1", "waypoint 300 0 0");

            var whileOpen = ModHost.Run("key J");
            var closed = ModHost.Run("key Escape", "wait 300", "key J");

            Assert.DoesNotContain("task:", whileOpen);
            Assert.Contains("native: SET_MOUSE_CURSOR_VISIBLE(False)", closed);
            Assert.Contains("task: ped 1 (player_zero) drive vehicle 2 (blista)", closed);
        }

        [Fact]
        public void PerimeterThatIsNotANumberKeepsTheOldOne()
        {
            // Entry 10 is the perimeter. "abc" does not parse, so the file still holds the earlier
            // 75.
            OpenAt(10, "abc");

            var output = ModHost.Run("key Return");

            Assert.Contains("subtitle: That's not a valid number!", output);
            Assert.Equal(75f, Saved.VehicleMoversPerimeter);
        }

        [Fact]
        public void NumberEnteredForTheSpeedIsSaved()
        {
            // Entry 11 is the speed, and the typed "50" becomes the saved 50.
            OpenAt(11, "50");

            ModHost.Run("key Return");

            Assert.Equal(50f, Saved.VehicleMoversSpeed);
        }

        [Fact]
        public void BlankDriverModelKeepsTheOldOne()
        {
            OpenAt(2, " ");

            ModHost.Run("key Return");
            // A blank driver model entry writes nothing by itself. Reopening the menu and toggling
            // an entry forces a save, which shows the model is still ig_lamardavis in memory and
            // on disk.
            ModHost.Run("key Ctrl+Shift+M", "key Up", "key Up", "key Return");

            Assert.Equal("ig_lamardavis", ConfigurationHandling.Configuration.DriverModel);
            Assert.False(Saved.AllowRandomDriverModel);
            Assert.Equal("ig_lamardavis", Saved.DriverModel);
        }

        [Fact]
        public void BackspaceInTheKeyBindingsMenuComesBackToItsEntry()
        {
            OpenAt(5);
            var submenu = ModHost.Run("key Return");

            var output = ModHost.Run("key Back");

            Assert.Contains("menu: VAutodrive ~b~Key bindings configuration menu", submenu);
            Assert.Contains("subtitle: LessAggressive is currently LessAggressive = Shift+Left", submenu);
            Assert.Contains("menu item selected: Open key bindings sub menu", output);
        }

        [Fact]
        public void AKeyIsReboundAndSaved()
        {
            // Ctrl+K is used by no other binding, so it is accepted and saved with Ctrl set.
            var output = RebindFirstKeyWith("Ctrl+K");

            Assert.Contains("subtitle: New key combination is LessAggressive = Ctrl+K", output);
            var saved = KeyHandlingCommons.GetKeyContainer(Saved.Keys, "LessAggressive");
            Assert.True(saved.Ctrl);
            Assert.Equal(Keys.K, saved.Key);
        }

        [Fact]
        public void NavigationKeyCancelsTheRebinding()
        {
            // Up is a menu navigation key, so the change is refused and the saved key stays Left.
            var output = RebindFirstKeyWith("Up");

            Assert.Contains("subtitle: ~r~Invalid key! Change rejected.~w~", output);
            Assert.Equal(Keys.Left, KeyHandlingCommons.GetKeyContainer(Saved.Keys, "LessAggressive").Key);
        }

        [Fact]
        public void CombinationOfAnotherBindingIsRefused()
        {
            // J already belongs to ToggleAutopilot, so the notification names that binding and
            // nothing is saved.
            var output = RebindFirstKeyWith("J");

            Assert.Contains("notification: Key change rejected!", output);
            Assert.Contains("ToggleAutopilot", output);
            Assert.Equal(Keys.Left, KeyHandlingCommons.GetKeyContainer(Saved.Keys, "LessAggressive").Key);
        }

        [Fact]
        public void ConflictsInTheSettingsFileAreReportedAtStart()
        {
            // Setting the first binding's key to plain M collides with TriggerVehicleMovers. The
            // check runs while the scripts start, not when the menu opens.
            var output = ModHost.Start(configuration => configuration.Keys[0].Key = Keys.M);

            Assert.Contains("notification: ~y~VAutodrive: Conflicting key assignments found!~w~", output);
            Assert.Contains("TriggerVehicleMovers", output);
        }
    }
}
