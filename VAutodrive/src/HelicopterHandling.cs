/*
 * Reads and writes a vehicle's RetractableGearState by calling two game natives by hash with the
 * vehicle handle, casting the native's int result to the enum and the enum back to int.
 */
namespace VAutodrive
{
    internal class HelicopterHandling
    {
        internal static RetractableGearState GetRetractableGearState(GTA.Vehicle vehicle)
        {
            return (RetractableGearState) GTA.Native.Function.Call<int>(
                unchecked((GTA.Native.Hash) 0x9B0F3DCA3DB0F4CD),
                vehicle.Handle);
        }

        internal static void SetRetractableGearState(GTA.Vehicle vehicle, RetractableGearState state)
        {
            GTA.Native.Function.Call(unchecked((GTA.Native.Hash) 0xCFC8BE9A5E1FE575), vehicle.Handle, (int)state);
        }
    }
}
