/*
 * Supplies built-in defaults: a new configuration with its key bindings and mover settings, and a
 * fixed set of named helipad positions with headings. SaveDefaultHelipads reduces the helipad
 * defaults to their persistable data and writes them as XML. In the shown code it is reached
 * through AircraftApproachData.SaveHelipads, which ReadHelipads calls when loading the helipad
 * file throws FileNotFoundException; the file is then read again and each loaded entry is tagged
 * Heli. Nothing here is cached, so the class keeps no state between calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Evrilin.GtaV.Common;

namespace VAutodrive
{
    /// <summary>
    /// Built-in defaults for the configuration and for the helipad file.
    /// </summary>
    internal static class DefaultData
    {
        /// <summary>
        /// Expression-bodied, so each access builds a fresh container, and callers may change the
        /// result without altering the defaults. Version comes from ModIdentityProvider.Identity.
        /// VehicleMoversPerimeter 75 is the radius around the player searched for abandoned
        /// vehicles. VehicleMoversSpeed 35 goes through CommonFunctions.CorrectedSpeed before use,
        /// while emergency vehicles with their siren on use 65 instead.
        /// </summary>
        internal static ConfigurationContainer DefaultConfiguration => new ConfigurationContainer
        {
            AllowRandomDriverModel = true,
            AlwaysDriveYourself = true,
            DriverModel = "ig_lamardavis",
            QuickRelease = false,
            InvisibleDriver = false,
            KillEnemies = false,
            StopOnStreet = false,
            VehicleMoversObeyTrafficLaws = true,
            VehicleMoversSpeed = 35f,
            VehicleMoversPerimeter = 75f,
            Version = ModIdentityProvider.Identity.Version,
            WarpPlayerBack = true,
            Keys = new List<KeyContainer>
            {
                new KeyContainer
                {
                    // Modifiers left unset default to false. Several actions share a key and
                    // differ only in modifiers. Left alone is SlowDown, with Ctrl SlowDownFine,
                    // and with Shift LessAggressive; Right mirrors this. J toggles the autopilot,
                    // and with Shift it switches seat. M alone makes drivers flee, with Shift it
                    // calls vehicle movers, and with Ctrl+Shift it opens the menu. Changing one
                    // modifier can give two actions the same combination.
                    Alt = false,
                    Ctrl = false,
                    Key = Keys.Left,
                    Name = "LessAggressive",
                    Shift = true
                },
                new KeyContainer
                {
                    Key = Keys.M,
                    Name = "MakeDriversFlee"
                },
                new KeyContainer
                {
                    Alt = false,
                    Ctrl = false,
                    Key = Keys.Right,
                    Name = "MoreAggressive",
                    Shift = true
                },
                new KeyContainer
                {
                    Ctrl = true,
                    Key = Keys.M,
                    Name = "OpenMenu",
                    Shift = true
                },
                new KeyContainer
                {
                    Alt = false,
                    Ctrl = false,
                    Key = Keys.Left,
                    Name = "SlowDown",
                    Shift = false
                },
                new KeyContainer
                {
                    Alt = false,
                    Ctrl = true,
                    Key = Keys.Left,
                    Name = "SlowDownFine",
                    Shift = false
                },
                new KeyContainer
                {
                    Alt = false,
                    Ctrl = false,
                    Key = Keys.Right,
                    Name = "SpeedUp",
                    Shift = false
                },
                new KeyContainer
                {
                    Alt = false,
                    Ctrl = true,
                    Key = Keys.Right,
                    Name = "SpeedUpFine",
                    Shift = false
                },
                new KeyContainer
                {
                    Alt = false,
                    Ctrl = false,
                    Key = Keys.J,
                    Name = "SwitchPassengerSeat",
                    Shift = true
                },
                new KeyContainer
                {
                    Alt = false,
                    Ctrl = false,
                    Key = Keys.J,
                    Name = "ToggleAutopilot",
                    Shift = false
                },
                new KeyContainer
                {
                    Ctrl = true,
                    Key = Keys.A,
                    Name = "ToggleBlipMap",
                    Shift = true
                },
                new KeyContainer
                {
                    Ctrl = true,
                    Key = Keys.J,
                    Name = "ToggleMovingTargetNavigation"
                },
                new KeyContainer
                {
                    Alt = false,
                    Ctrl = false,
                    Key = Keys.L,
                    Name = "TriggerLanding",
                    Shift = false
                },
                new KeyContainer
                {
                    Key = Keys.M,
                    Name = "TriggerVehicleMovers",
                    Shift = true
                }
            }
        };

        /// <summary>
        /// Returns new objects on every access, so edits to a result never reach the defaults. Only
        /// PersistableData is saved, and DesignatedVehicleType is set back to Heli when the file is
        /// read. Headings here run from 25 to 345, within 0 to 360.
        /// </summary>
        internal static List<BlipDecorator> DefaultHelipads
        {
            // The getter holds no backing field, so two reads give two separate lists of 21
            // entries with equal values. Neither list is the same object as the other, and neither
            // is the one AircraftApproachData keeps.
            get
            {
                // Z is the vertical coordinate, and the pads span a wide range of heights. For
                // example, Helipad Higgins sits at 5, Maze Bank Tower at 326.18 and Mount Chiliad
                // at 794.23.
                return
                    new List<BlipDecorator>
                    {
                        new BlipDecorator
                        {
                            // Name, X, Y, Z and Heading are what gets written to the file; the
                            // type tag is not.
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 73.0f,
                                    Name = "Helipad Yacht",
                                    X = -2043.9263f,
                                    Y = -1031.5731f,
                                    Z = 11.980712f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 103.0f,
                                    Name = "Helipad Aircraft carrier",
                                    X = 3057.335f,
                                    Y = -4647.868f,
                                    Z = 15.261434f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 150.0f,
                                    Name = "Helipad LSIA",
                                    X = -1145.4805f,
                                    Y = -2865.0203f,
                                    Z = 13.661566f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 77.0f,
                                    Name = "Helipad Sandy Shores airfield",
                                    X = 1769.4938f,
                                    Y = 3240.3552f,
                                    Z = 41.817448f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 345.0f,
                                    Name = "Helipad Paleto Bay sherriff's office",
                                    X = -475.37604f,
                                    Y = 5987.8535f,
                                    Z = 31.051449f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 25.0f,
                                    Name = "Helipad Kortz Center",
                                    X = -2303.5352f,
                                    Y = 260.96298f,
                                    Z = 194.32686f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 61.0f,
                                    Name = "Helipad Casino",
                                    X = 1155.0375f,
                                    Y = 136.7555f,
                                    Z = 80.80516f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 225.0f,
                                    Name = "Helipad NOOSE HQ",
                                    X = 2510.720f,
                                    Y = -342.1100f,
                                    Z = 118.19f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 340.00f,
                                    Name = "Helipad Mount Chiliad",
                                    X = 493.17f,
                                    Y = 5588.96f,
                                    Z = 794.23f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 320.0f,
                                    Name = "Helipad Higgins",
                                    X = -724.67f,
                                    Y = -1444.12f,
                                    Z = 5f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 180f,
                                    Name = "Helipad Mission row police station",
                                    X = 448.11f,
                                    Y = -981.31f,
                                    Z = 43.69f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 180f,
                                    Name = "Helipad Vinewood police station",
                                    X = 579.52f,
                                    Y = 12.02f,
                                    Z = 103.62f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 330f,
                                    Name = "Helipad Ft Zancudo",
                                    X = -1859.58f,
                                    Y = 2795.41f,
                                    Z = 32.81f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 318f,
                                    Name = "Helipad Central Los Santos Hospital",
                                    X = 313.21f,
                                    Y = -1465.17f,
                                    Z = 46.51f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 260f,
                                    Name = "Helipad Lombank West",
                                    X = -1582.07f,
                                    Y = -569.39f,
                                    Z = 117.0f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 315f,
                                    Name = "Helipad Arcadius Business Center",
                                    X = -144.45f,
                                    Y = -593.31f,
                                    Z = 211.78f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 322f,
                                    Name = "Helipad Maze Bank Tower",
                                    X = -75.08f,
                                    Y = -819.25f,
                                    Z = 326.18f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 305f,
                                    Name = "Helipad Maze Bank West",
                                    X = -1391.7f,
                                    Y = -477.65f,
                                    Z = 91.26f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 25f,
                                    Name = "Helipad Franklin's mansion",
                                    X = -14.77f,
                                    Y = 525.34f,
                                    Z = 180f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 25f,
                                    Name = "Helipad Richard Majestic Penthouse",
                                    X = -913.49f,
                                    Y = -378.27f,
                                    Z = 138.56f
                                }
                        },
                        new BlipDecorator
                        {
                            DesignatedVehicleType = VehicleType.Heli,
                            PersistableData =
                                new BlipDecoratorPersistableData
                                {
                                    Heading = 179f,
                                    Name = "Helipad Michael's Tennis court",
                                    X = -773f,
                                    Y = 146.6f,
                                    Z = 67.47f
                                }
                        }
                    };
            }
        }

        /// <summary>
        /// Saves the data part of each default helipad under a fixed file name in the repository
        /// folder. Exceptions from XmlIo are not caught here; they reach SaveHelipads.
        /// </summary>
        internal static void SaveDefaultHelipads()
        {
            // The projection drops DesignatedVehicleType and Token, so neither is stored.
            var listForSaving = DefaultHelipads.Select(blipDecorator => blipDecorator.PersistableData).ToList();
            // The path is the repository folder plus a fixed name. AircraftApproachData reads from
            // the repository folder plus the assembly name plus "Helipads.xml". After a missing
            // file, its File.Exists check on that path succeeds only when the two resulting paths
            // are the same. If they differ, it returns true, which ReadHelipads uses to mean
            // failure.
            var io = new XmlIo(CommonFunctions.FileRepositoryPath + "VAutodriveHelipads.xml");
            // Save receives only the projected data objects, so the same objects are written each
            // time this runs. If Save throws before the file exists, SaveHelipads shows its save
            // subtitle. ReadHelipads then finds no file and returns true, and ProvideHelipads
            // follows with the read-failure subtitle.
            io.Save(listForSaving);
        }
    }
}
