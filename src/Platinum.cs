/*
 * Implements platinum as a PickupItem with its own collection logic. Awake randomizes move speed
 * between 12 and 15, sets a 0.75 s auto-pickup delay and resets. OnTriggerStay2D collects the item
 * once the delay has elapsed. Collecting adds to the level and total platinum counters, deposits 1
 * into the shared player wallet, shows a "+1" overhead number and plays the pickup animation and
 * sound. The isCollected flag stops a player who stays in the trigger from collecting again until
 * Reset.
 */
using System;
using UnityEngine;

public class Platinum : PickupItem {
	public			Platinum	() {	}
	public override	void		Awake			() {
														  base.Awake();
														  anim = base.gameObject.GetComponent<Animator>();
														  sprite = base.gameObject.GetComponent<SpriteRenderer>();
														  // Requires a child named "Particle System" with a
														  // ParticleSystem component.
														  particleSystem = base.transform.Find("Particle System").GetComponent<ParticleSystem>();
														  movement.moveSpeedStat.SetInitialBaseValue(UnityEngine.Random.Range(12f, 15f));
														  autoPickupDelay = 0.75f;
														  // Reset arms autoPickupDelayTimer from the delay
														  // just set, so a fresh pickup waits 0.75 s before it
														  // can be collected.
														  Reset();
														}

	private				void		OnTriggerStay2D (Collider2D col) {
														  // Collection is blocked while the pickup delay is
														  // still counting down.
														  if (autoPickupDelayTimer > 0) return;
					
														  if (col.gameObject.tag == "Player" && !isCollected) {
															// Set before anything else, so trigger-stay calls on
															// later frames don't count the same platinum twice.
															isCollected = true;
															// Snaps to the player, so the number and animation
															// appear on them.
															transform.position = col.transform.position;
															GameController.levelPlat++;
															GameController.totalPlat++;
															Player.platWallet.Deposit(1);
															OverheadNumberPool.DisplayOverheadNumber("+1", transform.position, platinumColor, OverheadNumber.defaultBorderColor, transform.position, transform, 1f, false, OverheadNumberIcon.None, CritType.Default);
															anim.Play("Pickup");
															SoundManager.PlayAudio("Gem");
														}
													}
	private				void		OnTriggerExit2D (Collider2D col) {	BaseOnTriggerExit2D(col); }
	/// <summary>
	/// The spawn sound is skipped when the caller suppresses activation SFX.
	/// </summary>
	public override		void		Activate		(bool disableActivationSFX = false) { base.Activate(disableActivationSFX); if (!disableActivationSFX) SoundManager.PlayAudio("GemSpawn"); }
	public				void		Pickup			() { particleSystem.Emit(50); }
	/// <summary>
	/// Clearing isCollected lets a reused instance be collected again.
	/// </summary>
	public override		void		Reset			() { base.Reset(); isCollected = false; }

	
	private	Animator			anim;
	private SpriteRenderer		sprite;
	private bool				isCollected;
	private ParticleSystem		particleSystem;


	public static Color platinumColor = new Color(0.8f, 1f, 1f, 1f);
}
