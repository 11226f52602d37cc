/*
 * Rat is an enemy that wanders in random directions and loses one health point whenever a player's
 * floor contact or another enemy enters its trigger. Its FSM starts in the nested roam state. That
 * state keeps a heading toward a nearby free location, with a little jitter, for a random 0.5 to 5
 * seconds. It picks a new heading early when a check every 0.2 seconds finds the path obstructed.
 * After base start-up, the rat takes itself out of GameController.enemies.
 */
using System;
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class Rat : Enemy
{
    public override void Awake()
    {
        base.Awake();
        // Sets a 0.25 second invulnerability duration on the health component, after base setup
        // has created it.
        this.health.SetInvulnerabilityDuration(0.25f, false);
    }

    public override void InitAudio()
    {
        // Does not call the base method, so only this pitch range is set here.
        this.minPitch = 0.8f;
        this.maxPitch = 1.1f;
    }

    public override void InitFSM()
    {
        this.fsm = new FSM();
        this.fsm.defaultStateName = "Roam";
        // Naming the state through defaultStateName keeps the roam state and the default name in
        // step.
        this.fsm.AddState(new Rat.RatRoamState(this.fsm.defaultStateName, this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyDeadState("Dead", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFallState("Fall", this.fsm, this));
        this.fsm.ChangeState(this.fsm.defaultStateName, false);
    }

    public override void Start()
    {
        base.Start();
        // Runs after base.Start, so the removal follows whatever base start-up does.
        GameController.enemies.Remove(base.gameObject);
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        // && binds tighter than ||, so this matches a Player-tagged object whose name contains
        // FloorContact, or any Enemy-tagged object.
        if ((col.gameObject.name.Contains("FloorContact") && col.gameObject.tag == "Player") || col.gameObject.tag == "Enemy")
        {
            AttackInfo attackInfo = new AttackInfo();
            attackInfo.skillID = "Step";
            attackInfo.damage = 1;
            // Deals one point of damage under skill "Step" with no source passed.
            this.health.TakeDamage(attackInfo, null, false);
        }
    }

    public class RatRoamState : State<Rat>
    {
        private float roamMinTime = 0.5f;
        private float roamMaxTime = 5f;
        /// <summary>
        /// Seconds between path obstruction checks while roaming.
        /// </summary>
        private float obstructionCheckTime = 0.2f;
        private int roamStopwatchID;
        private int obstructionStopwatchID;
        private Vector2 moveVector;

        public RatRoamState(string stateName, FSM parentFSM, Rat parentEntity) : base(stateName, parentFSM, parentEntity)
        {

        }

        public override void OnEnter()
        {
            this.SetRandomRoamTime();
            this.SetRandomMoveVector();
        }

        public override void Update()
        {
            // When the random roam time runs out, a new heading and a new roam time are picked
            // together.
            if (ChaosStopwatch.Check(this.roamStopwatchID))
            {
                this.SetRandomRoamTime();
                this.SetRandomMoveVector();
            }

            if (ChaosStopwatch.Check(this.obstructionStopwatchID))
            {
                // Restarts the obstruction timer before checking, so checks repeat every 0.2
                // seconds whatever the result.
                this.obstructionStopwatchID = ChaosStopwatch.Begin(this.obstructionCheckTime, false, 0.0f, 0, 0);

                if (this.IsMoveVectorObstructed())
                {
                    this.SetRandomRoamTime();
                    this.SetRandomMoveVector();
                }
            }

            // The heading is written to movement every frame, so it takes effect at once after any
            // change above.
            this.parent.movement.moveVector = this.moveVector;

            this.parent.movement.MoveToMoveVector(0.0f, false);
        }

        public bool IsMoveVectorObstructed()
        {
            // Looks 0.5 units ahead along the current heading; -1 is passed through unchanged.
            return Entity.IsPathObstructed(this.parent.transform.position, this.moveVector, 0.5f, -1);
        }

        public void SetRandomRoamTime()
        {
            // Float Random.Range, so the roam time is any value from 0.5 to 5 seconds.
            this.roamStopwatchID = ChaosStopwatch.Begin(UnityEngine.Random.Range(roamMinTime, roamMaxTime), false, 0f, 0, 0);
        }

        public void SetRandomMoveVector()
        {
            Vector2 nearbyLocation = Entity.GetAvailableNearbyLocation(this.parent.transform.position, true, true);
            // Unit direction toward the free location; if that location equals the rat's position,
            // normalized gives a zero vector.
            this.moveVector = (nearbyLocation - (Vector2) this.parent.transform.position).normalized;
            // The jitter is added after normalizing, so the length is no longer exactly 1, e.g.
            // (1, 0) can become (1.15, -0.1).
            this.moveVector.x += UnityEngine.Random.Range(-0.2f, 0.2f);
            this.moveVector.y += UnityEngine.Random.Range(-0.2f, 0.2f);
            // Faces a point one heading-step ahead, then plays the Run animation for the resulting
            // facing direction.
            this.parent.FaceTarget(this.parent.transform.position + (Vector3) this.moveVector, 4, false);
            this.parent.anim.PlayDirectional("Run" + this.parent.facingDirection, -1, 0.0f);
        }
    }
}
