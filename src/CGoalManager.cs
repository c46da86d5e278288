/*
 * Tracks skating goals for career and endless modes. It keeps the stored goal lists and copies the
 * current set into activeGoals when a run begins. Gameplay event callbacks advance those copies,
 * and the copies are written back when the run ends. Initialize loads endless goal templates from
 * XML, grouped into pools by progression range, and PostInitialize draws the first endless goals
 * from them. Every event handler walks activeGoals by index, and the same index picks the HUD goal
 * item, so the copy must keep the stored order. Progress passes through onGotObjective into
 * onCompletedGoal, and purchases and dev helpers force completion through that same path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Analytics;

public class CGoalManager : MonoBehaviour
{
	/// <summary>
	/// Goal kinds. MakeCareerGoal and loadEndlessGoalType map the lowercase XML type strings onto
	/// these, and an unknown string becomes GOAL_NONE.
	/// </summary>
	public enum eGoalType
	{
		GOAL_NONE = 0,
		GOAL_TRICK = 1,
		GOAL_GAP = 2,
		GOAL_BAIL = 3,
		GOAL_USEDRINK = 4,
		GOAL_FINDCOINS = 5,
		GOAL_BUYGOAL = 6,
		GOAL_USEPERK = 7,
		GOAL_DODAILYCHALLENGE = 8,
		GOAL_FINISH = 9,
		GOAL_SCORE = 10,
		GOAL_COMBO = 11,
		GOAL_JUMP = 12,
		GOAL_FINDCAREERPICKUP = 13
	}

	/// <summary>
	/// Trick categories used when a goal's trick name is "any". OnTrick, evaluateTrick and
	/// isMatchingBalanceGoal then test the current action against the category instead of a name.
	/// </summary>
	public enum eTrickType
	{
		TRICK_NONE = 0,
		TRICK_FLIPTRICK = 1,
		TRICK_GRIND = 2,
		TRICK_SLIDE = 3,
		TRICK_GRINDORSLIDE = 4,
		TRICK_MANUAL = 5,
		TRICK_GRAB = 6,
		TRICK_SPIN = 7,
		TRICK_FLIP = 8,
		TRICK_ROLL = 9,
		TRICK_SPECIAL = 10,
		TRICK_SPECIALFLIP = 11,
		TRICK_SPECIALGRINDORSLIDE = 12,
		TRICK_SPECIALMANUAL = 13,
		TRICK_SPECIALGRAB = 14
	}

	/// <summary>
	/// Template pools in XML order. getEndlessGoalTypesForPlayerLevel uses the first pool whose
	/// LevelRange holds the current endless progression.
	/// </summary>
	[HideInInspector]
	public List<CGoalTypePool> EndlessGoalTypePools;

	/// <summary>
	/// Endless goal set that persists between runs. OnBeginRun replaces due entries in place and
	/// then copies this list into activeGoals.
	/// </summary>
	[HideInInspector]
	public List<CGoal> EndlessGoals;

	/// <summary>
	/// Career goals indexed by city, then spot, then goal tier. OnBeginRun and saveUpdatedGoals
	/// both pick one tier list with the CareerManager's current indices.
	/// </summary>
	[HideInInspector]
	public List<CCityGoals> CareerGoals;

	[HideInInspector]
	public ObscuredInt EndlessGoalCost;

	[HideInInspector]
	public ObscuredInt TimeLimit;

	/// <summary>
	/// Set by Initialize. Every method reaches the other managers through it, so nothing here may
	/// run before Initialize.
	/// </summary>
	private CGame game;

	/// <summary>
	/// Working copies for the current run, kept in the same order as the stored list. Index i is
	/// also the HUD GoalItems slot and the stored index that saveUpdatedGoals writes back to.
	/// </summary>
	[HideInInspector]
	public List<CGoal> activeGoals;

	/// <summary>
	/// The gap trigger where the current gap attempt started, or null. OnEnterGap sets it; leaving
	/// the required state (OnEnterAir, OnEndJump) or a fresh run start clears it.
	/// </summary>
	private CTriggerGap gap;

	/// <summary>
	/// Incremented in onGotGap and reset at every run start, whether continued or not.
	/// </summary>
	private ObscuredInt gapsClearedThisRun;

	/// <summary>
	/// Reset at every run start, so after a continue it counts only goals finished since that
	/// continue. saveUpdatedGoals adds it to the career check totals.
	/// </summary>
	private ObscuredInt goalsCompletedThisRun;

	/// <summary>
	/// Filled by saveUpdatedGoals with the Index of each career goal that went from incomplete to
	/// complete during the run.
	/// </summary>
	public List<int> GoalIndexesCompletedThisRun;

	/// <summary>
	/// Survives continues, because OnBeginRun resets it only on a fresh start. OnEndRun sends it to
	/// the goals leaderboard.
	/// </summary>
	private ObscuredInt goalsCompletedThisEntireRun;

	[HideInInspector]
	public ObscuredInt MaxGoals = 3;

	/// <summary>
	/// Index of the pool last chosen by getEndlessGoalTypesForPlayerLevel. TryBuyGoal reports it
	/// one-based in analytics.
	/// </summary>
	private ObscuredInt endlessGoalTier;

	/// <summary>
	/// Candidate templates for the next endless draw, refilled by
	/// getEndlessGoalTypesForPlayerLevel. Draws remove entries, so one fill never yields the same
	/// template twice.
	/// </summary>
	private List<CGoalType> newGoalTypes;

	[HideInInspector]
	public bool Initialized;

	public ObscuredInt GoalsCompletedThisRun
	{
		get
		{
			return goalsCompletedThisRun;
		}
	}

	public ObscuredInt EndlessGoalTier
	{
		get
		{
			return endlessGoalTier;
		}
	}

	/// <summary>
	/// Creates the lists before loadEndlessGoalTypes fills EndlessGoalTypePools. It must run before
	/// PostInitialize and before any event handler, since all of them read game and these lists.
	/// </summary>
	public void Initialize(CGame _game)
	{
		game = _game;
		activeGoals = new List<CGoal>();
		EndlessGoals = new List<CGoal>();
		EndlessGoalTypePools = new List<CGoalTypePool>();
		loadEndlessGoalTypes();
		CareerGoals = new List<CCityGoals>();
		GoalIndexesCompletedThisRun = new List<int>();
		newGoalTypes = new List<CGoalType>();
		Initialized = true;
	}

	/// <summary>
	/// Reads the endless progression and save flags through getEndlessGoalTypesForPlayerLevel, so
	/// those managers must be ready when this is called.
	/// </summary>
	public void PostInitialize()
	{
		SetEndlessGoals(0);
	}

	public void OnTransition()
	{
	}

	/// <summary>
	/// Writes run progress back first so the stored goals are current, then reports the count that
	/// survived continues to the goals leaderboard.
	/// </summary>
	public void OnEndRun()
	{
		saveUpdatedGoals();
		game.RewardManager.ReportSocialLeaderboard(CRewardManager.eSocialLeaderboard.GOALS, goalsCompletedThisEntireRun);
	}

	/// <summary>
	/// Adds up the sizes of every spot's Goals list across all cities. An empty CareerGoals gives
	/// 0.
	/// </summary>
	public int GetNumCareerGoals()
	{
		int count = 0;
		for (int i = 0; i < CareerGoals.Count; i++)
		{
			for (int j = 0; j < CareerGoals[i].SpotGoals.Count; j++)
			{
				for (int k = 0; k < CareerGoals[i].SpotGoals[j].Goals.Count; k++)
				{
					count++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Replaces activeGoals with field-by-field copies. Progress made during the run then changes
	/// only the copies until saveUpdatedGoals writes them back.
	/// </summary>
	private void copyActiveGoals(List<CGoal> sourceGoals)
	{
		activeGoals.Clear();
		for (int i = 0; i < sourceGoals.Count; i++)
		{
			CGoal copy = new CGoal();
			CGoal source = sourceGoals[i];
			copy.Completed = source.Completed;
			copy.Purchased = source.Purchased;
			copy.GoalType = source.GoalType;
			copy.TrickName = source.TrickName;
			copy.TrickType = source.TrickType;
			copy.Description = source.Description;
			copy.Times = source.Times;
			copy.Amount = source.Amount;
			copy.Height = source.Height;
			copy.Distance = source.Distance;
			copy.Time = source.Time;
			copy.Index = source.Index;
			copy.InOneRun = source.InOneRun;
			copy.InOneCombo = source.InOneCombo;
			copy.InOneJump = source.InOneJump;
			copy.InOneBalance = source.InOneBalance;
			copy.InOneGrab = source.InOneGrab;
			copy.AndFinish = source.AndFinish;
			copy.CurrentTimes = source.CurrentTimes;
			copy.BalancePrevious = source.BalancePrevious;
			copy.BalanceDistance = source.BalanceDistance;
			copy.IntBalanceDistance = source.IntBalanceDistance;
			copy.GrabTime = source.GrabTime;
			activeGoals.Add(copy);
		}
	}

	/// <summary>
	/// Writes each active goal back onto the stored goal at the same index. The stored list is
	/// chosen exactly as OnBeginRun chose it, so the current city, spot and tier must not change
	/// between the two calls.
	/// </summary>
	private void saveUpdatedGoals()
	{
		List<CGoal> storedGoals;
		if (game.GameMode == CGame.eGameMode.MODE_CAREER)
		{
			int goalTier = (int)game.CareerManager.CurrentSpot.GoalTier;
			storedGoals = CareerGoals[game.CareerManager.CurrentCityIndex].SpotGoals[game.CareerManager.CurrentSpotIndex].GoalTiers[goalTier];
		}
		else
		{
			storedGoals = EndlessGoals;
		}
		// Cleared on every call so it lists only this run's newly completed career goals.
		GoalIndexesCompletedThisRun.Clear();
		for (int i = 0; i < storedGoals.Count; i++)
		{
			CGoal storedGoal = storedGoals[i];
			CGoal activeGoal = activeGoals[i];
			storedGoal.GoalType = activeGoal.GoalType;
			storedGoal.TrickName = activeGoal.TrickName;
			storedGoal.TrickType = activeGoal.TrickType;
			storedGoal.Description = activeGoal.Description;
			storedGoal.Times = activeGoal.Times;
			storedGoal.Amount = activeGoal.Amount;
			storedGoal.Height = activeGoal.Height;
			storedGoal.Distance = activeGoal.Distance;
			storedGoal.Time = activeGoal.Time;
			storedGoal.Index = activeGoal.Index;
			storedGoal.InOneRun = activeGoal.InOneRun;
			storedGoal.InOneCombo = activeGoal.InOneCombo;
			storedGoal.InOneJump = activeGoal.InOneJump;
			storedGoal.InOneBalance = activeGoal.InOneBalance;
			storedGoal.InOneGrab = activeGoal.InOneGrab;
			storedGoal.AndFinish = activeGoal.AndFinish;
			// Reads the stored completion before overwriting it, so a goal already completed in an
			// earlier run is not counted again.
			bool completed = storedGoal.Completed;
			storedGoal.Completed = activeGoal.Completed;
			storedGoal.Purchased = activeGoal.Purchased;
			// The save flags for drink, buy-goal and perk goals make
			// getEndlessGoalTypesForPlayerLevel drop those templates from later endless pools.
			if (!completed && (bool)storedGoal.Completed)
			{
				if (game.GameMode == CGame.eGameMode.MODE_CAREER)
				{
					GoalIndexesCompletedThisRun.Add(storedGoal.Index);
				}
				if (storedGoal.GoalType == eGoalType.GOAL_USEDRINK)
				{
					game.SaveManager.Save.CompletedUseDrink = true;
				}
				else if (storedGoal.GoalType == eGoalType.GOAL_BUYGOAL)
				{
					game.SaveManager.Save.CompletedBuyGoal = true;
				}
				else if (storedGoal.GoalType == eGoalType.GOAL_USEPERK)
				{
					game.SaveManager.Save.CompletedUsePerk = true;
				}
			}
			storedGoal.CurrentTimes = activeGoal.CurrentTimes;
			storedGoal.BalancePrevious = activeGoal.BalancePrevious;
			storedGoal.BalanceDistance = activeGoal.BalanceDistance;
			storedGoal.IntBalanceDistance = activeGoal.IntBalanceDistance;
			storedGoal.GrabTime = activeGoal.GrabTime;
		}
		// Career checks grow by the number of goals finished since the last run start, and an
		// unlock entry shows the gain. With 2 goals the text is "+2!".
		if (game.GameMode == CGame.eGameMode.MODE_CAREER && goalsCompletedThisRun > 0)
		{
			game.SaveManager.Save.CareerChecks = goalsCompletedThisRun + game.SaveManager.Save.CareerChecks;
			game.SaveManager.Save.TotalCareerChecks = goalsCompletedThisRun + game.SaveManager.Save.TotalCareerChecks;
			CUnlock cUnlock = new CUnlock();
			cUnlock.UnlockType = CUnlock.eUnlockType.UNLOCK_BEATCAREERGOALS;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("+");
			stringBuilder.Append(goalsCompletedThisRun);
			stringBuilder.Append("!");
			cUnlock.Text = stringBuilder.ToString();
			game.CareerManager.AddUnlockUnlockedThisRun(cUnlock);
		}
	}

	/// <summary>
	/// Prepares the goal list for a run and copies it into activeGoals. A continue (rewards, ad or
	/// drink) keeps the whole-run counter, the held gap, and the progress of one-run goals.
	/// </summary>
	public void OnBeginRun()
	{
		bool continuing = game.ContinueContext == CGame.eContinueContext.GETREWARDS || game.ContinueContext == CGame.eContinueContext.AD || game.ContinueContext == CGame.eContinueContext.DRINK;
		gapsClearedThisRun = 0;
		goalsCompletedThisRun = 0;
		if (!continuing)
		{
			goalsCompletedThisEntireRun = 0;
		}
		List<CGoal> goals;
		if (game.GameMode == CGame.eGameMode.MODE_CAREER)
		{
			int goalTier = (int)game.CareerManager.CurrentSpot.GoalTier;
			goals = CareerGoals[game.CareerManager.CurrentCityIndex].SpotGoals[game.CareerManager.CurrentSpotIndex].GoalTiers[goalTier];
			// Continuing by ad or drink keeps the remaining time. A fresh start or the rewards
			// context sets it to the spot's limit for the tier, or to 1000 when testing.
			if (game.ContinueContext != CGame.eContinueContext.AD && game.ContinueContext != CGame.eContinueContext.DRINK)
			{
				if (game.CareerManager.IsTesting())
				{
					game.SetTimeRemaining(1000f);
				}
				else
				{
					game.SetTimeRemaining(CareerGoals[game.CareerManager.CurrentCityIndex].SpotGoals[game.CareerManager.CurrentSpotIndex].TimeLimit[goalTier]);
				}
			}
		}
		else
		{
			goals = EndlessGoals;
		}
		// In endless, the pool is rebuilt only when some goal is due for replacement: a completed
		// goal, or a score goal while at the entry menu.
		if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)
		{
			bool replaceGoals = false;
			for (int i = 0; i < goals.Count; i++)
			{
				if ((bool)goals[i].Completed || (goals[i].GoalType == eGoalType.GOAL_SCORE && game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY))
				{
					replaceGoals = true;
					break;
				}
			}
			if (replaceGoals)
			{
				// Templates that match goals staying in the list are removed from the fresh pool,
				// so a replacement cannot duplicate them.
				getEndlessGoalTypesForPlayerLevel();
				for (int j = 0; j < goals.Count; j++)
				{
					CGoal keptGoal = goals[j];
					if ((bool)keptGoal.Completed)
					{
						continue;
					}
					// A kept trick goal removes candidates of its trick type when their distance
					// presence or their time presence agrees with it. For example, a kept Manual
					// goal with Distance 0 removes a Manual candidate whose DistanceRange.x is -1.
					if (keptGoal.GoalType == eGoalType.GOAL_TRICK)
					{
						// Iterates backwards so that Remove does not shift entries not yet
						// visited.
						for (int typeIndex = newGoalTypes.Count - 1; typeIndex >= 0; typeIndex--)
						{
							CGoalType candidate = newGoalTypes[typeIndex];
							if (candidate.GoalType == eGoalType.GOAL_TRICK && candidate.TrickType == keptGoal.TrickType && ((candidate.DistanceRange.x <= 0f && (int)keptGoal.Distance == 0) || (candidate.DistanceRange.x > 0f && (int)keptGoal.Distance > 0) || (candidate.TimeRange.x <= 0f && (int)keptGoal.Time == 0) || (candidate.TimeRange.x > 0f && (int)keptGoal.Time > 0)))
							{
								newGoalTypes.Remove(candidate);
							}
						}
						continue;
					}
					for (int typeIndex = newGoalTypes.Count - 1; typeIndex >= 0; typeIndex--)
					{
						// A kept score goal at the entry menu is itself about to be replaced, so
						// it does not remove score candidates.
						if (newGoalTypes[typeIndex].GoalType == eGoalType.GOAL_SCORE && keptGoal.GoalType == eGoalType.GOAL_SCORE && game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY)
						{
							continue;
						}
						if (newGoalTypes[typeIndex].GoalType == keptGoal.GoalType)
						{
							newGoalTypes.Remove(newGoalTypes[typeIndex]);
						}
					}
				}
			}
		}
		for (int k = 0; k < goals.Count; k++)
		{
			// A slot is replaced only while the pool still holds candidates. If the pool runs dry,
			// the old goal stays in that slot.
			if (game.GameMode == CGame.eGameMode.MODE_ENDLESS && newGoalTypes.Count > 0 && ((bool)goals[k].Completed || (goals[k].GoalType == eGoalType.GOAL_SCORE && game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY)))
			{
				CGoalType newGoalType = null;
				while (newGoalType == null && newGoalTypes.Count > 0)
				{
					// Draws without replacement. Both rejected and accepted templates are removed,
					// so the loop ends once one is accepted or the pool is empty.
					int drawIndex = UnityEngine.Random.Range(0, newGoalTypes.Count);
					newGoalType = newGoalTypes[drawIndex];
					if (newGoalType.GoalType == eGoalType.GOAL_USEDRINK || newGoalType.GoalType == eGoalType.GOAL_USEPERK || newGoalType.GoalType == eGoalType.GOAL_BUYGOAL)
					{
						// A perk template is rejected when continuing from the rewards screen. Any
						// drink, perk or buy-goal template is rejected while the goal list already
						// holds one of those kinds.
						if (newGoalType.GoalType == eGoalType.GOAL_USEPERK && game.ContinueContext == CGame.eContinueContext.GETREWARDS)
						{
							newGoalTypes.RemoveAt(drawIndex);
							newGoalType = null;
							continue;
						}
						for (int l = 0; l < goals.Count; l++)
						{
							CGoal otherGoal = goals[l];
							if (otherGoal.GoalType == eGoalType.GOAL_USEDRINK || otherGoal.GoalType == eGoalType.GOAL_USEPERK || otherGoal.GoalType == eGoalType.GOAL_BUYGOAL)
							{
								newGoalTypes.RemoveAt(drawIndex);
								newGoalType = null;
								break;
							}
						}
					}
					if (newGoalType != null)
					{
						newGoalTypes.RemoveAt(drawIndex);
					}
				}
				if (newGoalType != null)
				{
					// Index is set to the slot number so it agrees with the goal's list position.
					goals[k] = makeEndlessGoal(newGoalType);
					goals[k].Index = k;
				}
			}
			// On a fresh start, any half-finished gap from the last run is dropped.
			if (!continuing)
			{
				gap = null;
			}
			if (!goals[k].Completed)
			{
				// Progress is zeroed for one-combo and one-jump goals at every start, but for
				// one-run goals only on a fresh start, so a continue keeps one-run progress.
				if ((!continuing && goals[k].InOneRun) || ((bool)goals[k].InOneCombo || (bool)goals[k].InOneJump))
				{
					// Calls menuHud.ClearStokens whenever a career pickup goal's progress
					// restarts.
					if (goals[k].GoalType == eGoalType.GOAL_FINDCAREERPICKUP)
					{
						game.MenuManager.menuHud.ClearStokens();
					}
					goals[k].CurrentTimes = 0;
					goals[k].BalanceDistance = 0f;
					goals[k].IntBalanceDistance = 0;
					goals[k].GrabTime = 0f;
				}
			}
		}
		// Copying comes last so activeGoals reflects the replacements and resets made above.
		copyActiveGoals(goals);
	}

	/// <summary>
	/// Height goals compare truncated integers. With Height 3, an apex of 3.9 counts and one of
	/// 2.99 does not.
	/// </summary>
	public void OnApex(float apex)
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && activeGoals[i].GoalType == eGoalType.GOAL_JUMP && (int)cGoal.Height > 0 && (int)apex >= (int)cGoal.Height)
			{
				onGotObjective(cGoal, false, i);
			}
		}
	}

	/// <summary>
	/// Leaving the ground ends a gap attempt that needs a manual or a grind/slide, and restarts the
	/// measured distance of one-balance goals.
	/// </summary>
	public void OnEnterAir()
	{
		if (game.CareerManager.InTraining && game.skater.SkaterState == CSkater.eSkaterState.SKATER_OLLIE)
		{
			game.MenuManager.menuHud.menuHudTraining.TrackAction(CMenuHudTraining.eState.OLLIE_TRACKING);
		}
		if (gap != null && (gap.RequiredState == CTriggerGap.eRequiredState.MANUAL || gap.RequiredState == CTriggerGap.eRequiredState.GRINDSLIDE))
		{
			gap = null;
		}
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && cGoal.InOneBalance)
			{
				cGoal.BalanceDistance = 0f;
				cGoal.IntBalanceDistance = 0;
				game.MenuManager.menuHud.GoalItems[i].Description.text = GetGoalDescription(cGoal);
			}
		}
	}

	/// <summary>
	/// Landing ends an air gap attempt and awards distance jump goals by truncated distance.
	/// One-jump counters are reset after that distance check.
	/// </summary>
	public void OnEndJump(float distance)
	{
		if (gap != null && gap.RequiredState == CTriggerGap.eRequiredState.AIR)
		{
			gap = null;
		}
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed)
			{
				if (cGoal.GoalType == eGoalType.GOAL_JUMP && (int)cGoal.Distance > 0 && (int)distance >= (int)cGoal.Distance)
				{
					onGotObjective(cGoal, false, i);
				}
				if (cGoal.InOneJump)
				{
					cGoal.CurrentTimes = 0;
					game.MenuManager.menuHud.UpdateGoalObjective(cGoal, i);
				}
			}
		}
	}

	/// <summary>
	/// lastCombo is the finished combo's value and currentScore the run score. One-combo goals lose
	/// their partial progress before the score and combo thresholds are checked, so a score goal
	/// can complete only at a combo's end.
	/// </summary>
	public void OnEndCombo(int lastCombo, int currentScore)
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (cGoal.Completed)
			{
				continue;
			}
			if (cGoal.InOneCombo)
			{
				cGoal.CurrentTimes = 0;
				cGoal.BalanceDistance = 0f;
				cGoal.IntBalanceDistance = 0;
				cGoal.GrabTime = 0f;
				game.MenuManager.menuHud.UpdateGoalObjective(cGoal, i);
				if (isBalanceDistanceGoal(cGoal))
				{
					game.MenuManager.menuHud.GoalItems[i].Description.text = GetGoalDescription(cGoal);
				}
			}
			if (cGoal.InOneBalance)
			{
				cGoal.BalanceDistance = 0f;
				cGoal.IntBalanceDistance = 0;
				game.MenuManager.menuHud.GoalItems[i].Description.text = GetGoalDescription(cGoal);
			}
			if (cGoal.GoalType == eGoalType.GOAL_SCORE)
			{
				if (currentScore >= (int)cGoal.Amount)
				{
					onGotObjective(cGoal, false, i);
				}
			}
			else if (cGoal.GoalType == eGoalType.GOAL_COMBO && lastCombo >= (int)cGoal.Amount)
			{
				onGotObjective(cGoal, false, i);
			}
		}
	}

	public void OnEnd()
	{
	}

	/// <summary>
	/// Each bail is one hit toward a bail goal's Times.
	/// </summary>
	public void OnBail()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && cGoal.GoalType == eGoalType.GOAL_BAIL)
			{
				onGotObjective(cGoal, false, i);
			}
		}
	}

	/// <summary>
	/// Handles finish and and-finish goals. Those whose count already reached Times complete now,
	/// while a finish goal short of it gets one more hit, which completes a finish goal with Times
	/// 1.
	/// </summary>
	public void OnFinish()
	{
		bool completedNow = false;
		int completedCount = 0;
		for (int i = 0; i < activeGoals.Count; i++)
		{
			if (!activeGoals[i].Completed)
			{
				if (activeGoals[i].GoalType == eGoalType.GOAL_FINISH || (bool)activeGoals[i].AndFinish)
				{
					if (activeGoals[i].CurrentTimes >= (int)activeGoals[i].Times)
					{
						completedNow = true;
						onCompletedGoal(activeGoals[i], i, false);
					}
					else if (activeGoals[i].GoalType == eGoalType.GOAL_FINISH)
					{
						onGotObjective(activeGoals[i], false, i);
					}
				}
			}
			// Counts every completed goal, including ones finished earlier, so the sound reflects
			// the total.
			if (activeGoals[i].Completed)
			{
				completedCount++;
			}
		}
		if (completedNow)
		{
			// Two goals complete in total plays GOALCOMPLETE02. Totals above 3 play nothing.
			switch (completedCount)
			{
			case 1:
				game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.GOALCOMPLETE01);
				break;
			case 2:
				game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.GOALCOMPLETE02);
				break;
			case 3:
				game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.GOALCOMPLETE03);
				break;
			}
		}
	}

	/// <summary>
	/// Each coin is one hit, so a "Collect 10 Coins" goal needs ten calls.
	/// </summary>
	public void OnCollectCoin()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && cGoal.GoalType == eGoalType.GOAL_FINDCOINS)
			{
				onGotObjective(cGoal, false, i);
			}
		}
	}

	/// <summary>
	/// Any career pickup counts as one hit toward each open pickup goal.
	/// </summary>
	public void OnCollectCareerPickup(CTriggerPickup pickup)
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && cGoal.GoalType == eGoalType.GOAL_FINDCAREERPICKUP)
			{
				onGotObjective(cGoal, false, i);
			}
		}
	}

	/// <summary>
	/// Also called by TryBuyGoal after a purchase, so buying one goal advances a buy-goal goal.
	/// </summary>
	public void OnBuyGoal()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && cGoal.GoalType == eGoalType.GOAL_BUYGOAL)
			{
				onGotObjective(cGoal, false, i);
			}
		}
	}

	public void OnUseDrink()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && cGoal.GoalType == eGoalType.GOAL_USEDRINK)
			{
				onGotObjective(cGoal, false, i);
			}
		}
	}

	/// <summary>
	/// One hit per completed daily challenge.
	/// </summary>
	public void OnCompleteDailyChallenge()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && cGoal.GoalType == eGoalType.GOAL_DODAILYCHALLENGE)
			{
				onGotObjective(cGoal, false, i);
			}
		}
	}

	public void OnUsePerk()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && cGoal.GoalType == eGoalType.GOAL_USEPERK)
			{
				onGotObjective(cGoal, false, i);
			}
		}
	}

	/// <summary>
	/// NONE always matches. AIR accepts the transfer, air, vert and wall-drop states, and the other
	/// states ask SkaterActionManager about manual, grind or slide.
	/// </summary>
	private bool skaterMatchingRequiredGapState(CTriggerGap.eRequiredState requiredState)
	{
		if (requiredState == CTriggerGap.eRequiredState.NONE)
		{
			return true;
		}
		if (requiredState == CTriggerGap.eRequiredState.AIR && (game.skater.SkaterState == CSkater.eSkaterState.SKATER_TRANSFER || game.skater.SkaterState == CSkater.eSkaterState.SKATER_AIR || game.skater.SkaterState == CSkater.eSkaterState.SKATER_VERT || game.skater.SkaterState == CSkater.eSkaterState.SKATER_WALLDROP))
		{
			return true;
		}
		if (requiredState == CTriggerGap.eRequiredState.MANUAL && game.SkaterActionManager.IsInManual())
		{
			return true;
		}
		if (requiredState == CTriggerGap.eRequiredState.GRINDSLIDE && (game.SkaterActionManager.IsGrinding() || game.SkaterActionManager.IsSliding()))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gap triggers come in pairs linked by OtherSide. A LEFT trigger entered with positive
	/// horizontal direction, or a RIGHT one with negative, starts an attempt. The held trigger's
	/// partner then clears the gap when entered in the required state with LEFT and negative or
	/// RIGHT and positive, e.g. hold a LEFT trigger entered at +1, then enter its RIGHT partner
	/// still at +1.
	/// </summary>
	public void OnEnterGap(CTriggerGap _gap)
	{
		// Triggers touched during the run-start or continue states are ignored.
		if (game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART || game.skater.SkaterState == CSkater.eSkaterState.SKATER_CONTINUE)
		{
			return;
		}
		// A non-zero Direction limits the trigger to one travel direction.
		if (_gap.Direction != 0 && game.skater.HorizontalDirection != (int)_gap.Direction)
		{
			return;
		}
		// Entering any trigger resets the gap-trick flags, so a trick can be credited again for
		// this crossing.
		_gap.GotGapTrick = false;
		if (gap != null)
		{
			gap.GotGapTrick = false;
		}
		if (gap == _gap.OtherSide)
		{
			if (skaterMatchingRequiredGapState(_gap.RequiredState) && ((_gap.Side == CTriggerGap.eSide.LEFT && game.skater.HorizontalDirection < 0) || (_gap.Side == CTriggerGap.eSide.RIGHT && game.skater.HorizontalDirection > 0)))
			{
				onGotGap();
				gap = null;
			}
			else
			{
				// Reaching the partner in the wrong state or direction makes it the new starting
				// side.
				gap = _gap;
			}
		}
		else
		{
			// A trigger that is not the held one's partner starts a new attempt only in the
			// required state and with LEFT and positive or RIGHT and negative direction; otherwise
			// any held attempt is dropped.
			gap = ((!skaterMatchingRequiredGapState(_gap.RequiredState) || ((_gap.Side != CTriggerGap.eSide.LEFT || game.skater.HorizontalDirection <= 0) && (_gap.Side != CTriggerGap.eSide.RIGHT || game.skater.HorizontalDirection >= 0))) ? null : _gap);
		}
		// While an attempt is held, a named-trick gap goal is hit if the current action matches.
		// Passing true marks the gap, so OnTrick does not credit it again.
		if (gap != null)
		{
			for (int i = 0; i < activeGoals.Count; i++)
			{
				CGoal cGoal = activeGoals[i];
				if (!cGoal.Completed && cGoal.GoalType == eGoalType.GOAL_GAP && !string.Equals(cGoal.TrickName, string.Empty) && evaluateTrick(cGoal, game.SkaterActionManager.GetAction(game.SkaterActionManager.currentSkaterActionEnum)))
				{
					onGotObjective(cGoal, true, i);
				}
			}
		}
	}

	/// <summary>
	/// Runs while gap is still set, before OnEnterGap clears it, because it reads the gap's name
	/// and score.
	/// </summary>
	private void onGotGap()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			// Only gap goals without a trick name count plain clears. Named gap goals are handled
			// in OnEnterGap and OnTrick.
			if (!cGoal.Completed && cGoal.GoalType == eGoalType.GOAL_GAP && string.Equals(cGoal.TrickName, string.Empty))
			{
				onGotObjective(cGoal, false, i);
			}
		}
		game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.CLEARGAP);
		game.ScoreManager.AddGap(gap.Name, (int)gap.Score, false);
		gapsClearedThisRun++;
	}

	/// <summary>
	/// Handles trick-name goals as each action is performed. Goals with a Distance or Time are left
	/// to the balance and grab updates.
	/// </summary>
	public void OnTrick(CSkaterAction skaterAction)
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (cGoal.Completed)
			{
				continue;
			}
			// A named-trick gap goal qualifies only while a gap attempt is held and no trick has
			// yet been credited for it.
			bool isGapTrick = gap != null && cGoal.GoalType == eGoalType.GOAL_GAP && !gap.GotGapTrick && !string.Equals(cGoal.TrickName, string.Empty);
			if (!isGapTrick && (cGoal.GoalType != eGoalType.GOAL_TRICK || (int)cGoal.Distance != 0 || (int)cGoal.Time != 0))
			{
				continue;
			}
			bool matched = false;
			// "any" matches by category through SkaterActionManager. Any other name must equal the
			// action's DisplayName ignoring case, so a goal "Kickflip" matches an action
			// "KICKFLIP"; special categories are not in the switch and leave matched false.
			if (string.Equals(cGoal.TrickName.ToLower(), "any"))
			{
				switch (cGoal.TrickType)
				{
				case eTrickType.TRICK_MANUAL:
					matched = game.SkaterActionManager.IsManualTrick(skaterAction.SkaterActionEnum);
					break;
				case eTrickType.TRICK_GRIND:
					matched = game.SkaterActionManager.IsGrindTrick(skaterAction.SkaterActionEnum);
					break;
				case eTrickType.TRICK_SLIDE:
					matched = game.SkaterActionManager.IsSlideTrick(skaterAction.SkaterActionEnum);
					break;
				case eTrickType.TRICK_GRINDORSLIDE:
					matched = game.SkaterActionManager.IsGrindTrick(skaterAction.SkaterActionEnum) || game.SkaterActionManager.IsSlideTrick(skaterAction.SkaterActionEnum);
					break;
				case eTrickType.TRICK_FLIPTRICK:
					matched = game.SkaterActionManager.IsFlipTrick(skaterAction.SkaterActionEnum);
					break;
				case eTrickType.TRICK_GRAB:
					matched = game.SkaterActionManager.IsGrabTrick(skaterAction.SkaterActionEnum);
					break;
				case eTrickType.TRICK_SPIN:
					matched = game.SkaterActionManager.IsSpin(skaterAction.SkaterActionEnum);
					break;
				case eTrickType.TRICK_FLIP:
					matched = game.SkaterActionManager.IsFlip(skaterAction.SkaterActionEnum);
					break;
				case eTrickType.TRICK_ROLL:
					matched = game.SkaterActionManager.IsRoll(skaterAction.SkaterActionEnum);
					break;
				}
			}
			else
			{
				matched = string.Equals(cGoal.TrickName.ToLower(), skaterAction.DisplayName.ToLower());
			}
			if (matched)
			{
				onGotObjective(cGoal, isGapTrick, i);
			}
		}
	}

	/// <summary>
	/// Same matching rule as OnTrick, but it returns the result. Categories not listed fall to
	/// default and never match when the name is "any".
	/// </summary>
	public bool evaluateTrick(CGoal goal, CSkaterAction skaterAction)
	{
		if (string.Equals(goal.TrickName.ToLower(), "any"))
		{
			switch (goal.TrickType)
			{
			case eTrickType.TRICK_MANUAL:
				return game.SkaterActionManager.IsManualTrick(skaterAction.SkaterActionEnum);
			case eTrickType.TRICK_GRIND:
				return game.SkaterActionManager.IsGrindTrick(skaterAction.SkaterActionEnum);
			case eTrickType.TRICK_SLIDE:
				return game.SkaterActionManager.IsSlideTrick(skaterAction.SkaterActionEnum);
			case eTrickType.TRICK_GRINDORSLIDE:
				if (!game.SkaterActionManager.IsGrindTrick(skaterAction.SkaterActionEnum))
				{
					return game.SkaterActionManager.IsSlideTrick(skaterAction.SkaterActionEnum);
				}
				return true;
			case eTrickType.TRICK_FLIPTRICK:
				return game.SkaterActionManager.IsFlipTrick(skaterAction.SkaterActionEnum);
			case eTrickType.TRICK_GRAB:
				return game.SkaterActionManager.IsGrabTrick(skaterAction.SkaterActionEnum);
			case eTrickType.TRICK_SPIN:
				return game.SkaterActionManager.IsSpin(skaterAction.SkaterActionEnum);
			case eTrickType.TRICK_FLIP:
				return game.SkaterActionManager.IsFlip(skaterAction.SkaterActionEnum);
			case eTrickType.TRICK_ROLL:
				return game.SkaterActionManager.IsRoll(skaterAction.SkaterActionEnum);
			default:
				return false;
			}
		}
		return string.Equals(goal.TrickName.ToLower(), skaterAction.DisplayName.ToLower());
	}

	/// <summary>
	/// A trick goal named "turnaround", in any case, is hit here rather than through OnTrick.
	/// </summary>
	public void OnTurnaround()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && cGoal.GoalType == eGoalType.GOAL_TRICK && string.Equals(cGoal.TrickName.ToLower(), "turnaround"))
			{
				onGotObjective(cGoal, false, i);
			}
		}
	}

	/// <summary>
	/// Adds the whole meters covered so far to balance-distance goals. "Grind 30 meters at once"
	/// with IntBalanceDistance 12 shows "Grind 30 meters at once (12)"; other goals return
	/// Description unchanged.
	/// </summary>
	public string GetGoalDescription(CGoal goal)
	{
		string description = goal.Description;
		if (isBalanceDistanceGoal(goal))
		{
			StringBuilder stringBuilder = new StringBuilder(description);
			stringBuilder.Append(" (");
			stringBuilder.Append(goal.IntBalanceDistance);
			stringBuilder.Append(")");
			return stringBuilder.ToString();
		}
		return description;
	}

	/// <summary>
	/// True only for "any" manual, grind, slide or grind-or-slide goals that have a Distance. Named
	/// balance goals get no running count.
	/// </summary>
	private bool isBalanceDistanceGoal(CGoal goal)
	{
		if (goal.GoalType == eGoalType.GOAL_TRICK && (int)goal.Distance > 0 && string.Equals(goal.TrickName.ToLower(), "any") && (goal.TrickType == eTrickType.TRICK_MANUAL || goal.TrickType == eTrickType.TRICK_GRIND || goal.TrickType == eTrickType.TRICK_SLIDE || goal.TrickType == eTrickType.TRICK_GRINDORSLIDE))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Decides whether a distance trick goal is being performed right now. "any" goals test the
	/// balance state of their category; named goals compare the current action's DisplayName.
	/// </summary>
	private bool isMatchingBalanceGoal(CGoal goal)
	{
		if (goal.GoalType == eGoalType.GOAL_TRICK && (int)goal.Distance > 0)
		{
			if (string.Equals(goal.TrickName.ToLower(), "any"))
			{
				if ((goal.TrickType == eTrickType.TRICK_MANUAL && game.SkaterActionManager.IsInManual()) || (goal.TrickType == eTrickType.TRICK_GRIND && game.SkaterActionManager.IsGrinding()) || (goal.TrickType == eTrickType.TRICK_SLIDE && game.SkaterActionManager.IsSliding()) || (goal.TrickType == eTrickType.TRICK_GRINDORSLIDE && (game.SkaterActionManager.IsGrinding() || game.SkaterActionManager.IsSliding())))
				{
					return true;
				}
				return false;
			}
			CSkaterAction action = game.SkaterActionManager.GetAction(game.SkaterActionManager.currentSkaterActionEnum);
			if (string.Equals(goal.TrickName.ToLower(), action.DisplayName.ToLower()))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stores the start x so the first OnUpdateBalance measures from here. One-balance goals also
	/// restart their distance, while total-distance goals keep accumulating.
	/// </summary>
	public void OnBeginBalance()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && isMatchingBalanceGoal(cGoal))
			{
				cGoal.BalancePrevious = game.skater.xForm.position.x;
				if (cGoal.InOneBalance)
				{
					cGoal.BalanceDistance = 0f;
					cGoal.IntBalanceDistance = 0;
					game.MenuManager.menuHud.GoalItems[i].Description.text = GetGoalDescription(cGoal);
				}
			}
		}
	}

	/// <summary>
	/// Adds the absolute horizontal movement since the last call, so x going from 10.2 to 10.9 adds
	/// 0.7. A goal is hit when the truncated total reaches Distance, and onGotObjective then zeroes
	/// BalanceDistance for the next repetition.
	/// </summary>
	public void OnUpdateBalance()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && isMatchingBalanceGoal(cGoal))
			{
				cGoal.BalanceDistance += Mathf.Abs(game.skater.xForm.position.x - (float)cGoal.BalancePrevious);
				cGoal.BalancePrevious = game.skater.xForm.position.x;
				if ((int)cGoal.BalanceDistance >= (int)cGoal.Distance)
				{
					onGotObjective(cGoal, false, i);
				}
				if ((bool)cGoal.Completed)
				{
					game.MenuManager.menuHud.GoalItems[i].Description.text = cGoal.Description;
				}
				else if ((int)cGoal.IntBalanceDistance != (int)cGoal.BalanceDistance)
				{
					cGoal.IntBalanceDistance = (int)cGoal.BalanceDistance;
					game.MenuManager.menuHud.GoalItems[i].Description.text = GetGoalDescription(cGoal);
				}
			}
		}
	}

	/// <summary>
	/// A matching grab restarts the timer for one-grab goals: "any" matches every grab, a name
	/// matches by DisplayName. Total-time goals keep their accumulated time.
	/// </summary>
	public void OnBeginGrab()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (cGoal.Completed || cGoal.GoalType != eGoalType.GOAL_TRICK || cGoal.TrickType != eTrickType.TRICK_GRAB || (int)cGoal.Time <= 0)
			{
				continue;
			}
			bool matched = false;
			if (string.Equals(cGoal.TrickName.ToLower(), "any"))
			{
				matched = true;
			}
			else
			{
				CSkaterAction action = game.SkaterActionManager.GetAction(game.SkaterActionManager.currentSkaterActionEnum);
				if (string.Equals(cGoal.TrickName.ToLower(), action.DisplayName.ToLower()))
				{
					matched = true;
				}
			}
			if (matched && cGoal.InOneGrab)
			{
				cGoal.GrabTime = 0f;
			}
		}
	}

	/// <summary>
	/// Adds one fixed time step per call, so GrabTime follows real time when this is called once
	/// per physics step. With Time 3 the goal is hit once GrabTime reaches 3.0.
	/// </summary>
	public void OnUpdateGrab()
	{
		for (int i = 0; i < activeGoals.Count; i++)
		{
			CGoal cGoal = activeGoals[i];
			if (!cGoal.Completed && cGoal.GoalType == eGoalType.GOAL_TRICK && cGoal.TrickType == eTrickType.TRICK_GRAB && (int)cGoal.Time > 0)
			{
				cGoal.GrabTime += Time.fixedDeltaTime;
				if ((int)cGoal.GrabTime >= (int)cGoal.Time)
				{
					onGotObjective(cGoal, false, i);
				}
			}
		}
	}

	/// <summary>
	/// Central progress step for every goal kind. It returns early for completed goals, zeroes the
	/// balance and grab accumulators, and counts one hit toward Times.
	/// </summary>
	private void onGotObjective(CGoal goal, bool isGapTrick, int activeGoalIndex)
	{
		if ((bool)goal.Completed)
		{
			Debug.Log(goal.Description + " ALREADY COMPLETE");
			return;
		}
		goal.BalanceDistance = 0f;
		goal.GrabTime = 0f;
		if (isGapTrick)
		{
			gap.GotGapTrick = true;
		}
		goal.CurrentTimes++;
		// With Times 3, hits one and two only notify the HUD. Hit three completes the goal, or,
		// for an and-finish goal, notifies the HUD and leaves completion to OnFinish. Counts past
		// Times are clamped back.
		if ((int)goal.CurrentTimes > (int)goal.Times)
		{
			goal.CurrentTimes = goal.Times;
		}
		else if ((int)goal.CurrentTimes == (int)goal.Times)
		{
			if ((bool)goal.AndFinish)
			{
				game.MenuManager.menuHud.GotGoalObjective(goal, activeGoalIndex);
			}
			else
			{
				onCompletedGoal(goal, activeGoalIndex, false);
			}
		}
		else
		{
			game.MenuManager.menuHud.GotGoalObjective(goal, activeGoalIndex);
		}
	}

	/// <summary>
	/// Marks completion and updates counters, HUD, run stats and achievements. wasForced is true
	/// for bought and dev completions.
	/// </summary>
	private void onCompletedGoal(CGoal goal, int activeGoalIndex, bool wasForced)
	{
		if ((bool)goal.Completed)
		{
			Debug.Log(goal.Description + " ALREADY COMPLETE");
			return;
		}
		goal.Completed = true;
		goalsCompletedThisRun++;
		// In endless, forced completions do not count toward the whole-run leaderboard total; in
		// career they do.
		if (game.GameMode == CGame.eGameMode.MODE_CAREER || !wasForced)
		{
			goalsCompletedThisEntireRun++;
		}
		game.MenuManager.menuHud.GotGoal(goal, activeGoalIndex);
		if (game.GameState == CGame.eGameState.GAME_MENU)
		{
			game.MenuManager.menuRunStats.UpdateGoalItems();
		}
		if (!wasForced)
		{
			game.RewardManager.IncrementAchievement(CAchievement.eType.GOALS);
		}
		// In career session levels, completing the last open active goal calls OnLastSessionGoal
		// on the CareerManager.
		if (game.GameMode != CGame.eGameMode.MODE_CAREER || game.CareerManager.CurrentSpot.LevelType != CCareerManager.eLevelType.SESSION)
		{
			return;
		}
		bool flag = true;
		for (int i = 0; i < activeGoals.Count; i++)
		{
			if (!activeGoals[i].Completed)
			{
				flag = false;
			}
		}
		if (flag)
		{
			game.CareerManager.OnLastSessionGoal();
		}
	}

	/// <summary>
	/// Sets CurrentTimes to Times first so the goal shows full progress, then completes it as
	/// forced and refreshes the run stats list.
	/// </summary>
	public void forceCompleteGoal(CGoal goal, int activeGoalIndex)
	{
		if ((bool)goal.Completed)
		{
			Debug.Log(goal.Description + " ALREADY COMPLETE");
			return;
		}
		goal.CurrentTimes = goal.Times;
		onCompletedGoal(goal, activeGoalIndex, true);
		game.MenuManager.menuRunStats.UpdateGoalItems();
	}

	/// <summary>
	/// Rounds half up to a multiple of nearest, which must be a positive multiple of 10.
	/// round(1250, 100) gives (1250 + 50) / 100 * 100 = 1300, and round(1249, 100) gives 1200.
	/// </summary>
	private int round(int i, int nearest)
	{
		if (nearest <= 0 || nearest % 10 != 0)
		{
			throw new ArgumentOutOfRangeException("nearest", "Must round to a positive multiple of 10");
		}
		return (i + 5 * nearest / 10) / nearest * nearest;
	}

	/// <summary>
	/// Linear interpolation of x from the range x1..x2 onto y1..y2. An x outside that range
	/// extrapolates along the same line.
	/// </summary>
	private float interpolate(float x, float x1, float x2, float y1, float y2)
	{
		return (x - x1) * (y2 - y1) / (x2 - x1) + y1;
	}

	/// <summary>
	/// The endless cost steps every 10 progression levels: 35 uses GetGoalCost(3), and anything
	/// from 90 up uses GetGoalCost(9). Career uses the spot's skip cost instead.
	/// </summary>
	public int GetPurchaseCost()
	{
		if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)
		{
			int endlessProgression = game.EndlessManager.GetEndlessProgression();
			if (endlessProgression < 10)
			{
				return game.EndlessManager.GetGoalCost(0);
			}
			if (endlessProgression < 20)
			{
				return game.EndlessManager.GetGoalCost(1);
			}
			if (endlessProgression < 30)
			{
				return game.EndlessManager.GetGoalCost(2);
			}
			if (endlessProgression < 40)
			{
				return game.EndlessManager.GetGoalCost(3);
			}
			if (endlessProgression < 50)
			{
				return game.EndlessManager.GetGoalCost(4);
			}
			if (endlessProgression < 60)
			{
				return game.EndlessManager.GetGoalCost(5);
			}
			if (endlessProgression < 70)
			{
				return game.EndlessManager.GetGoalCost(6);
			}
			if (endlessProgression < 80)
			{
				return game.EndlessManager.GetGoalCost(7);
			}
			if (endlessProgression < 90)
			{
				return game.EndlessManager.GetGoalCost(8);
			}
			return game.EndlessManager.GetGoalCost(9);
		}
		return game.CareerManager.CurrentSpot.GoalSkipCost;
	}

	/// <summary>
	/// Scales the regen cost linearly from the base at progression 0 to base times the multiplier
	/// at 100, then rounds to the nearest 100. Base 1000, multiplier 3 and progression 37 give
	/// 1740, rounded to 1700.
	/// </summary>
	public int GetRegenCost()
	{
		int baseCost = game.EndlessManager.BaseRegenGoalsCost;
		int maxMultiplier = game.EndlessManager.MaxRegenGoalsCostMuliplier;
		int endlessProgression = game.EndlessManager.GetEndlessProgression();
		int cost = (int)interpolate(endlessProgression, 0f, 100f, baseCost, baseCost * maxMultiplier);
		return round(cost, 100);
	}

	/// <summary>
	/// Denies completed goals; otherwise the cost must be paid in drinks. On success the purchase
	/// is recorded and reported, and the goal is force-completed before OnBuyGoal credits any
	/// buy-goal goal.
	/// </summary>
	public bool TryBuyGoal(int goalIndex, int cost)
	{
		CGoal goal = activeGoals[goalIndex];
		if ((bool)goal.Completed)
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_DENY);
			return false;
		}
		if (game.InventoryManager.TryBuyWithDrinks(cost))
		{
			goal.Purchased = true;
			game.SetPurchasedGoal();
			string strParam;
			if (game.GameMode == CGame.eGameMode.MODE_CAREER)
			{
				// Career purchases are also stored on the spot's save, keyed by the goal's Index.
				game.CareerManager.CurrentSpot.SaveSpot.PurchasedGoals[goal.Index] = true;
				// The career analytics label is "c_" plus the city index, the one-based spot and
				// the one-based tier. City 0, spot index 2 and tier 1 give "c_0_3_2".
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("c_");
				stringBuilder.Append(game.CareerManager.CurrentCityIndex);
				stringBuilder.Append("_");
				stringBuilder.Append(game.CareerManager.CurrentSpotIndex + 1);
				stringBuilder.Append("_");
				stringBuilder.Append(game.CareerManager.CurrentSpot.GoalTier + 1);
				strParam = stringBuilder.ToString();
			}
			else
			{
				// Endless labels join the endless tier number with the one-based goal pool index.
				// TierNumber 4 and pool index 1 give "e_4_2".
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("e_");
				stringBuilder.Append(game.EndlessManager.TierNumber);
				stringBuilder.Append("_");
				stringBuilder.Append(game.GoalManager.EndlessGoalTier + 1);
				strParam = stringBuilder.ToString();
			}
			Analytics.CustomEvent("boughtGoal", new Dictionary<string, object>
			{
				{
					"goalTier",
					strParam
				},
				{
					"cost",
					cost
				}
			});
			forceCompleteGoal(goal, goalIndex);
			OnBuyGoal();
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_WITHDRINKS);
			game.MenuManager.menuRunStats.BuyGoalItemsFx[goalIndex].Play();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Completes the chosen active goal as forced, skipping a goal that is already done.
	/// </summary>
	public void Dev100EndlessGoal(int goalIndex)
	{
		CGoal cGoal = activeGoals[goalIndex];
		if (!cGoal.Completed)
		{
			forceCompleteGoal(cGoal, goalIndex);
		}
	}

	/// <summary>
	/// Leaves the goal one hit short: with Times 5 it sets CurrentTimes to 4.
	/// </summary>
	public void Dev99EndlessGoal(int goalIndex)
	{
		CGoal cGoal = activeGoals[goalIndex];
		if (!cGoal.Completed)
		{
			cGoal.CurrentTimes = (int)cGoal.Times - 1;
			game.MenuManager.menuRunStats.UpdateGoalItems();
		}
	}

	/// <summary>
	/// Builds a career goal from an XML element. Absent attributes get defaults (Times 1, numbers
	/// 0, flags false), and numeric attributes must be integer text, since Convert.ToInt32 throws
	/// on anything else.
	/// </summary>
	public CGoal MakeCareerGoal(XElement goalNode)
	{
		CGoal cGoal = new CGoal();
		cGoal.GoalType = convertGoalTypeStringToEnum(goalNode.Attribute("type").Value.ToLower());
		cGoal.TrickName = string.Empty;
		if (goalNode.Attribute("trick") != null)
		{
			cGoal.TrickName = goalNode.Attribute("trick").Value;
		}
		cGoal.TrickType = eTrickType.TRICK_NONE;
		if (goalNode.Attribute("trick_type") != null)
		{
			cGoal.TrickType = convertTrickTypeStringToEnum(goalNode.Attribute("trick_type").Value.ToLower());
		}
		// A "random" trick name on a trick or gap goal that has a trick type becomes a random
		// action name of that type, fixed once here.
		if ((cGoal.GoalType == eGoalType.GOAL_TRICK || cGoal.GoalType == eGoalType.GOAL_GAP) && cGoal.TrickType != 0 && string.Equals(cGoal.TrickName.ToLower(), "random"))
		{
			cGoal.TrickName = getRandomTrickNameForType(cGoal.TrickType);
		}
		cGoal.Times = 1;
		if (goalNode.Attribute("times") != null)
		{
			cGoal.Times = Convert.ToInt32(goalNode.Attribute("times").Value);
		}
		cGoal.Amount = 0;
		if (goalNode.Attribute("amount") != null)
		{
			cGoal.Amount = Convert.ToInt32(goalNode.Attribute("amount").Value);
		}
		cGoal.Height = 0;
		if (goalNode.Attribute("height") != null)
		{
			cGoal.Height = Convert.ToInt32(goalNode.Attribute("height").Value);
		}
		cGoal.Distance = 0;
		if (goalNode.Attribute("distance") != null)
		{
			cGoal.Distance = Convert.ToInt32(goalNode.Attribute("distance").Value);
		}
		cGoal.Time = 0;
		if (goalNode.Attribute("time") != null)
		{
			cGoal.Time = Convert.ToInt32(goalNode.Attribute("time").Value);
		}
		// Career goals always count within one run. Because they are built with isCareer true, no
		// " this run" suffix is added.
		cGoal.InOneRun = true;
		cGoal.InOneCombo = false;
		if (goalNode.Attribute("one_combo") != null)
		{
			cGoal.InOneCombo = goalNode.Attribute("one_combo").Value.ToLower() == "true";
		}
		cGoal.InOneJump = false;
		if (goalNode.Attribute("one_jump") != null)
		{
			cGoal.InOneJump = goalNode.Attribute("one_jump").Value.ToLower() == "true";
		}
		cGoal.InOneBalance = false;
		if (goalNode.Attribute("one_balance") != null)
		{
			cGoal.InOneBalance = goalNode.Attribute("one_balance").Value.ToLower() == "true";
		}
		cGoal.InOneGrab = false;
		if (goalNode.Attribute("one_grab") != null)
		{
			cGoal.InOneGrab = goalNode.Attribute("one_grab").Value.ToLower() == "true";
		}
		cGoal.AndFinish = false;
		if (goalNode.Attribute("and_finish") != null)
		{
			cGoal.AndFinish = goalNode.Attribute("and_finish").Value.ToLower() == "true";
		}
		// An explicit description attribute is used as is; otherwise one is generated.
		if (goalNode.Attribute("description") != null)
		{
			cGoal.Description = goalNode.Attribute("description").Value;
		}
		else
		{
			setGoalDescription(cGoal, true);
		}
		cGoal.Completed = false;
		return cGoal;
	}

	/// <summary>
	/// Builds the display text from the goal's fields. Branches that set Description directly are
	/// final. The rest leave a short name in text, which gets a repetition suffix below, so
	/// "Fliptrick" with Times 3 becomes "Fliptrick 3x".
	/// </summary>
	private void setGoalDescription(CGoal goal, bool isCareer)
	{
		string text = string.Empty;
		goal.Description = string.Empty;
		StringBuilder stringBuilder = new StringBuilder();
		// Plain trick goals, and gap goals with a trick type, use the category label for "any" and
		// the trick name otherwise. A gap adds " over Gap", giving "Grind over Gap".
		if ((goal.GoalType == eGoalType.GOAL_TRICK && (int)goal.Distance == 0 && (int)goal.Time == 0) || (goal.GoalType == eGoalType.GOAL_GAP && goal.TrickType != 0))
		{
			text = ((string.Equals(goal.TrickName.ToLower(), "any") ? convertTrickTypeEnumToString(goal.TrickType) : goal.TrickName));
			if (goal.GoalType == eGoalType.GOAL_GAP)
			{
				text += " over Gap";
			}
		}
		else if (goal.GoalType == eGoalType.GOAL_TRICK && (int)goal.Distance > 0)
		{
			// Distance trick text: Manual, 40 meters and one balance give "Manual 40 meters at
			// once".
			text = ((string.Equals(goal.TrickName.ToLower(), "any") ? convertTrickTypeEnumToString(goal.TrickType) : goal.TrickName));
			stringBuilder.Append(text);
			stringBuilder.Append(" ");
			stringBuilder.Append(goal.Distance);
			stringBuilder.Append(" meters ");
			stringBuilder.Append(((bool)goal.InOneBalance) ? "at once" : "total");
			if ((int)goal.Times > 1)
			{
				stringBuilder.Append(" ");
				stringBuilder.Append(goal.Times);
				stringBuilder.Append("x");
			}
			goal.Description = stringBuilder.ToString();
		}
		else if (goal.GoalType == eGoalType.GOAL_TRICK && (int)goal.Time > 0)
		{
			// Timed tricks use "Grab" for "any". Time 5, one grab and Times 2 give "Grab for 5
			// seconds in one grab 2x".
			text = ((string.Equals(goal.TrickName.ToLower(), "any") ? "Grab" : goal.TrickName));
			stringBuilder.Append(text);
			stringBuilder.Append(" for ");
			stringBuilder.Append(goal.Time);
			stringBuilder.Append(" seconds ");
			stringBuilder.Append(((bool)goal.InOneGrab) ? "in one grab" : "total");
			if ((int)goal.Times > 1)
			{
				stringBuilder.Append(" ");
				stringBuilder.Append(goal.Times);
				stringBuilder.Append("x");
			}
			goal.Description = stringBuilder.ToString();
		}
		else if (goal.GoalType == eGoalType.GOAL_FINDCOINS)
		{
			stringBuilder.Append("Collect ");
			stringBuilder.Append(goal.Times);
			stringBuilder.Append(" Coins");
			goal.Description = stringBuilder.ToString();
		}
		else if (goal.GoalType == eGoalType.GOAL_BUYGOAL)
		{
			// Times 2 gives "Buy 2 Goals with Drinks".
			stringBuilder.Append("Buy ");
			stringBuilder.Append(goal.Times);
			stringBuilder.Append(" Goal");
			if ((int)goal.Times > 1)
			{
				stringBuilder.Append("s");
			}
			stringBuilder.Append(" with Drinks");
			goal.Description = stringBuilder.ToString();
		}
		else if (goal.GoalType == eGoalType.GOAL_DODAILYCHALLENGE)
		{
			stringBuilder.Append("Complete ");
			stringBuilder.Append(goal.Times);
			stringBuilder.Append(" Daily Challenge");
			if ((int)goal.Times > 1)
			{
				stringBuilder.Append("s");
			}
			goal.Description = stringBuilder.ToString();
		}
		else if (goal.GoalType == eGoalType.GOAL_USEDRINK)
		{
			text = "Use Drink to Continue";
			if ((int)goal.Times > 1)
			{
				stringBuilder.Append(text);
				stringBuilder.Append(" ");
				stringBuilder.Append(goal.Times);
				stringBuilder.Append("x");
				goal.Description = stringBuilder.ToString();
			}
			else
			{
				goal.Description = text;
			}
		}
		else if (goal.GoalType == eGoalType.GOAL_USEPERK)
		{
			text = "Use Perk at Start";
			if ((int)goal.Times > 1)
			{
				stringBuilder.Append(text);
				stringBuilder.Append(" ");
				stringBuilder.Append(goal.Times);
				stringBuilder.Append("x");
				goal.Description = stringBuilder.ToString();
			}
			else
			{
				goal.Description = text;
			}
		}
		else if (goal.GoalType == eGoalType.GOAL_FINISH)
		{
			goal.Description = "Get to the end!";
		}
		else if (goal.GoalType == eGoalType.GOAL_SCORE)
		{
			stringBuilder.Append("Score ");
			stringBuilder.Append($"{goal.Amount:0,0}");
			stringBuilder.Append(" Points");
			if ((int)goal.Times > 1)
			{
				stringBuilder.Append(" ");
				stringBuilder.Append(goal.Times);
				stringBuilder.Append("x");
			}
			goal.Description = stringBuilder.ToString();
		}
		else if (goal.GoalType == eGoalType.GOAL_COMBO)
		{
			stringBuilder.Append("Land ");
			stringBuilder.Append($"{goal.Amount:0,0}");
			stringBuilder.Append(" point Combo");
			if ((int)goal.Times > 1)
			{
				stringBuilder.Append(" ");
				stringBuilder.Append(goal.Times);
				stringBuilder.Append("x");
			}
			goal.Description = stringBuilder.ToString();
		}
		else if (goal.GoalType == eGoalType.GOAL_JUMP && (int)goal.Height > 0)
		{
			stringBuilder.Append("Jump up ");
			stringBuilder.Append(goal.Height);
			stringBuilder.Append(" meters");
			if ((int)goal.Times > 1)
			{
				stringBuilder.Append(" ");
				stringBuilder.Append(goal.Times);
				stringBuilder.Append("x");
			}
			goal.Description = stringBuilder.ToString();
		}
		else if (goal.GoalType == eGoalType.GOAL_JUMP && (int)goal.Distance > 0)
		{
			stringBuilder.Append("Jump across ");
			stringBuilder.Append(goal.Distance);
			stringBuilder.Append(" meters");
			if ((int)goal.Times > 1)
			{
				stringBuilder.Append(" ");
				stringBuilder.Append(goal.Times);
				stringBuilder.Append("x");
			}
			goal.Description = stringBuilder.ToString();
		}
		else
		{
			// Other kinds take their plain name from getGoalTypeNamefromType, which returns an
			// empty string for kinds it does not list.
			text = getGoalTypeNamefromType(goal.GoalType);
		}
		// Applies only to the text-only branches: Times above 1 appends " Nx".
		if (string.Equals(goal.Description, string.Empty))
		{
			if ((int)goal.Times > 1)
			{
				stringBuilder.Append(text);
				stringBuilder.Append(" ");
				stringBuilder.Append(goal.Times);
				stringBuilder.Append("x");
				goal.Description = stringBuilder.ToString();
			}
			else
			{
				goal.Description = text;
			}
		}
		// At most one suffix is added: " this run" for endless one-run goals, otherwise the
		// one-combo suffix, otherwise the one-jump suffix. Career goals are always one-run, so
		// they show a combo or jump suffix when that flag is set.
		if ((bool)goal.InOneRun && !isCareer)
		{
			goal.Description += " this run";
		}
		else if ((bool)goal.InOneCombo)
		{
			goal.Description += " in one combo";
		}
		else if ((bool)goal.InOneJump)
		{
			goal.Description += " in one jump";
		}
	}

	/// <summary>
	/// Replaces all endless goals with up to three fresh ones. A cost of 0 is passed from
	/// PostInitialize, and that first call is kept out of analytics by the GAME_LOAD check.
	/// </summary>
	public void SetEndlessGoals(int cost)
	{
		if (game.GameState != CGame.eGameState.GAME_LOAD)
		{
			Analytics.CustomEvent("regenedEndlessGoals", new Dictionary<string, object>
			{
				{
					"cost",
					cost
				}
			});
		}
		// Refills the candidate pool for the current progression before any draw.
		getEndlessGoalTypesForPlayerLevel();
		EndlessGoals.Clear();
		for (int i = 0; i < 3; i++)
		{
			if (newGoalTypes.Count <= 0)
			{
				continue;
			}
			CGoalType cGoalType = null;
			while (cGoalType == null && newGoalTypes.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, newGoalTypes.Count);
				cGoalType = newGoalTypes[index];
				// Only one of the use-drink, use-perk and buy-goal kinds may appear among the
				// chosen goals; a second one is discarded. If only such templates remain, the list
				// empties and the slot is left out.
				if (cGoalType.GoalType == eGoalType.GOAL_USEDRINK || cGoalType.GoalType == eGoalType.GOAL_USEPERK || cGoalType.GoalType == eGoalType.GOAL_BUYGOAL)
				{
					for (int j = 0; j < EndlessGoals.Count; j++)
					{
						CGoal chosenGoal = EndlessGoals[j];
						if (chosenGoal.GoalType == eGoalType.GOAL_USEDRINK || chosenGoal.GoalType == eGoalType.GOAL_USEPERK || chosenGoal.GoalType == eGoalType.GOAL_BUYGOAL)
						{
							newGoalTypes.RemoveAt(index);
							cGoalType = null;
							break;
						}
					}
				}
				if (cGoalType != null)
				{
					newGoalTypes.RemoveAt(index);
				}
			}
			if (cGoalType == null)
			{
				continue;
			}
			CGoal newGoal = makeEndlessGoal(cGoalType);
			// A slot is skipped only once the pool is empty, so every later slot is skipped too,
			// and each added goal's Index therefore equals its list position.
			newGoal.Index = i;
			EndlessGoals.Add(newGoal);
		}
	}

	/// <summary>
	/// Turns a template into a concrete goal by drawing each value from its inclusive range.
	/// Random.Range with integers excludes its upper bound, hence the +1, so TimesRange 2..4 yields
	/// 2, 3 or 4.
	/// </summary>
	private CGoal makeEndlessGoal(CGoalType goalType)
	{
		CGoal cGoal = new CGoal();
		cGoal.GoalType = goalType.GoalType;
		cGoal.TrickName = goalType.TrickName;
		cGoal.TrickType = goalType.TrickType;
		if ((goalType.GoalType == eGoalType.GOAL_TRICK || goalType.GoalType == eGoalType.GOAL_GAP) && goalType.TrickType != 0 && string.Equals(goalType.TrickName.ToLower(), "random"))
		{
			cGoal.TrickName = getRandomTrickNameForType(goalType.TrickType);
		}
		cGoal.Times = UnityEngine.Random.Range((int)goalType.TimesRange.x, (int)goalType.TimesRange.y + 1);
		if (cGoal.GoalType == eGoalType.GOAL_FINDCOINS)
		{
			// Coin targets round up to a multiple of 5, so 7 becomes 10.
			cGoal.Times = roundUp(cGoal.Times, 5);
		}
		// Amounts round up to the next hundred, so 437 becomes 500.
		cGoal.Amount = roundUp(UnityEngine.Random.Range((int)goalType.AmountRange.x, (int)goalType.AmountRange.y + 1), 100);
		// Outside the entry menu, a score goal is offset by the run's current score plus the open
		// combo's value. Amount 5,000, Score 12,100, BaseScore 450 and Multiplier 3 give 5,000 +
		// 13,450 = 18,450, rounded up to 18,500.
		if (game.MenuManager.MenuState != CMenuManager.eMenuState.MENU_ENTRY && goalType.GoalType == eGoalType.GOAL_SCORE)
		{
			int comboScore = game.ScoreManager.BaseScore * game.ScoreManager.Multiplier;
			int runningScore = game.ScoreManager.Score + comboScore;
			cGoal.Amount = roundUp(cGoal.Amount + runningScore, 100);
		}
		// Height, distance and time stay 0 unless the range minimum is above 0. The loader's
		// default of -1 leaves them at 0, which OnTrick and setGoalDescription read as not
		// measured or timed.
		cGoal.Height = 0;
		if (goalType.HeightRange.x > 0f)
		{
			cGoal.Height = UnityEngine.Random.Range((int)goalType.HeightRange.x, (int)goalType.HeightRange.y + 1);
		}
		cGoal.Distance = 0;
		if (goalType.DistanceRange.x > 0f)
		{
			cGoal.Distance = UnityEngine.Random.Range((int)goalType.DistanceRange.x, (int)goalType.DistanceRange.y + 1);
		}
		cGoal.Time = 0;
		if (goalType.TimeRange.x > 0f)
		{
			cGoal.Time = UnityEngine.Random.Range((int)goalType.TimeRange.x, (int)goalType.TimeRange.y + 1);
		}
		cGoal.InOneRun = goalType.InOneRun;
		cGoal.InOneCombo = goalType.InOneCombo;
		cGoal.InOneJump = goalType.InOneJump;
		cGoal.InOneBalance = goalType.InOneBalance;
		cGoal.InOneGrab = goalType.InOneGrab;
		// Endless goals never wait for the finish line.
		cGoal.AndFinish = false;
		setGoalDescription(cGoal, false);
		cGoal.Completed = false;
		return cGoal;
	}

	/// <summary>
	/// Fills newGoalTypes from the first pool whose inclusive LevelRange contains the endless
	/// progression, and records that pool's index as the goal tier. If no pool matches, the list
	/// stays empty and the tier keeps its last value.
	/// </summary>
	public void getEndlessGoalTypesForPlayerLevel()
	{
		int endlessProgression = game.EndlessManager.GetEndlessProgression();
		bool completedUseDrink = game.SaveManager.Save.CompletedUseDrink;
		bool completedBuyGoal = game.SaveManager.Save.CompletedBuyGoal;
		bool completedUsePerk = game.SaveManager.Save.CompletedUsePerk;
		bool lettersDone = game.RewardManager.LetterIndex >= 5;
		newGoalTypes.Clear();
		for (int i = 0; i < EndlessGoalTypePools.Count; i++)
		{
			CGoalTypePool cGoalTypePool = EndlessGoalTypePools[i];
			if (endlessProgression < cGoalTypePool.LevelRange.x || endlessProgression > cGoalTypePool.LevelRange.y)
			{
				continue;
			}
			endlessGoalTier = i;
			for (int j = 0; j < cGoalTypePool.GoalTypes.Count; j++)
			{
				CGoalType cGoalType = cGoalTypePool.GoalTypes[j];
				// Drops drink, buy-goal and perk templates once the save marks them completed, and
				// daily-challenge templates once LetterIndex reaches 5.
				if ((cGoalType.GoalType == eGoalType.GOAL_USEDRINK && completedUseDrink) || (cGoalType.GoalType == eGoalType.GOAL_BUYGOAL && completedBuyGoal) || (cGoalType.GoalType == eGoalType.GOAL_USEPERK && completedUsePerk) || (cGoalType.GoalType == eGoalType.GOAL_DODAILYCHALLENGE && lettersDone))
				{
					continue;
				}
				newGoalTypes.Add(cGoalType);
			}
			break;
		}
	}

	public string getGoalTypeNamefromType(eGoalType goalType)
	{
		switch (goalType)
		{
		case eGoalType.GOAL_GAP:
			return "Gap";
		case eGoalType.GOAL_BAIL:
			return "Bail";
		case eGoalType.GOAL_USEDRINK:
			return "Use Drink";
		case eGoalType.GOAL_FINDCOINS:
			return "Find Coins";
		case eGoalType.GOAL_BUYGOAL:
			return "Buy Goal";
		case eGoalType.GOAL_USEPERK:
			return "Use Perk";
		case eGoalType.GOAL_DODAILYCHALLENGE:
			return "Do Daily Challenge";
		case eGoalType.GOAL_FINISH:
			return "Get to the end!";
		default:
			Debug.Log("Goal has goalType none");
			return string.Empty;
		}
	}

	/// <summary>
	/// Resolves a "random" trick name by asking SkaterActionManager for an action between two enum
	/// bounds chosen per category. Special categories return the fixed text "none defined yet", and
	/// TRICK_NONE logs and returns an empty string.
	/// </summary>
	public string getRandomTrickNameForType(eTrickType trickType)
	{
		switch (trickType)
		{
		case eTrickType.TRICK_FLIPTRICK:
			return game.SkaterActionManager.GetRandomActionFromRange(CSkaterActionManager.eSkaterAction.ACTION_FLIPTRICKS, CSkaterActionManager.eSkaterAction.ACTION_GRABTRICKS_IN);
		case eTrickType.TRICK_GRIND:
			return game.SkaterActionManager.GetRandomActionFromRange(CSkaterActionManager.eSkaterAction.ACTION_GRINDTRICKS, CSkaterActionManager.eSkaterAction.ACTION_SLIDETRICKS);
		case eTrickType.TRICK_SLIDE:
			return game.SkaterActionManager.GetRandomActionFromRange(CSkaterActionManager.eSkaterAction.ACTION_SLIDETRICKS, CSkaterActionManager.eSkaterAction.ACTION_FLIPTRICKS);
		case eTrickType.TRICK_GRINDORSLIDE:
			return game.SkaterActionManager.GetRandomActionFromRange(CSkaterActionManager.eSkaterAction.ACTION_GRINDTRICKS, CSkaterActionManager.eSkaterAction.ACTION_FLIPTRICKS);
		case eTrickType.TRICK_MANUAL:
			return game.SkaterActionManager.GetRandomActionFromRange(CSkaterActionManager.eSkaterAction.ACTION_BALANCETRICKS, CSkaterActionManager.eSkaterAction.ACTION_GRINDTRICKS);
		case eTrickType.TRICK_GRAB:
			return game.SkaterActionManager.GetRandomActionFromRange(CSkaterActionManager.eSkaterAction.ACTION_GRABTRICKS_IN, CSkaterActionManager.eSkaterAction.ACTION_GRABTRICKS_IDLE);
		case eTrickType.TRICK_FLIP:
			return game.SkaterActionManager.GetRandomActionFromRange(CSkaterActionManager.eSkaterAction.ACTION_ROTATIONTRICKS, CSkaterActionManager.eSkaterAction.ACTION_FRONTROLL);
		case eTrickType.TRICK_ROLL:
			return game.SkaterActionManager.GetRandomActionFromRange(CSkaterActionManager.eSkaterAction.ACTION_BACKFLIP, CSkaterActionManager.eSkaterAction.ACTION_180);
		case eTrickType.TRICK_SPIN:
			return game.SkaterActionManager.GetRandomActionFromRange(CSkaterActionManager.eSkaterAction.ACTION_BACKROLL, CSkaterActionManager.eSkaterAction.ACTION_END);
		case eTrickType.TRICK_SPECIAL:
		case eTrickType.TRICK_SPECIALFLIP:
		case eTrickType.TRICK_SPECIALGRINDORSLIDE:
		case eTrickType.TRICK_SPECIALMANUAL:
		case eTrickType.TRICK_SPECIALGRAB:
			return "none defined yet";
		default:
			Debug.Log("Goal has trickType none");
			return string.Empty;
		}
	}

	/// <summary>
	/// Display labels used in descriptions when a goal's trick name is "any". TRICK_NONE gives an
	/// empty string.
	/// </summary>
	private string convertTrickTypeEnumToString(eTrickType trickType)
	{
		switch (trickType)
		{
		case eTrickType.TRICK_FLIPTRICK:
			return "Fliptrick";
		case eTrickType.TRICK_GRIND:
			return "Grind";
		case eTrickType.TRICK_SLIDE:
			return "Slide";
		case eTrickType.TRICK_GRINDORSLIDE:
			return "Grind or Slide";
		case eTrickType.TRICK_MANUAL:
			return "Manual";
		case eTrickType.TRICK_GRAB:
			return "Grab";
		case eTrickType.TRICK_SPIN:
			return "Spin";
		case eTrickType.TRICK_FLIP:
			return "Flip";
		case eTrickType.TRICK_ROLL:
			return "Roll";
		case eTrickType.TRICK_SPECIALFLIP:
			return "Special Fliptrick";
		case eTrickType.TRICK_SPECIALGRINDORSLIDE:
			return "Special Grind or Slide";
		case eTrickType.TRICK_SPECIALMANUAL:
			return "Special Manual";
		case eTrickType.TRICK_SPECIALGRAB:
			return "Special Grab";
		case eTrickType.TRICK_SPECIAL:
			return "Special Trick";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Expects an endless root holding a goals element. Each child of goals is a pool with min and
	/// max attributes, and each child of a pool is one goal template. Pool order is kept, which
	/// decides priority when level ranges overlap.
	/// </summary>
	private void loadEndlessGoalTypes()
	{
		EndlessGoalTypePools.Clear();
		XmlReader xmlReader = game.XmlManager.GetXmlReader(CXmlManager.eFile.Endless);
		XDocument xDocument = XDocument.Load(xmlReader);
		XElement endless = xDocument.Element("endless");
		XElement goals = endless.Element("goals");
		foreach (XElement poolNode in goals.Elements())
		{
			CGoalTypePool cGoalTypePool = new CGoalTypePool();
			// Parses with the invariant culture so a value like 1.5 reads the same under any
			// device locale.
			cGoalTypePool.LevelRange = new Vector2((float)Convert.ToDouble(poolNode.Attribute("min").Value, CultureInfo.InvariantCulture), (float)Convert.ToDouble(poolNode.Attribute("max").Value, CultureInfo.InvariantCulture));
			cGoalTypePool.GoalTypes = new List<CGoalType>();
			foreach (XElement goalNode in poolNode.Elements())
			{
				cGoalTypePool.GoalTypes.Add(loadEndlessGoalType(goalNode));
			}
			EndlessGoalTypePools.Add(cGoalTypePool);
		}
		// The reader is closed and the XmlManager's temporary document released once parsing
		// finishes.
		xmlReader.Close();
		game.XmlManager.DisposeTempDoc();
	}

	/// <summary>
	/// Each range needs both its min and max attributes. Without them Times defaults to 1..1,
	/// Amount to 0..0, and height, distance and time to -1..-1, which makeEndlessGoal treats as
	/// unused. Unlike career goals, InOneRun defaults to false here.
	/// </summary>
	private CGoalType loadEndlessGoalType(XElement goalNode)
	{
		CGoalType cGoalType = new CGoalType();
		cGoalType.GoalType = convertGoalTypeStringToEnum(goalNode.Attribute("type").Value.ToLower());
		cGoalType.TrickName = string.Empty;
		if (goalNode.Attribute("trick") != null)
		{
			cGoalType.TrickName = goalNode.Attribute("trick").Value;
		}
		cGoalType.TrickType = eTrickType.TRICK_NONE;
		if (goalNode.Attribute("trick_type") != null)
		{
			cGoalType.TrickType = convertTrickTypeStringToEnum(goalNode.Attribute("trick_type").Value.ToLower());
		}
		cGoalType.TimesRange = new Vector2(1f, 1f);
		if (goalNode.Attribute("times_min") != null && goalNode.Attribute("times_max") != null)
		{
			cGoalType.TimesRange = new Vector2((float)Convert.ToDouble(goalNode.Attribute("times_min").Value, CultureInfo.InvariantCulture), (float)Convert.ToDouble(goalNode.Attribute("times_max").Value, CultureInfo.InvariantCulture));
		}
		cGoalType.AmountRange = new Vector2(0f, 0f);
		if (goalNode.Attribute("amount_min") != null && goalNode.Attribute("amount_max") != null)
		{
			cGoalType.AmountRange = new Vector2((float)Convert.ToDouble(goalNode.Attribute("amount_min").Value, CultureInfo.InvariantCulture), (float)Convert.ToDouble(goalNode.Attribute("amount_max").Value, CultureInfo.InvariantCulture));
		}
		cGoalType.HeightRange = new Vector2(-1f, -1f);
		if (goalNode.Attribute("height_min") != null && goalNode.Attribute("height_max") != null)
		{
			cGoalType.HeightRange = new Vector2((float)Convert.ToDouble(goalNode.Attribute("height_min").Value, CultureInfo.InvariantCulture), (float)Convert.ToDouble(goalNode.Attribute("height_max").Value, CultureInfo.InvariantCulture));
		}
		cGoalType.DistanceRange = new Vector2(-1f, -1f);
		if (goalNode.Attribute("distance_min") != null && goalNode.Attribute("distance_max") != null)
		{
			cGoalType.DistanceRange = new Vector2((float)Convert.ToDouble(goalNode.Attribute("distance_min").Value, CultureInfo.InvariantCulture), (float)Convert.ToDouble(goalNode.Attribute("distance_max").Value, CultureInfo.InvariantCulture));
		}
		cGoalType.TimeRange = new Vector2(-1f, -1f);
		if (goalNode.Attribute("time_min") != null && goalNode.Attribute("time_max") != null)
		{
			cGoalType.TimeRange = new Vector2((float)Convert.ToDouble(goalNode.Attribute("time_min").Value, CultureInfo.InvariantCulture), (float)Convert.ToDouble(goalNode.Attribute("time_max").Value, CultureInfo.InvariantCulture));
		}
		cGoalType.InOneRun = false;
		if (goalNode.Attribute("one_run") != null)
		{
			cGoalType.InOneRun = goalNode.Attribute("one_run").Value.ToLower() == "true";
		}
		cGoalType.InOneCombo = false;
		if (goalNode.Attribute("one_combo") != null)
		{
			cGoalType.InOneCombo = goalNode.Attribute("one_combo").Value.ToLower() == "true";
		}
		cGoalType.InOneJump = false;
		if (goalNode.Attribute("one_jump") != null)
		{
			cGoalType.InOneJump = goalNode.Attribute("one_jump").Value.ToLower() == "true";
		}
		cGoalType.InOneBalance = false;
		if (goalNode.Attribute("one_balance") != null)
		{
			cGoalType.InOneBalance = goalNode.Attribute("one_balance").Value.ToLower() == "true";
		}
		cGoalType.InOneGrab = false;
		if (goalNode.Attribute("one_grab") != null)
		{
			cGoalType.InOneGrab = goalNode.Attribute("one_grab").Value.ToLower() == "true";
		}
		return cGoalType;
	}

	/// <summary>
	/// Logs every pool and template with one-based numbering, such as "2-3)" for the third template
	/// of the second pool.
	/// </summary>
	private void printEndlessGoalTypes()
	{
		int poolNumber = 1;
		int typeNumber = 1;
		Debug.Log("DEBUG: PRINTING ENDLESS GOAL TYPE POOLS");
		foreach (CGoalTypePool endlessGoalTypePool in EndlessGoalTypePools)
		{
			typeNumber = 1;
			Debug.Log(poolNumber + ") POOL RANGE min: " + endlessGoalTypePool.LevelRange.x + " max: " + endlessGoalTypePool.LevelRange.y);
			foreach (CGoalType goalType in endlessGoalTypePool.GoalTypes)
			{
				Debug.Log(poolNumber + "-" + typeNumber + ") trick: " + goalType.TrickName + ", type: " + goalType.TrickType + ", times: " + goalType.TimesRange.x + "-" + goalType.TimesRange.y + ", height: " + goalType.HeightRange.x + "-" + goalType.HeightRange.y + ", distance: " + goalType.DistanceRange.x + "-" + goalType.DistanceRange.y + ", time: " + goalType.TimeRange.x + "-" + goalType.TimeRange.y + ", one run: " + goalType.InOneRun + ", one combo:" + goalType.InOneCombo + ", one jump:" + goalType.InOneJump);
				typeNumber++;
			}
			poolNumber++;
		}
	}

	/// <summary>
	/// Callers already lowercase the string. Unknown values are logged and become GOAL_NONE instead
	/// of throwing.
	/// </summary>
	private eGoalType convertGoalTypeStringToEnum(string goalType)
	{
		switch (goalType.ToLower())
		{
		case "trick":
			return eGoalType.GOAL_TRICK;
		case "gap":
			return eGoalType.GOAL_GAP;
		case "bail":
			return eGoalType.GOAL_BAIL;
		case "usedrink":
			return eGoalType.GOAL_USEDRINK;
		case "findcoins":
			return eGoalType.GOAL_FINDCOINS;
		case "buygoal":
			return eGoalType.GOAL_BUYGOAL;
		case "useperk":
			return eGoalType.GOAL_USEPERK;
		case "dodailychallenge":
			return eGoalType.GOAL_DODAILYCHALLENGE;
		case "finish":
			return eGoalType.GOAL_FINISH;
		case "score":
			return eGoalType.GOAL_SCORE;
		case "combo":
			return eGoalType.GOAL_COMBO;
		case "jump":
			return eGoalType.GOAL_JUMP;
		case "findcareerpickup":
			return eGoalType.GOAL_FINDCAREERPICKUP;
		default:
			Debug.Log("Incorrect type in Goals.xml: " + goalType);
			return eGoalType.GOAL_NONE;
		}
	}

	/// <summary>
	/// Same mapping style for trick types: unknown values are logged and become TRICK_NONE.
	/// </summary>
	private eTrickType convertTrickTypeStringToEnum(string trickType)
	{
		switch (trickType.ToLower())
		{
		case "fliptrick":
			return eTrickType.TRICK_FLIPTRICK;
		case "grind":
			return eTrickType.TRICK_GRIND;
		case "slide":
			return eTrickType.TRICK_SLIDE;
		case "grindorslide":
			return eTrickType.TRICK_GRINDORSLIDE;
		case "manual":
			return eTrickType.TRICK_MANUAL;
		case "grab":
			return eTrickType.TRICK_GRAB;
		case "spin":
			return eTrickType.TRICK_SPIN;
		case "flip":
			return eTrickType.TRICK_FLIP;
		case "roll":
			return eTrickType.TRICK_ROLL;
		case "specialflip":
			return eTrickType.TRICK_SPECIALFLIP;
		case "specialgrindorslide":
			return eTrickType.TRICK_SPECIALGRINDORSLIDE;
		case "specialmanual":
			return eTrickType.TRICK_SPECIALMANUAL;
		case "specialgrab":
			return eTrickType.TRICK_SPECIALGRAB;
		case "special":
			return eTrickType.TRICK_SPECIAL;
		default:
			Debug.Log("Incorrect trick_type in Goals.xml: " + trickType);
			return eTrickType.TRICK_NONE;
		}
	}

	/// <summary>
	/// Adds the distance to the next multiple, so roundUp(437, 100) = 100 - 37 + 437 = 500.
	/// </summary>
	private int roundUp(int toRound, int toRoundTo)
	{
		return toRoundTo - toRound % toRoundTo + toRound;
	}

	/// <summary>
	/// Drops the remainder, so roundDown(437, 100) = 400.
	/// </summary>
	private int roundDown(int toRound, int toRoundTo)
	{
		return toRound - (toRound % toRoundTo);
	}
}
