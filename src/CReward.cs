/*
 * Data holders for rewards: CRewardType pairs a reward kind with a chance and a value range, and
 * CReward holds one reward's value and acquired flag.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CRewardType {
    public CRewardManager.eRewardType Type;
    public ObscuredFloat Chance;
    public float SortChance;
    public ObscuredVector2 ValueRange;
}

public class CReward {
    public CRewardManager.eRewardType Type;
    public ObscuredInt Value;
    public ObscuredBool Acquired = false;
    public string SpecialText;
    public string SpecialTitle;
    public string SpecialLevel;
}
