/*
 * Spawns a delayed cluster of flak explosions. Start scatters flak sprites around the spawn point,
 * sizes the attack, subscribes a knockback handler and starts an interval stopwatch. FixedUpdate
 * opens the collider while the stopwatch runs, and on each Ready tick it pops the next flak sprite
 * with effects. On Done it releases a final flame burst and calls Disable, which unsubscribes and
 * destroys the object after one hit interval. hitIndex ties the stopwatch ticks to the positions
 * and sprites in order.
 */
using UnityEngine;
public class FlakField : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlakField.prefab");
            }
            return prefab;
        }
    }
    public float atkRadius = 2;
    private int maxHitCount = 5;
    private float hitInterval = 0.125f;

    //components
    public SpriteRenderer[] flakSprites;
    public Attack attack;
    public bool isEmpowered;
    private int hitStopwatchID, hitIndex;

    //current values
    private bool destroyQueued;
    private Vector2 currentPos;
    private Vector2[] flakPositions = new Vector2[8];

    private void Start()
    {
        currentPos = transform.position;

        // Only the first maxHitCount slots (5 of 8) are filled, each within atkRadius * .75 of the
        // centre, 1.5 units by default; flakSprites needs at least that many entries.
        for (int i = 0; i < maxHitCount && i < flakPositions.Length; i++)
        {
            flakPositions[i] = currentPos + (Random.insideUnitCircle * (atkRadius *.75f)); //get  position
            flakSprites[i].transform.position = flakPositions[i];
            flakSprites[i].enabled = true;
        }

        attack.transform.localScale = new Vector3(atkRadius, atkRadius, 1);
        // Removing before adding keeps at most one copy of OnColHit on the handler list.
        attack.attackCollisionEventHandlers -= OnColHit;
        attack.attackCollisionEventHandlers += OnColHit;

        hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, maxHitCount);
        hitIndex = 0;

        FlameBurst.CreateBurst(currentPos, string.Empty, string.Empty, 1, 2);
        PoolManager.GetPoolItem<ParticleEffect>("FloorCraterLarge").Emit(1, currentPos);
        SoundManager.PlayWithDistAndSPR("VacuumExplosionForm", currentPos, 1.1f);
        CameraController.ShakeCamera(.4f);
    }

    private void FixedUpdate()
    {
        if (destroyQueued) return;

        switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
        {
            case StopwatchState.Running:
                attack.collider.enabled = true;
                break;
            // Each Ready tick closes the collider, hides one sprite and moves hitIndex on, so
            // sprite 0 pops first, then sprite 1, and so on.
            case StopwatchState.Ready:
                flakSprites[hitIndex].enabled = false;
                attack.collider.enabled = false;
                PlayFX(flakPositions[hitIndex]);
                hitIndex++;
                break;
            case StopwatchState.Done:
                // The final burst uses attack level 3 when empowered and level 2 otherwise, at
                // scale atkRadius + .5, which is 2.5 by default.
                FlameBurst.CreateBurst(currentPos, attack.GetAtkInfoAtLevel(isEmpowered ? 3 : 2), atkRadius + .5f);
                SoundManager.PlayAudioWithDistance("VacuumExplosion", currentPos);
                Disable();
                break;
        }
    }

    private void OnColHit(Collider2D col)
	{
        // Each hit gets a fresh random knockback direction of length at most 1.
        attack.knockbackOverwriteVector = Random.insideUnitCircle;
    }

    private void PlayFX(Vector2 givenPos)
    {
        FireExplosion.SpawnExplosion(givenPos, 1, 1, 12, 8);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, givenPos);
        PoolManager.GetPoolItem<ParticleEffect>("BurnMarkMedEmitter").Emit(1, givenPos + (Vector2.down * .25f), ParticleEffectOverrides.StartLifeTimeTwo);
        SoundManager.PlayWithDistAndSPR("ExplosionPop", givenPos, .9f);
    }

    private void Disable()
	{
        // The guard keeps repeated calls from unsubscribing and scheduling destruction twice.
        if (destroyQueued) return;

        destroyQueued = true;
        attack.attackCollisionEventHandlers -= OnColHit;
        Destroy(gameObject, hitInterval);
    }
}
