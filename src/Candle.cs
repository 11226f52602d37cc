/*
 * A candle destructible that is marked death-proof and ignores burn and shock. A non-ice hit blows
 * it out, and an ice hit relights it. A random index picks one matching pair of idle and off
 * animations.
 */
using UnityEngine;

public class Candle : Destructible {
	// Constants
	private static string[] idleAnimNames = {"Idle0","Idle1"};
	private static string[] offAnimNames = {"Off0","Off1"};
	
	// Utility variables
	private ParticleSystem debrisEmitter;
	private int animIndex;
	private bool off;
	
	
	/* ---------
	 * Functions
	 * --------- */
	public override void Awake() {
		base.Awake();
		animIndex = Random.Range(0,2);
		Light();
		if (health != null) { health.deathProof.SetInitialBaseValue(true); }
	}
	
	public override void InitComponents() {
		base.InitComponents();
		if (health != null) {
			health.ignoreBurn.Modify(Health.baseIgnoreMod,true);
			health.ignoreShock.Modify(Health.baseIgnoreMod,true);
			health.ignoreOverdriveProgress = true;
		}
	}
	
	public override void Start() {
		base.Start();
		if (health != null) { health.takeDamageEventHandlers += TakeDamageEventHandler; }
	}
	
	public void Light() {
		// Starting at a random normalized time keeps nearby candles out of step.
		anim.Play(idleAnimNames[animIndex],-1,UnityEngine.Random.Range(0f,1f));
	}
	
	public void BlowOut () {
		anim.Play(offAnimNames[animIndex]);
		PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(3,transform.position+Vector3.up);
	}
	
	public override void OnTriggerEnter2D(Collider2D col) {
		// Do nothing
	}
	
	/// <summary>
	/// A hit while the candle is lit blows it out unless the hit is ice. An ice hit, whether the
	/// candle is lit or not, replays the lit animation and clears off. A null attack info counts as
	/// non-ice.
	/// </summary>
	public void TakeDamageEventHandler(AttackInfo givenAtkInfo, Entity attackEntity=null) {
		if (!off) {
			if (givenAtkInfo != null && givenAtkInfo.elementType == ElementType.Ice) { return; }
			off = true;
			BlowOut();
		}
		if (givenAtkInfo != null && givenAtkInfo.elementType == ElementType.Ice) {
			Light();
			off = false;
		}
	}
}
