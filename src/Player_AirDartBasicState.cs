/*
 * Holds the per-use fields of the AirDartBasic melee state: the current dart, its spawn geometry
 * and the dart counters.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public partial class AirDartBasic : MeleeAttackState
    {
        AirDart currentAD;
        Vector2 spawnPosition;
        Vector2 spawnOffset;
        Vector2 perpendVec;
    
        int dartStartCount;
        int dartCounter;
        bool dartInitialized;
   }
}
