/*
 * Holds cooldowns by string ID and drives their timers in ChaosStopwatch. A plain cooldown gets
 * one timer from StartCooldownTimer and is ready when that timer ends. A charge skill runs
 * StartChargeCounter as a per-frame coroutine, which starts an interval timer and counts each
 * charge that timer releases into the cooldown's chargeCount. Reductions move the end times of
 * running timers. Two delegate fields let listeners hear about started cooldowns and charges.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CooldownManager
{
    public Dictionary<string, Cooldown> cooldowns;

    public delegate void StartCDEventHandler(string cooldownID);
    public StartCDEventHandler startCDEventHandlers;

    public delegate void StartChargeEventHandler(string cooldownID);
    public StartChargeEventHandler startChargeEventHandlers;

    public CooldownManager()
    {
        cooldowns = new Dictionary<string, Cooldown>();
    }

    public void ResetCooldown(string cooldownID)
    {
        // A missing ID throws KeyNotFoundException from the indexer.
        cooldowns[cooldownID].Reset();
    }

    public void ResetCooldowns()
    {
        foreach (Cooldown cd in cooldowns.Values)
        {
            cd.Reset();
        }
    }

    public bool CheckCooldown(string cooldownID)
    {
        return (cooldowns.ContainsKey(cooldownID)) ? cooldowns[cooldownID].Ready : false;
    }

    public float GetRemainingTime(string cooldownID)
    {
        return (cooldowns.ContainsKey(cooldownID)) ? cooldowns[cooldownID].RemainingTime : 0;
    }

    public float GetMaxTime(string cooldownID)
    {
        return (cooldowns.ContainsKey(cooldownID)) ? cooldowns[cooldownID].MaxTime : 0;
    }

    public float GetTotalChargeSkillProgress(string cooldownID)
    {
        if (!cooldowns.ContainsKey(cooldownID) || !cooldowns[cooldownID].isChargeSkill)
        {
            return 0;
        }

        return (cooldowns[cooldownID].chargeCount == cooldowns[cooldownID].MaxChargeCount) ? 1 : cooldowns[cooldownID].TotalChargePercentage;
    }

    public IEnumerator StartChargeCounter(string cooldownID)
    {
        if (!cooldowns.ContainsKey(cooldownID))
        {
            yield break;
        }

        Cooldown cd = cooldowns[cooldownID];

        // A recharge already running continues from its remaining time; otherwise the first charge
        // takes a full MaxTime.
        float remainingTime = (cd.IsCharging) ? (ChaosStopwatch.GetRemainingTime(cd.remainingTimeStopwatchID)) : cd.MaxTime;
        ChaosStopwatch.Stop(cd.remainingTimeStopwatchID);


        // The first charge comes after remainingTime, then one per MaxTime until the missing
        // charges are earned. For example, with MaxTime 6, 1 of 3 charges and nothing running,
        // charges arrive at 6 s and 12 s.
        cd.remainingTimeStopwatchID = ChaosStopwatch.Begin(remainingTime, true, cd.MaxTime, cd.ChargesMissing);
        cd.IsCharging = true;

        // The delay starts only while at least one charge remains, keeping Ready false for
        // chargeDelayTime.
        if (cd.chargeCount > 0 && cd.chargeDelayTime > 0)
        {
            cd.delayStopwatchID = ChaosStopwatch.Begin(cd.chargeDelayTime);
        }

        int currentStopwatchID = cd.remainingTimeStopwatchID;
        // A later call replaces remainingTimeStopwatchID, which ends this loop so that only the
        // newest coroutine counts charges.
        while (currentStopwatchID == cd.remainingTimeStopwatchID)
        {
            switch(ChaosStopwatch.CheckInterval(cd.remainingTimeStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    if (cd.chargeCount == 0)
                    {
                        // Raised only when the count goes from zero to one.
                        cd.queueCDPing = true;
                    }
                    cd.chargeCount++;
                    break;
                case StopwatchState.Done:
                    yield break;
            }

            yield return null;
        }

        yield break;
    }

    public void LowerCoolDownTimer(string cooldownID, float reductionAmount, Player player = null, bool showCooldownPing = true, bool useNormalizedVal = false)
    {
        if (cooldowns.ContainsKey(cooldownID))
        {
            if (useNormalizedVal)
            {
                // Recovers the full duration from the progress. For example, 3 s left at 0.25 done
                // gives 3 / 0.75 = 4 s, so 0.5 removes 2 s.
                cooldowns[cooldownID].ReduceRemainingTime((cooldowns[cooldownID].RemainingTime / (1 - cooldowns[cooldownID].TimePercentage)) * reductionAmount);
            }
            else
            {
                cooldowns[cooldownID].ReduceRemainingTime(reductionAmount);
            }

            if (player != null && showCooldownPing)
            {
                player.hud.MiscPing("HourglassUI");
            }
        }
    }

    public void LowerAllCoolDownTimers(float reductionAmount, Player player = null, bool showCooldownPing = true, bool useNormalizedVal = false)
    {
        foreach (string cdKey in cooldowns.Keys)
        {
            // Passing null suppresses the per-cooldown pings, so at most one ping shows for the
            // whole batch.
            LowerCoolDownTimer(cdKey, reductionAmount, null, true, useNormalizedVal);
        }

        if (showCooldownPing && player != null)
        {
            player.hud.MiscPing("HourglassUI");
        }
    }

    public void StartCooldownTimer(string cooldownID, float cooldownOverride = -1)
    {
        if (!cooldowns.ContainsKey(cooldownID))
        {
            return;
        }

        // An override above 0 replaces MaxTime for this run only.
        cooldowns[cooldownID].remainingTimeStopwatchID = ChaosStopwatch.Begin((cooldownOverride > 0) ? cooldownOverride : cooldowns[cooldownID].MaxTime);
        cooldowns[cooldownID].IsCharging = true;

        AnnounceStartCDEvent(cooldownID);
    }

    public void Add(string givenID, float givenTime, StatData givenData = null, Player.SkillState givenSS = null)
    {
        // Replaces any cooldown already stored under the ID.
        cooldowns[givenID] = new Cooldown(givenID, givenTime, givenData, givenSS);
    }

    public void AnnounceStartCDEvent(string cooldownID)
    {
        // Invoking a null delegate throws, so nothing runs when no handler is attached.
        if (startCDEventHandlers != null)
        {
            startCDEventHandlers(cooldownID);
        }
    }

    public void AnnounceStartChargeEvent(string cooldownID)
    {
        if (startChargeEventHandlers != null)
        {
            startChargeEventHandlers(cooldownID);
        }
    }
}
