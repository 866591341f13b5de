using System;
using System.IO;
using System.Reflection;
using Evrilin.GtaV.Common;
using GTA;
using VAutodrive;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VAutodrive.Tests
{
    /// <summary>
    /// Starts the scripts of both parts in the stand-in host, as the README's start does, and runs
    /// its commands. The documents folder is the one tests.runsettings gives.
    /// </summary>
    internal static class ModHost
    {
        internal static string ConfigFile => Path.GetFullPath(CommonFunctions.FileRepositoryPath + "VAutodriveConfig.xml");

        internal static string HelipadFile => Path.GetFullPath(CommonFunctions.FileRepositoryPath + "VAutodriveHelipads.xml");

        /// <summary>
        /// Drops the mod's loaded settings, so the next read loads the file as a first start does.
        /// </summary>
        internal static void ForgetConfiguration()
        {
            typeof(ConfigurationHandling).GetField("_config", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(ConfigurationHandling).GetField("_emergencyShutDown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>
        /// What the action prints.
        /// </summary>
        internal static string Capture(Action action)
        {
            var output = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(output);
            try { action(); }
            finally { Console.SetOut(previous); }
            return output.ToString();
        }

        internal static string Run(params string[] commands) => Capture(() => Array.ForEach(commands, Host.Execute));

        /// <summary>
        /// An empty world, the default settings changed by <paramref name="configure"/>, and the
        /// mod's shared state as after a start.
        /// </summary>
        internal static string Start(Action<ConfigurationContainer> configure = null)
        {
            var configuration = DefaultData.DefaultConfiguration;
            configure?.Invoke(configuration);
            ConfigurationHandling.Configuration = configuration;
            DrivingData.DrivingIsActive = false;
            DrivingData.Driver = null;
            DrivingData.Vehicle = null;
            typeof(DrivingData).GetField("_blipMapIsActive", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            CommonObjects.MenuHandlingInProgress = false;
            TaskMediator.AbortDisplayHelpText();
            TaskMediator.AbortDrawMarkers();
            TaskMediator.Markers.Clear();
            return StartScripts();
        }

        internal static string StartScripts() =>
            Capture(() => Host.Start(new[] { typeof(CommonFunctions).Assembly, typeof(KeyHandling).Assembly }));
    }
}
