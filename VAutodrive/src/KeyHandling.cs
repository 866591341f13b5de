/*
 * Turns key-up presses into actions on the autopilot, autowalk, seat, fleeing-driver and
 * vehicle-mover helpers this script builds. The constructor hooks KeyUp into a KeyEventFilter and
 * routes its FilteredKeyEvent to FilteredKeyEventHandler. That handler does nothing while
 * CommonObjects.MenuHandlingInProgress is set; otherwise it passes the same key to every At...
 * method in a fixed order. Each method returns early unless the key matches its binding, which is
 * either a configured binding or a fixed key. State is shared through the helpers'
 * AutodriveRequested and AutoWalkRequested flags and the static DrivingData vehicle and driver, so
 * an earlier method in the chain can change what a later one sees.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Evrilin.GtaV.Common;
using GTA;

namespace VAutodrive
{
    public class KeyHandling : Script
    {
        private readonly Autopilot _driverHandling;
        private readonly MadDriversHandling _madDriversHandling;
        private readonly SeatHandling _seatHandling;
        private readonly VehicleMoversHandling _vehicleMoversHandling;
        private readonly WalkHandling _walkHandling;

        /// <summary>
        /// Builds the helpers in dependency order: the Autopilot must exist before SeatHandling
        /// receives it. Autopilot and WalkHandling receive this script instance.
        /// </summary>
        public KeyHandling()
        {
            Interval = 100;

            _vehicleMoversHandling = new VehicleMoversHandling();
            _driverHandling = new Autopilot(this);
            // The filter gets a BlockingTimeFrame of 250 and, as IncludedKeys, the four bindings
            // listed by AddIncludedKeysToEventFilter. Every key-up reaches the At... methods only
            // through its FilteredKeyEvent.
            var keyEventFilter = new KeyEventFilter
            {
                BlockingTimeFrame = 250,
                IncludedKeys = AddIncludedKeysToEventFilter()
            };
            KeyUp += keyEventFilter.FilterKeyEvent;
            keyEventFilter.FilteredKeyEvent += (sender, e) => { FilteredKeyEventHandler(e); };
            _madDriversHandling = new MadDriversHandling();
            _seatHandling = new SeatHandling(_driverHandling);
            _walkHandling = new WalkHandling(this);
        }

        /// <summary>
        /// Returns the configured TriggerLanding key as text, for use by other classes.
        /// </summary>
        internal string GetAutolandKeyName()
        {
            return KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys, "TriggerLanding").Key
                .ToString();
        }

        /// <summary>
        /// Lists the MakeDriversFlee, ToggleAutopilot, TriggerLanding and TriggerVehicleMovers
        /// bindings; the other configured keys are not in this list.
        /// </summary>
        private static List<KeyContainer> AddIncludedKeysToEventFilter()
        {
            return new List<KeyContainer>
            {
                KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys, "MakeDriversFlee"),
                KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys, "ToggleAutopilot"),
                KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys, "TriggerLanding"),
                KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys, "TriggerVehicleMovers")
            };
        }

        /// <summary>
        /// Reacts to movement keys while autopilot or autowalk is requested. It checks fixed keys
        /// rather than configured bindings.
        /// </summary>
        private void AtActionKeyWhileOnAutopilot(KeyEventArgs e)
        {
            var walkCommands = new[]
            {
                Keys.F,
                Keys.W,
                Keys.S,
                Keys.A,
                Keys.D,
                Keys.Q,
                Keys.Space
            };
            var autopilotDisengagingCommands = new[]
            {
                Keys.W,
                Keys.S,
                Keys.F,
                Keys.A,
                Keys.D
            };
            // For a helicopter, only W, S, F, A and D give a warning, and autopilot is never
            // released here. Other vehicles also react to Q and Space, and bail out when
            // QuickRelease is set.
            if (CommonFunctions.VehicleExists(DrivingData.Vehicle))
            {
                if (DrivingData.Vehicle.Model.IsHelicopter)
                {
                    if (_driverHandling.AutodriveRequested &&
                        autopilotDisengagingCommands.Any(key => e.KeyCode == key))
                    {
                        UI.ShowSubtitle("~y~Helicopter is still on autopilot.~w~", 3000);
                    }
                }
                else if (_driverHandling.AutodriveRequested && walkCommands.Any(key => e.KeyCode == key))
                {
                    if (ConfigurationHandling.Configuration.QuickRelease)
                    {
                        _driverHandling.BailOut();
                    }
                    else
                    {
                        UI.ShowSubtitle("~y~Vehicle is still on autopilot.~w~", 3000);
                    }
                }
            }

            // This check is independent of the vehicle branch above, so one press can act on both
            // autopilot and autowalk.
            if (_walkHandling.AutoWalkRequested && walkCommands.Any(key => e.KeyCode == key))
            {
                if (ConfigurationHandling.Configuration.QuickRelease)
                {
                    // The flag is cleared before ToggleWalking runs, matching the order used in
                    // AtToggleAutopilot.
                    _walkHandling.AutoWalkRequested = false;
                    _walkHandling.ToggleWalking();
                }
                else
                {
                    UI.ShowSubtitle("~y~Player character is still on autowalk.~w~", 3000);
                }
            }
        }

        /// <summary>
        /// Uses the fixed E key instead of a configured binding.
        /// </summary>
        private void AtHonk(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(new KeyContainer {Key = Keys.E}, e))
            {
                return;
            }

            _driverHandling.Honk();
        }

        private void AtLessAggressive(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "LessAggressive"), e))
            {
                return;
            }

            _driverHandling.ChangeDrivingStyle(-1);
        }

        private void AtMoreAggressive(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "MoreAggressive"), e))
            {
                return;
            }

            _driverHandling.ChangeDrivingStyle(1);
        }

        private void AtSlowDown(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "SlowDown"), e))
            {
                return;
            }

            // While autowalk is requested, the coarse speed keys adjust walking instead of
            // driving. The fine variants below always go to the driver.
            if (_walkHandling.AutoWalkRequested)
            {
                _walkHandling.SlowDown();
            }
            else
            {
                _driverHandling.ChangeSpeed(false);
            }
        }

        private void AtSlowDownFine(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "SlowDownFine"), e))
            {
                return;
            }

            _driverHandling.ChangeSpeedFine(false);
        }

        private void AtSpeedUp(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "SpeedUp"), e))
            {
                return;
            }

            if (_walkHandling.AutoWalkRequested)
            {
                _walkHandling.SpeedUp();
            }
            else
            {
                _driverHandling.ChangeSpeed(true);
            }
        }

        private void AtSpeedUpFine(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "SpeedUpFine"), e))
            {
                return;
            }

            _driverHandling.ChangeSpeedFine(true);
        }

        private void AtStartFleeingProcess(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "MakeDriversFlee"), e))
            {
                return;
            }

            _madDriversHandling.MakeDriversFlee();
        }

        private void AtSwitchPassengerSeat(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "SwitchPassengerSeat"), e))
            {
                return;
            }

            _seatHandling.SwitchPassengerSeat();
        }

        /// <summary>
        /// Toggles autowalk on foot or autopilot in a vehicle, then pauses this script for 250 ms.
        /// </summary>
        private void AtToggleAutopilot(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "ToggleAutopilot"), e))
            {
                return;
            }

            // A toggle still running in either helper swallows the key, so a second press cannot
            // flip a flag mid-transition.
            if (_driverHandling.ToggleInProgress || _walkHandling.ToggleInProgress)
            {
                return;
            }

            if (!Game.Player.Character.IsInVehicle())
            {
                // Vehicle autopilot is released first, so both modes are not left requested at
                // once when switching to autowalk.
                ReleaseVehicleAutopilotIfWalkHandlingIsRequested();
                _walkHandling.AutoWalkRequested = !_walkHandling.AutoWalkRequested;
                _walkHandling.ToggleWalking();
            }
            else if (Game.Player.Character.IsInVehicle())
            {
                // The flag is flipped before ToggleAutopilot runs. Pressing once with the flag
                // false sets it to true, and ToggleAutopilot sees true.
                _driverHandling.AutodriveRequested = !_driverHandling.AutodriveRequested;
                _driverHandling.ToggleAutopilot();
            }
            else
            {
                _driverHandling.AutodriveRequested = false;
                _walkHandling.AutoWalkRequested = false;
            }

            Wait(250);
        }

        private void AtToggleBlipMap(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "ToggleBlipMap"), e))
            {
                return;
            }

            DrivingData.ToggleBlipMap();
        }

        private void AtToggleMovingTargetNavigation(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(
                KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                    "ToggleMovingTargetNavigation"), e))
            {
                return;
            }

            // Shares AutodriveRequested with the normal autopilot toggle, flipping it before
            // navigating to a moving target.
            _driverHandling.AutodriveRequested = !_driverHandling.AutodriveRequested;
            _driverHandling.ToggleMovingTargetNavigation();
        }

        /// <summary>
        /// Uses the fixed S key. S is also in both movement lists in AtActionKeyWhileOnAutopilot,
        /// so one S press can warn or bail out and toggle the siren in the same pass.
        /// </summary>
        private void AtToggleSiren(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(new KeyContainer {Key = Keys.S}, e))
            {
                return;
            }

            _driverHandling.ToggleSiren();
        }

        /// <summary>
        /// Starts autoland only for aircraft that pass the checks below.
        /// </summary>
        private void AtTriggerLanding(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "TriggerLanding"), e))
            {
                return;
            }

            // DrivingData.Vehicle is only replaced while the player sits in a vehicle. On foot,
            // the last stored vehicle stays the target.
            if (Game.Player.Character.CurrentVehicle != null)
            {
                DrivingData.Vehicle = Game.Player.Character.CurrentVehicle;
            }

            if (!CommonFunctions.VehicleExists(DrivingData.Vehicle))
            {
                return;
            }

            // A helicopter whose autopilot toggle is still running ignores the landing key.
            if (DrivingData.Vehicle.Model.IsHelicopter && _driverHandling.ToggleInProgress)
            {
                return;
            }

            // With no stored driver, the player character is assumed to be the driver.
            if (DrivingData.Driver == null)
            {
                DrivingData.Driver = Game.Player.Character;
            }

            // Because && binds tighter than ||, this reads as (sitting and Hydra) or (sitting and
            // VTOL).
            if (DrivingData.Driver.IsSittingInVehicle() &&
                DrivingData.Vehicle.IsHydra() || DrivingData.Driver.IsSittingInVehicle() &&
                CommonObjects.IsVTOL(DrivingData.Vehicle))
            {
                UI.ShowSubtitle("~y~VTOL autoland not yet supported!~w~");
                return;
            }

            if (DrivingData.Driver.IsSittingInVehicle() && DrivingData.Vehicle.IsBlimp())
            {
                UI.ShowSubtitle("~y~Blimp autoland not yet supported!~w~");
                return;
            }

            // The final check uses the player's current vehicle, not DrivingData.Vehicle, so the
            // player must be inside the aircraft when pressing the key.
            if (AircraftAutopilotKeyConditionsAreGiven())
            {
                _driverHandling.TriggerLanding();
            }
        }

        private void AtTriggerVehicleMovers(KeyEventArgs e)
        {
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(ConfigurationHandling.Configuration.Keys,
                "TriggerVehicleMovers"), e))
            {
                return;
            }

            // A vehicle-mover run still in progress ignores repeated presses.
            if (_vehicleMoversHandling.WorkInProgress)
            {
                return;
            }

            _vehicleMoversHandling.TriggerVehicleMovers();
        }

        /// <summary>
        /// The order matters: AtToggleAutopilot and AtToggleMovingTargetNavigation change
        /// AutodriveRequested before AtActionKeyWhileOnAutopilot and the speed methods read it in
        /// the same pass.
        /// </summary>
        private void FilteredKeyEventHandler(KeyEventArgs e)
        {
            if (CommonObjects.MenuHandlingInProgress)
            {
                return;
            }

            AtToggleAutopilot(e);
            AtToggleMovingTargetNavigation(e);
            AtActionKeyWhileOnAutopilot(e);
            AtSpeedUp(e);
            AtSpeedUpFine(e);
            AtSlowDown(e);
            AtSlowDownFine(e);
            AtSwitchPassengerSeat(e);
            AtLessAggressive(e);
            AtMoreAggressive(e);
            AtHonk(e);
            AtStartFleeingProcess(e);
            AtToggleSiren(e);
            AtTriggerVehicleMovers(e);
            AtTriggerLanding(e);
            AtToggleBlipMap(e);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a helicopter always qualifies, while a plane
        /// qualifies only when autopilot is requested. For example, a plane with AutodriveRequested
        /// false returns false and no landing starts.
        /// </summary>
        private bool AircraftAutopilotKeyConditionsAreGiven()
        {
            if (!CommonFunctions.VehicleExists(Game.Player.Character.CurrentVehicle))
            {
                return false;
            }

            return Game.Player.Character.CurrentVehicle.Model.IsHelicopter ||
                   Game.Player.Character.CurrentVehicle.Model.IsPlane &&
                   _driverHandling.AutodriveRequested;
        }

        /// <summary>
        /// Does nothing unless autopilot is requested. Otherwise it clears the flag and calls
        /// ToggleAutopilot, so the helper runs its off path.
        /// </summary>
        private void ReleaseVehicleAutopilotIfWalkHandlingIsRequested()
        {
            if (!_driverHandling.AutodriveRequested)
            {
                return;
            }

            _driverHandling.AutodriveRequested = false;
            _driverHandling.ToggleAutopilot();
        }
    }
}
