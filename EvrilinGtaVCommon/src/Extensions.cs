/*
 * Extension methods on game peds, vehicles, entities, blips and vectors, mostly thin layers over
 * native calls. The heaviest are ForceGroundZ and ForceWaterZ. Each retries a height probe after
 * asking the game to load collision at a range of heights, waiting a frame between requests, so
 * one call can span many game frames. ForceWaterDepth calls both in turn. The vehicle-type checks
 * compare the lowercased DisplayName with fixed model names.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;

namespace Evrilin.GtaV.Common
{
    public static class Extensions
    {
        public static void ChangeRelationshipTo(this Ped ped, Ped otherPed, Relationship relationship)
        {
            // The other ped joins this ped's group first. The relationship is then set from this
            // ped's relationship group toward the other ped's.
            int pedGroup = Function.Call<int>(Hash.GET_PED_GROUP_INDEX, ped);

            Function.Call(Hash.SET_PED_AS_GROUP_MEMBER, otherPed, pedGroup);
            World.SetRelationshipBetweenGroups(relationship, ped.RelationshipGroup, otherPed.RelationshipGroup);
        }

        public static void CloseAllDoors(this Vehicle vehicle, bool instantly)
        {
            // Nothing happens when CommonFunctions.VehicleExists reports false; otherwise all six
            // doors, hood and trunk included, are closed.
            if (!CommonFunctions.VehicleExists(vehicle)) return;

            vehicle.CloseDoor(VehicleDoor.BackLeftDoor, instantly);
            vehicle.CloseDoor(VehicleDoor.BackRightDoor, instantly);
            vehicle.CloseDoor(VehicleDoor.FrontLeftDoor, instantly);
            vehicle.CloseDoor(VehicleDoor.FrontRightDoor, instantly);
            vehicle.CloseDoor(VehicleDoor.Hood, instantly);
            vehicle.CloseDoor(VehicleDoor.Trunk, instantly);
        }

        public static Ped CreateRandomDriver(this Vehicle vehicle)
        {
            return Function.Call<Ped>(Hash.CREATE_RANDOM_PED_AS_DRIVER, vehicle, true);
        }

        public static float DistanceTo2D(this Vector3 origin, Vector3 target)
        {
            // Both Z values are zeroed before measuring, so (0, 0, 10) to (3, 4, -5) gives 5.
            var origin2 = new Vector3(origin.X, origin.Y, 0.0f);
            var target2 = new Vector3(target.X, target.Y, 0.0f);
            return origin2.DistanceTo(target2);
        }

        public static Vector3 ForceGroundZ(this Vector3 v)
        {
            float groundZ = 0f;
            var arg = new OutputArgument();
            float[] checkHeights = { 000f, 100f, 200f, 300f, 400f, 500f, 600f, 700f, 800f, 900f, 1000f };
            float[] checkHeightsDesc = { 1000f, 900f, 800f, 700f, 600f, 500f, 400f, 300f, 200f, 100f, 0f, -100f, -200f, -300f, -400f, -500f };
            float[] checkHeightsAsc = { -500f, -400f, -300f, -200f, -100f, 0f, 100f, 200f, 300f, 400f, 500f, 600f, 700f, 800f, 900f, 1000f };

            // The first probe starts at Z 1000. A ground Z of exactly 0 counts as not found and
            // triggers the retries below.
            if (Function.Call<bool>(Hash.GET_GROUND_Z_FOR_3D_COORD, v.X, v.Y, 1000.0f, arg))
            {
                groundZ = arg.GetResult<float>();
            }
            // There are three retry passes, each loading collision along a range of heights and
            // probing again afterwards: ascending 0 to 1000, then descending 1000 to -500, then
            // ascending -500 to 1000. Each request is followed by a one-frame wait. If every probe
            // fails, the returned Z is 0.
            if (groundZ == 0f)
            {
                foreach (float i in checkHeights)
                {
                    Function.Call(Hash.REQUEST_COLLISION_AT_COORD, v.X, v.Y, i);
                    Script.Wait(0);
                }

                if (Function.Call<bool>(Hash.GET_GROUND_Z_FOR_3D_COORD, v.X, v.Y, 1000.0f, arg))
                {
                    groundZ = arg.GetResult<float>();
                }
            }
            if (groundZ == 0.0f)
            {
                foreach (float i in checkHeightsDesc)
                {
                    Function.Call(Hash.REQUEST_COLLISION_AT_COORD, v.X, v.Y, i);
                    Script.Wait(0);
                }
                if (Function.Call<bool>(Hash.GET_GROUND_Z_FOR_3D_COORD, v.X, v.Y, 1000.0f, arg))
                {
                    groundZ = arg.GetResult<float>();
                }
            }
            if (groundZ == 0)
            {
                foreach (float i in checkHeightsAsc)
                {
                    Function.Call(Hash.REQUEST_COLLISION_AT_COORD, v.X, v.Y, i);
                    Script.Wait(0);
                }
                if (Function.Call<bool>(Hash.GET_GROUND_Z_FOR_3D_COORD, v.X, v.Y, 1000.0f, arg))
                {
                    groundZ = arg.GetResult<float>();
                }
            }

            return new Vector3(v.X, v.Y, groundZ);
        }

        public static Vector3 ForceWaterZ(this Vector3 v)
        {
            // -500 is both the lower end of the probe line and the not-found marker, so a miss
            // after every pass returns Z -500.
            float waterZ = -500.0f;
            var arg = new OutputArgument();
            float[] checkHeights = { 000f, 100f, 200f, 300f, 400f, 500f, 600f, 700f, 800f, 900f, 1000f };
            float[] checkHeightsDesc = { 1000f, 900f, 800f, 700f, 600f, 500f, 400f, 300f, 200f, 100f, 0f, -100f, -200f, -300f, -400f, -500f };
            float[] checkHeightsAsc = { -500f, -400f, -300f, -200f, -100f, 0f, 100f, 200f, 300f, 400f, 500f, 600f, 700f, 800f, 900f, 1000f };

            // The probe runs straight down from Z 1000 to -500 at this X and Y, and the hit
            // point's Z is the water surface. The three retry passes follow the same pattern as
            // ForceGroundZ.
            if (Function.Call<bool>(Hash.TEST_PROBE_AGAINST_WATER, v.X, v.Y, 1000.0f, v.X, v.Y, -500.0f, 1, arg))
            {
                waterZ = arg.GetResult<Vector3>().Z;

            }
            if (waterZ == -500.0f)
            {
                foreach (float i in checkHeights)
                {
                    Function.Call(Hash.REQUEST_COLLISION_AT_COORD, v.X, v.Y, i);
                    Script.Wait(0);
                }
                if (Function.Call<bool>(Hash.TEST_PROBE_AGAINST_WATER, v.X, v.Y, 1000.0f, v.X, v.Y, -500.0f, 1, arg))
                {
                    waterZ = arg.GetResult<Vector3>().Z;
                }
            }
            if (waterZ == -500.0f)
            {
                foreach (float i in checkHeightsDesc)
                {
                    Function.Call(Hash.REQUEST_COLLISION_AT_COORD, v.X, v.Y, i);
                    Script.Wait(0);
                }
                if (Function.Call<bool>(Hash.TEST_PROBE_AGAINST_WATER, v.X, v.Y, 1000.0f, v.X, v.Y, -500.0f, 1, arg))
                {
                    waterZ = arg.GetResult<Vector3>().Z;
                }
            }
            if (waterZ == -500.0f)
            {
                for (int i = 0; i < checkHeightsAsc.Length; i++)
                {
                    Function.Call(Hash.REQUEST_COLLISION_AT_COORD, v.X, v.Y, checkHeightsAsc[i]);
                    Script.Wait(0);
                }
                if (Function.Call<bool>(Hash.TEST_PROBE_AGAINST_WATER, v.X, v.Y, 1000.0f, v.X, v.Y, -500.0f, 1, arg))
                {
                    waterZ = arg.GetResult<Vector3>().Z;
                }
            }


            return new Vector3(v.X, v.Y, waterZ);
        }

        public static float ForceWaterDepth(this Vector3 v)
        {
            // The result is the negated depth. Example: water at 0 over ground at -20 gives depth
            // 20 and returns -20. No water (-500) over ground reported as 0 returns 500. Any other
            // case with ground at or above the water returns 0.
            float waterDepth = 0f;

            float groundZ = v.ForceGroundZ().Z;
            float sealevel = v.ForceWaterZ().Z;

            //Waterdepth = watermark - groundagl
            if (sealevel > groundZ)
            {
                waterDepth = sealevel - groundZ;
            }
            else if (groundZ == 0)
            {
                //No water
                waterDepth = -500f;
            }
            return -waterDepth;
        }

        /// <summary>
        ///     Will return the first free passenger seat, or -3 if there is none
        /// </summary>
        /// <param name="vehicle"></param>
        /// <returns></returns>
        public static int GetFreePassengerSeat(this Vehicle vehicle)
        {
            // -3 is returned for a null vehicle, for a vehicle without passenger seats, or when no
            // seat is free.
            int seatId = -3;

            if (vehicle == null)
            {
                return seatId;
            }

            int maxSeats = vehicle.PassengerSeats;

            if (maxSeats == 0)
            {
                return seatId;
            }

            // Seats are tried from index 0, and the loop stops at the first free one. The check
            // after the loop catches the case where the loop ended on an occupied last seat.
            // Example: with three seats, seat 0 taken and seat 1 free, the result is 1.
            for (int i = 0; i < maxSeats; i++)
            {
                seatId = i;

                if (!CommonFunctions.IsSeatFree(vehicle, seatId)) continue;
                break;
            }

            if (!CommonFunctions.IsSeatFree(vehicle, seatId))
            {
                return -3;
            }

            return seatId;
        }

        public static string GetStreetNameAtPosition(this Vector3 position)
        {
            int streetHash = 0;
            int crossingRoadHash = 0;

            // Pointers to the two locals receive the hashes, so unsafe code must be enabled. Only
            // the street hash is turned into a name.
            unsafe
            {
                Function.Call(Hash.GET_STREET_NAME_AT_COORD, position.X, position.Y, position.Z, &streetHash, &crossingRoadHash);
            }

            return Function.Call<string>(Hash.GET_STREET_NAME_FROM_HASH_KEY, streetHash);
        }

        public static bool IsBlimp(this Vehicle vehicle)
        {
            return vehicle.DisplayName.ToLower() == "blimp" || vehicle.DisplayName.ToLower() == "blimp2";
        }

        public static bool IsGroundVehicle(this Model model)
        {
            return model.IsBicycle || model.IsBike || model.IsCar || model.IsQuadbike;
        }

        public static bool IsHydra(this Vehicle vehicle)
        {
            return vehicle.DisplayName.ToLower() == "hydra";
        }

        public static bool IsSeaPlane(this Vehicle vehicle)
        {
            return vehicle.DisplayName.ToLower() == "dodo" || vehicle.DisplayName.ToLower() == "seabreeze" ||
                   vehicle.DisplayName.ToLower() == "tula";
        }

        public static bool IsRequiredForMission(this Entity entity)
        {
            return Function.Call<bool>(Hash.IS_ENTITY_A_MISSION_ENTITY, entity);
        }

        public static bool IsStittingOnDriversSeat(this Ped thisPed, Vehicle currentVehicle)
        {
            if (!CommonFunctions.VehicleExists(currentVehicle))
            {
                return false;
            }

            // Returns false when CommonFunctions reports that the vehicle, or the ped on its
            // driver's seat, doesn't exist. Otherwise the result compares that ped with this ped.
            var pedOnDriversSeat = currentVehicle.GetPedOnSeat(VehicleSeat.Driver);

            if (!CommonFunctions.PedExists(pedOnDriversSeat))
            {
                return false;
            }

            return thisPed == pedOnDriversSeat;
        }

        public static bool IsSubmersible(this Vehicle vehicle)
        {
            return vehicle.DisplayName.ToLower() == "submers" || vehicle.DisplayName.ToLower() == "submers2";
        }

        public static void SetBlipName(this Blip blip, string name)
        {
            // The three calls go in this order: start a blip-name text command, add the name, then
            // end the command against the blip's handle.
            Function.Call(Hash.BEGIN_TEXT_COMMAND_SET_BLIP_NAME, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, name);
            Function.Call(Hash.END_TEXT_COMMAND_SET_BLIP_NAME, blip.Handle);
        }

        public static void SetDriverBehavior(this Ped driver, DriverBehavior behavior)
        {
            // Each DriverBehavior property goes to its own native, so all five are applied on
            // every call.
            Function.Call(Hash.SET_DRIVER_ABILITY, driver, behavior.Ability);
            Function.Call(Hash.SET_DRIVER_AGGRESSIVENESS, driver, behavior.Aggressiveness);
            Function.Call(Hash.SET_PED_STEERS_AROUND_OBJECTS, driver, behavior.SteersAroundObjects);
            Function.Call(Hash.SET_PED_STEERS_AROUND_PEDS, driver, behavior.SteersAroundPeds);
            Function.Call(Hash.SET_PED_STEERS_AROUND_VEHICLES, driver, behavior.SteersAroundVehicles);
        }

        public static void SetRequiredForMission(this Entity entity, bool isRequiredForMission)
        {
            Function.Call(Hash.SET_ENTITY_AS_MISSION_ENTITY, entity, isRequiredForMission, true);
        }

        /// <summary>
        ///     Will return the ground height of a given position (X,Y). If there is a house or some building at given position,
        ///     then it would return the roof top height of the building/house
        /// </summary>
        /// <returns>Vector3</returns>
        public static Vector3 ToGround(this Vector3 position)
        {
            // Only X and Y of the input carry into the result. The lookup uses the input Z plus
            // 1000.
            position.Z += 1000f;

            return new Vector3(position.X, position.Y, World.GetGroundHeight(position));
        }
    }
}
