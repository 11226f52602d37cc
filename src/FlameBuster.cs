/*
 * Fire projectile with two roles chosen by isPrimary: a primary orb that starts at 16 and eases to
 * 10, and a fast secondary shot. When a plain secondary hits a plain primary, both become double
 * busters. The primary then bursts into a fan of new secondaries aimed along the hitter's
 * direction, and both reset. The secondary that hit spawns no explosion of its own.
 * ResetProjectile acts once: it stops motion and particles, destroys the object a second later and
 * spawns an explosion sized by role.
 */
using UnityEngine;

public class FlameBuster : Projectile
{
	public static UnityEngine.GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FlameBuster.prefab"));
		}
	}

	public override void Awake()
	{
		base.Awake();
		// The prefab must have children named PrimaryEmitter and SecondaryEmitter; if one is
		// missing, Find returns null and GetComponent throws.
		this.primaryPartSys = this.transform.Find("PrimaryEmitter").GetComponent<UnityEngine.ParticleSystem>();
		this.secondaryPartSys = this.transform.Find("SecondaryEmitter").GetComponent<UnityEngine.ParticleSystem>();
	}

	public override void Start()
	{
		// flyTime and moveSpeed are set before base.Start runs, so the base setup runs with the
		// role's values.
		if (this.isPrimary)
		{
			this.flyTime = 1.5f;
			this.moveSpeed = 10f;
			this.anim.Play("Primary", -1, 0f);
			this.primaryPartSys.Play();
			this.rotation = true;
			SoundManager.PlayAudioWithDistance("IgnitionOrbForm", base.transform.position, null, 24f, -1f, 1f, false);
			string givenToneLoop = "IgnitionOrbLoop";
			Transform parentTrans = base.transform;
			SoundManager.PlayAudioWithDistance(givenToneLoop, default(Vector2?), parentTrans, 24f, -1f, 1f, false);
		}
		else
		{
			this.flyTime = 0.4f;
			this.moveSpeed = 40f;
			// Random.value picks a start point between 0 and 1 in the animation, so shots spawned
			// together play out of step.
			this.anim.Play("Secondary", -1, Random.value);
			this.secondaryPartSys.Play();
			// Empowered secondaries grow by 1.5 and other plain ones by 1.25. Secondaries spawned
			// by a double buster that are not empowered keep their base size.
			if (this.isEmpowered)
			{
				base.transform.localScale *= 1.5f;
			}
			else if (!this.isDoubleBuster)
			{
				base.transform.localScale *= 1.25f;
			}
			SoundManager.PlayAudioWithDistance("FireArcStart", base.transform.position, null, 24f, -1f, 1f, false);
		}
		base.Start();
	}

	public override void FixedUpdate()
	{
		if (this.isPrimary && !this.lerpComplete)
		{
			// lerpStopwatch is built with 1f. At lerpValue 0.5 the speed is Lerp(16,10,0.5)=13;
			// once the value reaches 1 the speed stays at 10 and this branch stops running.
			this.lerpValue = this.lerpStopwatch.TimePercentage;
			this.moveSpeed = Mathf.Lerp(16f, 10f, this.lerpValue);
			if (this.lerpValue >= 1f)
			{
				this.lerpComplete = true;
			}
		}
		base.FixedUpdate();
	}

	public override void ResetProjectile()
	{
		// Only the first call does anything. DoubleBuster also calls this method, so later calls
		// return here.
		if (this.resetQueued)
		{
			return;
		}
		this.resetQueued = true;
		this.updateVelocity = false;
		this.rigidbody2D.velocity = Vector2.zero;
		this.primaryPartSys.Stop();
		this.secondaryPartSys.Stop();
		this.anim.Play("Idle", -1, 0f);
		this.projectileLight.SetActive(false);
		// The object is destroyed one second later, while it sits idle with stopped particles and
		// its light off.
		UnityEngine.Object.Destroy(base.gameObject, 1f);
		// spawnExplosion is false only for a secondary that triggered a double buster.
		if (!this.spawnExplosion)
		{
			return;
		}
		if (this.isPrimary)
		{
			if (this.isDoubleBuster)
			{
				FireExplosion.SpawnExplosion(base.transform.position, 1f, 1f, 40, 50);
			}
			else
			{
				FireExplosion.SpawnExplosion(base.transform.position, 1f, 1f, 30, 45);
			}
		}
		else
		{
			FireExplosion.SpawnExplosion(base.transform.position, 0.25f, 0.5f, 0, 0);
		}
	}

	public override void HandleProjectileCollision(Collider2D otherCol)
	{
		// Only a plain secondary can trigger the combo, and only against a plain primary. The
		// primary takes this shot's moveVector, so its fan points the way the secondary was
		// travelling.
		if (!this.isPrimary && !this.isDoubleBuster && otherCol != null)
		{
			this.otherFB = otherCol.GetComponentInParent<FlameBuster>();
			if (this.otherFB != null && !this.otherFB.isDoubleBuster && this.otherFB.isPrimary)
			{
				this.spawnExplosion = false;
				this.otherFB.moveVector = this.moveVector;
				// The primary is converted first, so its fan spawns before this secondary resets.
				this.otherFB.DoubleBuster();
				this.DoubleBuster();
			}
		}
		base.HandleProjectileCollision(otherCol);
	}

	public void DoubleBuster()
	{
		this.isDoubleBuster = true;
		if (this.isPrimary)
		{
			// The fan centre sits half a moveVector behind the primary.
			this.spawnPosition = (Vector2)base.transform.position - this.moveVector * 0.5f;
			PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(new int?(10), new Vector3?(this.spawnPosition), SmokeEmitter.SmokeSecondaryOverride, default(Vector3?), 0.15f, default(float?), null);
			CameraController.ShakeCamera(0.5f, false);
			SoundManager.PlayAudioWithDistance("VacuumExplosion", this.spawnPosition, null, 24f, -1f, 1f, false);
			// The primary's own attack box is turned off, and its attack info is raised to level 3
			// for the spawned shots.
			this.attackBox.gameObject.SetActive(false);
			this.attackBox.ChangeAttackInfoLevel(3);
			// Example: busterCount 5 (7 if empowered) gives halfCount 2 (or 3), so i - halfCount
			// runs -2..2 (or -3..3). Each offset is passed with busterSpreadValue 30 to
			// GetRotatedCircleVector.
			this.calcCount = this.busterCount + (this.isEmpowered ? 2 : 0);
			this.halfCount = (int)(calcCount * 0.5f);
			for (int i = 0; i < this.calcCount; i++)
			{
				this.spawnedVector = Globals.GetRotatedCircleVector(this.busterSpreadValue, i - this.halfCount, this.moveVector);
				this.spawnedFB = Globals.ChaosInst<FlameBuster>(FlameBuster.Prefab, this.transform.parent, new Vector3?(this.spawnPosition + this.spawnedVector * 0.5f), new Quaternion?(Globals.GetRotationQuaternion(this.spawnedVector)));
				this.spawnedFB.parentObject = this.parentObject;
				this.spawnedFB.parentEntity = this.parentEntity;
				this.spawnedFB.attackBox.SetAttackInfo(this.attackBox.atkInfo, 3);
				this.spawnedFB.attackBox.knockbackOverwriteVector = this.spawnedVector;
				this.spawnedFB.moveVector = this.spawnedVector;
				this.spawnedFB.isPrimary = false;
				// Spawned shots count as double busters, so they cannot trigger the combo again
				// and skip the 1.25 scale in Start.
				this.spawnedFB.isDoubleBuster = true;
			}
		}
		this.ResetProjectile();
	}

	private int busterCount = 5;

	private int calcCount;

	private int halfCount;

	public bool isPrimary = true;

	public bool isEmpowered;

	public GameObject primaryAtkObj;

	public bool isDoubleBuster;

	private UnityEngine.ParticleSystem primaryPartSys;

	private UnityEngine.ParticleSystem secondaryPartSys;

	private bool resetQueued;

	private float lerpValue;

	private bool lerpComplete;

	private bool spawnExplosion = true;

	private ChaosQuickStopwatch lerpStopwatch = new ChaosQuickStopwatch(1f);

	private FlameBuster otherFB;

	private FlameBuster spawnedFB;

	private Vector2 spawnPosition;

	private Vector2 spawnedVector;

	private int busterSpreadValue = 30;

	private static UnityEngine.GameObject prefab;
}
