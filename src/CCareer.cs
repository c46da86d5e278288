/*
 * Serializable data classes describe a career: each city holds its spots, and each spot holds
 * costs, progress flags, scores, unlocks and camera lists. Numbers and flags use the anti-cheat
 * library's ObscuredInt and ObscuredBool, which keep values masked in memory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class CCity
{
	public string DisplayName;
	
	public ObscuredInt Index;
	public ObscuredBool Unlocked;
	
	public List<CSpot> Spots = new List<CSpot>();
}

[System.Serializable]
public class CSpot
{
	// Values of GoalTier: 0 to 2 goals done give TIER_01, 3 to 5 TIER_02, 6 or more TIER_03.
	public enum eGoalTier
	{
		TIER_01,
		TIER_02,
		TIER_03
	}

	public string DisplayName;
	
	public ObscuredInt Index;
	public ObscuredBool Unlocked;
	public ObscuredBool Purchased;
	public ObscuredBool Beaten;
	
	public CCareerManager.eLevelType LevelType;
	public string LevelName;
	
	public ObscuredBool RewardPurchased;
	public ObscuredInt UnlockCost;
	public ObscuredInt PurchaseCost;
	public ObscuredInt GoalSkipCost;
	
	public ObscuredInt HighScore;
	public ObscuredInt HighCombo;
	public ObscuredInt GoalTier;
	
	public List<CUnlock> Unlocks = new List<CUnlock>();
	
	/// <summary>
	/// Unity's serializer skips nested lists, so this field is not saved with the object's
	/// serialized data.
	/// </summary>
	public List<List<CCareerCamera>> TierCameras = new List<List<CCareerCamera>>();
	
	public CSaveSpot SaveSpot;
}

[System.Serializable]
public class CCareerCamera
{
    /// <summary>
    /// Falls back to smoothstep when no function is assigned.
    /// </summary>
    public CCameraManager.efunction Function = CCameraManager.efunction.F_SMOOTHSTEP;
    public float TransitionTime;
	public float DelayTime;
	
	public string Text;

    public UnityEngine.Vector3 Position;
    public UnityEngine.Quaternion Rotation;
}
