using System.Linq;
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
                     (npc.IsShooting && (npc.Model.Hash != -1692214353) && (npc.Model.Hash != 225514697) &&
                      (npc.Model.Hash != -1686040670))))
                {
                    npc.MarkAsNoLongerNeeded();
                    npc.Kill();
                }
            }
        }
    }
}
