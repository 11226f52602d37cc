/*
 * Runs the player's death, unless the player is over a pit, in which case control passes to the
 * Fall state. Otherwise the death animation plays, the player leaves the players and allies lists,
 * and its colliders are disabled. Outside PvP, a resurrect item lets the player get up after a
 * short wait and a Confirm press. Without one, a delayed death summary starts once all players are
 * dead, or else a ghost may spawn. Update raises dust during the fall animation and drives
 * whichever path OnEnter picked, and OnExit turns the colliders back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;
using System.Linq;

public partial class Player : Entity
{
    public class DeadState : State<Player>
    {
        /// <summary>
        /// Gates the Confirm prompt: HandleResurrect does nothing while this 1.5 s stopwatch runs.
        /// </summary>
        private ChaosQuickStopwatch resurrectStopwatch = new ChaosQuickStopwatch(1.5f);
        private GameObject ghostPrefab;
        private GameObject currentGhost;
        private ResurrectItem currentResItem;
        private bool resAvailable = false;
        private bool resQueued = false;
        private bool deathSummaryQueued;
        private bool deathSummaryActivated;
        private float deathSummaryDelay  = 1f;
        private int deathSummaryStopwatchID;
        private bool kneesHitFloor = false;
        private bool bodyHitFloor = false;

        public DeadState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            ghostPrefab = ChaosBundle.Get("Assets/Prefabs/Player/Ghost.prefab");
            currentGhost = null;
        }

        public override void OnEnter()
        {
            if (parent.fall.CheckOnPit())
            {
                fsm.ChangeState("Fall");
                return;
            }
            
            // The dead animation is always played facing right, whatever the player faced before.
            parent.facingDirection = FacingDirection.Right;
            parent.isFacingRight = true;
            parent.anim.PlayDirectional("DeadDown");
            GameController.players.Remove(parent.gameObject);
            GameController.allies.Remove(parent.gameObject);
            parent.hud.ToggleBars(false);
            deathSummaryQueued = false;
            deathSummaryActivated = false;
            kneesHitFloor = false;
            bodyHitFloor = false;

            //Disable collider so can't ressurect off pits
            parent.hurtBoxCollider.enabled = false;
            parent.floorCollider.enabled = false;

            //Outside PvP, resurrect player or queue the death summary
            if (!Application.loadedLevelName.Contains("PvP") && !GameController.pvpOn)
            {
                TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
                currentResItem = parent.inventory.GetResurrectItem();
                // When a resurrect item exists the method returns below, so neither the death stat
                // nor the save at the end runs on that path.
                resAvailable = currentResItem != null;
                if (resAvailable)
                {
                    resQueued = false;
                    resurrectStopwatch.IsRunning = true;
                    return;
                }

                // The summary waits for the last living player to die; any earlier death may take
                // the ghost branch instead.
                if (GameController.AllPlayersDead())
                {
                    //Pause BGM as summary sequence continues, while sfx for that sequence
                    SoundManager.BGMPaused = true;
                    deathSummaryQueued = true;
                    deathSummaryStopwatchID = ChaosStopwatch.Begin(deathSummaryDelay);
                }
                else if (parent.spawnGhostOnDeath && currentGhost==null)
                {
                    // Because currentGhost is checked first, no second ghost is spawned while one
                    // is still referenced.
                    Vector3 ghostPos = parent.transform.position;
                    GameObject newGhost = UnityEngine.Object.Instantiate(ghostPrefab, ghostPos, Quaternion.identity);
                    Ghost ghostScript = newGhost.GetComponent<Ghost>();
                    currentGhost = newGhost.gameObject;
                    ghostScript.parentPlayer = parent;
                    // The ghost takes the dead player's input device, so the same controller
                    // steers it.
                    ghostScript.inputDevice = parent.inputDevice;
                }

                GameDataManager.gameData.UpdateIntStat(GameData.Stat.Death, 1);
                GameDataManager.Save();
            }
        }

        public override void Update()
        {
            // Each flag lets its dust burst fire once, at 33% and at 94% of the animation, for the
            // knees and then the body landing.
            if (kneesHitFloor == false && parent.anim.AnimPlayed(0.33f))
            {
                kneesHitFloor = true;
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(10, 0.25f, 3f, -1f, parent.transform.position);
            }
            if (bodyHitFloor == false && parent.anim.AnimPlayed(0.94f))
            {
                bodyHitFloor = true;
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(10, 0.25f, 3f, -1f, parent.transform.position);
            }

            // While an item is available, resurrect handling replaces the death-summary check
            // entirely.
            if (resAvailable)
            {
                HandleResurrect();
                return;
            }
            if (deathSummaryQueued && deathSummaryActivated == false && ChaosStopwatch.Check(deathSummaryStopwatchID))
            {
                deathSummaryActivated = true;
                GameController.pauseTimer = true;
                GameUI.deathSummary.Activate();
                // Run history is saved only outside boss rush mode and once loopCount is above
                // zero.
                if (!Level.isBossRushMode && GameController.loopCount > 0)
                {
                    RunHistoryEntry.Save();
                }
            }
        }

        public override void OnExit()
        {
            if (parent.deathMenu != null)
            {
                parent.deathMenu.SetActive(false);
            }
            parent.hurtBoxCollider.enabled = true;
            parent.floorCollider.enabled = true;
        }

        /// <summary>
        /// Works in two phases. After the stopwatch ends, the Confirm prompt shows each frame until
        /// Confirm is pressed, which starts the GetUp animation. Once that animation has fully
        /// played, the item's ResurrectPlayer is called.
        /// </summary>
        private void HandleResurrect()
        {
            if (resurrectStopwatch.IsRunning)
            {
                return;
            }

            if (resQueued)
            {
                if (parent.anim.AnimPlayed(1f))
                {
                    currentResItem.ResurrectPlayer();
                }
            }
            else
            {
                parent.overheadPrompt.DisplayPrompt("Confirm");
                if (parent.inputDevice.GetButtonDown("Confirm"))
                {
                    resQueued = true;
                    parent.overheadPrompt.HidePrompt();
                    parent.anim.Play("GetUp");
                    SoundManager.PlayAudio("Resurrect");
                }
            }
        }
    }
}
