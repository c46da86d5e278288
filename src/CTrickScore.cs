/*
 * Tracks how worn one skater action is. Degrade raises HealthIndex by one up to 4. Heal lowers it
 * by one. Each call sets HealTime to the current time plus the delay given to the constructor.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class CTrickScore
{
    // STATE_PROGENY is the highest HealthIndex, the one Degrade stops at.
    public enum eHealthState
    {
        STATE_PROGENY = 4
    }

    public ObscuredFloat HealTime;
    private ObscuredFloat healDelay;
    public CSkaterActionManager.eSkaterAction SkaterActionEnum = CSkaterActionManager.eSkaterAction.ACTION_NONE;
    public ObscuredInt HealthIndex = 0;

    public CTrickScore(float _healDelay)
    {
        healDelay = _healDelay;
    }

    public void Reset()
    {
        HealthIndex = 0;
        HealTime = Time.time + healDelay;
    }

    public void Degrade()
    {
        HealthIndex = Math.Min(4, HealthIndex + 1);
        HealTime = Time.time + healDelay;
    }

    public bool Heal()
    {
        HealthIndex = Math.Max(0, HealthIndex - 1);
        // Reaching 0 returns true and leaves HealTime unchanged; any other level returns false and
        // restarts the timer.
        if (HealthIndex == 0)
            return true;
        
        HealTime = Time.time + healDelay;
        return false;
    }
}
