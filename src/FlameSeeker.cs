/*
 * Provides the fire version of Seeker: each collision leaves a flame burst half a move vector
 * behind the seeker.
 */
using UnityEngine;
public class FlameSeeker : Seeker
{
    private static GameObject prefab;
    public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlameSeeker.prefab"));

    private Vector2 currentPosition, moveVector;
    private bool primaryFinished;

    public override void HandleCollision(Entity givenEnt)
	{
        currentPosition = transform.position;
        moveVector = movement.moveVector;
        SoundManager.PlayAudioWithDistance("FireBlast", currentPosition);
        // An empowered seeker rebounds once: it creates a level 3 burst, is thrown to four move
        // vectors back with an arc height of 3.5 over 0.75 s, and calls Reset instead of the base
        // handling. primaryFinished sends every later hit to the level 2 path and
        // base.HandleCollision.
        if (isEmpowered && !primaryFinished)
        {
            primaryFinished = true;
            SoundManager.PlayAudioWithDistance("StandardHeavySwing", currentPosition);
            FlameBurst.CreateBurst(currentPosition - (moveVector * .5f), attack.GetAtkInfoAtLevel(3), 2);
            thrownItem.throwHeight = 3.5f;
            thrownItem.baseFlightTime = 0.75f;
            thrownItem.ThrowToTargetVector(currentPosition - (moveVector * 4));
            Reset();
        }
        else
        {
            FlameBurst.CreateBurst(currentPosition - (moveVector * .5f), attack.GetAtkInfoAtLevel(2), 2);
            base.HandleCollision(givenEnt);
        }
    }

	public override void OnDead()
	{
        SoundManager.PlayAudioWithDistance("FireArcEnd", (Vector2)transform.position);
        // A small burst with no skill info, at scale .25, before the base death handling.
        FlameBurst.CreateBurst(transform.position, string.Empty, string.Empty, 1, .25f);
        base.OnDead();
	}

    public override void PlaySeekerAudio()
    {
        SoundManager.PlayWithDistAndSPR("FlameLight", transform.position);
    }
}
