using Evrilin.GtaV.Common;
using GTA;

namespace VAutodrive
{
    /// <summary>
    /// Moves the player to the first free passenger seat of the current vehicle.
    /// </summary>
    internal class SeatHandling
    {
        private readonly Autopilot _autopilot;

        internal SeatHandling(Autopilot autopilot)
        {
            _autopilot = autopilot;
        }

        /// <summary>
        /// The player stays at the wheel while the autopilot drives through the player's own
        /// character.
        /// </summary>
        internal void SwitchPassengerSeat()
        {
            var player = Game.Player.Character;
            var vehicle = player.CurrentVehicle;
            if (!CommonFunctions.VehicleExists(vehicle)) { return; }

            if (_autopilot.AutodriveRequested && DrivingData.Driver == player)
            {
                UI.ShowSubtitle("~y~You are driving on autopilot yourself and stay at the wheel.~w~");
                return;
            }

            var seat = vehicle.GetFreePassengerSeat();
            if (seat == -3)
            {
                UI.ShowSubtitle("~y~No free passenger seat.~w~");
                return;
            }

            CommonFunctions.WarpIntoVehicle(player, vehicle, seat);
        }
    }
}
