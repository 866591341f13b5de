using System.Linq;
using Evrilin.GtaV.Common;
using GTA;

namespace VAutodrive
{
    internal static class Autokill
    {
        internal static void KillEnemiesAround()
        {
            foreach (var npc in World.GetNearbyPeds(Game.Player.Character, 1000f).Where(ped => !ped.IsPlayer))
            {
                // Kills hostile humans and any non-player that is in combat or shooting. Shooters
                // of the three player character models are spared.
                if ((npc.GetRelationshipWithPed(Game.Player.Character) == Relationship.Hate && npc.IsHuman) ||
                    (npc.IsInCombat || npc.IsInMeleeCombat ||
                     (npc.IsShooting && (npc.Model.Hash != (int)Characters.Franklin) && (npc.Model.Hash != (int)Characters.Michael) &&
                      (npc.Model.Hash != (int)Characters.Trevor))))
                {
                    npc.MarkAsNoLongerNeeded();
                    npc.Kill();
                }
            }
        }
    }
}
