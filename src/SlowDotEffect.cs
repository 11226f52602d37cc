using UnityEngine;

/// <summary>
/// Slow status on an entity whose visuals and speed mods only apply while it is in a run-like
/// state; its lifetime is the damage interval, not a hit count.
/// </summary>
public class SlowDotEffect : DoTEffect
{
    public static string slowStatusStr = "SlowStatus";

    static GameObject prefab;

    [HideInInspector]
    public BaseEffect effectObject;
    bool effectIsActive;
    bool effectAllowed;
    bool slowApplied;

    [HideInInspector]
    public NumVarStatMod slowMod;

    string parentStateName;

    public string modIDString = "SlowDot";
    public float slowValue = 0.5f;

    public SlowDotEffect(string newCat, int newLvl, Entity newEnt, Entity atkEnt) : base(newCat, slowStatusStr, newLvl, newEnt, atkEnt, true)
    {
        useInterval = false;
        SetSlowValues(newLvl);
        // This stopwatch ends the effect: once damageInterval elapses Update cleans up and returns
        // true, so a higher level lasts longer.
        damageStopwatchID = ChaosStopwatch.Begin(damageInterval, false);
        dotElement = ElementType.Air;
    }

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/SlowEffect.prefab");
            }

            return prefab;
        }
    }

    public override bool Update()
    {
        // if the parent entity has died or run out of health then remove this effect
        if (parentEntity == null
            || parentEntity.health == null
            || parentEntity.health.healthStat.CurrentValue <= 0
            || ChaosStopwatch.Check(damageStopwatchID))
        {
            // Both the anim-speed mod and the movement mods are removed here; CleanUp alone only
            // undoes the animation speed.
            CleanUp();
            ToggleMovementMods(false);
            if (effectObject != null)
            {
                effectObject.Disable();
            }
            return true;
        }

        // grab the enetities current state and checked we cannot activate the effect in this state.
        parentStateName = parentEntity.currentStateName;
        // Only states whose names contain Run, Chase, GoBack or Surround show the slow; any other
        // state hides it until one of these returns.
        effectAllowed = parentStateName.Contains("Run") || parentStateName.Contains("Chase") || parentStateName.Contains("GoBack") || parentStateName.Contains("Surround");

        // if the effect is active, but we are in a non Run state, the cleanup the effect
        if (effectIsActive && !effectAllowed)
        {
            CleanUp();
        }
        // if the effect isnt active, but we are in a run state, then setup the effect
        if (!effectIsActive && effectAllowed)
        {
            Init();
        }

        // return false as we want the effect to continue
        return false;
    }

    public override void Refresh(int hits = 0, float time = 0)
    {
        base.Refresh(hits, time);
        PlayAudio();
        // Movement mods are applied again on every refresh regardless of slowApplied, so Modify is
        // expected to handle an already-applied mod.
        ToggleMovementMods(true);
    }

    public override void Init()
    {
        // if the effect doesnt have a parent entity then do nothing
        if (parentEntity == null)
        {
            return;
        }

        // if the effectObject is null, then call the CreateEffectObject function
        if (effectObject == null)
        {
            CreateEffectObject();
        }

        // if the slow modifier hasnt yet been applied, then do so.
        if (!slowApplied)
        {
            // The flag keeps movement mods from being applied again each time the entity re-enters
            // a run state after CleanUp.
            slowApplied = true;
            ToggleMovementMods(true);
        }

        // set the effectActive flag to true, then apply the modifier
        effectIsActive = true;

        if (parentEntity.animSpeedHandler != null)
        {
            parentEntity.animSpeedHandler.Modify(slowMod, true);
        }
    } // END Init()

    public override void InitDotVars()
    {
        SetSlowValues(skillLevel);
    } // END InitDotVars()

    public override void CleanUp()
    {
        // set the effectActive flag to false, then remove the speed modification
        effectIsActive = false;

        if (parentEntity != null && parentEntity.animSpeedHandler != null)
        {
            parentEntity.animSpeedHandler.Modify(slowMod, false);
        }
    }

    // setup values based on skill level
    public virtual void SetSlowValues(int givenLevel)
    {
        // Levels below 1 are clamped to 1, and every level above 4 falls to the default values.
        skillLevel = Mathf.Max(1, givenLevel);

        switch (skillLevel)
        {
            case 1:
                damageInterval = 1.75f;
                slowValue = 0.375f;
                break;
            case 2:
                damageInterval = 2f;
                slowValue = 0.5f;
                break;
            case 3:
                damageInterval = 2.25f;
                slowValue = 0.625f;
                break;
            case 4:
                damageInterval = 2.5f;
                slowValue = 0.6875f;
                break;
            default:
                damageInterval = 2.75f;
                slowValue = 0.75f;
                break;
        }

        // The value is negated, so level 2 gives a multiplier change of -0.5 on move, dash and
        // animation speed.
        slowMod = new NumVarStatMod(modIDString, -slowValue, StatModPriority.SWAP, VarStatModType.Multiplicative, false);
    } // END SetSlowValues()

    public virtual void ToggleMovementMods(bool status)
    {
        // if we dont have a parent entity, or the entity doesnt have a movement script then do nothing
        if (parentEntity == null || parentEntity.movement == null)
        {
            return;
        }

        // apply slow to move and dash speed
        parentEntity.movement.moveSpeedStat.Modify(slowMod, status);
        parentEntity.movement.dashSpeedStat.Modify(slowMod, status);
    } // END ToggleMovementMods()

    public virtual void CreateEffectObject()
    {
        effectObject = Globals.ChaosInst<BaseEffect>(Prefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
        effectObject.entity = parentEntity;

        // Audio
        PlayAudio();
    }

    public virtual void PlayAudio()
    {
        SoundManager.PlayAudioWithDistance("SlowEffect", parentEntity.transform.position);
    }
}
