// Stand-in for the game's script host: models. A model's hash is the one-at-a-time hash of its
// lower-cased name; ped models are the names with the game's ped prefixes, vehicle models come
// from the short table below.
using System.Collections.Generic;
using System.Linq;

namespace GTA
{
    public enum VehicleHash : uint
    {
        Ambulance = 0x45D56ADA,
        FireTruk = 0x73920F8E,
        Police = 0x79FBB0C5,
        Police2 = 0x9F05F101,
        Police3 = 0x71FA16EA,
        Police4 = 0x8A63C7B9,
        Policeold1 = 0xA46462F7,
        Policeold2 = 0x95F4C618,
        Policet = 0x1B38E955,
        Pranger = 0x2C33B46E,
        Predator = 0xE2E7D4AB,
        Riot = 0xB822A1AA,
        Sheriff = 0x9BAA707C,
        Sheriff2 = 0x72935408
    }

    internal enum VehicleKind
    {
        Car,
        Bike,
        Bicycle,
        Boat,
        Helicopter,
        Plane
    }

    public struct Model
    {
        private static readonly string[] PedPrefixes = { "a_", "cs_", "g_", "ig_", "mp_", "player_", "s_", "u_" };

        internal static readonly Dictionary<string, VehicleKind> Vehicles = new Dictionary<string, VehicleKind>
        {
            { "ambulance", VehicleKind.Car }, { "firetruk", VehicleKind.Car }, { "police", VehicleKind.Car },
            { "police2", VehicleKind.Car }, { "police3", VehicleKind.Car }, { "police4", VehicleKind.Car },
            { "policeold1", VehicleKind.Car }, { "policeold2", VehicleKind.Car }, { "policet", VehicleKind.Car },
            { "pranger", VehicleKind.Car }, { "predator", VehicleKind.Boat }, { "riot", VehicleKind.Car },
            { "sheriff", VehicleKind.Car }, { "sheriff2", VehicleKind.Car }, { "blista", VehicleKind.Car },
            { "bati", VehicleKind.Bike }, { "bmx", VehicleKind.Bicycle }, { "jetmax", VehicleKind.Boat },
            { "maverick", VehicleKind.Helicopter }, { "shamal", VehicleKind.Plane }, { "dodo", VehicleKind.Plane },
            { "seabreeze", VehicleKind.Plane }, { "tula", VehicleKind.Plane }, { "blimp", VehicleKind.Plane },
            { "hydra", VehicleKind.Plane }, { "avashut", VehicleKind.Plane }
        };

        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();

        static Model()
        {
            foreach (var name in Vehicles.Keys.Concat(new[] { "player_zero", "player_one", "player_two" }))
            {
                Names[JoaatHash(name)] = name;
            }
        }

        public Model(string name)
        {
            Hash = JoaatHash(name ?? string.Empty);
            Names[Hash] = (name ?? string.Empty).ToLowerInvariant();
        }

        public Model(int hash)
        {
            Hash = hash;
        }

        public int Hash { get; }

        internal string Name => Names.TryGetValue(Hash, out var name) ? name : "0x" + Hash.ToString("X8");

        public bool IsPed
        {
            get
            {
                var name = Name;
                return PedPrefixes.Any(prefix => name.StartsWith(prefix) && name.Length > prefix.Length);
            }
        }

        public bool IsVehicle => Vehicles.ContainsKey(Name);

        public bool IsBicycle => Is(VehicleKind.Bicycle);

        public bool IsBike => Is(VehicleKind.Bike);

        public bool IsCar => Is(VehicleKind.Car);

        public bool IsHelicopter => Is(VehicleKind.Helicopter);

        public bool IsPlane => Is(VehicleKind.Plane);

        /// <summary>
        /// Always false in this stub, whereas ScriptHookVDotNet asks the game whether the model is
        /// a quad bike.
        /// </summary>
        public bool IsQuadbike => false;

        /// <summary>
        /// A model loads when the stand-in knows it as a ped or a vehicle.
        /// </summary>
        public bool Request(int timeout) => IsPed || IsVehicle;

        public static implicit operator Model(string name) => new Model(name);

        public static implicit operator Model(int hash) => new Model(hash);

        public static implicit operator Model(VehicleHash hash) => new Model((int)hash);

        public static bool operator ==(Model left, Model right) => left.Hash == right.Hash;

        public static bool operator !=(Model left, Model right) => left.Hash != right.Hash;

        public override bool Equals(object obj) => obj is Model other && other.Hash == Hash;

        public override int GetHashCode() => Hash;

        public override string ToString() => Name;

        /// <summary>
        /// The game's one-at-a-time hash of the lower-cased name.
        /// </summary>
        internal static int JoaatHash(string text)
        {
            uint hash = 0;
            foreach (var c in text.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            return unchecked((int)hash);
        }

        private bool Is(VehicleKind kind) => Vehicles.TryGetValue(Name, out var found) && found == kind;
    }
}
