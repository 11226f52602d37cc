/*
 * Shark-mask headgear that multiplies odProg by -0.2 on stat data in its skill category. When an
 * ultimate signature skill is used, it overrides that skill's crit chance to 1. The override lasts
 * while the 5-second stopwatch runs or the player stays in that skill's state, whichever ends
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IncreaseWaveSize : HeadgearItem
{
    public static string staticID = "IncreaseWaveSize";
    static GameObject _prefab;
    NumVarStatMod critMod;
    NumVarStatMod odpMod;
    ChaosQuickStopwatch activeStopwatch = new ChaosQuickStopwatch(5f);

    public IncreaseWaveSize()
    {
        ID = staticID;
        category = Category.Offense;
        headgearPrefab = Prefab;
        critMod = new NumVarStatMod(ID, 1f, VarStatModType.Override);
        odpMod = new NumVarStatMod(ID, -0.2f, VarStatModType.Multiplicative);
    }

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Headgear/SharkMask.prefab");
            }
            return _prefab;
        }
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(odpMod, "-");
        }
    }

    public override void Activate()
    {
        base.Activate();
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        SetEventHandlers(false);
    }

    void SetEventHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        // The odProg change is applied or removed together with the handler, so it holds for as
        // long as the item is active.
        StatManager.ModifyAllStatData(odpMod, parentSkillCategory, StatData.odProgStr,
            IgnoreStatusConditional, givenStatus);
        parentPlayer.skillEnterEventHandlers -= OnSkillUse;
        if (givenStatus)
        {
            parentPlayer.skillEnterEventHandlers += OnSkillUse;
        }
    }

    void OnSkillUse(Player.SkillState givenSkill)
    {
        if (parentPlayer == null || givenSkill == null)
        {
            return;
        }
        // While a window is running, a non-ultimate signature skill stops the stopwatch and an
        // ultimate sets it running again. A new window starts only from an ultimate when none is
        // running.
        if (givenSkill.isSignature)
        {
            if (activeStopwatch.IsRunning)
            {
                activeStopwatch.IsRunning = givenSkill.isUltimate;
            }
            else if (givenSkill.isUltimate)
            {
                parentPlayer.StartCoroutine(IncreaseCrit(givenSkill));
            }
        }
    }

    IEnumerator IncreaseCrit(Player.SkillState givenSkill)
    {
        string givenID = string.Empty;
        bool isInState = true;
        if (givenSkill != null && givenSkill.skillData != null)
        {
            givenID = givenSkill.skillID;
            givenSkill.skillData.AddMod(StatData.critChStr, critMod);
        }
        activeStopwatch.IsRunning = true;
        // The loop continues while the stopwatch runs or the FSM state name still equals the skill
        // ID. isInState is rechecked only until it first becomes false.
        while (activeStopwatch.IsRunning || isInState)
        {
            if (isInState)
            {
                isInState = parentPlayer != null && parentPlayer.fsm.currentStateName == givenID;
            }
            yield return null;
        }
        if (givenSkill != null && givenSkill.skillData != null)
        {
            // The crit override is removed using the item ID it was added with.
            givenSkill.skillData.RemoveMod(StatData.critChStr, ID);
        }
    }
}
