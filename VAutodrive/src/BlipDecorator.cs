/*
 * Pairs saved position data with a vehicle type and a game Blip held in Token.
 */
using Evrilin.GtaV.Common;
using GTA;

namespace VAutodrive
{
    public class BlipDecorator
    {
        public VehicleType DesignatedVehicleType { get; set; }
        public Blip Token { get; set; }
        public BlipDecoratorPersistableData PersistableData { get; set; } = new
            BlipDecoratorPersistableData();
    }
}
