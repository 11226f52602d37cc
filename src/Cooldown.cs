/// <summary>
/// Tracks one ability cooldown through two ChaosStopwatch IDs, one for the recharge timer and one
/// for the delay between charges. A plain cooldown is ready once its recharge entry disappears; a
/// charge skill is ready while it holds charges and no delay runs. CooldownManager starts the
/// timers and adds the charges. Stat data, when present, supplies the duration in place of the
/// stored fallback.
/// </summary>
public class Cooldown
{
    public int remainingTimeStopwatchID = -1;

    public string ID;
    bool isCharging;

    public bool queueCDPing;

    public bool isChargeSkill;
    public NumVarStat maxChargeStat;
    public int chargeCount;
    public float chargeDelayTime;

    public int delayStopwatchID = -1;

    public StatData statData;
    public Player.SkillState skillState;

    float maxTime = 1;

    public Cooldown()
    {
        ID = string.Empty;

        remainingTimeStopwatchID = -1;
        delayStopwatchID = -1;
        chargeDelayTime = 0;

        MaxTime = 1;
    }
    public Cooldown(string givenID, float givenMaxTime, StatData givenData = null, Player.SkillState givenSkill = null)
    {
        ID = givenID;

        remainingTimeStopwatchID = -1;
        delayStopwatchID = -1;
        chargeDelayTime = 0;

        MaxTime = givenMaxTime;
        statData = givenData;
        skillState = givenSkill;
    }

    public float RemainingTime => ChaosStopwatch.GetRemainingTime(remainingTimeStopwatchID);
    public float TimePercentage => ChaosStopwatch.GetTimePercentage(remainingTimeStopwatchID);

    public bool Ready => (isChargeSkill) ? (!OnChargeDelay && chargeCount > 0) : (!IsCharging);
    public bool IsCharging
    {
        // Once the recharge entry is gone, the getter clears the flag itself, so the flag stays
        // false until it is set again.
        get { return (isCharging) ? (isCharging = !ChaosStopwatch.Check(remainingTimeStopwatchID)) : false; }
        set { isCharging = value; }
    }


    /// <summary>
    /// Rounds the stat up, so 2.3 gives 3 charges; maxChargeStat must be set before this is read.
    /// </summary>
    public int MaxChargeCount { get { return UnityEngine.Mathf.CeilToInt(maxChargeStat.ModifiedValue); } set { maxChargeStat = new NumVarStat(value); } }
    public int ChargesMissing => MaxChargeCount - chargeCount;

    public bool OnChargeDelay => (isChargeSkill && !ChaosStopwatch.Check(delayStopwatchID));
    public float RemainingDelayTime => ChaosStopwatch.GetRemainingTime(delayStopwatchID);
    /// <summary>
    /// Example: 1 charge, a recharge half done and 3 max give (0.5 + 1) / 3 = 0.5.
    /// </summary>
    public float TotalChargePercentage => (TimePercentage + chargeCount) / MaxChargeCount;

    public float MaxTime
    {
        get
        {
            // The per-level lookup applies when skillState is given. The setter writes only the
            // fallback, which is ignored while statData is set.
            return (statData != null) ? ((skillState == null) ? statData.GetValue<float>("cooldown") : statData.GetValue<float>("cooldown", skillState.currentLevel)) : maxTime;
        }
        set
        {
            if (statData == null)
            {
                maxTime = value;
            }
        }
    }

    public void Reset()
    {
        ChaosStopwatch.Stop(remainingTimeStopwatchID);
        remainingTimeStopwatchID = -1;
        ChaosStopwatch.Stop(delayStopwatchID);
        delayStopwatchID = -1;

        if (isChargeSkill)
        {
            chargeCount = MaxChargeCount;
        }
    }

    public void ReduceRemainingTime(float givenValue)
    {
        ChaosStopwatch.ReduceTimeRemaining(remainingTimeStopwatchID, givenValue);
    }

    public void ReduceTimePercentage(float givenPercent)
    {
        // Takes a fraction of the full duration, so 8 s at 0.25 removes 2 s.
        ChaosStopwatch.ReduceTimeRemaining(remainingTimeStopwatchID, (MaxTime * givenPercent));
    }
}
