using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Defines the behavior for the HealState
    /// </summary>
    public class HealState : Player.SkillState
    {
        #region Fields

        // Heal prefabs
        GameObject healEffectPrefab;

        /// <summary>
        /// Heal percentage by level, indexed by currentLevel, so levels 0 to 3 are valid.
        /// </summary>
        int[] healValues = new int[] { 10, 10, 12, 15 };

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for the HealState
        /// </summary>
        /// <param name="stateName">The name of the state</param>
        /// <param name="parentFSM">The parent FSM</param>
        /// <param name="parentEntity">The parent player entity</param>
        public HealState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity)
        {
        }

        #endregion

        #region Action Methods

        /// <summary>
        /// Determine if the skill is ready to be used
        /// </summary>
        /// <returns>True if the skill is ready to be used, false otherwise</returns>
        public override bool IsReady()
        {
            // Check for player health, if player health is full, skill is not ready to use.
            return base.IsReady() && (parent.health.healthStat.CurrentValue < parent.health.healthStat.ModifiedValue);
        }

        /// <summary>
        /// Called when the player enters the state
        /// </summary>
        public override void OnEnter()
        {
            // Base enter.
            BaseOnEnter();

            // Creates an instance of the heal effect object.
            GameObject.Instantiate(HealthPowerup.EffectPrefab, parent.transform.position, Quaternion.identity);
            int healValue = healValues[currentLevel];
            // Per tick amount is the percentage of max health rounded up, e.g. 12% of 105 gives
            // 13.
            int healTickValue = Mathf.CeilToInt((healValue * 0.01f) * parent.health.healthStat.ModifiedValue);
            float duration = skillData.GetValue<float>("duration", currentLevel);
            // The tick rate is tick ÷ duration, the start delay is 20% of duration, and healValue
            // is passed as the final argument.
            parent.StartCoroutine(parent.health.RegenHealth(healTickValue, healTickValue / duration, duration * 0.2f, healValue));

            // Changes to the default state on completion.
            fsm.ChangeState(fsm.defaultStateName);
        }

        #endregion
    }
}
