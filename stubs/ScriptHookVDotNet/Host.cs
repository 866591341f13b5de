// Stand-in for the game's script host: the start. It loads every .dll of the mod's folder, creates
// one instance of each Script subclass (public or not), then reads commands from standard input,
// one a line; README.md lists them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA.Math;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VAutodrive.Tests")]

namespace GTA
{
    public static class Host
    {
        internal static readonly CultureInfo Culture = CultureInfo.InvariantCulture;
        internal static readonly List<Script> Scripts = new List<Script>();
        internal static TimeSpan Clock = TimeSpan.FromHours(12);
        internal static Keys HeldKeys;
        internal static string HelpText;
        private static string _lastHelpText;

        public static void Main(string[] args)
        {
            var folder = args.Length > 0 ? args[0] : AppDomain.CurrentDomain.BaseDirectory;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assembly => assembly.FullName == e.Name);
            var assemblies = new List<Assembly>();
            foreach (var file in Directory.GetFiles(folder, "*.dll").OrderBy(file => file))
            {
                try { assemblies.Add(Assembly.LoadFrom(file)); }
                catch (BadImageFormatException) { }
            }
            Start(assemblies);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                Execute(line);
            }
        }

        /// <summary>
        /// Empties the world, then creates the scripts of the given assemblies.
        /// </summary>
        public static void Start(IEnumerable<Assembly> assemblies)
        {
            Scripts.Clear();
            World.Clear();
            foreach (var type in assemblies.SelectMany(assembly => assembly.GetTypes())
                         .Where(type => type.IsSubclassOf(typeof(Script)) && !type.IsAbstract))
            {
                Print("script: " + type.FullName);
                Guard(type.Name, () => Activator.CreateInstance(type, true));
            }
        }

        public static void Execute(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            try
            {
                Run(words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is KeyNotFoundException || e is ArgumentException || e is InvalidCastException)
            {
                Print("? " + line + " (" + e.Message + ")");
            }
        }

        internal static void Print(string text)
        {
            Console.Out.WriteLine(text);
        }

        internal static void ShowHelpText(string text)
        {
            HelpText = text;
            if (text != _lastHelpText)
            {
                Print("help: " + text);
            }
        }

        private static Entity Find(string handle) =>
            handle == "player" ? Game.Player.Character : World.Entities[int.Parse(handle, Culture)];

        /// <summary>
        /// One frame: every script's Tick, with the keys held in this frame.
        /// </summary>
        private static void Frame(Keys held)
        {
            HeldKeys = held;
            HelpText = null;
            World.MarkersDrawn.Clear();
            // Every script ticks on every frame here, whatever its Interval, whereas
            // ScriptHookVDotNet waits Interval milliseconds between a script's ticks.
            foreach (var script in Scripts.ToList())
            {
                Guard(script.GetType().Name, script.RaiseTick);
            }
            _lastHelpText = HelpText;
            Clock += TimeSpan.FromSeconds(1);
            HeldKeys = Keys.None;
        }

        private static void Guard(string name, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Print("error in " + name + ": " + (e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message);
            }
        }

        private static Keys ParseKeys(string combination)
        {
            var keys = Keys.None;
            foreach (var part in combination.Split('+'))
            {
                keys |= part == "Ctrl" ? Keys.Control : (Keys)Enum.Parse(typeof(Keys), part, true);
            }
            return keys;
        }

        private static Vector3 ParsePosition(string[] words, int first) =>
            new Vector3(float.Parse(words[first], Culture), float.Parse(words[first + 1], Culture), float.Parse(words[first + 2], Culture));

        private static void Run(string[] words)
        {
            switch (words[0])
            {
                case "key":
                    var keys = ParseKeys(words[1]);
                    Frame(keys);
                    foreach (var script in Scripts.ToList())
                    {
                        Guard(script.GetType().Name, () => script.RaiseKeyUp(new KeyEventArgs(keys)));
                    }
                    break;
                case "tick":
                    for (var frame = words.Length > 1 ? int.Parse(words[1], Culture) : 1; frame > 0; frame--)
                    {
                        Frame(Keys.None);
                    }
                    break;
                case "wait":
                    Script.Wait(int.Parse(words[1], Culture));
                    break;
                case "player":
                    World.LeaveVehicle(Game.Player.Character);
                    Game.Player.Character.Position = ParsePosition(words, 1);
                    break;
                case "spawn":
                    var model = new Model(words[1]);
                    if (!model.IsVehicle && !model.IsPed) { throw new ArgumentException("unknown model"); }
                    var position = ParsePosition(words, 2);
                    if (model.IsVehicle) { new Vehicle(model, position); }
                    else { new Ped(model, position); }
                    break;
                case "seat":
                    World.PutOnSeat((Ped)Find(words[1]), (Vehicle)Find(words[2]), int.Parse(words[3], Culture));
                    break;
                case "set":
                    var ped = (Ped)Find(words[1]);
                    switch (words[2])
                    {
                        case "hostile": ped.RelationshipToPlayer = Relationship.Hate; break;
                        case "friend": ped.RelationshipToPlayer = Relationship.Companion; break;
                        case "combat": ped.IsInCombat = true; break;
                        case "shooting": ped.IsShooting = true; break;
                        default: throw new ArgumentException("unknown state");
                    }
                    break;
                case "move":
                    var entity = Find(words[1]);
                    if (entity is Ped walker) { World.LeaveVehicle(walker); }
                    entity.Position = ParsePosition(words, 2);
                    break;
                case "waypoint":
                    foreach (var old in World.Blips.Where(blip => blip.Sprite == BlipSprite.Waypoint).ToList()) { old.Remove(); }
                    if (words[1] != "off") { World.CreateBlip(ParsePosition(words, 1)).Sprite = BlipSprite.Waypoint; }
                    break;
                case "list":
                    foreach (var item in World.Entities.Values)
                    {
                        var seat = item is Ped seated && seated.CurrentVehicle != null ? " in " + seated.CurrentVehicle + " seat " + seated.Seat : string.Empty;
                        Print(item + " at " + item.Position + seat + (item is Ped withTask ? " task " + withTask.TaskText : string.Empty));
                    }
                    foreach (var blip in World.Blips) { Print(blip.ToString()); }
                    break;
                default:
                    throw new ArgumentException("unknown command");
            }
        }
    }
}
