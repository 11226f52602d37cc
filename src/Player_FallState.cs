/*
 * Handles a player dropping into a pit. The base fall plays out, then fall damage is dealt once.
 * After a 1 s delay, or at once if that damage was lethal, a respawn point is picked. In co-op
 * outside PvP, a living teammate far enough away on pit-free ground is preferred; otherwise a spot
 * near the pre-fall position is used, and failing that the last checkpoint. A surviving player
 * requests a teleport there, while a dead one is placed there directly beside an ally portal.
 */
using System;
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class PlayerFallState : FallState
    {
        public Player parent;

        private float fallDelay = 1f;


        // Variables
        private bool playerAlive;
        private bool damageTaken;
        private Vector2 otherPlayerPos;
        private int fallDelayStopwatchID;
        private AttackInfo fallAtkInfo;
        private Vector2 respawnLoc;

        public PlayerFallState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM,
            parentEntity)
        {
            parent = parentEntity;

            // One instance is reused for every fall; the damage is filled in per fall from
            // FallDamage, and the other settings rule out hit stun and crits.
            fallAtkInfo = new AttackInfo();
            fallAtkInfo.skillID = "Pit";
            fallAtkInfo.damage = 0;
            fallAtkInfo.canHitStun = false;
            fallAtkInfo.critHitChance = 0;
            fallAtkInfo.isStatusEffect = true;
        }


        public override void OnEnter()
        {
            base.OnEnter();

            otherPlayerPos = Vector2.zero;
            playerAlive = true;
            damageTaken = false;

            parent.anim.PlayDirectional("Hurt" + (parent.multiAnimHurt ? parent.facingDirection.ToString() : string.Empty));

            GameDataManager.gameData.gameStats.UpdateIntStatValue(GameData.Stat.Fall, 1);
            parent.hurtBoxCollider.enabled = false;
            GameController.allies.Remove(parent.gameObject);
        }

        public override void Update()
        {
            // Check if the player has finished falling
            base.Update();
            if (!finishedFalling)
            {
                return;
            }

            if (!damageTaken)
            {
                damageTaken = true;
                // damageTaken makes this block run once per fall, and the stopwatch ID is only set
                // here, so the check below is reached only after it exists.
                playerAlive = TakeFallDamage();

                // Start the delay stopwatch
                fallDelayStopwatchID = ChaosStopwatch.Begin(fallDelay);
            }

            if (ChaosStopwatch.Check(fallDelayStopwatchID) || !playerAlive)
            {
                //Check for other players in the area to respawn at instead
                if (GameController.coopOn && !(GameController.pvpOn || Application.loadedLevelName.Contains("PvP")))
                {
                    // Every qualifying teammate overwrites otherPlayerPos, so the last one in
                    // activePlayers wins.
                    foreach (var player in GameController.activePlayers)
                    {
                        // Check if the player is not the same as the parent player and not dead or falling
                        if (player.playerID != parent.playerID &&
                            !player.fsm.currentStateName.Contains("Dead") &&
                            !player.fsm.currentStateName.Contains("Fall"))
                        {
                            otherPlayerPos = player.transform.position;
                        }
                    }
                }

                //Find respawn location
                if (otherPlayerPos != Vector2.zero && Globals.IsCircleClear(otherPlayerPos, 0.25f, ChaosCollisions.layerPit) && Vector2.Distance(parent.transform.position, otherPlayerPos) >= 10f)
                {
                    // The teammate is used only if the position is non-zero, free of pits within
                    // 0.25 units and at least 10 units away. For example, a teammate 6 units off
                    // sends the search to the nearby-location fallback.
                    respawnLoc = otherPlayerPos;
                }
                else
                {
                    respawnLoc = GetAvailableNearbyLocation(parent.fall.preFallPos);
                    // Vector2.zero serves as the no-location result here, as it does for
                    // otherPlayerPos.
                    if (respawnLoc == Vector2.zero)
                    {
                        respawnLoc = parent.lastCheckpoint;
                    }
                }

                //If player alive then move to location, otherwise respawn next to valid respawn location 
                if (playerAlive)
                {
                    parent.RequestTeleportMoveToLocation(respawnLoc);
                    // Returning here leaves the move to the teleport request; only a dead player
                    // is repositioned directly.
                    return;
                }
                parent.transform.position = respawnLoc;
                SpawnAllyPortal(parent.transform.position);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.hurtBoxCollider.enabled = true;
            GameController.allies.Add(parent.gameObject);
        }

        public bool TakeFallDamage()
        {
            parent.health.showHitSpark = false;
            // Damage is the floored stat, so 12.7 becomes 12. The hit spark is suppressed during
            // TakeDamage and a medium spark pointing downward is emitted instead.
            fallAtkInfo.damage = Mathf.FloorToInt(parent.FallDamage.CurrentValue);
            parent.health.TakeDamage(fallAtkInfo);
            parent.health.showHitSpark = true;
            PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Medium, parent.transform.position, parent.transform.position + Vector3.down * 2, Health.playerHitSparkPSysOverride);

            return parent.health.healthStat.CurrentValue > 0f;
        }
    }
}
