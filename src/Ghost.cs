/*
 * Ghost entity that a dead player controls until it is revived or removed. Awake registers the
 * object in GameController.ghosts, and Start builds a three-state machine (Idle, Dance, MoveOn), a
 * soul bar, an overhead prompt, and picks a living partner as otherPlayer. Idle and Dance both
 * drop into MoveOn when OtherPlayerDead reports true. MoveOn tries to revive parentPlayer only if
 * resurrect was set, which happens once soulCount reaches soulRequired. MoveOn always sets
 * queueDestroyGhost, and the next Update tears the ghost down.
 */
using UnityEngine;

public class Ghost : Entity
{
    /// <summary>
    /// Assigned in Start, so it refers to the most recently started ghost.
    /// </summary>
    public static Ghost currentGhost;
    
    [HideInInspector]
    public Player parentPlayer, otherPlayer;
    [HideInInspector]
    public ChaosInputDevice inputDevice;
    [HideInInspector]
    public bool resurrect;

    /// <summary>
    /// Hysteresis gap: tracking starts past the max distance and stops only once the gap falls 2
    /// units below it.
    /// </summary>
    private float resetDistDiff = 2f;

    private HealthBar soulBar;
    [HideInInspector]
    public OverheadPrompt overheadPrompt;
    public EmoteEmitter emoteEmitter;
    public Transform emoteTrans;

    private bool queueDestroyGhost;
    private float maxHoriDistFromPlayer = 12f;
    private float maxVertDistFromPlayer = 8f;

    public float respawnHealthPercentage;
    public float pushCooldown = 3f;
    public int soulCount;
    public int soulRequired;

    private Vector2 vectDiff;

    private bool trackOtherPlayerX, trackOtherPlayerY;

    private int pushStopwatchID;

    ///SKILL 0 = Heart Emote
    ///SKILL 1 = AyYes Emote
    ///SKILL 2 = Dance Emote (Hum + Note Emitter)
    ///SKILL 3 = Laughing Emote
    ///SKILL 4 = No Emote
    ///SKILL 5 = OMG Emote

    public override void Awake()
    {
        base.Awake();

        // DestroyGhost removes this same entry, so the list holds only ghosts that have not been
        // torn down.
        GameController.ghosts.Add(gameObject);

        resurrect = false;

        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        // Reading .material gives this renderer its own material instance, so the outline tint
        // does not change other sprites that share the material.
        spriteRenderer.material.SetColor("_OutlineColor", new Color(0.81f, 0.99f, 0.99f, 0.5f));
        spriteRenderer.material.SetColor("_OutlineColor2", new Color(0.81f, 0.99f, 0.99f, 0.2f));
    }

    public override void Start()
    {
        base.Start();

        InitFSM();
        soulBar = HealthBar.Prefab.ChaosInst<HealthBar>();
        soulBar.name = "SoulBar";
        soulBar.parentTrans = transform;
        soulBar.SetBarDimensions(0.46f, 0.54f, 0.45f, 0.46f);
        soulBar.SetBarColor(Color.green);
        soulBar.SetFillValue(soulCount / (float)soulRequired);

        overheadPrompt = OverheadPrompt.Prefab.ChaosInst<OverheadPrompt>(transform.parent, transform.position);
        overheadPrompt.Initialize(transform, inputDevice.inputScheme, 2.5f, 0f);

        // If several players qualify, the last match in activePlayers wins; with no parentPlayer,
        // otherPlayer stays null and OtherPlayerDead reports true.
        foreach (Player curPlayer in GameController.activePlayers)
        {
            if (parentPlayer != null && curPlayer.playerID != parentPlayer.playerID && !curPlayer.fsm.currentStateName.Contains("Dead"))
            {
                otherPlayer = curPlayer;
            }
        }

        TogglePreventFallCollider(false);

        currentGhost = this;
    }

    private void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new MoveOnState("MoveOn", fsm, this));
        fsm.AddState(new DanceState("Dance", fsm, this));
        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void Update()
    {
        // Unity's Destroy is deferred to the end of the frame, so base.Update and the soul bar
        // refresh below still run safely on the frame of teardown.
        if (queueDestroyGhost == true)
        {
            DestroyGhost();
        }

        base.Update();

        // Fill is the soul fraction, e.g. 3 souls of 5 required gives 0.6.
        soulBar.SetFillValue(soulCount / (float)soulRequired);

    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        fsm.currentState.FixedUpdate();
    }


    public void ModifySoulCount(int amount)
    {
        soulCount += amount;
    }

    public void DestroyGhost()
    {
        Destroy(soulBar.gameObject);
        Destroy(overheadPrompt.gameObject);
        GameController.ghosts.Remove(gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Returns true while the ghost is being pulled toward otherPlayer, which makes Idle skip input
    /// movement. Example on x: 13 units away starts tracking, 11 keeps it, and 9.5 (below 12 - 2)
    /// releases it; y uses 8 and 6.
    /// </summary>
    public bool HandleMovementConstraints()
    {
        // With no otherPlayer the difference stays zero, which clears any active tracking flag, so
        // MoveToTarget is never reached with a null target.
        vectDiff = Vector3.zero;
        if (otherPlayer != null)
        {
            vectDiff = otherPlayer.transform.position - transform.position;
            if (Mathf.Abs(vectDiff.x) > maxHoriDistFromPlayer)
            {
                trackOtherPlayerX = true;
            }

            if (Mathf.Abs(vectDiff.y) > maxVertDistFromPlayer)
            {
                trackOtherPlayerY = true;
            }
        }

        if (trackOtherPlayerX && Mathf.Abs(vectDiff.x) < maxHoriDistFromPlayer - resetDistDiff)
        {
            trackOtherPlayerX = false;
        }

        if (trackOtherPlayerY && Mathf.Abs(vectDiff.y) < maxVertDistFromPlayer - resetDistDiff)
        {
            trackOtherPlayerY = false;
        }

        if (trackOtherPlayerX || trackOtherPlayerY)
        {
            movement.MoveToTarget(otherPlayer.transform.position, 0f, vectDiff.magnitude);
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool OtherPlayerDead()
    {
        // The state name must equal "Dead" exactly, and the dead partner counts as gone only when
        // it has an inventory with no resurrect item; a null inventory makes this false.
        return otherPlayer == null || (otherPlayer.fsm.currentStateName == "Dead" && otherPlayer.inventory != null && otherPlayer.inventory.GetResurrectItem() == null);
    }

    #region STATES
    public class IdleState : State<Ghost>
    {
        private FacingDirection facingDir;

        public IdleState(string stateName, FSM parentFSM, Ghost parentEntity) : base(stateName, parentFSM, parentEntity)
        {

        }

        public override void OnEnter()
        {
            parent.anim.PlayDirectional(name + parent.facingDirection);
        }

        public override void Update()
        {
            // Checked before the resurrect prompt, so a partner's death ends the ghost even if
            // souls are full; MoveOn then skips revival.
            if (parent.OtherPlayerDead())
            {
                fsm.ChangeState("MoveOn");
                return;
            }

            // Arming and confirming happen on different frames: the soul threshold sets resurrect
            // and shows the prompt, and a later release of Confirm hides it and moves to MoveOn.
            if (parent.resurrect == true)
            {
                //the ghost can revive its own player
                if (parent.inputDevice.GetButtonUp("Confirm"))
                {
                    parent.overheadPrompt.HidePrompt(string.Empty);
                    fsm.ChangeState("MoveOn");
                    return;
                }
            }
            else
            {
                if (parent.soulCount >= parent.soulRequired)
                {
                    parent.resurrect = true;
                    parent.overheadPrompt.DisplayPrompt("Confirm", true, false);
                }
            }

            // Dance takes priority over emotes, and the else-if chain below fires at most one
            // emote per frame.
            if (parent.inputDevice.GetButtonDown("Skill2"))
            {
                fsm.ChangeState("Dance");
                return;
            }

            if (parent.inputDevice.GetButtonDown("Skill0"))
            {
                parent.emoteEmitter.Emit(EmoteType.Heart, null, null, ParticleEffectOverrides.LayerOverlayDoodad, null, 0f, null, parent.emoteTrans);
            }
            else if (parent.inputDevice.GetButtonDown("Skill1"))
            {
                parent.emoteEmitter.Emit(EmoteType.AwwYis, null, null, ParticleEffectOverrides.LayerOverlayDoodad, null, 0f, null, parent.emoteTrans);
            }
            else if (parent.inputDevice.GetButtonDown("Skill3"))
            {
                parent.emoteEmitter.Emit(EmoteType.Laugh, null, null, ParticleEffectOverrides.LayerOverlayDoodad, null, 0f, null, parent.emoteTrans);
            }
            else if (parent.inputDevice.GetButtonDown("Skill4"))
            {
                parent.emoteEmitter.Emit(EmoteType.No, null, null, ParticleEffectOverrides.LayerOverlayDoodad, null, 0f, null, parent.emoteTrans);
            }
            else if (parent.inputDevice.GetButtonDown("Skill5"))
            {
                parent.emoteEmitter.Emit(EmoteType.OMG, null, null, ParticleEffectOverrides.LayerOverlayDoodad, null, 0f, null, parent.emoteTrans);
            }

            facingDir = Player.GetInputDirection(parent.inputDevice);
            // A neutral stick keeps the last facing, and the animation restarts only when the
            // direction actually changes, e.g. "Idle" plus the new direction.
            if (facingDir != FacingDirection.Neutral && parent.facingDirection != facingDir)
            {
                parent.facingDirection = facingDir;
                parent.anim.PlayDirectional(name + parent.facingDirection);
            }
        }

        public override void FixedUpdate()
        {
            // Leash movement and player input are exclusive within one physics step.
            if (!parent.HandleMovementConstraints())
            {
                parent.movement.MoveOnInput(parent.inputDevice, true);
            }
        }
    }

    public class DanceState : State<Ghost>
    {
        private ChaosQuickStopwatch musicEmitTimer;
        private float musicEmitTime = 0.25f;
        private int emitCounter;
        private int emitCountMax = 4;

        public DanceState(string stateName, FSM parentFSM, Ghost parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            
        }

        public override void OnEnter()
        {
            // A fresh timer and a zeroed counter on each entry mean every dance allows up to four
            // note bursts.
            musicEmitTimer = new ChaosQuickStopwatch(musicEmitTime);
            parent.anim.Play("DanceDown");

            parent.emoteEmitter.Emit(EmoteType.Hum, default(int?), parent.emoteTrans.position, ParticleEffectOverrides.LayerOverlayDoodad, default(Vector3?), 0, default(float?), parent.emoteTrans);
            emitCounter = 0;
        }

        public override void Update()
        {
            if (parent.OtherPlayerDead())
            {
                fsm.ChangeState("MoveOn");
                return;
            }

            // Dance lasts only while Skill2 is held, and releasing it returns to Idle.
            if (!parent.inputDevice.GetButton("Skill2"))
            {
                fsm.ChangeState("Idle");
                return;
            }

            // A burst is emitted only when the timer is idle; setting IsRunning starts the next
            // 0.25 second gap.
            if (emitCounter < emitCountMax && !musicEmitTimer.IsRunning)
            {
                emitCounter++;

                musicEmitTimer.IsRunning = true;
                PoolManager.GetPoolItem<ParticleEffect>("MusicNoteEmitter").Emit(1, parent.emoteTrans.position + Vector3.one * 0.75f, ParticleEffectOverrides.StartSpeed1p5);
                PoolManager.GetPoolItem<ParticleEffect>("MusicNoteEmitter").Play(1, parent.emoteTrans.position + Vector3.one * 0.75f, ParticleEffectOverrides.StartSpeed1p5, 0.25f);
            }
        }
    }

    public class MoveOnState : State<Ghost>
    {
        public MoveOnState(string stateName, FSM parentFSM, Ghost parentEntity) : base(stateName, parentFSM, parentEntity)
        {

        }

        /// <summary>
        /// All work happens on entry. The ghost is queued for destruction whether or not a revival
        /// took place.
        /// </summary>
        public override void OnEnter()
        {
            bool successfulResurrect = false;

            //ghost is trying to resurrect its player next to the other player
            if (parent.resurrect && !parent.OtherPlayerDead())
            {
                // The player revives where it stands, not at the origin, with health set from
                // respawnHealthPercentage.
                parent.parentPlayer.ResetPlayer(originPosition: false, fullyRestoreHealth: false, resetState: true, resetOverdrive: true, restoreHealthPercentage: parent.respawnHealthPercentage);

                //try to find an unoccupied spot to spawn at
                if (Entity.HasLineOfSight(parent.transform.position, parent.otherPlayer.transform.position, 15f, ChaosCollisions.layerAllWall, false))
                {
                    if (parent.parentPlayer.TeleportToArea(parent.transform.position,true))
                    {
                        successfulResurrect = true;
                    }
                }

                //else spawn on top of the other player
                if (!successfulResurrect)
                {
                    // Fallback order: teleport to the partner, and if that fails, place the player
                    // directly on the partner's position.
                    if (!parent.parentPlayer.TeleportToPartner(parent.otherPlayer.playerID))
                    {
                        parent.parentPlayer.transform.position = parent.otherPlayer.transform.position;
                    }
                }
            }

            parent.queueDestroyGhost = true;
        }
    }


    #endregion
}
