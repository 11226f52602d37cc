/*
 * A lightning shadow that appears, waits, then dashes past a target and detonates. Initialize must
 * run before Start: it stores the target, dash vector and delay, sets the attack info and primes
 * dashStopwatch. Start plays the spawn animation and starts that stopwatch. Once the stopwatch
 * stops, Update picks a facing direction and a destination, plays the attack animation, trails and
 * sound. FixedUpdate then moves the shadow toward the destination until Movement.MoveToTarget
 * returns true, and Reset emits the optional burst and destroys the object.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class LightningShadow : MonoBehaviour 
{
	private static GameObject prefab;
	public Animator anim;
	public SpriteRenderer sprite;
	public Movement movement;
	public Attack attack;
	private ChaosQuickStopwatch dashStopwatch = new ChaosQuickStopwatch(1f);
	private bool isEmpowered;
	private Transform targetTrans;
	private Vector2 targetVector;
	private float dashTime;
	private bool dashStarted;
	private bool dashCompleted;
	private int burstLevRadius;
	private Vector2 currentPosition;
	private Vector2 targetPosition;
	private string facingDirStr = "Down";
	private string skillCat = string.Empty;
	private string skillID = string.Empty;
	private bool useBurst = true;
	private bool reverseSpawnAnim;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/AreaEffects/LightningShadow.prefab"));
		}
	}
	public void Initialize(bool givenEmp, string givenCat, string givenID, Transform givenTrans, Vector2 givenVector, float givenTime, bool givenUseBurst = true, bool givenReverseSpawnAnim = false)
	{
		isEmpowered = givenEmp;
		skillCat = givenCat;
		skillID = givenID;
		useBurst = givenUseBurst;
		reverseSpawnAnim = givenReverseSpawnAnim;
		targetTrans = givenTrans;
		targetVector = givenVector;
		// The extra 0.05 seconds means even a zero delay waits briefly before dashing.
		dashTime = givenTime + 0.05f;
		// Reset uses this value as both the burst level and the burst scale.
		burstLevRadius = isEmpowered ? 3 : 2;
		attack.SetAttackInfo (skillCat, skillID, 1, false);
		attack.knockbackOverwriteVector = targetVector;
		sprite.material.SetFloat ("_PaletteIndex", 6f);
		dashStopwatch.SetDelay (dashTime, stopCurrent: false, autoStart: false);
    }
	private void UpdateFacingDir()
	{
		if (targetTrans == null)
		{
			facingDirStr = "Down";
			return;
		}
		facingDirStr = Globals.GetPrimaryDirection ((targetTrans.position - transform.position).normalized).ToString ();
		// Only Left mirrors the object on X; the other directions have their own animation names.
		if (facingDirStr == "Left")
		{
			transform.localScale = Globals.ScaleVecFlipX;
		}
    }
	private void Start()
	{
		anim.PlayDirectional ((reverseSpawnAnim ? "SpawnReverse" : "Spawn") + facingDirStr, normalizedTime: 0f);
		dashStopwatch.IsRunning = true;
		ParticleEffect particleEffect = PoolManager.GetPoolItem<ParticleEffect> ("LightningAuraEffect");
		particleEffect.Play (10f, transform.position + Vector3.up * 0.5f, LightningAuraEffect.EffectBGOverride, 0.12f);
		SoundManager.PlayWithDistAndSPR ("BallLightningLoop", transform.position);
	}
	private void Update()
	{
		// dashStarted makes the dash setup run only once, on the first frame after the stopwatch
		// stops.
		if (dashStarted || dashStopwatch.IsRunning)
		{
			return;
		}
		dashStarted = true;
		UpdateFacingDir ();
		anim.PlayDirectional ("Attack" + facingDirStr, normalizedTime: 0f);
		currentPosition = transform.position;
		// The destination is half of targetVector beyond the target. If there is no target, or it
		// is more than 10 units away (squared distance over 100), it is measured from the shadow's
		// own position. Example: target at (2, 0) and vector (1, 0) give (2.5, 0).
		targetPosition = targetVector * 0.5f + ((targetTrans == null || Vector2.SqrMagnitude(transform.position - targetTrans.position) > 100f) ? currentPosition : (Vector2)targetTrans.position);
		ParticleEffect particleEffect = PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect");
		particleEffect.Emit (particleCount: 5, position: currentPosition, overrides: ParticleEffectOverrides.Radius0p75);
		PoolManager.GetPoolItem<SectionedTrailEmitter> ("LightningLine").Emit (currentPosition, targetPosition, -1, false, -1f, true, -1f, dashTime * 0.2f);
		PoolManager.GetPoolItem<SectionedTrailEmitter> ("LightningCompactTrail").Emit (currentPosition, targetPosition, -1, true, -1f, true, -1f, dashTime * 0.2f);
		SoundManager.PlayAudioWithDistance ("TeleStrike", currentPosition);
    }
	private void FixedUpdate()
	{
		if (!dashStarted || dashCompleted)
		{
			return;
		}
		// A true result ends the dash; dashCompleted stops FixedUpdate from calling Reset again.
		if (movement.MoveToTarget (targetPosition, 0.5f, 0f, false, true))
		{
			dashCompleted = true;
			Reset ();
        }
    }
	public void Reset()
	{
		currentPosition = transform.position;
		if (useBurst)
		{
			// burstLevRadius is 3 when empowered and 2 otherwise; it is passed as both the level
			// and the scale.
			LightningBurst.CreateBurst (currentPosition, skillCat, skillID, burstLevRadius, givenScale: burstLevRadius);
			PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect").Emit (particleCount: 5, position: currentPosition, overrides: ParticleEffectOverrides.RadiusOne);
		}
		SoundManager.PlayWithDistAndSPR ("IonSpike", currentPosition);
		if (gameObject != null)
		{
			Destroy (gameObject);
		}
    }
}
