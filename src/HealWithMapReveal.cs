/*
 * Defense item that heals its holder after each level change in proportion to the minimap revealed
 * on the level just left. OnLevelLoad records the revealed value only when the previous level was
 * a tier scene, otherwise zero. OnLoadComplete then heals ceil(value × 0.1 × modified health), so
 * 0.5 with 100 health heals 5.
 */
using UnityEngine;

public class HealWithMapReveal : Item
{
    public static string staticID = "HealWithMapReveal";
    private float mapRevealAmount;
    private float healthPerMapReveal = .1f;
    public HealWithMapReveal()
    {
        ID = staticID;
        category = Category.Defense;
    }
    public override void Activate()
    {
        SetEventHandlers(true);
    }
    public override void Deactivate()
    {
        SetEventHandlers(false);
    }
    private void SetEventHandlers(bool givenStatus)
    {
        GameController.levelLoadEventHandlers -= OnLevelLoad;
        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
        if (givenStatus)
        {
            GameController.levelLoadEventHandlers += OnLevelLoad;
            GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
        }
    }
    private void OnLevelLoad(string loadedLevel, string prevLevelName)
    {
        mapRevealAmount = NextLevelLoader.InTierScene(prevLevelName) ? Minimap.RevealedVal : 0;
    }
    private void OnLoadComplete()
    {
        if (parentEntity != null && mapRevealAmount > 0)
        {
            parentEntity.health.RestoreHealth(Mathf.CeilToInt(mapRevealAmount * healthPerMapReveal * parentEntity.health.healthStat.ModifiedValue), true, true);
        }
    }
}
