/*
 * A projectile that, on striking its first enemy, stops, hides itself and surrounds that enemy
 * with lightning shadows that dash in one after another. Start sets the hit count, picks the
 * sprite for facingDir and subscribes OnTargetHit to the attack box. OnTargetHit latches the
 * target, turns off both colliders, spawns one shadow per hit through CreateShadow and resets the
 * base projectile. ResetProjectile plays the end sound and particles only when no target was
 * latched.
 */
using UnityEngine;

public class LightningComboProjectile : Projectile 
{
	private static GameObject prefab;
	public Sprite[] sprites;
	private int maxHitCount = 5;
	public float hitInterval = 0.1f;
	private Entity targetEntity;
	private bool targetHit;
	private int hitStopwatchID;
	private int curHitCount;
	public bool isEmpowered;
	private LightningShadow currentShadow;
	public FacingDirection facingDir;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/Projectiles/LightningComboProjectile.prefab"));
		}
	}
	public override void Awake ()
	{
		base.Awake ();
		projectileSpriteRenderer.material.SetFloat ("_PaletteIndex", 6f);
	}
	public override void Start ()
	{
		base.Start ();
		// This is reset on every Start: 5 hits, or 7 when empowered, which also raises the attack
		// info level to 2.
		maxHitCount = 5;
		if (isEmpowered)
		{
			maxHitCount += 2;
			attackBox.ChangeAttackInfoLevel (2);
		}
		SetSprite ();
		// Removing the handler before adding it keeps a single subscription if Start runs again on
		// a reused object.
		attackBox.entityCollisionEventHandlers -= OnTargetHit;
		attackBox.entityCollisionEventHandlers += OnTargetHit;
    }
	private void SetSprite()
	{
		switch (facingDir)
		{
			case FacingDirection.Up:
				projectileSpriteRenderer.sprite = sprites [0];
				projectileSpriteRenderer.transform.localEulerAngles = Vector3.zero;
				projectileSpriteRenderer.transform.localPosition = new Vector3 (0f, -0.75f, 0f);
                break;
			case FacingDirection.Right:
				projectileSpriteRenderer.sprite = sprites [1];
				projectileSpriteRenderer.transform.localEulerAngles = Vector3.zero;
				projectileSpriteRenderer.transform.localPosition = new Vector3 (0f, -0.75f, 0f);
                break;
			case FacingDirection.Down:
				projectileSpriteRenderer.sprite = sprites [2];
				projectileSpriteRenderer.transform.localEulerAngles = Vector3.zero;
				projectileSpriteRenderer.transform.localPosition = new Vector3 (0f, -0.75f, 0f);
                break;
			case FacingDirection.Left:
				// Left reuses the right-facing sprite mirrored on X, so sprites needs at least
				// three entries.
				projectileSpriteRenderer.sprite = sprites [1];
				projectileSpriteRenderer.transform.localScale = Globals.ScaleVecFlipX;
				projectileSpriteRenderer.transform.localEulerAngles = Vector3.zero;
				projectileSpriteRenderer.transform.localPosition = new Vector3 (0f, -0.75f, 0f);
                break;
        }
    }
	public override void ResetProjectile()
	{
		attackBox.entityCollisionEventHandlers -= OnTargetHit;
		if (!targetHit || targetEntity == null)
		{
			base.ResetProjectile ();
			SoundManager.PlayAudioWithDistance ("BallLightningEnd", transform.position, overridePitch: SoundManager.StandardPitchRange);
			ParticleEffect particleEffect = PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect");
			particleEffect.Emit (particleCount: 5, position: transform.position);
        }
    }
	private void OnTargetHit(Entity hitEntity)
	{
		// Only the first enemy with a hurt box is taken; later collisions and non-enemies are
		// ignored.
		if (targetHit || hitEntity == null || !(hitEntity is Enemy) || hitEntity.hurtBoxTransform == null)
		{
			return;
		}
		targetHit = true;
		targetEntity = hitEntity;
		wallCollider.enabled = false;
		attackBox.collider.enabled = false;
		hitStopwatchID = ChaosStopwatch.Begin (hitInterval, useInterval: true, intervalTime: hitInterval, totalIntervals: maxHitCount);
		rigidbody2D.velocity = Vector2.zero;
		projectileSpriteRenderer.enabled = false;
		for (int i = 0; i < maxHitCount; i++)
		{
			ParticleEffect particleEffect = PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect");
			particleEffect.Emit (particleCount: 4, position: targetEntity.hurtBoxTransform.position);
			// curHitCount is raised after each shadow, so the shadows get indices 0 to maxHitCount
			// - 1.
			CreateShadow ();
			curHitCount++;
        }
		base.ResetProjectile ();
    }
	private void CreateShadow()
	{
		// Each shadow starts 3 units from the target at the circle point for its index and is
		// given the reverse of that direction, toward the target. Its wait is 0.1 times the index,
		// plus the 0.05 that LightningShadow.Initialize adds. With 5 hits the shadows wait 0.05,
		// 0.15, 0.25, 0.35 and 0.45 seconds.
		currentShadow = Globals.ChaosInst<LightningShadow> (LightningShadow.Prefab, null, targetEntity.hurtBoxTransform.position + (Vector3)Globals.GetCirclePositionVector (maxHitCount, curHitCount) * 3f, null);
		currentShadow.Initialize (false, attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID, targetEntity.hurtBoxTransform, (Vector2)(-(Vector3)Globals.GetCirclePositionVector (maxHitCount, curHitCount)).normalized, 0.1f * curHitCount, false, true);
    }
}
