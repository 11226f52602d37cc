using UnityEngine;

public partial class Player : Entity
{
    /// <summary>
    /// Air basic, constructor and attack half: each hit of the combo throws air darts along the
    /// aim, side by side across it, one more dart per hit (1, 2, 3; empowered 2, 3, 4).
    /// </summary>
    public partial class AirDartBasic : MeleeAttackState
    {
        public static string staticID = "AirDartBasic";
        static float dartSpacing = 0.4f;

        public AirDartBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetProjectileBasicCombo(this);

            dartStartCount = 1;
        }

        public override void ExecuteAttack()
        {
            HandleComboCount(comboCounter);
            HandleSelfTransition(comboCounter);

            AnnounceSkillExecuteEvent();

            dartCounter = (IsEmpowered ? dartStartCount + 1 : dartStartCount) + (maxComboCount - 1 - calcComboCounter);
            perpendVec = Globals.GetPerpendicular(inputVector);
            spawnPosition = parent.attackOriginTrans.position;
            for (int i = 0; i < dartCounter; i++)
            {
                // Darts are centred on the aim line: two darts sit at -0.2 and +0.2 across it.
                spawnOffset = perpendVec * ((i - (dartCounter - 1) * 0.5f) * dartSpacing);
                CreateAirDart(spawnPosition + spawnOffset);
            }
            dartInitialized = true;
        }

        void CreateAirDart(Vector2 givenPosition)
        {
            currentAD = FireComboProjectile<AirDart>(this, AirDart.Prefab, givenPosition, inputVector);
        }
    }
}
