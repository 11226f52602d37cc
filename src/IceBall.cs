/*
 * Holds an ice ball in place while it forms, then launches it. Start plays the form animation and
 * particle effect, and arms the attack collider only when attackWhileForming is set.
 * ReleaseIceBall arms the collider, sets the direction and stops the particles.
 * particleEffectActive records whether the effect still needs stopping, here or in CallOnDisable.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class IceBall : Projectile
{
	bool released;
	bool particleEffectActive;
	[HideInInspector]
	public bool attackWhileForming;

	IcicleFormEffect icicleFormEffect;

	public override void Start()
	{
		base.Start();

		attackBox.collider.enabled = attackWhileForming;

		icicleFormEffect = PoolManager.GetPoolItem<IcicleFormEffect>();
		icicleFormEffect.Play(10, -10, 0.3f, 3, transform);

		particleEffectActive = true;

		impactAudioID = "IceShakeSingle";

		anim.Play("Form");

		SoundManager.PlayAudioWithDistance("WindHowlShort", transform.position);
	}

	public override void Update()
	{
		if (!released && particleEffectActive && anim.AnimPlayed(0.6f))
		{
			icicleFormEffect.Stop();
			particleEffectActive = false;
		}

		// Until the ball is released or flagged for reset, flight time is refreshed every frame
		// instead of running base.Update.
		if (!released && !flagForReset)
		{
			RefreshFlightTime(false);
		}
		else
		{
			base.Update();
		}
	}

	public void ReleaseIceBall(Vector2 moveVec)
	{
		SoundManager.PlayAudioWithDistance("Shimmer", transform.position);

		released = true;

		attackBox.collider.enabled = true;

		moveVector = moveVec;

		anim.Play("Idle");

		icicleFormEffect.Stop();
		particleEffectActive = false;
	}

	public override void CallOnDisable()
	{
		base.CallOnDisable();

		if (particleEffectActive)
		{
			icicleFormEffect.Stop();
		}
	}
}
