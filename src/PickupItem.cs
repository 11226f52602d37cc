/*
 * Serves as the base MonoBehaviour for world pickups. Activate starts a moving stopwatch and an
 * optional lifetime stopwatch. FixedUpdate first flies the item along a simulated arc toward
 * targetVector, which SetInitDistance prepares. After autoPickupDelay, it steers the item toward
 * the nearest player within autoPickupRange, optionally speeding up. Update expires the item when
 * its lifetime ends and handles interact-button pickups for players in the players list. Disable
 * calls Reset before deactivating, so the object can be reactivated cleanly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PickupItem : MonoBehaviour {
	/// <summary>
	/// Movement is optional: the speed mod and original speed are captured only when it exists. The
	/// floor and hitbox colliders are looked up by child name and stay null if those children are
	/// absent.
	/// </summary>
	public virtual						void			Awake					() {
																			  this.rigidbody2D = base.GetComponent<Rigidbody2D>();
																			  this.movement = base.GetComponent<Movement>();
																			  if (movement != null) {
																				speedUpOverTimeMod	= new NumVarStatMod("SpeedUpOverTime", 0, 10, VarStatModType.Override);
																				currentSpeed		= movement.moveSpeedStat.CurrentValue;	originalSpeed = movement.moveSpeedStat.CurrentValue;	}
																			  Transform itemFloor = base.transform.Find("ItemFloorCollider");				  if (itemFloor != null)	itemFloorCollider = itemFloor.GetComponent<Collider2D>();
																			  Transform itemHitBox = base.transform.Find("ItemHitBox"); if (itemHitBox != null) pickupCollider = itemHitBox.GetComponent<CircleCollider2D>();
																			}
	/// <summary>
	/// Reads the lifetime stopwatch, so it is only meaningful after Activate with useLifeTime set.
	/// </summary>
	public						float			LifeTimeRemaining		{ get { return ChaosStopwatch.GetRemainingTime(this.lifeStopwatchID); } }
	/// <summary>
	/// Built lazily once and shared by every pickup.
	/// </summary>
	public static				ParticleSystemOverride	SparkleOverride	{ get { return _sparkleOverride ?? (_sparkleOverride = new ParticleSystemOverride() { radius = 0.1f, startLifetime = 1f }); } }
	/// <summary>
	/// The getter lazily takes a prompt from the pool. The setter only reacts to null, which hides
	/// and releases the current prompt. Non-null assignments are ignored.
	/// </summary>
	public						OverheadPrompt	CurrentOverheadPrompt	{ get { return overHeadPrompt ?? (overHeadPrompt = PoolManager.GetPoolItem<OverheadPrompt>()); }
																		  set { if (value == null && overHeadPrompt != null) { overHeadPrompt.HidePrompt(string.Empty); overHeadPrompt = null; } } }
	public virtual				void			Activate				(bool disableActivationSFX = false) {
																		  gameObject.SetActive(true);
																		  // The moving stopwatch bounds the arc phase: once
																		  // maxMovingTime elapses, FixedUpdate leaves the arc
																		  // even if it has not landed.
																		  movingStopwatchID	= ChaosStopwatch.Begin(maxMovingTime);
																		  if (useLifeTime)
																		  lifeStopwatchID	= ChaosStopwatch.Begin(lifeTime);
																		}
	public virtual				void			Disable					() { Reset(); gameObject.SetActive(false); }
	/// <summary>
	/// Lifetime expiry is checked before interaction, so an expired pickup cannot also be collected
	/// in the same frame.
	/// </summary>
	public virtual				void			Update					() { if (useLifeTime && ChaosStopwatch.Check(lifeStopwatchID)) { Disable(); return; } Player player = HandleInteractRequirement(); if (player != null) OnInteract(player); }
	public virtual				void			FixedUpdate				() {
																			  // The arc runs only while it is unfinished, movement
																			  // exists and the moving timer is still running. Each
																			  // arc step returns early, so homing never runs in
																			  // the same step.
																			  if (!finishedMoving && movement != null && !ChaosStopwatch.Check(movingStopwatchID)) {
																				// Ending up over a pit ends the arc early and
																				// disables the floor collider.
																				if (stopMovementOnFall && !Globals.IsCircleClear(transform.position, fallRadius, ChaosCollisions.layerPit)) {
																				  finishedMoving			= true;
																				  movement.EndMovement();
																				  itemFloorCollider.enabled = false;
																				  return;
																				}
																				movement.MoveToTarget(targetVector, 0.02f, simGrav);
																				// The horizontal distance picks the phase. While the
																				// item is farther than initXDistance, which is half
																				// the starting gap, it rises. After passing that
																				// midpoint, it descends.
																				float distToTarget = Mathf.Abs(targetVector.x - transform.position.x);
																				if (distToTarget > initXDistance) {
																				  // With a fixed step of 0.02, each step lowers
																				  // simGrav by 0.2 from its start of 12 and lifts the
																				  // target by 0.1.
																				  simGrav -= 10f * Time.fixedDeltaTime;
																				  targetVector.y += 5f * Time.fixedDeltaTime; }
																				else {
																				  finishedUpMove = true;
																				  simGrav += 10f * Time.fixedDeltaTime;
																				  targetVector.y -= 5f * Time.fixedDeltaTime; }
																				// The arc ends only after the up phase, once the
																				// item drops below the original target height.
																				if (transform.position.y < initHeight && finishedUpMove) {
																				  finishedMoving = true;
																				  movement.EndMovement(); }
																				return;
																			  }
																			  // The delay counts down in fixed steps before homing
																			  // starts. Reset re-arms it from autoPickupDelay.
																			  if (autoPickupDelayTimer > 0) {
																				autoPickupDelayTimer -= Time.fixedDeltaTime; return; }
																			  if (autoPickup && movement != null) {
																				// Without lockOnPlayer, the closest player in range
																				// is re-picked every step. With it, the first target
																				// found is kept until cleared.
																				if (!lockOnPlayer || targetPlayerInfo == null) targetPlayerInfo = Entity.GetClosestTarget(GameController.players, transform.position, autoPickupRange);
																				if (targetPlayerInfo != null && targetPlayerInfo.hurtBoxTransform != null) {
																				  // Speed grows by speedModifier per second and is
																				  // clamped between half and three times the original.
																				  // For example, with an original of 10 and a modifier
																				  // of 3, the speed is 13 after one second and never
																				  // exceeds 30.
																				  if (increaseSpeedOverTime && movement != null) { currentSpeed = Mathf.Clamp(currentSpeed + Time.fixedDeltaTime * speedModifier, originalSpeed * 0.5f, originalSpeed * 3f);
																					speedUpOverTimeMod.modValue = currentSpeed; movement.moveSpeedStat.AddMod(speedUpOverTimeMod); }
																				  // Homes on the target's hurtbox position. When no
																				  // target is found, ResetMovement drops the speed mod
																				  // and stops the item.
																				  movement.MoveToTarget(targetPlayerInfo.hurtBoxTransform.position, 0, 0); }
																				else ResetMovement();
																			  }
																			}
	/// <summary>
	/// Call this after setting targetVector and before the arc starts. It stores half the
	/// horizontal gap as the midpoint threshold and the target's y as the landing height, then
	/// restarts the arc with simGrav at 12. For example, an item at x 0 with a target at x 4 gives
	/// initXDistance 2.
	/// </summary>
	public						void			SetInitDistance			() { initXDistance = Mathf.Abs(targetVector.x - transform.position.x); initXDistance *= 0.5f; initHeight = targetVector.y; finishedUpMove = false; finishedMoving = false; simGrav = 12f; }
	/// <summary>
	/// Removes the speed-up mod by its ID and stops movement. It does nothing for pickups without
	/// Movement.
	/// </summary>
	public						void			ResetMovement			() { if (movement == null) return; currentSpeed = movement.moveSpeedStat.CurrentValue; movement.moveSpeedStat.RemoveMod(speedUpOverTimeMod.ID); movement.EndMovement(); }
	/// <summary>
	/// Assigning null to CurrentOverheadPrompt hides and releases the prompt. The players list is
	/// emptied so stale entries don't carry over to reuse.
	/// </summary>
	public virtual				void			Reset					() { ResetMovement(); autoPickupDelayTimer = autoPickupDelay; targetPlayerInfo = null; CurrentOverheadPrompt = null; players.Clear(); }
	/// <summary>
	/// Returns the first player in list order who pressed Interact. If that player is idle or
	/// running, it also queues their default state. During a dash skill, the player is returned
	/// with no state change. Any other state is ignored.
	/// </summary>
	public						Player			HandleInteractRequirement() { if (!requireInteract || players.Count == 0) return null; for (int i = 0; i < players.Count; ++i) { IState state = players[i].fsm.currentState; if (players[i].inputDevice.GetButtonDown("Interact")) { if (state.name.Contains("Idle") || state.name.Contains("Run")) { players[i].fsm.QueueChangeState(players[i].fsm.defaultStateName); return players[i]; } if (state is Player.SkillState && (state as Player.SkillState).isDash) return players[i]; } } return null; } 
	/// <summary>
	/// Only player-tagged colliders count. The Player component is taken from the collider's
	/// parent.
	/// </summary>
	public						void			BaseOnTriggerExit2D		(Collider2D col) { if (col.gameObject.tag == "Player" ) { CurrentOverheadPrompt = null; if (col.transform.parent != null) players.Remove(col.transform.parent.GetComponent<Player>()); } }
	/// <summary>
	/// The default interaction just disables the pickup, and subclasses add the actual effect.
	/// </summary>
	public virtual				void			OnInteract				(Player player) { if (player == null) return; Disable(); }

	
	public					Rigidbody2D			rigidbody2D;
	public					bool				lockOnPlayer;

	public					bool				useLifeTime					= true;
	/// <summary>
	/// The duration passed to the lifetime stopwatch when useLifeTime is set.
	/// </summary>
	public					float				lifeTime					= 10;
	protected				int					lifeStopwatchID;
	public					bool				autoPickup					= true;
	public					bool				increaseSpeedOverTime;
	public					float				speedModifier				= 3;
	private					float				currentSpeed;
	private					float				originalSpeed;
	public					float				autoPickupRange				= 3;
	public					float				autoPickupDelay;
	/// <summary>
	/// The countdown read by FixedUpdate and subclasses before auto pickup is allowed.
	/// </summary>
	public					float				autoPickupDelayTimer;
	public					bool				finishedMoving;
	public					float				fallRadius					= 0.25f;
	public					bool				stopMovementOnFall;
	[HideInInspector]
	public					Collider2D			itemFloorCollider;

	public					float				maxMovingTime				= 1;
	private					int					movingStopwatchID;

	/// <summary>
	/// The arc's destination. Its y component is shifted each step while the arc runs.
	/// </summary>
	public					Vector2				targetVector;
	public					float				initXDistance;
	private					float				initHeight;
	private					bool				finishedUpMove;
	private					float				simGrav;
	public					CircleCollider2D	pickupCollider;

	[HideInInspector]
	public					List<Player>		players;
	[HideInInspector]
	public					Movement			movement;
	[HideInInspector]
	public					TargetInfo			targetPlayerInfo;
	public					bool				requireInteract;
	private static			ParticleSystemOverride	_sparkleOverride;
	[HideInInspector]
	public					float				overheadPromptHeight		= 3;
	private					OverheadPrompt		overHeadPrompt;
	
	private					NumVarStatMod		speedUpOverTimeMod;
}
