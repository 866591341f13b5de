/*
 * Provides the settings menu: a main menu of twelve items and a key bindings submenu, both held in
 * one menu pool. A configured key opens the main menu and attaches a tick handler that draws and
 * processes the pool, while Escape and Backspace close the menus or step back. Every change edits
 * the shared configuration object loaded at construction and assigns it back to
 * ConfigurationHandling.Configuration, whose setter writes the whole container to disk. Rebinding
 * a key installs a one-shot KeyUp handler that rejects forbidden or conflicting keys before
 * editing the key entry in place. CommonObjects.MenuHandlingInProgress is true while a menu is
 * open and is cleared when it closes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Evrilin.GtaV.Common;
using GTA;
using GTA.Native;
using NativeUI;


namespace VAutodrive
{
    /// <summary>
    /// Settings menu. Main menu item order must match the switch in
    /// GetPropertyValueForSelectedMainMenuIndex and the indices passed to ReOpenMainMenuAt.
    /// </summary>
    public class MenuHandling : Script
    {
        /// <summary>
        /// Joins an item's text to its current value in the status subtitle, for example "Quick
        /// release is currently True".
        /// </summary>
        private const    string                FORMATTING_STRING = " is currently ";
        /// <summary>
        /// Holds the same instance the Configuration getter returned and cached, so in-place edits
        /// reach that cache at once and are written to disk when assigned back.
        /// </summary>
        private readonly ConfigurationContainer _currentConfig;
        private readonly UIMenu                 _keyBindingsMenu;
        private readonly UIMenu                 _mainMenu;
        private readonly MenuPool               _menuPool;
        /// <summary>
        /// Kept as one delegate instance so CloseMenu can remove exactly what OpenMainMenu added; a
        /// new lambda at either place would not match and would never be detached.
        /// </summary>
        private readonly EventHandler?          _tickEventHandler;
        /// <summary>
        /// These flags, not UIMenu.Visible, are what the key handlers check to decide which menu is
        /// open.
        /// </summary>
        private          bool                   _keyMenuIsOpen;
        /// <summary>
        /// Kept so subtitles can read item text by the same index the menus report in
        /// OnIndexChange.
        /// </summary>
        private          List<UIMenuItem>?      _keyMenuItems;
        private          bool                   _mainMenuIsOpen;
        private          List<UIMenuItem>?      _mainMenuItems;

        public MenuHandling()
        {
            // The first read loads the file, and may write and reload defaults if it cannot be
            // read.
            _currentConfig = ConfigurationHandling.Configuration;

            // The tick handler is only attached while a menu is open (OpenMainMenu/CloseMenu), so
            // menus are processed only while visible.
            _tickEventHandler += (sender, e) => OnTick();

            _menuPool = new MenuPool();

            _mainMenu = new UIMenu("VAutodrive", "~b~Main configuration menu");

            _keyBindingsMenu = new UIMenu("VAutodrive", "~b~Key bindings configuration menu");

            // Both menus share one pool, so a single ProcessMenus call on each tick handles
            // whichever menu is visible.
            _menuPool.Add(_mainMenu);
            _menuPool.Add(_keyBindingsMenu);
            // All three handlers run on every key release, and each one filters for its own key.
            KeyUp += delegate(object? sender, KeyEventArgs e) { OnOpenMainMenuKey(e); };
            KeyUp += delegate(object? sender, KeyEventArgs e) { OnEscKey(e); };
            KeyUp += delegate(object? sender, KeyEventArgs e) { OnBackSpaceKey(e); };

            BuildMainMenu();

            BuildKeyBindingsMenu();

            // Each highlight change shows the value of the newly highlighted setting as a
            // subtitle.
            _mainMenu.OnIndexChange += delegate(UIMenu? _, int newIndex) { OnMainMenuSelectedIndexChanged(newIndex); };
            _keyBindingsMenu.OnIndexChange += delegate(UIMenu? _, int newIndex) { OnKeyBindingsMenuSelectedIndexChanged(newIndex); };

            // On load, warns about duplicate key combinations already present in the saved
            // configuration but does not change them.
            if (!KeyHandlingCommons.KeyCombinationAlreadyInList(_currentConfig.Keys, out var conflictingKeys)) { return; }

            // A header notification comes first, then the list of conflicting names.
            UI.Notify("~y~VAutodrive: Conflicting key assignments found!~w~");
            UI.Notify($"~y~VAutodrive:{ListConflictingKeys(conflictingKeys)}~w~");
        }

        /// <summary>
        /// Puts each name on its own line between colour codes; the names A and B give
        /// "~y~Conflicting keys:", A and B on separate lines, then "~w~".
        /// </summary>
        private static string ListConflictingKeys(IEnumerable<string> conflictingKeys)
        {
            var result = new StringBuilder();
            result.Append("~y~Conflicting keys:");
            result.Append(Environment.NewLine);
            foreach (var key in conflictingKeys)
            {
                result.Append(key);
                result.Append(Environment.NewLine);
            }

            result.Append("~w~");
            return result.ToString();
        }

        private void BuildKeyBindingsMenu()
        {
            MenuBuilder menuBuilder = new MenuBuilder();
            // Selecting a button calls ChangeKeyButtonHandler with that key's name; the close
            // callback returns to the main menu.
            _keyMenuItems = menuBuilder.CreateKeyMenuButtons(_currentConfig.Keys, ChangeKeyButtonHandler, CloseKeyBindingsMenu);
            foreach (var menuButton in _keyMenuItems) { _keyBindingsMenu.AddItem(menuButton); }
            _keyBindingsMenu.RefreshIndex();
        }

        private void BuildMainMenu()
        {
            _mainMenuItems = CreateMainMenuItemsList();

            foreach (var item in _mainMenuItems) { _mainMenu.AddItem(item); }

            _mainMenu.RefreshIndex();
        }

        /// <summary>
        /// Detaches the tick handler first, so the pool is no longer processed, then hides both
        /// menus and clears every open flag, the shared in-progress flag and the mouse cursor.
        /// </summary>
        private void CloseMenu()
        {
            // Removing a handler that is not attached does nothing, so closing again, as Escape
            // does while no menu is open, is harmless.
            Tick -= _tickEventHandler;
            _mainMenu.Visible = false;
            _mainMenuIsOpen = false;
            _keyBindingsMenu.Visible = false;
            _keyMenuIsOpen = false;
            CommonObjects.MenuHandlingInProgress = false;
            Function.Call(Hash.SET_MOUSE_CURSOR_VISIBLE, false);
        }

        /// <summary>
        /// Item indices 0 to 11 follow this insertion order; the key bindings entry is index 5.
        /// </summary>
        private List<UIMenuItem> CreateMainMenuItemsList()
        {
            // Each call pairs a label with the action run when that item is chosen; insertion
            // order fixes the index used by the status switch.
            MenuBuilder menuBuilder = new MenuBuilder();
            menuBuilder.AddMenuItem("Allow random driver model"            , ChangeAllowRandomDriverModel              );
            menuBuilder.AddMenuItem("Always drive yourself"                , ChangeAlwaysDriveYourself                 );
            menuBuilder.AddMenuItem("Driver model"                         , ChangeDriverModel                         );
            menuBuilder.AddMenuItem("Invisible Driver"                     , ChangeDriverVisibility                    );
            menuBuilder.AddMenuItem("Kill enemies automatically"           , ChangeKillEnemies                         );
            menuBuilder.AddMenuItem("Open key bindings sub menu"           , OpenKeyBindingsSubMenu                    );
            menuBuilder.AddMenuItem("Quick release"                        , ChangeQuickRelease                        );
            menuBuilder.AddMenuItem("Stop on street"                       , ChangeStopOnStreet                        );
            menuBuilder.AddMenuItem("Warp player back on driver seat"      , ChangeWarpPlayerBack                      );
            menuBuilder.AddMenuItem("Vehicle movers obey traffic laws"     , ChangeVehicleMoversObeyTrafficLaws        );
            menuBuilder.AddMenuItem("Vehicle movers perimeter"             , ChangeVehicleMoversPerimeter              );
            menuBuilder.AddMenuItem("Vehicle movers speed"                 , ChangeVehicleMoversSpeed                  );

            return menuBuilder.MenuItems;
        }

        /// <summary>
        /// Like the other toggles, this flips one boolean and then shows and saves the whole
        /// configuration.
        /// </summary>
        private void ChangeDriverVisibility()
        {
            _currentConfig.InvisibleDriver = !_currentConfig.InvisibleDriver;
            DisplayAndSaveNewSettingOf(nameof(ConfigurationContainer.InvisibleDriver), _currentConfig.InvisibleDriver);
        }

        /// <summary>
        /// Shows the new value and saves the whole configuration through the Configuration setter.
        /// </summary>
        private void DisplayAndSaveNewSettingOf<T>(string propertyName, T setting)
        {
            // The value is turned into text by concatenation, so booleans appear as True or False.
            UI.ShowSubtitle(propertyName + " is " + setting + " now.");
            // Assigning the same object still runs the setter, which saves the whole container to
            // disk.
            ConfigurationHandling.Configuration = _currentConfig;
        }

        private void ChangeAllowRandomDriverModel()
        {
            _currentConfig.AllowRandomDriverModel = !_currentConfig.AllowRandomDriverModel;
            DisplayAndSaveNewSettingOf(nameof(ConfigurationContainer.AllowRandomDriverModel), _currentConfig.AllowRandomDriverModel);
        }

        private void ChangeAlwaysDriveYourself()
        {
            _currentConfig.AlwaysDriveYourself = !_currentConfig.AlwaysDriveYourself;
            DisplayAndSaveNewSettingOf(nameof(ConfigurationContainer.AlwaysDriveYourself), _currentConfig.AlwaysDriveYourself);
        }

        private void ChangeDriverModel()
        {
            // The model cannot be changed while autopilot is engaged.
            if (DrivingData.DrivingIsActive)
            {
                UI.ShowSubtitle("~y~Changing the driver model is not allowed while the autopilot is engaged!~w~");
                return;
            }

            UI.ShowSubtitle("Enter new driver model name.");
            // Input is limited to 30 characters. Blank input restores the model from before the
            // input without saving.
            var previousDriverModel = _currentConfig.DriverModel;
            // Opens the on-screen keyboard with the current name filled in and waits for the
            // input.
            _currentConfig.DriverModel = Game.GetUserInput(_currentConfig.DriverModel, 30);
            // The menu is closed after text input rather than left open.
            CloseMenu();
            if (string.IsNullOrWhiteSpace(_currentConfig.DriverModel)) { _currentConfig.DriverModel  = previousDriverModel; }
            else { DisplayAndSaveNewSettingOf(nameof(ConfigurationContainer.DriverModel), _currentConfig.DriverModel); }
        }

        /// <summary>
        /// Waits for the next key release to rebind keyName. The first release is swallowed because
        /// it is the Enter that picked the menu item. Forbidden keys, which include the menu
        /// navigation keys, cancel the change; Escape and Back cancel silently. The handler always
        /// detaches itself after handling one real key.
        /// </summary>
        private void ChangeKeyButtonHandler(string keyName)
        {
            // A new flag is captured on each call, so every rebind swallows exactly one release
            // first.
            var firstKeyRejected = false;
            var forbiddenKeys    = new List<Keys> { Keys.Escape, Keys.Insert, Keys.Return, Keys.Back, Keys.Up, Keys.Down };

            UI.ShowSubtitle($"Press the new key combination for {keyName} now.");

            // Set to null first so the lambda can refer to itself when it unsubscribes.
            KeyEventHandler? onKeyUp = null;
            onKeyUp = (sender, e) =>
                      {
                          if (!firstKeyRejected) // hacky way not to let 'Enter' click through twice and skip key entry
                          {
                              firstKeyRejected = true;
                              return;
                          }

                          // Escape and Back also reach OnEscKey and OnBackSpaceKey, which close
                          // the menu or step back at the same time.
                          if (forbiddenKeys.Contains(e.KeyCode))
                          {
                              if (e.KeyCode != Keys.Escape && e.KeyCode != Keys.Back) { UI.ShowSubtitle("~r~Invalid key! Change rejected.~w~"); }
                              KeyUp -= onKeyUp;
                              return;
                          }

                          // KeyConflicts has already shown the rejection notice, so only detaching
                          // is left to do here.
                          if (KeyConflicts(e, keyName))
                          {
                              KeyUp -= onKeyUp;
                              return;
                          }

                          // Looks up the entry by name in the live key list, so the edits below
                          // change the configuration directly.
                          var keyContainer = KeyHandlingCommons.GetKeyContainer(_currentConfig.Keys, keyName);
                          if (keyContainer == null) { UI.ShowSubtitle("~r~Key could not be found!~w~"); }
                          else
                          {
                              keyContainer.Alt   = e.Alt;
                              keyContainer.Ctrl  = e.Control;
                              keyContainer.Key   = e.KeyCode;
                              keyContainer.Name  = keyName;
                              keyContainer.Shift = e.Shift;
                              UI.ShowSubtitle($"New key combination is {keyContainer}");
                              SaveKey(keyContainer);
                          }

                          // Reached both after a save and after a lookup failure, so the handler
                          // never stays attached for a second key.
                          KeyUp -= onKeyUp;
                      };
            KeyUp += onKeyUp;
        }

        private void ChangeKillEnemies()
        {
            _currentConfig.KillEnemies = !_currentConfig.KillEnemies;
            DisplayAndSaveNewSettingOf(nameof(ConfigurationContainer.KillEnemies), _currentConfig.KillEnemies);
        }

        private void ChangeQuickRelease()
        {
            _currentConfig.QuickRelease = !_currentConfig.QuickRelease;
            DisplayAndSaveNewSettingOf(nameof(ConfigurationContainer.QuickRelease), _currentConfig.QuickRelease);
        }

        private void ChangeStopOnStreet()
        {
            _currentConfig.StopOnStreet = !_currentConfig.StopOnStreet;
            DisplayAndSaveNewSettingOf(nameof(ConfigurationContainer.StopOnStreet), _currentConfig.StopOnStreet);
        }

        private void ChangeVehicleMoversObeyTrafficLaws()
        {
            _currentConfig.VehicleMoversObeyTrafficLaws = !_currentConfig.VehicleMoversObeyTrafficLaws;
            DisplayAndSaveNewSettingOf(nameof(ConfigurationContainer.VehicleMoversObeyTrafficLaws), _currentConfig.VehicleMoversObeyTrafficLaws);
        }

        private void ChangeVehicleMoversPerimeter()
        {
            UI.ShowSubtitle("Enter new perimeter value in meters.");
            // Parsing failure keeps the old value, but the value is still re-saved and shown.
            if (int.TryParse(Game.GetUserInput(_currentConfig.VehicleMoversPerimeter.ToString(CultureInfo.InvariantCulture), 30), out var inputPerimeter)) { _currentConfig.VehicleMoversPerimeter = inputPerimeter; }
            else { UI.ShowSubtitle("That's not a valid number!"); }
            // Menus close before the save, so the confirmation subtitle is shown without the menu.
            CloseMenu();
            DisplayAndSaveNewSettingOf(nameof(ConfigurationContainer.VehicleMoversPerimeter), _currentConfig.VehicleMoversPerimeter);
        }

        private void ChangeVehicleMoversSpeed()
        {
            UI.ShowSubtitle("Enter new speed value in mph.");
            // Input length is limited to 3 characters.
            if (int.TryParse(Game.GetUserInput(_currentConfig.VehicleMoversSpeed.ToString(CultureInfo.InvariantCulture), 3), out var inputSpeed)) { _currentConfig.VehicleMoversSpeed = inputSpeed; }
            else { UI.ShowSubtitle("That's not a valid number!"); }
            CloseMenu();
            // As with the perimeter, a failed parse re-saves and shows the unchanged speed.
            DisplayAndSaveNewSettingOf(nameof(ConfigurationContainer.VehicleMoversSpeed), _currentConfig.VehicleMoversSpeed);
        }

        private void ChangeWarpPlayerBack()
        {
            _currentConfig.WarpPlayerBack = !_currentConfig.WarpPlayerBack;
            DisplayAndSaveNewSettingOf(nameof(ConfigurationContainer.WarpPlayerBack), _currentConfig.WarpPlayerBack);
        }

        /// <summary>
        /// Returns to the main menu with the highlight at index 5.
        /// </summary>
        private void CloseKeyBindingsMenu()
        {
            // Runs as the close callback passed to the key menu builder.
            _keyBindingsMenu.Visible = false;
            _keyMenuIsOpen           = false;
            ReOpenMainMenuAt(5);
        }

        /// <summary>
        /// Case numbers mirror the item order in CreateMainMenuItemsList. The submenu entry yields
        /// an empty string so no status subtitle is shown.
        /// </summary>
        private object? GetPropertyValueForSelectedMainMenuIndex(int index)
        {
            // Any index outside 0 to 11 falls through to null.
            switch (index)
            {
                case 0:
                    return _currentConfig.AllowRandomDriverModel;
                case 1:
                    return _currentConfig.AlwaysDriveYourself;
                case 2:
                    return _currentConfig.DriverModel;
                case 3:
                    return _currentConfig.InvisibleDriver;
                case 4:
                    return _currentConfig.KillEnemies;
                case 5:
                    return string.Empty;
                case 6:
                    return _currentConfig.QuickRelease;
                case 7:
                    return _currentConfig.StopOnStreet;
                case 8:
                    return _currentConfig.WarpPlayerBack;
                case 9:
                    return _currentConfig.VehicleMoversObeyTrafficLaws;
                case 10:
                    return _currentConfig.VehicleMoversPerimeter;
                case 11:
                    return _currentConfig.VehicleMoversSpeed;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds a candidate with keyName so the entry being rebound is not counted as its own
        /// conflict.
        /// </summary>
        private bool KeyConflicts(KeyEventArgs e, string keyName)
        {
            // The candidate carries the current modifiers and key of the release being rebound.
            var conflicts = KeyHandlingCommons.KeyCombinationAlreadyInUseByDifferentKey(new KeyContainer { Alt = e.Alt, Ctrl = e.Control, Key = e.KeyCode, Name = keyName, Shift = e.Shift }, _currentConfig.Keys, out var conflictingKeys);
            // The notice lists every name that already uses the combination.
            if (conflicts) { UI.Notify("Key change rejected!" + Environment.NewLine + ListConflictingKeys(conflictingKeys)); }
            return conflicts;
        }

        private void OnBackSpaceKey(KeyEventArgs e)
        {
            // Only Backspace is handled here; other keys go to the other handlers.
            if (e.KeyCode != Keys.Back) { return; }

            // The main menu is checked before the key menu: ReOpenMainMenuAt sets _mainMenuIsOpen,
            // so with the checks swapped a Backspace in the submenu would reopen the main menu and
            // then close it at once.
            if (_mainMenuIsOpen) { CloseMenu(); }

            // Returns to the main menu with the highlight at index 5.
            if (_keyMenuIsOpen) { ReOpenMainMenuAt(5); }
        }

        private void OnEscKey(KeyEventArgs e)
        {
            // Closes both menus whichever is open, and does nothing visible when none is.
            if (e.KeyCode != Keys.Escape) { return; }
            CloseMenu();
        }

        /// <summary>
        /// Assumes key menu items and the Keys list share the same order and length.
        /// </summary>
        private void OnKeyBindingsMenuSelectedIndexChanged(int newIndex) => UI.ShowSubtitle(_keyMenuItems[newIndex].Text + FORMATTING_STRING + _currentConfig.Keys[newIndex]);

        private void OnMainMenuSelectedIndexChanged(int newIndex)
        {
            // Index 5 yields an empty string, which clears the subtitle. At index 6 with
            // QuickRelease false the subtitle reads "Quick release is currently False".
            if (string.IsNullOrEmpty(GetPropertyValueForSelectedMainMenuIndex(newIndex).ToString())) { UI.ShowSubtitle(""); }
            else { UI.ShowSubtitle(_mainMenuItems[newIndex].Text + FORMATTING_STRING + GetPropertyValueForSelectedMainMenuIndex(newIndex)); }
        }

        private void OnOpenMainMenuKey(KeyEventArgs e)
        {
            // Ignored while either menu is open so the open key does not reopen or stack menus.
            if (!KeyHandlingCommons.KeyIs(KeyHandlingCommons.GetKeyContainer(_currentConfig.Keys, "OpenMenu"), e) || _mainMenuIsOpen || _keyMenuIsOpen) { return; }
            OpenMainMenu();
        }

        /// <summary>
        /// Runs only while attached, that is between OpenMainMenu and CloseMenu.
        /// </summary>
        private void OnTick() => _menuPool.ProcessMenus();

        private void OpenKeyBindingsSubMenu()
        {
            // The tick handler stays attached, so the shared pool goes on to process the submenu.
            _mainMenu.Visible        = false;
            _mainMenuIsOpen          = false;
            _keyBindingsMenu.Visible = true;
            _keyMenuIsOpen           = true;
            // Shows the status of the first key entry on entering the submenu.
            OnKeyBindingsMenuSelectedIndexChanged(0);
        }

        private void OpenMainMenu()
        {
            // The shared flag is raised before the menu is shown, and CloseMenu lowers it again.
            CommonObjects.MenuHandlingInProgress = true;
            Function.Call(Hash.SET_MOUSE_CURSOR_VISIBLE, true);
            _mainMenu.Visible = true;
            _mainMenuIsOpen   = true;
            // Attaching here starts ProcessMenus on every tick until CloseMenu detaches it.
            Tick             += _tickEventHandler;
            OnMainMenuSelectedIndexChanged(0);
        }

        private void ReOpenMainMenuAt(int index)
        {
            _keyMenuIsOpen            = false;
            _mainMenu.Visible         = true;
            _mainMenuIsOpen           = true;
            // Clears the default highlight on the first item before marking the target item.
            _mainMenu.MenuItems[0].Selected = false;
            // Marks the item chosen by index, for example index 5 after leaving the key bindings
            // submenu, and then shows its status.
            _mainMenu.MenuItems[index].Selected = true;
            OnMainMenuSelectedIndexChanged(index);
        }

        private void SaveKey(KeyContainer keyContainer)
        {
            // IndexOf finds the same instance that was edited in place, so this assignment and the
            // save persist that edit.
            var index = _currentConfig.Keys.IndexOf(keyContainer);
            _currentConfig.Keys[index] = keyContainer;
            // Assigning back runs the setter, which writes the updated key list to disk.
            ConfigurationHandling.Configuration = _currentConfig;
        }
    }
}
