using System;
using Evrilin.GtaV.Common;
using GTA;


namespace VAutodrive
{
    internal static class ConfigurationHandling
    {
        private static readonly string FullPath = CommonFunctions.FileRepositoryPath + ModIdentityProvider.Identity.AssemblyName + "Config.xml";
        internal static ErrorType               TypeOfError;
        private static  ConfigurationContainer? _config;
        private static  bool                    _emergencyShutDown;

        /// <summary>
        /// Lazily loads on first read. If the file cannot be read or has no key list, defaults are
        /// written and read back, and later saves are blocked by the shutdown flag.
        /// </summary>
        internal static ConfigurationContainer? Configuration
        {
            get
            {
                if (_config != null) { return _config; }

                ReadConfiguration();
                if (_config?.Keys != null) { return _config; }

                CreateConfiguration();
                _emergencyShutDown = true;
                UI.ShowSubtitle("~r~Configuration could not be read. Please read the troubleshooting section in the guide.~w~", 5000);
                return _config;
            }
            // Every assignment writes the whole container to disk. A failed write leaves the new
            // value in memory but blocks further default creation.
            set
            {
                _config = value;
                try { ConfigurationProvider.SaveConfig(_config, FullPath); }
                catch (Exception)
                {
                    _emergencyShutDown = true;
                    UI.ShowSubtitle("~r~Configuration could not be saved. Please read the troubleshooting section in the guide.~w~", 5000);
                }
            }
        }

        internal static void CreateConfiguration()
        {
            // Guard against endless recursion: ReadConfiguration calls back here on failure, so
            // once a save has failed, or while the defaults just written are read back, this
            // stops the loop.
            if (_emergencyShutDown) { return; }
            Configuration = DefaultData.DefaultConfiguration;
            _emergencyShutDown = true;
            ReadConfiguration();
            _emergencyShutDown = _config?.Keys == null;
        }

        /// <summary>
        /// Any exception, reported error or missing key list falls back to writing defaults and
        /// reading again, once: the shutdown flag is set while the defaults are read back.
        /// </summary>
        private static void ReadConfiguration()
        {
            try
            {
                _config = ConfigurationProvider.CreateOrGetThisFor(ModIdentityProvider.Identity).GetConfigurationNoMessagesFor<ConfigurationContainer>(ModIdentityProvider.Identity, out TypeOfError);
            }
            catch (Exception)
            {
                CreateConfiguration();
            }

            if (TypeOfError != ErrorType.None || _config?.Keys == null) { CreateConfiguration(); }
        }
    }
}
