/*
 * Spawns a translucent caster that fires three fans of fireballs along a given direction and then
 * vanishes. Create instantiates the prefab and sets the owner, direction, skill info and flip
 * options before Start runs. Start faces the direction, plays the cast animation and begins a 0.25
 * s delay. Update then alternates between firing a volley and waiting 0.15 s, counting maxAtkCount
 * down from 3, so the volleys hold five, four and then three fireballs. After the last volley it
 * queues its removal, waits 0.25 s, plays departure effects and destroys itself.
 */
using UnityEngine;
using Rewired;
using Chaos.ListExtensions;

public class PhantomMage : Entity {
	/// <summary>
	/// Tint given to every fireball sprite; the 0.2 alpha makes them translucent.
	/// </summary>
	private static Color phantomColor = new Color(0.4F, 0.4F, 1F, 0.2F);

	private static GameObject prefab;
	public static GameObject Prefab {
		get {
			// Loads the prefab on first access and caches it in the static field, so every later
			// instance reuses it.
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/PhantomMage.prefab"));
		}
	}

	private static GameObject projPrefab;
	public static GameObject ProjPrefab {
		get {
			return projPrefab ?? (projPrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/PhantomFireball.prefab"));
		}
	}

	public Transform bodyTrans;

	private Vector2 atkVec;
	private Vector2 currentPos;
	/// <summary>
	/// One handle is reused for the 0.25 s delay before the first volley and the 0.15 s gap after
	/// each volley.
	/// </summary>
	private int delayStopwatchID = 0;
	private int destroyStopwatchID = 0;
	private bool atkStarted = false;
	private bool destroyQueued = false;
	private string skillID = string.Empty;
	/// <summary>
	/// Volleys left; Update uses the current value to pick the shape of the next volley.
	/// </summary>
	private int maxAtkCount = 3;
	private EnemyFireball currentEF;
	private Entity parentEntity;
	private bool flipForced = false;
	private bool isFlipped = false;

	public override void Awake() {
		disablePreventFallCollider = true;
		base.Awake();
	}

	// Use this for initialization
	public override void Start () {
		base.Start();
		currentPos = bodyTrans.position;
		// atkVec is already set here, because Create assigns it right after instantiation and
		// Unity runs Start later.
		FaceTarget(currentPos + atkVec, (int)FaceMode.FACE_ABSOLUTE);
		SetXScale();

		anim.Play("CastAlt");
		delayStopwatchID = ChaosStopwatch.Begin(0.25F);
		spriteRenderer.material.SetColor("_OutlineColor", new Color(1F, 1F, 1F, 0.4F));

		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, currentPos);
		PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(currentPos, "Spawn");

		ChaosBurst.Spawn(currentPos, 3);
	}
	
	// Update is called once per frame
	public override void Update () {
		// if destroy queued, just wait for the stopwatch and don't do anything else
		if (destroyQueued) {
			if (ChaosStopwatch.Check(destroyStopwatchID)) {
				DestroyMage();
			}
			return;
		}

		SetXScale();

		if (!ChaosStopwatch.Check(delayStopwatchID)) {
			return;
		}

		// create fireballs
		if (!atkStarted) {
			atkStarted = true;
			anim.Play("PBAoE", -1, 1F);

			currentPos = bodyTrans.position;

			// With the starting count of 3 the order is case 3 (five fireballs at steps -2..2),
			// then case 2 (four at steps 6..9 from the reversed vector), then case 1 (three at
			// steps -1..1).
			switch (maxAtkCount) {
				case 1:
					for (int i = -1; i <= 1; i++) {
						CreateFireball(currentPos, Globals.GetRotatedCircleVector(15, i, atkVec));
					}
				break;
				case 2:
					for (int i = 6; i < 10; i++) {
						CreateFireball(currentPos, Globals.GetRotatedCircleVector(15, i, -atkVec));
					}
				break;
				case 3:
					for (int i = -2; i <= 2; i++) {
						CreateFireball(currentPos, Globals.GetRotatedCircleVector(15, i, atkVec));
					}
				break;
			}

			SoundManager.PlayAudioWithDistance("MageFireballRelease", currentPos);
			// The next Update that finds this gap elapsed takes the else branch below.
			delayStopwatchID = ChaosStopwatch.Begin(0.15F);
		}

		// next section
		else {
			// Example: 3 becomes 2, so atkStarted is cleared and the following Update fires the
			// case 2 volley. When the count reaches 0 the mage leaves instead.
			maxAtkCount--;
			if (maxAtkCount > 0) {
				atkStarted = false;
				anim.Play("CastAlt");
			}
			else {
				
				// flip the sprite back if forced before queueing destroy
				if (flipForced) {
					// Uses facing value 1 when isFlipped is set and 3 otherwise, then reapplies
					// the scale so the sprite shows that facing.
					facingDirection = (FacingDirection)(isFlipped ? 1 : 3);
					SetXScale();
				}

				anim.Play("Raise", -1, 0.35F);
				QueueDestroy();
			}
		}
	}

	private void CreateFireball(Vector2 givenPos, Vector2 givenVec) {
		// Each fireball spawns one offset vector away from the caster, is rotated to face that
		// vector and is owned by parentEntity. The same vector becomes its move and knockback
		// vector.
		currentEF = (EnemyFireball)Projectile.CreateProjectile(parentEntity, ProjPrefab, givenPos + givenVec, Globals.GetRotationQuaternion(givenVec));
		currentEF.attackBox.SetAttackInfo(skillCategory, skillID, (int)ChaosAttackSubIDs.BASE, false);
		currentEF.attackBox.collider.enabled = true;
		currentEF.attackBox.knockbackOverwriteVector = givenVec;
		currentEF.moveVector = givenVec;
		currentEF.SetColor((int)ChaosColors.BLUE);
		currentEF.anim.Play("Idle");
		currentEF.projectileSpriteRenderer.color = phantomColor;
		currentEF.projectileSpriteRenderer.material.SetColor("_OutlineColor", new Color(1F, 1F, 1F, 0.1F));
		currentEF.Show();
	}

	private void QueueDestroy() {
		// Returns early if a removal is already queued, so a repeat call does not restart the
		// destroy timer.
		if (destroyQueued == true) {
			return;
		}
		destroyQueued = true;
		destroyStopwatchID = ChaosStopwatch.Begin(0.25F);
	}

	private void DestroyMage() {
		if (gameObject == null) {
			return;
		}
		
		currentPos = bodyTrans.position;

		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, currentPos);
		PoolManager.GetPoolItem<ParticleEffect>("ChaosChargeEffect").Emit(1, currentPos, ParticleEffectOverrides.StartLifeTime0p25);
		PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(currentPos, "Depart", 0.3F);
		SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", currentPos, null, 24F, 0.2F, SoundManager.StandardPitchRange);
		SoundManager.PlayAudioWithDistance("EnemyDead", currentPos, null, 24F, 0.2F, Random.Range(1.1F, 1.2F));

		Destroy(gameObject);
	}

	/// <summary>
	/// The caller chooses the owner, the direction, the skill category and ID, and whether facing
	/// is forced back at the end.
	/// </summary>
	public static PhantomMage Create(Entity givenEnt, Vector2 givenPos, Vector2 givenVec, string givenCat, string givenID, bool forceFlip, bool givenFlip) {
		PhantomMage summoner = Globals.ChaosInst<PhantomMage>(Prefab, null, givenPos);
		summoner.parentEntity = givenEnt;
		summoner.atkVec = givenVec;
		summoner.skillCategory = givenCat;
		summoner.skillID = givenID;
		summoner.flipForced = forceFlip;
		summoner.isFlipped = givenFlip;
		return summoner;
	}
}
