using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

//-------------------------------------------------------------------------------
// Goal Types
//-------------------------------------------------------------------------------
public class CGoalType
{
    public CGoalManager.eGoalType GoalType; // Goal Type
    public string TrickName; // Trick Name
    public CGoalManager.eTrickType TrickType; // Trick Type

    /// <summary>
    /// Each range is Min in x and Max in y, the bounds for the matching value on a CGoal.
    /// </summary>
    public Vector2 TimesRange; // How many times user should do a trick - Min , Max
    public Vector2 AmountRange; // The amount of points to get - Min , Max
    public Vector2 HeightRange; // Jump Height to reach - Min , Max
    public Vector2 DistanceRange; // Distance to reach - Min , Max
    public Vector2 TimeRange; // Time to reach a distance

    public bool InOneRun; // The goal should be done in a single run
    public bool InOneCombo; // The goal should be done in a single combo
    public bool InOneJump; // The goal should be done in a single Jump
    public bool InOneBalance; // The goal should be done in a single balance
    public bool InOneGrab; // The goal should be done in a single grab
}

//-------------------------------------------------------------------------------
// Goal Type Pool
//-------------------------------------------------------------------------------
public class CGoalTypePool
{
    /// <summary>
    /// Vector2 holds Min in x and Max in y, with levels stored as floats.
    /// </summary>
    public Vector2 LevelRange; // Range of levels this pool is valid for
    public List<CGoalType> GoalTypes; // Goal types
}

//-------------------------------------------------------------------------------
// Goal
//-------------------------------------------------------------------------------
public class CGoal
{
    public CGoalManager.eGoalType GoalType; // Goal Type
    public string TrickName; // Trick Name
    public CGoalManager.eTrickType TrickType; // Trick Type
    public string Description; // Description

    /// <summary>
    /// Counters and targets are ObscuredInt so their values are not kept in memory in plain form.
    /// </summary>
    public ObscuredInt Times; // How many times user should do a trick
    public ObscuredInt CurrentTimes = 0; // How many times user done the trick
    public ObscuredInt Amount; // The amount of points to get
    public ObscuredInt Height; // Jump Height to reach
    public ObscuredInt Distance; // Distance to reach
    public ObscuredInt Time; // Time to reach a distance

    public int Index; // Index of the goal in the list

    public ObscuredBool InOneRun; // The goal should be done in a single run
    public ObscuredBool InOneCombo; // The goal should be done in a single combo
    public ObscuredBool InOneJump; // The goal should be done in a single Jump
    public ObscuredBool InOneBalance; // The goal should be done in a single Balance
    public ObscuredBool InOneGrab; // The goal should be done in a single Grab
    public ObscuredBool AndFinish; // The goal should also be finished - Used by Jump

    public ObscuredBool Completed; // True if the goal is completed
    public ObscuredBool Purchased; // True if the goal purchased

    public ObscuredFloat BalancePrevious = 0f; // The previous distance for balance goals
    public ObscuredFloat BalanceDistance = 0f; // The distance for balance goals
    /// <summary>
    /// Whole-number copy of BalanceDistance, kept beside the float.
    /// </summary>
    public ObscuredInt IntBalanceDistance = 0; // The int distance for balance goals
    public ObscuredFloat GrabTime = 0f; // The amount of time the user grabs
}

//-------------------------------------------------------------------------------
// City Goals
//-------------------------------------------------------------------------------
public class CCityGoals
{
    public List<CSpotGoals> SpotGoals; // List of goals per spot

    public CCityGoals()
    {
        SpotGoals = new List<CSpotGoals>();
    }
}

//-------------------------------------------------------------------------------
// Spot Goals
//-------------------------------------------------------------------------------
public class CSpotGoals
{
    /// <summary>
    /// Kept as a separate list from Goals, so its count is not tied to the number of goals.
    /// </summary>
    public List<ObscuredFloat> TimeLimit; // List of time limit per spot
    public List<CGoal> Goals; // Goals
    /// <summary>
    /// The tiers hold the same CGoal objects as Goals, not copies, so progress set through one
    /// shows through the other.
    /// </summary>
    public List<List<CGoal>> GoalTiers; // Goals tiered per level

    public CSpotGoals()
    {
        Goals = new List<CGoal>();
        TimeLimit = new List<ObscuredFloat>();
        GoalTiers = new List<List<CGoal>>();

        // Three empty tiers are created up front so SetTiers can index GoalTiers[0..2] directly.
        GoalTiers.Add(new List<CGoal>());
        GoalTiers.Add(new List<CGoal>());
        GoalTiers.Add(new List<CGoal>());
    }

    // Set Tiers
    public void SetTiers()
    {
        // Needs at least nine goals in Goals, or the indexer throws ArgumentOutOfRangeException;
        // Goals[0..2] go to tier 0, [3..5] to tier 1, [6..8] to tier 2. Anything past index 8 is
        // left out of every tier.
        GoalTiers[0].Add(Goals[0]);
        GoalTiers[0].Add(Goals[1]);
        GoalTiers[0].Add(Goals[2]);

        GoalTiers[1].Add(Goals[3]);
        GoalTiers[1].Add(Goals[4]);
        GoalTiers[1].Add(Goals[5]);

        GoalTiers[2].Add(Goals[6]);
        GoalTiers[2].Add(Goals[7]);
        GoalTiers[2].Add(Goals[8]);
    }
}
