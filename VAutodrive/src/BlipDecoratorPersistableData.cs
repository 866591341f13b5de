/*
 * Holds the position, heading and name that helipad file entries load into; Name starts as
 * "NotDecoratedBlip".
 */
namespace VAutodrive
{
    public class BlipDecoratorPersistableData
    {
        public float Heading { get; set; }

        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }

        public string Name { get; set; } = "NotDecoratedBlip";
    }
}
