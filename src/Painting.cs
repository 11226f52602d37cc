/*
 * A wooden destructible whose Dead state adds one to the painting stat and unlocks an achievement,
 * and whose loot drops at an offset.
 */
using UnityEngine;

public class Painting : WoodDestructible
{
    public Painting()
    {
    }

    public override void InitFSM()
    {
        base.InitFSM();
        fsm.ReplaceState(new PaintingDeadState("Dead", this.fsm, this));
    }

    public override void Start()
    {
        // Set before base.Start so the offset is in place when the base setup runs.
        lootDropOffset = new Vector3(1, -3, 0);
        base.Start();
    }

    public class PaintingDeadState : DestructibleDeadState
    {
        public PaintingDeadState(string newName, FSM newFSM, Destructible newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            // Stat and achievement are recorded before the base Dead behaviour runs.
            GameDataManager.gameData.gameStats.UpdateIntStatValue(GameData.Stat.Painting, 1);
            AchievementManager.UnlockAchievement(Achievement.DestroyPaintings);
            base.OnEnter();
        }
    }
}
