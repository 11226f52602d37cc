/*
 * Configures a knight enemy. Its state machine adds surround, hurt and a generic attack state to
 * the usual movement states, plus three dash skills. Its audio plays the knight attack sound at
 * 40% of the attack clip, with pitch between 0.85 and 0.95.
 */
using UnityEngine;

public class Knight : Enemy
{
    #region INIT
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        // Declare skillIDs
        attackSkillID = "NeutralKnightAttack";

        // Init FSM
        fsm.AddState(new IdleState("Idle", fsm, this)
        {
            multiAnimIdle = true,
        });
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SurroundState("Surround", fsm, this));
        fsm.AddState(new AttackState("Attack", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));

        // Attacks
        fsm.AddState(new DashState("Dash", fsm, this, 1, 10, 0f, 16f, 0.35f, true)
        {
            allowReset = true,
            dashOverPits = true,
            onlyDashOverPits = true,
            castingAnimName = "Dash",
        });
        // Unlike the Dash above, which sets onlyDashOverPits and allowReset, this dash also moves
        // on open ground, at a fixed speed of 24 and a range of 6.5.
        fsm.AddState(new DashState("BasicDash", fsm, this, 1, 10, attackRadius, 10f, 3f, true)
        {
            dashOverPits = true,
            castingAnimName = "Dash",
            dashSpeed = 24f,
            dashRange = 6.5f,
        });
        fsm.AddState(new DiagonalDashState("DiagonalDash", fsm, this, 2, 5, attackRadius * 2f, 10f, 4.5f, true)
        {
            castingAnimName = "Dash",
        });

        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void InitAudio()
    {
        // Runs first, so the assignments below override anything it sets.
        base.InitAudio();
        attackAnimAudioPlayTime = 0.40f;
        attackAudioID = "KnightAttack";

        minPitch = 0.85f;
        maxPitch = 0.95f;
    }
    #endregion
}
