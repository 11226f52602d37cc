public partial class Player : Entity
{
    public class PlayerHurtState : HurtState
    {
        public Player parent;
        private NumVarStatMod evadeMod;

        public PlayerHurtState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
            useStunRecoveryFX = true;
            // Overrides the evade stat to -1 while hurt; the same instance is added on enter and
            // removed on exit.
            evadeMod = new NumVarStatMod("PlayerHurt", -1f, 10, VarStatModType.Override);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Added after base.OnEnter and removed in OnExit, so evasion is overridden for the
            // state's whole duration.
            parent.health.evadeStat.AddMod(evadeMod);
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.health.evadeStat.RemoveMod(evadeMod);
        }
    }
}
