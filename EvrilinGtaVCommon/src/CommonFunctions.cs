using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using GTA;
using GTA.Math;
using GTA.Native;

namespace Evrilin.GtaV.Common
{
    /// <summary>
    /// Shared static helpers for scripts. One lock object guards most members, so calls from
    /// different scripts run one after another.
    /// </summary>
    public static class CommonFunctions
    {
        public const int LONG_INTERVAL = 1500;
        public const int SHORT_INTERVAL = 250;
        /// <summary>
        /// Every speed passed through CorrectedSpeed is divided by this factor, for example 22
        /// becomes 10.
        /// </summary>
        public const float SPEED_CORRECTION_FACTOR = 2.2F;
        private const string SCRIPT_ENGINE_FAILURE_MESSAGE = "~r~Script engine failure! Please press the insert key to restart ScriptHookVDotNet or reload the game.~w~";
        private static readonly object SyncLock = new object();
        private static RNGCryptoServiceProvider _rnd;
        
        /// <summary>
        /// Retrieves the folder in the user's documents where the mod settings are stored.
        /// </summary>
        public static string FileRepositoryPath
        {
            get
            {
                lock (SyncLock)
                {
                    // The result always ends with a backslash, so callers can append a file name
                    // directly.
                    return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Rockstar Games\GTA V\ModSettings\";
                }
            }
        }

        /// <summary>
        /// Converts the given speed to fetch the correct value using a constant factor.
        /// </summary>
        /// <param name="speed">The speed value to alter.</param>
        public static float CorrectedSpeed(float speed)
        {
            lock (SyncLock)
            {
                return speed/SPEED_CORRECTION_FACTOR;
            }
        }

        /// <summary>
        /// Creates a ped and assigns it to the specified vehicle.
        /// </summary>
        /// <param name="vehicle">The vehicle to assign the character to.</param>
        /// <param name="seat">The seat at which the character should be sitting.</param>
        /// <param name="pedModel">The chosen pedestrian's model.</param>
        public static Ped CreatePedOnSeat(Vehicle vehicle, int seat, Model pedModel)
        {
            // Returns null when the model is not a ped or does not load within 1000 ms, so callers
            // must check for null before using the result.
            if (!pedModel.IsPed || !pedModel.Request(1000))
            {
                return null;
            }
            return Function.Call<Ped>(Hash.CREATE_PED_INSIDE_VEHICLE, vehicle.Handle, 26, pedModel.Hash, seat, true, true);
        }

        /// <summary>
        /// Creates a new random character at the given position.
        /// </summary>
        /// <param name="position">The position where the character is spawned.</param>
        public static Ped CreateRandomPed(Vector3 position)
        {
            var pedestrian = Function.Call<Ped>(Hash.CREATE_RANDOM_PED, position.X, position.Y, position.Z);
            pedestrian.MarkAsNoLongerNeeded();
            return pedestrian;
        }

        /// <summary>
        /// Creates a randomly chosen ped and assigns it to the specified vehicle on the passed seat.
        /// </summary>
        /// <param name="vehicle">The vehicle to assign the character to.</param>
        /// <param name="seat">The seat at which the character should be sitting.</param>
        public static Ped CreateRandomPedOnSeat(Vehicle vehicle, int seat)
        {
            // Seat -1 is the driver seat. It uses a separate native call that creates the ped
            // already at the wheel.
            if (seat == -1)
            {
                return Function.Call<Ped>(Hash.CREATE_RANDOM_PED_AS_DRIVER, vehicle.Handle, true);
            }
            // The ped is created at the world origin and then moved into the seat by the next
            // call.
            var pedestrian = Function.Call<Ped>(Hash.CREATE_RANDOM_PED, 0F, 0F, 0F);
            Function.Call(Hash.SET_PED_INTO_VEHICLE, pedestrian.Handle, vehicle.Handle, seat);
            return pedestrian;
        }

        /// <summary>
        /// Delete the given vehicle and the ped passed in.
        /// </summary>
        /// <param name="vehicle">The vehicle to delete.</param>
        /// <param name="playerPosition">The position of the character.</param>
        /// <param name="ped">The ped on the vehicle.</param>
        /// <param name="perimeter">The radius within the vehicle should not be deleted.</param>
        /// <returns>True if the vehicle and ped parameter were deleted, otherwise false.</returns>
        public static bool DeleteWhenOffScreen(Vehicle vehicle, Vector3 playerPosition, Ped ped, float perimeter)
        {
            lock (SyncLock)
            {
                // Null or despawned vehicles return false, the same result as a vehicle that is
                // still kept.
                if (!VehicleExists(vehicle))
                {
                    return false;
                }
                // A visible vehicle is never deleted, whatever its distance, so the player never
                // sees it vanish.
                if (vehicle.IsOnScreen)
                {
                    return false;
                }
                // The distance test uses a strict greater-than, so a vehicle exactly at the
                // perimeter is kept.
                if (vehicle.Position.DistanceTo(playerPosition) > perimeter)
                {
                    if (PedExists(ped))
                    {
                        // The ped is removed before the vehicle. A null or already removed ped is
                        // skipped, and the vehicle is still deleted.
                        ped.MarkAsNoLongerNeeded();
                        ped.Delete();
                    }                    
                    // The mission flag is cleared before the release and the delete.
                    vehicle.SetRequiredForMission(false);
                    vehicle.MarkAsNoLongerNeeded();
                    vehicle.Delete();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Delete the given vehicle and the ped passed in.
        /// </summary>
        /// <param name="vehicle">The vehicle to delete.</param>
        /// <param name="playerPosition">The position of the character.</param>
        /// <param name="perimeter">The radius within the vehicle should not be deleted.</param>
        /// <returns>True if the vehicle was deleted, otherwise false.</returns>
        public static bool DeleteWhenOffScreen(Vehicle vehicle, Vector3 playerPosition, float perimeter)
        {
            // Passing a null ped makes the main overload delete only the vehicle.
            return DeleteWhenOffScreen(vehicle, playerPosition, null, perimeter);
        }

        /// <summary>
        /// Returns the name of the character as a string.
        /// </summary>
        /// <param name="hash">The ModelHash of the character.</param>
        /// <returns>The full name of the given character.</returns>
        public static string GetCharacterNameFromHash(int hash)
        {
            switch (hash)
            {
                case (int)Characters.Franklin:
                    return "Franklin Clinton";

                case (int)Characters.Michael:
                    return "Michael DeSanta";

                case (int)Characters.Trevor:
                    return "Trevor Phillips";

                default:
                    // An unknown hash gives an empty string, not null.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Retrieve a list of found blips within 5 meters of the waypoint.
        /// </summary>
        /// <param name="blips">A list containing all found blips.</param>
        /// <returns>False when no blips are found within the radius,
        /// otherwise true. If none are found it just returns the waypoint.</returns>
        public static bool GetBlipsAtWaypoint(out List<Blip> blips)
        {
            var waypoint = GetWaypoint();
            if (waypoint == null)
            {
                blips = null;
                return false;
            }
            // The distance is measured on the horizontal plane only, so height differences are
            // ignored.
            blips = World.GetActiveBlips().Where(blip => waypoint.Position.DistanceTo2D(blip.Position) <= 5.0).ToList();
            // The waypoint itself lies within 5 meters of its own position, so it is taken out of
            // the list here.
            blips.Remove(waypoint);

            if (blips.Count > 0)
            {
                return true;
            }
            // When nothing else is nearby, the list holds only the waypoint and the method returns
            // false.
            blips.Add(waypoint);
            return false;
        }

        /// <summary>
        /// Returns the character on the given seat in the passed vehicle.
        /// </summary>
        /// <param name="vehicle">The vehicle that should be analyzed.</param>
        /// <param name="seat">The seat number as integer that should be checked.</param>
        /// <returns>The pedestrian occupying the seat or null if the character was not found.</returns>
        public static Ped GetPedOnSeat(Vehicle vehicle, int seat)
        {
            return Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, vehicle.Handle, seat);
        }

        /// <summary>
        /// Returns all found peds inside the given radius.
        /// World.GetNearbyPeds sometimes throws an exception. This is caught, so it never crashes
        /// the script but returns an empty array of peds instead.
        /// </summary>
        /// <param name="playerCharacter">The player's character instance.</param>
        /// <param name="radius">The radius in meters to scan to for peds.</param>
        /// <returns>All nearby peds found.</returns>
        public static Ped[] GetPedsSafe(Ped playerCharacter, float radius)
        {
            lock (SyncLock)
            {
                Ped[] pedsAround;
                try
                {
                    pedsAround = World.GetNearbyPeds(playerCharacter, radius);
                }
                catch (Exception)
                {
                    // Every failure shows the same restart hint for 4 seconds, then returns an
                    // empty array, never null.
                    UI.ShowSubtitle(SCRIPT_ENGINE_FAILURE_MESSAGE, 4000);
                    return new Ped[] {};
                }
                return pedsAround;
            }
        }

        /// <summary>
        /// Determines the type of ped you are looking at. Allows playerGroup checking.
        /// </summary>
        /// <param name="ped">The pedestrian used for determining its type.</param>
        /// <returns>The type of the pedestrian.</returns>
        public static PedType GetPedType(Ped ped)
        {
            if (ped == null)
            {
                return PedType.None;
            }
            return (PedType) Function.Call<int>(Hash.GET_PED_TYPE, ped);
        }

        /// <summary>
        /// Returns a random number from the range of [0, maximum number] using the RNGCryptoServiceProvider.
        /// Uses a constructor, which is expensive. Let the function sum up the minimum value.
        /// </summary>
        /// <param name="min">The minimum possible value.</param>
        /// <param name="max">The last possible value.</param>
        public static int GetRandomIntegerNumber(int min, int max)
        {
            lock (SyncLock)
            {
                // When max is 0 the range holds min alone.
                if (max == 0)
                {
                    return min;
                }
                _rnd = new RNGCryptoServiceProvider();
                var data = new byte[4];
                // Four random bytes, none of them zero, are taken as an Int32. The remainder
                // modulo max+1 lies between -max and max. Math.Abs folds it into 0..max, and min
                // is added afterwards. Example: min 5, max 10 gives a value from 5 to 15.
                _rnd.GetNonZeroBytes(data);
                _rnd.Dispose();
                return Math.Abs(BitConverter.ToInt32(data, 0)%(max + 1)) + min;
            }
        }

        /// <summary>
        /// Returns all found vehicles inside the given radius.
        /// World.GetNearbyVehicles sometimes throws an exception. This is caught, so it never crashes
        /// the script but returns an empty array of vehicles instead.
        /// </summary>
        /// <param name="ped">The pedestrian used for filtering.</param>
        /// <param name="radius">The radius in meters to scan to for peds.</param>
        /// <returns>All nearby vehicles found.</returns>
        public static Vehicle[] GetVehiclesSafe(Ped ped, float radius)
        {
            lock (SyncLock)
            {
                Vehicle[] vehiclesAround;
                try
                {
                    vehiclesAround = World.GetNearbyVehicles(ped, radius);
                }
                catch (Exception)
                {
                    // Like GetPedsSafe, a failed native call shows the restart hint and returns an
                    // empty array.
                    UI.ShowSubtitle(SCRIPT_ENGINE_FAILURE_MESSAGE, 4000);
                    return new Vehicle[] {};
                }
            return vehiclesAround;
        }
    }

        /// <summary>
        /// Retrieves the waypoint from the world.
        /// </summary>
        /// <returns>null if the waypoint is not set or cannot be found, otherwise returns the location of the waypoint.</returns>
        public static Blip GetWaypoint()
        {
            try
            {
                // Returns null when no active blip uses the waypoint sprite.
                return World.GetActiveBlips().FirstOrDefault(b => b.Sprite == BlipSprite.Waypoint);
            }
            catch (ArgumentNullException)
            {
                return null;
            }
        }

        /// <summary>
        /// Checks whether the seat of a certain vehicle is empty.
        /// </summary>
        /// <param name="vehicle">Vehicle name.</param>
        /// <param name="seat">-1: Driver
        /// <para>0: Front passenger seat</para>
        /// <para>1: Back left seat</para>
        /// <para>2: Back right seat</para>
        /// <para>3: 5 5 Seater (Back right seat)</para>
        /// </param>
        /// <returns>True if the vehicle is empty at the specified position otherwise false.</returns>
        public static bool IsSeatFree(Vehicle vehicle, int seat)
        {
            return Function.Call<bool>(Hash.IS_VEHICLE_SEAT_FREE, vehicle, seat);
        }

        /// <summary>
        /// Returns the driving style flags that make AI vehicles obey or ignore traffic rules.
        /// </summary>
        /// <param name="obey">Supply true if AI vehicles should obey traffic rules or false otherwise.</param>
        public static int ObeyTrafficLaws(bool obey)
        {
            // These are driving style flag values for AI vehicles. The first value obeys traffic
            // rules, and 6 ignores them.
            return obey ? 786603 : 6;
        }

        /// <summary>
        /// Determines whether the supplied Peds exist in the world.
        /// </summary>
        /// <param name="ped">The ped in question.</param>
        /// <returns>true if the entity exists, otherwise false.</returns>
        public static bool PedExists(Ped ped)
        {
            lock (SyncLock)
            {
                return (ped != null && ped.Exists());
            }
        }

        /// <summary>
        /// Rounds a given short value to the next factor of 10.
        /// </summary>
        /// <param name="number">The short to round to factor of 10.</param>
        /// <param name="factor">An factor at which the result is rounded to.</param>
        public static short RoundToFactor(short number, ushort factor)
        {
            lock (SyncLock)
            {
                // In C#, the remainder keeps the sign of number, so it is moved into 0..factor-1
                // to round negative inputs from the multiple below them as well.
                var modulo = (number%factor + factor)%factor;
                var rounded = number - modulo;
                int increment;
                if (modulo < factor/2)
                {
                    increment = 0;
                }
                else
                {
                    // At or above half of the factor, the method rounds up only when the upper
                    // multiple is strictly closer than the lower one. Example: 17 with factor 10
                    // becomes 20, and 13 becomes 10.
                    increment = number - (rounded - factor) > rounded + factor - number ? factor : 0;
                }
                return (short) (rounded + increment);
            }
        }

        /// <summary>
        /// Sorts a list of peds by the distance to the given position. The peds at the beginning of the new list are closer to the position supplied.
        /// </summary>
        /// <param name="pedsAround">Peds that are being analyzed.</param>
        /// <param name="position">The position to look for near peds.</param>
        /// <returns>The sorted list of peds found.</returns>
        public static List<Ped> SortFoundPedsByDistance(IList<Ped> pedsAround, Vector3 position)
        {
            return pedsAround.OrderBy(ped => ped.Position.DistanceTo2D(position)).ToList();
        }

        /// <summary>
        /// Determines whether the supplied Vehicle exists in the world.
        /// </summary>
        /// <param name="vehicle">The vehicle in question.</param>
        /// <returns>true if the vehicle exists, otherwise false.</returns>
        public static bool VehicleExists(Vehicle vehicle)
        {
            lock (SyncLock)
            {
                return (vehicle != null && vehicle.Exists());
            }
        }

        /// <summary>
        /// Put the given ped back into the passed vehicle by sitting him on the supplied seat.
        /// </summary>
        /// <param name="ped">The pedestrian to place back into the vehicle.</param>
        /// <param name="vehicle">The vehicle to assign the character to.</param>
        /// <param name="seat">The seat at which the character should be sitting afterwards.</param>
        public static void WarpIntoVehicle(Ped ped, Vehicle vehicle, int seat)
        {
            // This issues a warp task, which places the ped directly in the seat without an entry
            // animation.
            Function.Call(Hash.TASK_WARP_PED_INTO_VEHICLE, ped.Handle, vehicle.Handle, seat);
        }
    }
}
