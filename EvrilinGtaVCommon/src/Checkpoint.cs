/*
 * Wraps the game's checkpoint natives. CreateCheckpoint builds a marker and records its handle in
 * Handle, and the other methods act on whatever handle they are given. A handle of 0 stands for no
 * checkpoint, so DeleteCheckpoint and every setter return without a native call when given 0.
 * Deleting the handle held in Handle resets it to 0.
 */
using System.Drawing;
using GTA;
using GTA.Math;
using GTA.Native;

namespace Evrilin.GtaV.Common
{
    /// <summary>
    /// Holds the handle of the most recently created checkpoint; the delete and colour methods act
    /// on the handle passed in.
    /// </summary>
    public static class Checkpoint
    {
        public static int Handle { get; private set; }

        public static int CreateCheckpoint(CheckpointType typeOfCheckPoint, Vector3 position, Vector3 directTo,
            float radius, Color color)
        {
            // The colour is sent as four separate R, G, B and A components. Handle is overwritten
            // on each call, so only the latest checkpoint is remembered.
            Handle = Function.Call<int>(Hash.CREATE_CHECKPOINT, (int)typeOfCheckPoint, position.X, position.Y,
                position.Z, directTo.X, directTo.Y, directTo.Z, radius, color.R, color.G, color.B, color.A, 0);

            return Handle;
        }

        public static void DeleteCheckpoint(int checkpointHandle)
        {
            if (checkpointHandle == 0) return;

            Function.Call(Hash.DELETE_CHECKPOINT, checkpointHandle);
            // Reset to zero when the last created checkpoint is deleted.
            if (checkpointHandle == Handle) Handle = 0;
        }

        public static void SetCheckpointColor(int checkpointHandle, Color color)
        {
            if (checkpointHandle == 0) return;

            Function.Call(Hash.SET_CHECKPOINT_RGBA, checkpointHandle, color.R, color.G, color.B, color.A);
        }

        public static void SetCheckpointIconColor(int checkpointHandle, Color color)
        {
            if (checkpointHandle == 0) return;

            Function.Call(Hash.SET_CHECKPOINT_RGBA2, checkpointHandle, color.R, color.G, color.B, color.A);
        }

        public static void SetCylinderHeight(int checkpointHandle, float height)
        {
            if (checkpointHandle == 0) return;

            Function.Call(Hash.SET_CHECKPOINT_CYLINDER_HEIGHT, checkpointHandle, 1, height, 1);
        }
    }
}
