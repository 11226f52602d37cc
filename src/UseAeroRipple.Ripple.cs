/*
 * Spawns one aero-ripple projectile for an index from 0 to 4. Higher indices start further back
 * along the fire vector, are narrower and fly slower. The shared scaleArr and speedArr tables,
 * plus timeArr for fly time, are looked up by that same index, so the index must stay within five
 * entries. PlayAudio layers a jet sound with a deep or sharp blast.
 */
using UnityEngine;

public partial class Player
{
    public partial class UseAeroRipple : ProjectileAttackState
    {
        public static string staticID = "UseAeroRipple";

        static float flyRange = 3.5f;
        static float[] scaleArr = new float[] { 1f, 0.875f, 0.75f, 0.625f, 0.5f };
        static float[] speedArr = new float[] { 16f, 14f, 12f, 10f, 8f };

        void CreateAeroRipple(Vector2 givenPosition, Vector2 givenVector, int givenIndex)
        {
            // The spawn point steps back 0.2 units per index: index 2 starts 0.4 units behind
            // givenPosition along givenVector.
            currentAR = (AeroRipple)CreateProjectile(
                AeroRipple.Prefab,
                givenPosition - givenVector * 0.2f * givenIndex,
                Globals.GetRotationQuaternion(givenVector),
                null,
                true);
            // Example for index 2: X scale 0.75, move speed 12, fly time from timeArr[2].
            currentAR.transform.localScale = new Vector3(scaleArr[givenIndex], 1f, 1f);
            FireProjectile(
                currentAR,
                givenVector,
                setKnockbackVector: true,
                newMoveSpeed: speedArr[givenIndex],
                newFlyTime: timeArr[givenIndex]);
        }

        void PlayAudio(Vector2 givenPosition, bool useBlast = true)
        {
            SoundManager.PlayWithDistAndSPR("AirJet", givenPosition);
            SoundManager.PlayWithDistAndSPR(useBlast ? "WindBlastDeep" : "WindBlastSharp", givenPosition);
        }
    }
}
