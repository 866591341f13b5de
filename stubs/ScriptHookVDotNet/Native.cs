// Stand-in for the game's script host (GTA.Native): Function.Call. The natives whose answers the
// scripts need act on the stand-in's world; a TASK_ native becomes the ped's task; any other is
// printed as one line with its name and arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA.Native
{
    public enum Hash : ulong
    {
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME = 1,
        BEGIN_TEXT_COMMAND_SET_BLIP_NAME,
        BRING_VEHICLE_TO_HALT,
        CREATE_CHECKPOINT,
        CREATE_PED_INSIDE_VEHICLE,
        CREATE_RANDOM_PED,
        CREATE_RANDOM_PED_AS_DRIVER,
        DELETE_CHECKPOINT,
        END_TEXT_COMMAND_SET_BLIP_NAME,
        GET_CLOCK_DAY_OF_WEEK,
        GET_CLOCK_HOURS,
        GET_CLOCK_MINUTES,
        GET_CLOCK_SECONDS,
        GET_GROUND_Z_FOR_3D_COORD,
        GET_NTH_CLOSEST_VEHICLE_NODE_WITH_HEADING,
        GET_PED_GROUP_INDEX,
        GET_PED_IN_VEHICLE_SEAT,
        GET_PED_TYPE,
        GET_STREET_NAME_AT_COORD,
        GET_STREET_NAME_FROM_HASH_KEY,
        IS_ENTITY_A_MISSION_ENTITY,
        IS_POINT_OCCUPIED,
        IS_VEHICLE_SEAT_FREE,
        REQUEST_COLLISION_AT_COORD,
        SET_CHECKPOINT_CYLINDER_HEIGHT,
        SET_CHECKPOINT_RGBA,
        SET_CHECKPOINT_RGBA2,
        SET_DRIVER_ABILITY,
        SET_DRIVER_AGGRESSIVENESS,
        SET_ENTITY_AS_MISSION_ENTITY,
        SET_MOUSE_CURSOR_VISIBLE,
        SET_PED_AS_GROUP_MEMBER,
        SET_PED_INTO_VEHICLE,
        SET_PED_STEERS_AROUND_OBJECTS,
        SET_PED_STEERS_AROUND_PEDS,
        SET_PED_STEERS_AROUND_VEHICLES,
        TASK_FOLLOW_NAV_MESH_TO_COORD,
        TASK_HELI_MISSION,
        TASK_PLANE_LAND,
        TASK_PLANE_MISSION,
        TASK_WARP_PED_INTO_VEHICLE,
        TEST_PROBE_AGAINST_WATER,
        _0x238FFE5C7B0498A6 = 0x238FFE5C7B0498A6,
        _0x6C188BE134E074AA = 0x6C188BE134E074AA,
        _0x8509B634FBE7DA11 = 0x8509B634FBE7DA11
    }

    public class InputArgument
    {
        internal InputArgument(object value)
        {
            Value = value;
        }

        internal object Value { get; set; }

        public static implicit operator InputArgument(int value) => new InputArgument(value);

        public static implicit operator InputArgument(float value) => new InputArgument(value);

        public static implicit operator InputArgument(bool value) => new InputArgument(value);

        public static implicit operator InputArgument(string value) => new InputArgument(value);

        public static implicit operator InputArgument(Entity value) => new InputArgument(value);

        public static unsafe implicit operator InputArgument(int* value) => new InputArgument(new IntPtr(value));

        public override string ToString() => Value is float number ? number.ToString("0.##", Host.Culture) : Value?.ToString() ?? "null";
    }

    public sealed class OutputArgument : InputArgument
    {
        public OutputArgument() : base(null)
        {
        }

        public T GetResult<T>() => Value is T result ? result : default(T);

        public override string ToString() => "out";
    }

    public static class Function
    {
        private static readonly string[] RandomPedModels = { "a_m_y_business_01", "a_f_y_tourist_01", "a_m_m_farmer_01" };
        private static readonly Random Random = new Random();
        private static readonly Dictionary<int, string> StreetNames = new Dictionary<int, string>();
        private static string _textComponent = string.Empty;

        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            Invoke(hash, arguments);
        }

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            var result = Invoke(hash, arguments);
            return result is T typed ? typed : default(T);
        }

        private static object Invoke(Hash hash, InputArgument[] a)
        {
            switch (hash)
            {
                case Hash.CREATE_PED_INSIDE_VEHICLE:
                    return CreatePedOnSeat(new Model(Int(a[2])), Vehicle(a[0]), Int(a[3]));
                case Hash.CREATE_RANDOM_PED_AS_DRIVER:
                    return CreatePedOnSeat(RandomPedModel(), Vehicle(a[0]), -1);
                case Hash.CREATE_RANDOM_PED:
                    return new Ped(RandomPedModel(), new Vector3(Float(a[0]), Float(a[1]), Float(a[2])));
                case Hash.SET_PED_INTO_VEHICLE:
                    World.PutOnSeat(Ped(a[0]), Vehicle(a[1]), Int(a[2]));
                    return null;
                case Hash.TASK_WARP_PED_INTO_VEHICLE:
                    World.PutOnSeat(Ped(a[0]), Vehicle(a[1]), Int(a[2]));
                    break;
                case Hash.GET_PED_IN_VEHICLE_SEAT:
                    return Vehicle(a[0]).GetPedOnSeat((VehicleSeat)Int(a[1]));
                case Hash.IS_VEHICLE_SEAT_FREE:
                    return Vehicle(a[0]).IsSeatFree((VehicleSeat)Int(a[1]));
                case Hash.IS_ENTITY_A_MISSION_ENTITY:
                    return Entity(a[0]).IsMissionEntity;
                case Hash.SET_ENTITY_AS_MISSION_ENTITY:
                    Entity(a[0]).IsMissionEntity = (bool)a[1].Value;
                    return null;
                case Hash.GET_PED_TYPE:
                    return PedType(Ped(a[0]).Model.ToString());
                case Hash.GET_CLOCK_HOURS:
                    return Host.Clock.Hours;
                case Hash.GET_CLOCK_MINUTES:
                    return Host.Clock.Minutes;
                case Hash.GET_CLOCK_SECONDS:
                    return Host.Clock.Seconds;
                case Hash.GET_CLOCK_DAY_OF_WEEK:
                    return Host.Clock.Days % 7;
                case (Hash)0x9B0F3DCA3DB0F4CD:
                    return Vehicle(a[0]).LandingGearState;
                case (Hash)0xCFC8BE9A5E1FE575:
                    Vehicle(a[0]).LandingGearState = Int(a[1]);
                    Host.Print("landing gear: " + Vehicle(a[0]) + " state " + Int(a[1]));
                    return null;
                case Hash.GET_NTH_CLOSEST_VEHICLE_NODE_WITH_HEADING:
                    // The heading written below is always 270 in this stub, whereas the game gives
                    // the road's own heading at the chosen node; an nth of 1 picks the nearest
                    // node.
                    var node = World.StreetNodesNear(Position(a, 0))[Int(a[3]) - 1];
                    ((OutputArgument)a[4]).Value = node;
                    ((OutputArgument)a[5]).Value = 270f;
                    return true;
                case Hash.IS_POINT_OCCUPIED:
                    var point = Position(a, 0);
                    return World.Entities.Values.Any(entity => System.Math.Abs(entity.Position.X - point.X) <= Float(a[3]) / 2 &&
                        System.Math.Abs(entity.Position.Y - point.Y) <= Float(a[4]) / 2 && System.Math.Abs(entity.Position.Z - point.Z) <= Float(a[5]) / 2);
                case Hash.GET_GROUND_Z_FOR_3D_COORD:
                    ((OutputArgument)a[3]).Value = World.GetGroundHeight(Position(a, 0));
                    return true;
                case Hash.TEST_PROBE_AGAINST_WATER:
                    if (Float(a[0]) >= World.SeaBorderX) { return false; }
                    ((OutputArgument)a[7]).Value = new Vector3(Float(a[0]), Float(a[1]), 0f);
                    return true;
                case Hash.GET_STREET_NAME_AT_COORD:
                    // The street name is made up from the nearest street's y, for example "Street
                    // 200" near y = 180, where the game returns the map's real street name.
                    var name = "Street " + World.StreetNodesNear(Position(a, 0))[0].Y.ToString(Host.Culture);
                    StreetNames[GTA.Model.JoaatHash(name)] = name;
                    unsafe { *(int*)((IntPtr)a[3].Value).ToPointer() = GTA.Model.JoaatHash(name); }
                    return null;
                case Hash.GET_STREET_NAME_FROM_HASH_KEY:
                    return StreetNames.TryGetValue(Int(a[0]), out var streetName) ? streetName : string.Empty;
                case Hash.CREATE_CHECKPOINT:
                    var checkpoint = World.NextBlipHandle++;
                    World.Checkpoints[checkpoint] = "at " + Position(a, 1);
                    Host.Print("checkpoint created: " + checkpoint + " " + World.Checkpoints[checkpoint]);
                    return checkpoint;
                case Hash.DELETE_CHECKPOINT:
                    if (World.Checkpoints.Remove(Int(a[0]))) { Host.Print("checkpoint deleted: " + Int(a[0])); }
                    return null;
                case Hash.SET_CHECKPOINT_RGBA:
                case Hash.SET_CHECKPOINT_RGBA2:
                case Hash.SET_CHECKPOINT_CYLINDER_HEIGHT:
                    if (World.Checkpoints.ContainsKey(Int(a[0]))) { Host.Print("checkpoint " + Int(a[0]) + " " + Describe(hash, a.Skip(1))); }
                    return null;
                case Hash.BEGIN_TEXT_COMMAND_SET_BLIP_NAME:
                case Hash._0x8509B634FBE7DA11:
                    _textComponent = string.Empty;
                    return null;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                case Hash._0x6C188BE134E074AA:
                    _textComponent = (string)a[0].Value;
                    return null;
                case Hash.END_TEXT_COMMAND_SET_BLIP_NAME:
                    var blip = World.Blips.FirstOrDefault(b => b.Handle == Int(a[0]));
                    if (blip != null) { blip.Name = _textComponent; Host.Print("blip named: " + blip); }
                    return null;
                case Hash._0x238FFE5C7B0498A6:
                    Host.ShowHelpText(_textComponent);
                    return null;
            }

            if (hash.ToString().StartsWith("TASK_"))
            {
                Ped(a[0]).Task.Give(Describe(hash, a.Skip(1)));
            }
            else
            {
                // A native not handled above has no effect in this stub and gives null, so Call<T>
                // returns default(T) where the game would act and answer.
                Host.Print("native: " + Describe(hash, a));
            }
            return null;
        }

        private static Ped CreatePedOnSeat(Model model, Vehicle vehicle, int seat)
        {
            var ped = new Ped(model, vehicle.Position);
            World.PutOnSeat(ped, vehicle, seat);
            return ped;
        }

        private static string Describe(Hash hash, IEnumerable<InputArgument> arguments) => hash + "(" + string.Join(", ", arguments) + ")";

        private static Entity Entity(InputArgument argument) => argument.Value as Entity ?? World.Entities[(int)argument.Value];

        private static float Float(InputArgument argument) => Convert.ToSingle(argument.Value);

        private static int Int(InputArgument argument) => Convert.ToInt32(argument.Value);

        private static Ped Ped(InputArgument argument) => (Ped)Entity(argument);

        private static int PedType(string model) =>
            model.StartsWith("player_") ? 1 : model.Contains("_f_") ? 5 : model.Contains("cop") ? 6 : 4;

        private static Vector3 Position(InputArgument[] arguments, int first) =>
            new Vector3(Float(arguments[first]), Float(arguments[first + 1]), Float(arguments[first + 2]));

        private static Model RandomPedModel() => new Model(RandomPedModels[Random.Next(RandomPedModels.Length)]);

        private static Vehicle Vehicle(InputArgument argument) => (Vehicle)Entity(argument);
    }
}
