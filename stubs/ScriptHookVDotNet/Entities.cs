// Stand-in for the game's script host: the entities of its small in-memory world. Each lives
// under one handle, so one handle is always one object and == compares as the scripts expect.
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    /// <summary>
    /// Every ped and vehicle takes the next handle and registers in World when built; deleting one
    /// first unseats its occupants or itself, so Exists and seat lookups stay in step.
    /// </summary>
    public enum VehicleSeat
    {
        None = -3,
        Any = -2,
        Driver = -1,
        Passenger = 0,
        LeftRear = 1,
        RightRear = 2
    }

    public enum VehicleDoor
    {
        FrontLeftDoor,
        FrontRightDoor,
        BackLeftDoor,
        BackRightDoor,
        Hood,
        Trunk
    }

    public enum VehicleRoofState
    {
        Closed,
        Opening,
        Opened,
        Closing
    }

    public enum Relationship
    {
        Hate = 5,
        Neutral = 3,
        Like = 2,
        Respect = 1,
        Companion = 0
    }

    public enum BlipSprite
    {
        Standard = 1,
        Waypoint = 8,
        HelicopterMp = 43,
        PlaneMp = 90
    }

    public enum BlipColor
    {
        Green = 2,
        Blue = 3
    }

    public enum MarkerType
    {
        UpsideDownCone = 0
    }

    public abstract class Entity
    {
        private Vector3 _position;

        protected Entity(Model model, Vector3 position)
        {
            Handle = World.NextHandle++;
            Model = model;
            _position = position;
            World.Entities[Handle] = this;
        }

        public int Handle { get; }

        public float Heading { get; set; }

        public bool IsAlive => !IsDead;

        public bool IsDead { get; internal set; }

        public bool IsOnFire { get; internal set; }

        /// <summary>
        /// On screen while within 100 m of the player.
        /// </summary>
        public bool IsOnScreen => Exists() && Position.DistanceTo(Game.Player.Character.Position) <= 100f;

        public bool IsVisible { get; set; } = true;

        public Model Model { get; }

        public virtual Vector3 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        internal bool IsMissionEntity { get; set; }

        public virtual void Delete()
        {
            if (World.Entities.Remove(Handle))
            {
                Host.Print("deleted: " + this);
            }
        }

        public bool Exists() => World.Entities.ContainsKey(Handle);

        /// <summary>
        /// Only clears a flag and leaves the entity in the world; the real call hands it to the
        /// game, which may remove it later.
        /// </summary>
        public void MarkAsNoLongerNeeded()
        {
            IsMissionEntity = false;
        }
    }

    public sealed class Ped : Entity
    {
        internal Ped(Model model, Vector3 position) : base(model, position)
        {
            Task = new Tasks(this);
            Host.Print("created: " + this);
        }

        public bool AlwaysKeepTask { get; set; }

        public bool BlockPermanentEvents { get; set; }

        public bool CanSwitchWeapons { get; set; }

        public Vehicle CurrentVehicle { get; internal set; }

        /// <summary>
        /// Always true here; the real property asks the game for the ped's type.
        /// </summary>
        public bool IsHuman => true;

        public bool IsInCombat { get; internal set; }

        public bool IsInMeleeCombat { get; internal set; }

        public bool IsPlayer => this == Game.Player.Character;

        public bool IsShooting { get; internal set; }

        public override Vector3 Position
        {
            get { return CurrentVehicle != null ? CurrentVehicle.Position : base.Position; }
            set { base.Position = value; }
        }

        public int RelationshipGroup { get; set; }

        public Tasks Task { get; }

        internal Relationship RelationshipToPlayer { get; set; } = Relationship.Neutral;

        internal int Seat { get; set; }

        internal string TaskText { get; set; } = "none";

        public override void Delete()
        {
            World.LeaveVehicle(this);
            base.Delete();
        }

        public Relationship GetRelationshipWithPed(Ped ped) => ped == Game.Player.Character ? RelationshipToPlayer : Relationship.Neutral;

        public bool IsInVehicle() => CurrentVehicle != null;

        public bool IsInVehicle(Vehicle vehicle) => CurrentVehicle == vehicle;

        public bool IsSittingInVehicle() => CurrentVehicle != null;

        public void Kill()
        {
            IsDead = true;
            Host.Print("killed: " + this);
        }

        public override string ToString() => "ped " + Handle + " (" + Model + ")";
    }

    public sealed class Vehicle : Entity
    {
        internal Vehicle(Model model, Vector3 position) : base(model, position)
        {
            Host.Print("created: " + this);
        }

        public float DirtLevel { get; set; }

        public string DisplayName => Model.ToString().ToUpperInvariant();

        public bool IsDriveable => IsAlive;

        /// <summary>
        /// Fixed by model kind here; the real count is read from the vehicle's model.
        /// </summary>
        public int PassengerSeats => Model.IsBicycle ? 0 : Model.IsBike ? 1 : 3;

        public VehicleRoofState RoofState { get; set; }

        public bool SirenActive
        {
            get { return _sirenActive; }
            set
            {
                _sirenActive = value;
                Host.Print("siren " + (value ? "on" : "off") + ": " + this);
            }
        }

        public float Speed { get; set; }

        internal int LandingGearState { get; set; }

        internal Dictionary<int, Ped> Seats { get; } = new Dictionary<int, Ped>();

        private bool _sirenActive;

        /// <summary>
        /// Does nothing here; the real method closes the door.
        /// </summary>
        public void CloseDoor(VehicleDoor door, bool instantly)
        {
        }

        public override void Delete()
        {
            foreach (var ped in Seats.Values.ToList())
            {
                World.LeaveVehicle(ped);
            }
            base.Delete();
        }

        public Ped GetPedOnSeat(VehicleSeat seat) => Seats.TryGetValue((int)seat, out var ped) ? ped : null;

        public bool IsSeatFree(VehicleSeat seat) => !Seats.ContainsKey((int)seat);

        /// <summary>
        /// Only puts out the fire; the real repair also mends body and engine damage.
        /// </summary>
        public void Repair()
        {
            IsOnFire = false;
        }

        public void SoundHorn(int duration)
        {
            Host.Print("horn: " + this + " for " + duration + " ms");
        }

        public override string ToString() => "vehicle " + Handle + " (" + Model + ")";
    }

    public sealed class Blip
    {
        internal Blip(Vector3 position)
        {
            Handle = World.NextBlipHandle++;
            Position = position;
            World.Blips.Add(this);
        }

        public BlipColor Color { get; set; }

        public int Handle { get; }

        public Vector3 Position { get; set; }

        public BlipSprite Sprite { get; set; }

        internal string Name { get; set; } = string.Empty;

        public void Remove()
        {
            if (World.Blips.Remove(this))
            {
                Host.Print("blip removed: " + this);
            }
        }

        public override string ToString() => "blip " + Handle + " " + Sprite + " '" + Name + "' at " + Position;
    }

    public sealed class Player
    {
        public Ped Character { get; internal set; }

        public Vehicle LastVehicle { get; internal set; }
    }

    /// <summary>
    /// The tasks a ped is given; each is printed and kept as the ped's current task.
    /// </summary>
    public sealed class Tasks
    {
        private readonly Ped _ped;

        internal Tasks(Ped ped)
        {
            _ped = ped;
        }

        public void ClearAll()
        {
            Give("none");
        }

        public void CruiseWithVehicle(Vehicle vehicle, float speed, int drivingStyle)
        {
            Give("cruise with " + vehicle + " at " + speed.ToString("0.##", Host.Culture) + " style " + drivingStyle);
        }

        /// <summary>
        /// The radius is ignored here; the real task stops the vehicle within that distance of the
        /// target.
        /// </summary>
        public void DriveTo(Vehicle vehicle, Vector3 target, float radius, float speed, int drivingStyle)
        {
            Give("drive " + vehicle + " to " + target + " at " + speed.ToString("0.##", Host.Culture) + " style " + drivingStyle);
        }

        public void FleeFrom(Ped ped)
        {
            Give("flee from " + ped);
        }

        internal void Give(string task)
        {
            _ped.TaskText = task;
            Host.Print("task: " + _ped + " " + task);
        }
    }
}
