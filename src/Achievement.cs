/*
 * Lists the achievement identifiers, from boss defeats and unlock milestones to run feats such as
 * speed runs and perfect boss fights.
 */
using UnityEngine;

public enum Achievement { CompleteTutorial, DefeatIceBoss, DefeatEarthBoss, DefeatFireBoss, DefeatFinalBoss, DefeatPinata, 
    UnlockHalfArcana, UnlockHalfRelics, UnlockAllArcana, UnlockAllRelics, UnlockAllOutfits, StartCoopRun, HitSpellCombo, DestroyPaintings,
    PerfectBoss, SpeedRun, MaxGems, HoldFourCursed, UnlockThreeChaos}
