/*
 * Ground-slam skill that scatters flame traps around the player. ExecuteSkill records the player's
 * position and drops an extra trap on it when empowered. It then places spawnCount traps on a ring
 * whose directions come from the input vector, with each position resolved by a linecast against
 * the wall and obstacle layers. SetEmpowered switches the ring between 3 traps at range 1.125 and
 * 4 traps at range 1.5.
 */
using Chaos;
using UnityEngine;

public partial class Player : Entity
{
    public class UseFlameTrap : SkillState
    {
        public static string staticID = nameof(UseFlameTrap);

        private FlameTrap currentFT;
        private Vector2 currentPos;
        private int spawnCount = 3;
        private float spawnRange = 1.125f;

        public UseFlameTrap(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.4f, 0.5f, 1f);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Both values are reassigned on every call, so turning empowerment off restores the
            // same numbers as the field initialisers.
            if (IsEmpowered)
            {
                spawnCount = 4;
                spawnRange = 1.5f;
            }
            else
            {
                spawnCount = 3;
                spawnRange = 1.125f;
            }
        }

        public override string OnEnterAnimStr => parent.GSlamAnimStr;

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The position is captured once, so every trap and the sound are placed relative to
            // the same point.
            currentPos = parent.transform.position;

            // Empowered casts add a centre trap on the player, giving 1 + 4 = 5 traps in all,
            // against 3 otherwise.
            if (IsEmpowered)
                CreateFlameTrap(currentPos);

            for (int i = 0; i < spawnCount; i++)
            {
                CreateFlameTrap(Globals.GetFailSafeLinecastVector(currentPos,
                    Globals.GetRotatedCircleVector(spawnCount, i, inputVector), spawnRange,
                    ChaosCollisions.layerAllWallAndObst));
            }
            
            SoundManager.PlayWithDistAndSPR("FireBlastODStart", currentPos, 1.1f);
        }

        private void CreateFlameTrap(Vector2 givenPosition)
        {
            currentFT = this.ChaosInst<FlameTrap>(FlameTrap.Prefab, givenPosition);
            currentFT.SetInfo(parent.skillCategory, skillID);
            // Lifetime is drawn per trap between 7.75 and 8.25 s, so traps from one cast expire at
            // slightly different times.
            currentFT.lifeTime = Random.Range(7.75f, 8.25f);
            currentFT.hitCount = 5;
            currentFT.hitInterval = 0.2f;
        }
    }
}
