/*
 * Checks the shared script services directly instead of through key presses: Notifier's
 * notifications, TaskMediator's per-frame help text and markers, Checkpoint calls by handle and
 * the game clock read through DateTime. Each test except the clock test begins with ModHost.Start.
 * Host "tick" commands advance the started scripts, and the captured output shows what each tick
 * printed or drew.
 */
using System;
using System.Drawing;
using Evrilin.GtaV.Common;
using GTA;
using GTA.Math;
using Xunit;

namespace VAutodrive.Tests
{
    /// <summary>
    /// Jobs 21, 22, 23 and 28: Notifier with NotificationTask, TaskMediator with PerFrameFunctions,
    /// Checkpoint and the game's clock.
    /// </summary>
    public class ScriptsTests
    {
        [Fact]
        public void NotificationIsShownAndAnnouncedOnTheNextTickAndHiddenAfterItsDuration()
        {
            ModHost.Start();
            var announced = 0;
            // Counts NotificationDisplaying events. The listener is removed before the asserts so
            // it cannot count events from other tests.
            Action<Notification> listener = notification => announced++;
            Notifier.NotificationDisplaying += listener;

            // Notify prints nothing by itself. The next tick shows the notification, and with a
            // duration of 20 it also hides it within that tick. A further tick prints nothing, and
            // the event fires once.
            var beforeTick = ModHost.Capture(() => Notifier.Notify("Hello", 20));
            var output = ModHost.Run("tick");
            Notifier.NotificationDisplaying -= listener;

            Assert.Empty(beforeTick);
            Assert.Contains("notification: Hello" + Environment.NewLine + "notification hidden: Hello", output);
            Assert.Empty(ModHost.Run("tick"));
            Assert.Equal(1, announced);
        }

        [Fact]
        public void NotificationWithoutDurationStaysAndIsAnnounced()
        {
            ModHost.Start();
            var announced = 0;
            Action<Notification> listener = notification => announced++;
            Notifier.NotificationDisplaying += listener;

            // With no duration the notification is shown on the first tick and stays, so the
            // second tick prints nothing more.
            ModHost.Capture(() => Notifier.Notify("Hi"));
            var output = ModHost.Run("tick", "tick");
            Notifier.NotificationDisplaying -= listener;

            Assert.Equal("notification: Hi" + Environment.NewLine, output);
            Assert.Equal(1, announced);
        }

        [Fact]
        public void HelpTextIsDrawnEveryFrameUntilAborted()
        {
            ModHost.Start();
            TaskMediator.DisplayHelpText("Help", false);

            Assert.Contains("help: Help", ModHost.Run("tick"));
            ModHost.Run("tick");
            Assert.Equal("Help", Host.HelpText);
            // Only one help text can be active. Asking for another before aborting throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => TaskMediator.DisplayHelpText("Other", false));
            TaskMediator.AbortDisplayHelpText();
            // After the abort, the next tick clears Host.HelpText to null.
            ModHost.Run("tick");
            Assert.Null(Host.HelpText);
        }

        [Fact]
        public void MarkersAreDrawnEveryFrameAndAddedOnce()
        {
            ModHost.Start();
            var marker = new Marker { Position = new Vector3(1, 2, 3), Color = Color.Red };

            // Adding a marker already in the list returns false. AddRangeOfMarkers also returns
            // false when one item is already present, yet it still adds the new one at (4, 5, 6).
            Assert.True(TaskMediator.AddMarker(marker));
            Assert.False(TaskMediator.AddMarker(marker));
            Assert.False(TaskMediator.AddRangeOfMarkers(new[] { marker, new Marker { Position = new Vector3(4, 5, 6) } }));
            TaskMediator.DrawMarkers();
            // Starting marker drawing while it already runs throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => TaskMediator.DrawMarkers());
            ModHost.Run("tick");
            Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) }, World.MarkersDrawn.ToArray());
            TaskMediator.RemoveMarker(marker);
            // After RemoveMarker, the next tick draws only the remaining marker.
            ModHost.Run("tick");
            Assert.Single(World.MarkersDrawn);
        }

        [Fact]
        public void CheckpointCallsActOnTheCheckpointPassedIn()
        {
            ModHost.Start();
            int first = 0, second = 0;
            ModHost.Capture(() =>
            {
                // Both checkpoints are created inside Capture, so their output stays out of the
                // asserted text.
                first = Checkpoint.CreateCheckpoint(CheckpointType.Arrow, new Vector3(1, 2, 3), Vector3.Zero, 5f, Color.Blue);
                second = Checkpoint.CreateCheckpoint(CheckpointType.Arrow, new Vector3(4, 5, 6), Vector3.Zero, 5f, Color.Blue);
            });

            var output = ModHost.Capture(() =>
            {
                Checkpoint.SetCheckpointColor(first, Color.Red);
                Checkpoint.SetCheckpointIconColor(first, Color.Green);
                Checkpoint.SetCylinderHeight(first, 7f);
                Checkpoint.DeleteCheckpoint(first);
                Checkpoint.DeleteCheckpoint(0);
            });

            Assert.Contains("checkpoint " + first + " SET_CHECKPOINT_RGBA(255, 0, 0, 255)", output);
            // Color.Green prints as (0, 128, 0, 255).
            Assert.Contains("checkpoint " + first + " SET_CHECKPOINT_RGBA2(0, 128, 0, 255)", output);
            Assert.Contains("checkpoint " + first + " SET_CHECKPOINT_CYLINDER_HEIGHT(1, 7, 1)", output);
            Assert.Contains("checkpoint deleted: " + first, output);
            Assert.True(World.Checkpoints.ContainsKey(second));
            // Deleting the first checkpoint and handle 0 leaves the second in the world and in
            // Checkpoint.Handle.
            Assert.Equal(second, Checkpoint.Handle);
        }

        [Fact]
        public void DateTimeReadsTheGamesClock()
        {
            // Day 2 at 13:45:30 reads as a Tuesday at 13:45. CurrentDayTime keeps only the time of
            // day.
            Host.Clock = new TimeSpan(2, 13, 45, 30);

            Assert.Equal(13, Evrilin.GtaV.Common.DateTime.Now.Hour);
            Assert.Equal(45, Evrilin.GtaV.Common.DateTime.Now.Minute);
            Assert.Equal(DayOfWeek.Tuesday, Evrilin.GtaV.Common.DateTime.Now.Weekday);
            Assert.Equal(new TimeSpan(13, 45, 30), Evrilin.GtaV.Common.DateTime.CurrentDayTime);
        }
    }
}
