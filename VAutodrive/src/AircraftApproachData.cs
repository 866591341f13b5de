/*
 * Supplies map points for aircraft: a fixed runway table whose approach points are plane
 * destinations, and helipads loaded from an XML file. The constructor builds the file path and
 * names every runway approach point, which also creates the runway table.
 * ProvideAirplaneApproachPoints filters that table. ProvideHelipads rereads the file on each call
 * through ReadHelipads, which writes defaults via SaveHelipads when the file is missing and reads
 * again if the file then exists. The runway objects and the helipad list live as long as this
 * object, so changes callers make to returned decorators persist.
 */
using System.Collections.Generic;
using System.Linq;
using Evrilin.GtaV.Common;
using GTA;
using GTA.Math;

namespace VAutodrive
{
    /// <summary>
    /// Instance state is a path set once plus two lazily filled lists. Nothing here is static, so
    /// each instance builds its own runway objects and reads the file into its own helipad list.
    /// </summary>
    internal class AircraftApproachData
    {
        /// <summary>
        /// Full path of the helipad XML file, fixed in the constructor. ReadHelipads loads from it.
        /// SaveHelipads is given no path, so the existence check after a missing file passes only
        /// if the default write lands at this same path.
        /// </summary>
        private readonly string _fullPath;
        /// <summary>
        /// Null until ReadHelipads first parses the file. Later reads refill this list; they never
        /// replace it.
        /// </summary>
        private List<BlipDecorator> _helipads;
        /// <summary>
        /// Backing list for Runways. It is null until the getter first runs, which happens during
        /// the constructor.
        /// </summary>
        private List<Runway> _runways;

        /// <summary>
        /// The loop reads Runways, so the table is built and named before any caller can see it.
        /// The helipad file is not touched until ProvideHelipads is called.
        /// </summary>
        internal AircraftApproachData()
        {
            // Plain concatenation with no separator added between the parts. An assembly name X
            // gives a path ending in XHelipads.xml, so FileRepositoryPath must already end with a
            // folder separator for the file to sit inside that folder.
            _fullPath = CommonFunctions.FileRepositoryPath + ModIdentityProvider.Identity.AssemblyName + "Helipads.xml";

            foreach (var runway in Runways)
            {
                // Overwrites the default name "NotDecoratedBlip" on each approach point. For
                // example, the Sandy Shores entry with Rwy "08R" becomes "Appr Sandy Shores
                // Rwy08R", with no space before the runway label. The getter returns the same
                // objects every time, so these names stay set for later readers.
                runway.ApproachPoint.PersistableData.Name = "Appr " + runway.Airport + " Rwy" + runway.Rwy;
            }
        }

        internal List<Runway> Runways
        {
            get
            {
                // Built on first access and then reused: every later call returns the same list
                // and the same Runway and BlipDecorator objects. Anything set on them, such as
                // these names or a Token, is therefore shared by all callers. The table holds
                // sixteen runways and several of them reuse points. For example, LSIA 12R and 30L
                // have the same two vectors as start and end, swapped, so a change to one should
                // be mirrored in the other.
                return _runways ??
                       (_runways =
                           new List<Runway>
                           {
                               new Runway
                               {
                                   // This first entry is the only one tagged WaterAirPlane; all
                                   // others are Plane. Excluding water landings in
                                   // ProvideAirplaneApproachPoints therefore removes exactly this
                                   // approach point and leaves fifteen.
                                   Airport = "Lake Vinewood",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.WaterAirPlane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = 1077.7301f,
                                                   Y = -86.62734f,
                                                   Z = 81.90161f
                                               }
                                       },
                                   Rwy = "28",
                                   RwyStart = new Vector3(-48.07917f, 674.9652f, 196.28166f),
                                   RwyEnd = new Vector3(-261.89154f, 831.9311f, 196.08958f)
                               },
                               new Runway
                               {
                                   Airport = "McKenzie",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = 2596.2368f,
                                                   Y = 5000.0f,
                                                   Z = 63.277107f
                                               }
                                       },
                                   Rwy = "25",
                                   RwyStart = new Vector3(2369.17f, 4908.95f, 42.12f),
                                   RwyEnd = new Vector3(2045.17f, 4768.63f, 41.06f)
                               },
                               new Runway
                               {
                                   Airport = "McKenzie",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = 1281.4879f,
                                                   Y = 4463.8384f,
                                                   Z = 60.546024f
                                               }
                                       },
                                   Rwy = "07",
                                   RwyStart = new Vector3(1706.09f, 4640.15f, 43.44f),
                                   RwyEnd = new Vector3(2045.17f, 4768.63f, 41.06f)
                               },
                               new Runway
                               {
                                   Airport = "Sandy Shores",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = 28.497223f,
                                                   Y = 2804.8145f,
                                                   Z = 57.833942f
                                               }
                                       },
                                   Rwy = "08R",
                                   RwyStart = new Vector3(1064.95f, 3010.77f, 41.75f),
                                   RwyEnd = new Vector3(1329.91f, 3082.0f, 40.53f)
                               },
                               new Runway
                               {
                                   Airport = "Sandy Shores",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = 2729.0037f,
                                                   Y = 3354.6033f,
                                                   Z = 56.71268f
                                               }
                                       },
                                   Rwy = "26L",
                                   RwyStart = new Vector3(1561.0f, 3141.0f, 40.53f),
                                   RwyEnd = new Vector3(1329.91f, 3082.0f, 40.53f)
                               },
                               new Runway
                               {
                                   Airport = "Sandy Shores",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = 867.8803f,
                                                   Y = 2204.933f,
                                                   Z = 50.87178f
                                               }
                                       },
                                   Rwy = "04",
                                   RwyStart = new Vector3(1239.35f, 2822.79f, 48.1f),
                                   RwyEnd = new Vector3(1530.91f, 3129.5f, 40.53f)
                               },
                               new Runway
                               {
                                   Airport = "Sandy Shores",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = 189.2928f,
                                                   Y = 2955.4023f,
                                                   Z = 45.742016f
                                               }
                                       },
                                   Rwy = "08L",
                                   RwyStart = new Vector3(1044.86f, 3073.0f, 41.81f),
                                   RwyEnd = new Vector3(1395.0f, 3167.24f, 40.41f)
                               },
                               new Runway
                               {
                                   Airport = "Sandy Shores",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = 2934.824f,
                                                   Y = 3490.8486f,
                                                   Z = 74.20315f
                                               }
                                       },
                                   Rwy = "26R",
                                   RwyStart = new Vector3(1722.37f, 3255.45f, 41.15f),
                                   RwyEnd = new Vector3(1395.0f, 3167.24f, 40.41f)
                               },
                               new Runway
                               {
                                   Airport = "LSIA",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = 22.250278f,
                                                   Y = -3491.9133f,
                                                   Z = 50.0f
                                               }
                                       },
                                   Rwy = "33R",
                                   RwyStart = new Vector3(-774.4431f, -3274.729f, 14.146479f),
                                   RwyEnd = new Vector3(-1245.3638f, -3001.3545f, 13.944428f)
                               },
                               new Runway
                               {
                                   Airport = "LSIA",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = -2285.0f,
                                                   Y = -2511.0f,
                                                   Z = 50f
                                               }
                                       },
                                   Rwy = "12L",
                                   RwyStart = new Vector3(-1768.6772f, -2699.154f, 13.617242f),
                                   RwyEnd = new Vector3(-1245.3638f, -3001.3545f, 13.944428f)
                               },
                               new Runway
                               {
                                   Airport = "LSIA",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = -738.45685f,
                                                   Y = -1256.7489f,
                                                   Z = 25.724337f
                                               }
                                       },
                                   Rwy = "21",
                                   RwyStart = new Vector3(-1289.5293f, -2130.1316f, 13.924761f),
                                   RwyEnd = new Vector3(-1502.951f, -2499.2646f, 13.988605f)
                               },
                               new Runway
                               {
                                   Airport = "LSIA",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = -2619.918f,
                                                   Y = -2398.9756f,
                                                   Z = 75.458466f
                                               }
                                       },
                                   Rwy = "12R",
                                   RwyStart = new Vector3(-1588.2832f, -2997.9595f, 13.226609f),
                                   RwyEnd = new Vector3(-1068.0377f, -3298.5457f, 13.226762f)
                               },
                               new Runway
                               {
                                   Airport = "LSIA",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = 132.14537f,
                                                   Y = -3717.4565f,
                                                   Z = 26.56131f
                                               }
                                       },
                                   Rwy = "30L",
                                   RwyStart = new Vector3(-1068.0377f, -3298.5457f, 13.226762f),
                                   RwyEnd = new Vector3(-1588.2832f, -2997.9595f, 13.226609f)
                               },
                               new Runway
                               {
                                   Airport = "AC carrier",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = 2634.8638f,
                                                   Y = -3806.3918f,
                                                   Z = 61.865284f
                                               }
                                       },
                                   Rwy = "17",
                                   RwyStart = new Vector3(3007.8767f, -4613.631f, 15.261621f),
                                   RwyEnd = new Vector3(3087.2842f, -4783.9116f, 15.261619f)
                               },
                               new Runway
                               {
                                   Airport = "Ft Zancudo",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = -3713.2f,
                                                   Y = 3738.7f,
                                                   Z = 50.00f
                                               }
                                       },
                                   Rwy = "12",
                                   RwyStart = new Vector3(-2730.0f, 3275.57f, 32.83f),
                                   RwyEnd = new Vector3(-2374.52f, 3070.32f, 32.83f)
                               },
                               new Runway
                               {
                                   Airport = "Ft Zancudo",
                                   ApproachPoint =
                                       new BlipDecorator
                                       {
                                           DesignatedVehicleType = VehicleType.Plane,
                                           PersistableData =
                                               new BlipDecoratorPersistableData
                                               {
                                                   X = -451.52f,
                                                   Y = 1973.64f,
                                                   Z = 208f
                                               }
                                       },
                                   Rwy = "30",
                                   RwyStart = new Vector3(-2031.41f, 2872.38f, 32.83f),
                                   RwyEnd = new Vector3(-2374.52f, 3070.32f, 32.83f)
                               }
                           });
            }
        }

        /// <summary>
        /// Returns a new list on each call, but its elements are the cached approach-point objects
        /// from Runways, not copies. With includeWaterLanding false, the WaterAirPlane point is
        /// filtered out. With true, every point comes back in table order.
        /// </summary>
        internal List<BlipDecorator> ProvideAirplaneApproachPoints(bool includeWaterLanding)
        {
            return
                includeWaterLanding
                    ? Runways.Select(runway => runway.ApproachPoint).ToList()
                        : Runways.Where(x => x.ApproachPoint.DesignatedVehicleType != VehicleType.WaterAirPlane)
                            .Select(runway => runway.ApproachPoint)
                            .ToList();
        }

        /// <summary>
        /// Reads the helipad file on every call and returns the cached list. When the read fails, a
        /// red subtitle shows for 5000 ms and the list is returned as it stands, which is empty if
        /// no read has ever succeeded.
        /// </summary>
        internal List<BlipDecorator> ProvideHelipads()
        {
            // ReadHelipads returns true on failure, so this branch is the error path.
            if (ReadHelipads())
            {
                // The ~r~ and ~w~ codes colour the message red and reset the colour to white at
                // its end.
                UI.ShowSubtitle("~r~Helipads could not be read. Please read the troubleshooting section in the guide.~w~",
                    5000);
            }
            // The fallback list is created fresh and not stored, so items added to it are lost.
            // Once any read has created _helipads, callers get that same instance on every call
            // and see later refills.
            return _helipads ?? new List<BlipDecorator>();
        }

        /// <summary>
        /// Delegates the write entirely to DefaultData.SaveDefaultHelipads and does not pass the
        /// cached _helipads, so edits to loaded helipads are not saved by this call. Every
        /// exception is caught and becomes the red subtitle, so no caller, ReadHelipads included,
        /// sees the exception itself.
        /// </summary>
        internal void SaveHelipads()
        {
            try
            {
                DefaultData.SaveDefaultHelipads();
            }
            catch
            {
                UI.ShowSubtitle("~r~Helipads could not be saved. Please read the troubleshooting section in the guide.~w~",
                    5000);
            }
        }

        /// <summary>
        /// Returns true when the file could not be read and false on success. A missing file is
        /// handled by writing the defaults and reading again, and counts as failure when they could
        /// not be written; any other exception counts as failure.
        /// </summary>
        private bool ReadHelipads()
        {
            try
            {
                // Loading happens before the list is touched. A load that throws therefore leaves
                // the previously loaded helipads in place, and only the return value reports the
                // failure.
                var loadedData = new XmlIo(_fullPath).Load<List<BlipDecoratorPersistableData>>();
                // Created on the first load that does not throw; until then ProvideHelipads falls
                // back to an empty list.
                if (_helipads == null)
                {
                    _helipads = new List<BlipDecorator>();
                }
                _helipads.Clear();

                // Loaded entries replace any earlier ones. The vehicle type is not stored in the
                // file, so every entry is tagged Heli here.
                foreach (var persistableData in loadedData)
                {
                    // Each loaded record becomes the decorator's PersistableData as is, so name,
                    // heading and position come from the file; Token is left unset.
                    _helipads.Add(new BlipDecorator
                    {
                        DesignatedVehicleType = VehicleType.Heli,
                        PersistableData =
                            persistableData
                    });
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                // Writes the default helipads, then reads again when they were written.
                SaveHelipads();
                // Trace for a missing file: SaveHelipads runs and swallows any error. If the file
                // still does not exist, the result is true and ProvideHelipads shows the
                // read-error subtitle. Otherwise ReadHelipads runs again and its result is
                // returned, which is false when the new file loads.
                return !System.IO.File.Exists(_fullPath) || ReadHelipads();
            }
            catch
            {
                // Any other exception type ends here as a failure. SaveHelipads is not called, so
                // a file that exists but cannot be loaded is left in place.
                return true;
            }
            // Reached only when the load and the refill both finished.
            return false;
        }
    }
}
