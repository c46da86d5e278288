/*
 * Reads Rewards.xml once in Initialize into chances, crate reward tables, daily challenge rewards
 * and achievements, and passes the ad settings on to the game. For a run, OnBeginRun clears the
 * per-run counters and copies the base chances, perk buffs then replace those copies, callers ask
 * GetNextSpecialPickupType or TryGetCareerSpecialPickup what to place, OnPickup records what was
 * collected, and OnEndRun turns found crates and a beaten challenge into unlocks for the career or
 * endless manager. Opening a crate is SetCrateRewards, then OpenCrateReward for each reveal and
 * GetCurrentCrateUnlock for each special. Daily challenge state, crate counters and achievement
 * counts live in the save, so the save must be loaded before these run.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using Random = UnityEngine.Random;

/// <summary>
/// Owns the reward economy read from Rewards.xml: crate contents and per-run crate counters, pickup
/// values and chances, tokens to the next epic crate, the daily challenge, return rewards, the
/// achievement counters kept in the save, and social achievements and leaderboards.
/// </summary>
public class CRewardManager : MonoBehaviour
{
    #region vars
    // Index order is the order of the crate menu objects: packs first, then crates, epic to common.
    public enum eCrateType { CRATEPACK_EPIC, CRATEPACK_RARE, CRATEPACK_COMMON, CRATE_EPIC, CRATE_RARE, CRATE_COMMON, TOTAL,
        /// <summary>
        /// The PACK names share their values with the CRATEPACK members, so either name works in
        /// comparisons; TOTAL is 6, the number of real types.
        /// </summary>
        PACK_EPIC = CRATEPACK_EPIC, PACK_RARE = CRATEPACK_RARE, PACK_COMMON = CRATEPACK_COMMON };
    // Crate types run common to epic, so the best crate is the highest value.
    public enum eRewardType { REWARD_NONE, REWARD_COINLARGE, REWARD_DRINK, REWARD_GEM, REWARD_SPECIAL, REWARD_COMMONCRATE, REWARD_RARECRATE, REWARD_EPICCRATE };
    /// <summary>
    /// Each name is sent as the platform achievement id through ToString, so renaming a member
    /// changes the id that gets reported.
    /// </summary>
    public enum eSocialAchievement { COMMONER, RAREFINDS, DAILYSKATER, CRATEMASTER, CAREERSUBWAYS, CAREERROOFTOPS, ENDLESSTIER2, ENDLESSTIER3, ENDLESSTIER4, ENDLESSTIER5 };
    /// <summary>
    /// Also reported by name, so a member must match the leaderboard id.
    /// </summary>
    public enum eSocialLeaderboard { COMBO, GOALS };
    // The fifth day repeats for every later day of an unbroken run of days.
    public enum eDailyChallengeDay { DAY_FIRST, DAY_SECOND, DAY_THIRD, DAY_FOURTH, DAY_FIFTH };

    CGame game;

    // Crate reward tables and the crate's special class, indexed epic, rare, common (crate type - CRATE_EPIC).
    List<CRewardType>[] crateRewardTypes;
    /// <summary>
    /// Kept in the same tier order as crateRewardTypes, so an epic crate (tier 0) asks for epic
    /// specials.
    /// </summary>
    static readonly CCasManager.eCasClass[] crateCasClasses = { CCasManager.eCasClass.CAS_EPIC, CCasManager.eCasClass.CAS_RARE, CCasManager.eCasClass.CAS_COMMON };
    /// <summary>
    /// Specials drawn by the last SetCrateRewards, in reward order; crateUnlockIndex is the next
    /// one GetCurrentCrateUnlock returns. Both are reset for each crate.
    /// </summary>
    List<CCrateUnlock> crateUnlocks = new List<CCrateUnlock>();
    int crateUnlockIndex;

    // Chances are percentages compared with Random.value * 100.
    ObscuredInt maxCratePickups;
    ObscuredFloat crateChance, rareCrateChance, epicCrateChance, drinkChance, letterChance, largeCoinChance;
    /// <summary>
    /// Per-run copies of the base chances, set in OnBeginRun and raised by the perk buffs; the base
    /// values stay as loaded.
    /// </summary>
    ObscuredFloat crateChanceThisRun, drinkChanceThisRun;

    /// <summary>
    /// Crate rewards collected this run, in pickup order; read by CratesPickedUp, BestCratePickup
    /// and OnEndRun.
    /// </summary>
    List<eRewardType> cratePickups = new List<eRewardType>();
    /// <summary>
    /// Crates of today's daily reward not yet handed out one by one.
    /// </summary>
    ObscuredInt dailyChallengeCratesLeft;
    ObscuredFloat dailyUnlockHours, dailyExpireHours;
    ObscuredInt totalGoalProgress;
    /// <summary>
    /// Last skater x and the distance not yet counted, both for the current balance trick.
    /// </summary>
    float balancePrevious, balanceDistance;

    [HideInInspector] public int NumCratesSpawned;
    [HideInInspector] public int NumDrinksSpawned;
    #endregion

    [HideInInspector] public List<CReward> CrateRewards;
    [HideInInspector] public CReward[] DailyChallengeRewards;
    [HideInInspector] public List<CAchievement> Achievements;

    [HideInInspector] public string CommonCrateName;
    [HideInInspector] public string RareCrateName;
    [HideInInspector] public string EpicCrateName;
    [HideInInspector] public int TokensToNextEpicCrate;
    [HideInInspector] public int HudTokensToNextCrate;
    [HideInInspector] public string TokensToNExtEpicCrateString;

    [HideInInspector] public ObscuredInt CoinPickupBaseValue;
    [HideInInspector] public ObscuredInt EpicCoinPickupBaseValue;
    /// <summary>
    /// Per-run state reset by OnBeginRun; MaxCratePickupsThisRun starts at the loaded limit and may
    /// be changed by the crate perk.
    /// </summary>
    [HideInInspector] public int MaxCratePickupsThisRun;
    [HideInInspector] public int CratePickupsOpenedThisRun;
    [HideInInspector] public int TotalCratesAcquiredThisRun;
    [HideInInspector] public bool GotDrinkThisRun;
    [HideInInspector] public bool GotAllLettersThisRun;

    /// <summary>
    /// Loaded from the crates element; this class only stores them.
    /// </summary>
    [HideInInspector] public ObscuredFloat ChanceOfSpecialClothing;
    [HideInInspector] public ObscuredFloat ChanceOfSpecialTricks;
    [HideInInspector] public ObscuredFloat ChanceOfSpecialTrickUpgrades;
    [HideInInspector] public ObscuredFloat ChanceOfSpecialPerkUpgrades;
    [HideInInspector] public ObscuredFloat ChanceOfEpicSpecialFromRareCrate;
    [HideInInspector] public ObscuredFloat ChanceOfEpicSpecialFromCommonCrate;
    [HideInInspector] public ObscuredFloat ChanceOfRareSpecialFromCommonCrate;

    public int CratesPickedUp { get { return cratePickups.Count; } }
    /// <summary>
    /// Relies on the crate types being ordered by value: common and rare pickups give the rare
    /// crate, and no pickups give REWARD_NONE.
    /// </summary>
    public eRewardType BestCratePickup
    {
        get
        {
            eRewardType best = eRewardType.REWARD_NONE;
            foreach (eRewardType crate in cratePickups) { if (crate > best) best = crate; }
            return best;
        }
    }

    // Letters of today's challenge collected so far, kept in the save (5 = all of S-K-A-T-E).
    public int LetterIndex { get { return game.SaveManager.Save.DailyLetter; } }
    /// <summary>
    /// A value of 5 or more means every letter has been collected.
    /// </summary>
    public bool GotAllLetterPickups() { return LetterIndex >= 5; }
    public eDailyChallengeDay TodayIndex { get { return (eDailyChallengeDay)(int)game.SaveManager.Save.DailyToday; } }

    public void Initialize(CGame _game)
    {
        game = _game;
        CrateRewards = new List<CReward>();
        loadRewards();
    }

    public void OnBeginRun()
    {
        cratePickups.Clear();
        // The counters are cleared here, but the daily letters are not, since they live in the
        // save.
        CratePickupsOpenedThisRun = 0;
        TotalCratesAcquiredThisRun = 0;
        GotDrinkThisRun = false;
        GotAllLettersThisRun = false;
        // Perk buffs chosen after this point raise these for the run.
        MaxCratePickupsThisRun = maxCratePickups;
        crateChanceThisRun = crateChance;
        drinkChanceThisRun = drinkChance;
    }

    /// <summary>
    /// Queues this segment's found crates and a beaten daily challenge with the mode's unlocks,
    /// before the mode manager sorts them. A beaten challenge opens the next one dailyUnlockHours on.
    /// </summary>
    public void OnEndRun()
    {
        foreach (eRewardType crate in cratePickups)
        {
            CUnlock unlock = new CUnlock();
            // Found crate unlocks run common, rare, epic like the crate reward types.
            unlock.UnlockType = CUnlock.eUnlockType.UNLOCK_FOUNDCOMMONCRATE + (crate - eRewardType.REWARD_COMMONCRATE);
            unlock.Text = crateName(crate);
            addUnlock(unlock);
            countEarnedCrates(crate, 1);
        }
        // Added to, not replaced, so crates already counted this run are kept.
        TotalCratesAcquiredThisRun += cratePickups.Count;

        if (GotAllLettersThisRun)
        {
            CUnlock unlock = new CUnlock();
            unlock.UnlockType = CUnlock.eUnlockType.UNLOCK_BEATDAILYCHALLENGE;
            // Shown 1-based: DAY_FIRST reads "Challenge 1".
            unlock.Text = "Challenge " + ((int)TodayIndex + 1);
            addUnlock(unlock);
            IncrementAchievement(CAchievement.eType.DAILYCHALLENGES);
            game.GoalManager.OnCompleteDailyChallenge();
            // This time is what UpdateDailyChallenge waits on before opening the next challenge.
            game.SaveManager.Save.DailyUnlock = DateTime.Now.AddHours(dailyUnlockHours);
        }
    }

    public void ResetCratesPickedUp() { cratePickups.Clear(); }
    public void ResetGotAllLettersThisRun() { GotAllLettersThisRun = false; }
    public void IncrementCratePickupsOpenedThisRun() { CratePickupsOpenedThisRun++; }

    // The drink perk's buff adds percentage points to the drink chance.
    public void BuffChanceOfDrink(ObscuredFloat buff) { drinkChanceThisRun = drinkChance + buff; }

    // The crate perk's buff is the run's crate limit, and each purchased upgrade adds the perks'
    // crate chance increment to the crate chance.
    public void BuffMaxCratesAndCrateCoins(ObscuredFloat buff, ObscuredInt upgradeIndex)
    {
        // The float buff is truncated to a whole crate limit: 3.9 gives 3.
        MaxCratePickupsThisRun = (int)(float)buff;
        // E.g. crateChance 10, upgrade index 2 and increment 5 give a run chance of 20.
        crateChanceThisRun = crateChance + upgradeIndex * game.PerksManager.BuffCrateChanceIncrement;
    }

    #region pickups
    // The pickup collider hands each pickup here first, so the HUD it tells next reads the counts.
    public void OnPickup(CTriggerPickup.ePickupType type)
    {
        // Other pickup types, such as large coins, leave nothing recorded here.
        if (type == CTriggerPickup.ePickupType.DRINK) GotDrinkThisRun = true;
        else if (type == CTriggerPickup.ePickupType.CRATE_COMMON) cratePickups.Add(eRewardType.REWARD_COMMONCRATE);
        else if (type == CTriggerPickup.ePickupType.CRATE_RARE) cratePickups.Add(eRewardType.REWARD_RARECRATE);
        else if (type == CTriggerPickup.ePickupType.CRATE_EPIC) cratePickups.Add(eRewardType.REWARD_EPICCRATE);
        else if (type >= CTriggerPickup.ePickupType.LETTER_S && type <= CTriggerPickup.ePickupType.LETTER_E)
        {
            // Letters are counted in the save, so progress carries over between runs; the fifth
            // letter sets GotAllLettersThisRun.
            game.SaveManager.Save.DailyLetter++;
            GotAllLettersThisRun = GotAllLetterPickups();
        }
    }

    public CTriggerPickup.ePickupType TryGetCareerSpecialPickup(CTriggerPickup.ePickupType type)
    {
        // With drinkChanceThisRun 25, Random.value 0.2 gives 20 < 25 and places a drink; 0.3 gives
        // NONE.
        if (type == CTriggerPickup.ePickupType.DRINK)
            return Random.value * 100 < drinkChanceThisRun ? CTriggerPickup.ePickupType.DRINK : CTriggerPickup.ePickupType.NONE;
        // Any type other than a drink is treated as a crate slot: a crate of a rolled tier, or
        // NONE.
        return Random.value * 100 < crateChanceThisRun ? rollCratePickup() : CTriggerPickup.ePickupType.NONE;
    }

    // One special pickup per endless piece: the next missing letter, a crate while the run's limit
    // allows, a drink until one is collected, or a large coin.
    public CTriggerPickup.ePickupType GetNextSpecialPickupType()
    {
        // The offset gives the next missing letter: two collected gives the third letter, so the
        // letter pickups must stay consecutive in their enum.
        if (!GotAllLetterPickups() && Random.value * 100 < letterChance)
            return CTriggerPickup.ePickupType.LETTER_S + LetterIndex;
        // The limit counts crates both collected and opened this run: limit 3, two collected and
        // one opened places no more crates.
        if (CratesPickedUp + CratePickupsOpenedThisRun < MaxCratePickupsThisRun && Random.value * 100 < crateChanceThisRun)
            return rollCratePickup();
        if (!GotDrinkThisRun && Random.value * 100 < drinkChanceThisRun)
            return CTriggerPickup.ePickupType.DRINK;
        if (Random.value * 100 < largeCoinChance)
            return CTriggerPickup.ePickupType.LARGECOIN;
        return CTriggerPickup.ePickupType.NONE;
    }

    CTriggerPickup.ePickupType rollCratePickup()
    {
        // One roll, cumulative bands: epic below epicCrateChance, then rare, else common.
        float roll = Random.value * 100;
        // With epic 5 and rare 20, a roll of 3 is epic, 15 is rare and 40 is common.
        if (roll < epicCrateChance) return CTriggerPickup.ePickupType.CRATE_EPIC;
        if (roll < epicCrateChance + rareCrateChance) return CTriggerPickup.ePickupType.CRATE_RARE;
        return CTriggerPickup.ePickupType.CRATE_COMMON;
    }

    public void GotGap(string gapName)
    {
        Dictionary<string, int> gaps = game.SaveManager.Save.Gaps;
        CMenuRecords records = game.MenuManager.menuFrontEnd.menuRecords;
        int times;
        // A new gap is added with 1 and gets a new records item; a known gap has its count and
        // item raised by one.
        if (gaps.TryGetValue(gapName, out times))
        {
            gaps[gapName] = times + 1;
            records.UpdateGapItem(gapName, times + 1);
        }
        else
        {
            gaps.Add(gapName, 1);
            records.MakeGapItem(gapName, 1);
        }
        // Counted every time, repeats of a known gap included.
        IncrementAchievement(CAchievement.eType.GAPS);
    }
    #endregion

    #region crates
    /// <summary>
    /// Draws the rewards of one crate. A crate draws each reward from its type's table; a special
    /// draws an unlock through CProgressionManager and is granted at once (a special whose pools are
    /// used up is drawn again). A pack gives three rewards: its epic, rare and common crates.
    /// </summary>
    public void SetCrateRewards(int amount, eCrateType crateType)
    {
        CrateRewards.Clear();
        crateUnlocks.Clear();
        crateUnlockIndex = 0;

        // Packs are the values below CRATE_EPIC.
        if (crateType < eCrateType.CRATE_EPIC)
        {
            CConsumableItem pack = game.ShopManager.GetCratePackItem(crateType);
            float epic = pack.CrateChances[0], rare = pack.CrateChances[1], common = pack.CrateChances[2];
            // A pack's NumEpic epic crates are certain; each of the remaining Amount - NumEpic
            // crates is rolled. With Amount 5, NumEpic 1 and chances 10, 30, 60, four rolls are
            // made and a roll of 25 adds a rare crate.
            int[] counts = { pack.NumEpic, 0, 0 };
            for (int i = pack.NumEpic; i < pack.Amount; i++)
            {
                float roll = Random.value * (epic + rare + common);
                // The roll is scaled by the sum of the three chances, so they need not add up to
                // 100.
                counts[roll < epic ? 0 : roll < epic + rare ? 1 : 2]++;
            }
            for (int i = 0; i < counts.Length; i++)
            {
                CReward reward = new CReward();
                // i = 0, 1, 2 give the epic, rare and common crate types; all three rewards are
                // added, even with a count of 0.
                reward.Type = eRewardType.REWARD_EPICCRATE - i;
                reward.Value = counts[i];
                CrateRewards.Add(reward);
            }
            // A pack draws no specials, so crateUnlocks stays empty.
            return;
        }

        // Tier 0 is epic, 1 rare and 2 common, the order of crateRewardTypes and crateCasClasses.
        int tier = crateType - eCrateType.CRATE_EPIC;
        for (int i = 0; i < amount; i++)
        {
            CRewardType rewardType = pickRewardType(crateRewardTypes[tier]);
            CCrateUnlock unlock = null;
            if (rewardType.Type == eRewardType.REWARD_SPECIAL)
                unlock = game.ProgressionManager.GetCrateUnlock(crateCasClasses[tier]);
            // When no unlock is left for this class, the type is drawn again until it is not a
            // special, so such a slot gives an ordinary reward and unlock stays null.
            while (rewardType.Type == eRewardType.REWARD_SPECIAL && unlock == null)
                rewardType = pickRewardType(crateRewardTypes[tier]);

            CReward reward = new CReward();
            reward.Type = rewardType.Type;
            Vector2 range = rewardType.ValueRange;
            // Random.Range with ints excludes its maximum, so the + 1 makes max reachable: min 2,
            // max 4 gives 2, 3 or 4.
            reward.Value = Random.Range((int)range.x, (int)range.y + 1);
            if (unlock != null)
            {
                // The unlock is applied at draw time, before the player sees the reveal.
                grantCrateUnlock(reward, unlock);
                crateUnlocks.Add(unlock);
            }
            CrateRewards.Add(reward);
        }
    }

    // The menu asks once per special reward, in reward order, so each call moves to the next one.
    public CCrateUnlock GetCurrentCrateUnlock() { return crateUnlocks[crateUnlockIndex++]; }

    // Grants one revealed reward; true when it was the crate's last.
    public bool OpenCrateReward(int index)
    {
        giveReward(CrateRewards[index]);
        // With three rewards, index 2 returns true.
        return index >= CrateRewards.Count - 1;
    }

    public void GetAdRewardCrate(CUnlock.eUnlockType unlockType)
    {
        // Any ad unlock type other than the epic and rare ones gives a common crate.
        eRewardType crate = unlockType == CUnlock.eUnlockType.UNLOCK_ADCRATEEPIC ? eRewardType.REWARD_EPICCRATE :
            unlockType == CUnlock.eUnlockType.UNLOCK_ADCRATERARE ? eRewardType.REWARD_RARECRATE : eRewardType.REWARD_COMMONCRATE;
        CUnlock unlock = new CUnlock();
        unlock.UnlockType = unlockType;
        unlock.Text = crateName(crate);
        addUnlock(unlock);
        countEarnedCrates(crate, 1);
    }

    public void UpdateTokensToNextEpicCrate()
    {
        // Checks are the saved endless checks plus the goals completed this run.
        UpdateTokensToNextEpicCrate(game.SaveManager.Save.EndlessChecks + game.GoalManager.GoalsCompletedThisRun);
    }

    public void UpdateTokensToNextEpicCrate(int checks)
    {
        // Clamped at zero: 10 tokens and 12 checks show 0.
        HudTokensToNextCrate = Math.Max(0, TokensToNextEpicCrate - checks);
        TokensToNExtEpicCrateString = HudTokensToNextCrate + " more to " + EpicCrateName;
    }

    CRewardType pickRewardType(List<CRewardType> types)
    {
        float total = 0;
        foreach (CRewardType type in types) total += type.Chance;
        // Weighted draw: with chances 50, 30, 20 a roll of 65 passes the first (65 - 50 = 15) and
        // stops at the second, since 15 < 30.
        float roll = Random.value * total;
        foreach (CRewardType type in types)
        {
            if (roll < type.Chance) return type;
            roll -= type.Chance;
        }
        // Random.value can return 1, making the roll equal the total and pass every entry, so the
        // last type is returned.
        return types[types.Count - 1];
    }

    void grantCrateUnlock(CReward reward, CCrateUnlock unlock)
    {
        // Cleared first so gear and trick specials show no level.
        reward.SpecialLevel = string.Empty;
        switch (unlock.Type)
        {
            case CCrateUnlock.eType.CAS:
                unlock.Item.SetUnlocked(true);
                reward.SpecialTitle = "New Gear";
                reward.SpecialText = unlock.Item.displayName;
                break;
            case CCrateUnlock.eType.TRICK:
                unlock.Action.SetUnlocked(true);
                reward.SpecialTitle = "New Trick";
                reward.SpecialText = unlock.Action.DisplayName;
                break;
            case CCrateUnlock.eType.TRICKUPGRADE:
                // The level text is built after the index has been raised, so going from 0 to 1
                // shows "Level 2".
                unlock.Action.SetUpgradeUnlockedIndex(unlock.Action.UpgradeUnlockedIndex + 1);
                reward.SpecialTitle = "Trick Upgrade";
                reward.SpecialText = unlock.Action.DisplayName;
                reward.SpecialLevel = "Level " + (unlock.Action.UpgradeUnlockedIndex + 1);
                break;
            case CCrateUnlock.eType.PERKUPGRADE:
                unlock.Perk.SetUpgradeUnlockedIndex(unlock.Perk.UpgradeUnlockedIndex + 1);
                reward.SpecialTitle = "Perk Upgrade";
                reward.SpecialText = unlock.Perk.Name;
                reward.SpecialLevel = "Level " + (unlock.Perk.UpgradeUnlockedIndex + 1);
                break;
        }
    }

    void giveReward(CReward reward)
    {
        // Specials and REWARD_NONE match no case and grant nothing here; Acquired is set for every
        // type.
        switch (reward.Type)
        {
            case eRewardType.REWARD_COINLARGE: game.InventoryManager.AddCoins(reward.Value); break;
            case eRewardType.REWARD_DRINK: game.InventoryManager.AddDrinks(reward.Value); break;
            case eRewardType.REWARD_GEM: game.InventoryManager.AddGems(reward.Value); break;
            // Crate rewards add crates to the inventory rather than opening them.
            case eRewardType.REWARD_EPICCRATE: game.InventoryManager.AddCratesOrPacks(eCrateType.CRATE_EPIC, reward.Value); break;
            case eRewardType.REWARD_RARECRATE: game.InventoryManager.AddCratesOrPacks(eCrateType.CRATE_RARE, reward.Value); break;
            case eRewardType.REWARD_COMMONCRATE: game.InventoryManager.AddCratesOrPacks(eCrateType.CRATE_COMMON, reward.Value); break;
        }
        reward.Acquired = true;
    }

    string crateName(eRewardType crate)
    {
        // Anything other than the epic and rare types gets the common name.
        return crate == eRewardType.REWARD_EPICCRATE ? EpicCrateName : crate == eRewardType.REWARD_RARECRATE ? RareCrateName : CommonCrateName;
    }

    // The crate achievements read these save counters.
    void countEarnedCrates(eRewardType crate, int count)
    {
        CSave save = game.SaveManager.Save;
        if (crate == eRewardType.REWARD_EPICCRATE) save.EarnedEpicCrates = save.EarnedEpicCrates + count;
        else if (crate == eRewardType.REWARD_RARECRATE) save.EarnedRareCrates = save.EarnedRareCrates + count;
        else save.EarnedCommonCrates = save.EarnedCommonCrates + count;
    }

    void addUnlock(CUnlock unlock)
    {
        // Every mode other than career goes to the endless manager.
        if (game.GameMode == CGame.eGameMode.MODE_CAREER) game.CareerManager.AddUnlockUnlockedThisRun(unlock);
        else game.EndlessManager.AddUnlockUnlockedThisRun(unlock);
    }
    #endregion

    #region daily challenge and progression
    /// <summary>
    /// A completed challenge waits for DailyUnlock, then the next day opens; it continues the run of
    /// days only if opened within dailyExpireHours of DailyUnlock. An uncompleted one that passes
    /// DailyExpire starts again from the first day. Either way the letters start over and the new
    /// challenge expires dailyExpireHours from now.
    /// </summary>
    public void UpdateDailyChallenge()
    {
        CSave save = game.SaveManager.Save;
        DateTime now = DateTime.Now;
        bool completed = GotAllLetterPickups();
        // A completed challenge waits for DailyUnlock and an uncompleted one for DailyExpire;
        // before that time nothing changes.
        if (now < (completed ? save.DailyUnlock : save.DailyExpire)) return;

        // With dailyExpireHours 24 and DailyUnlock at 08:00, a completed challenge opened at 20:00
        // moves on a day (capped at DAY_FIFTH); opened 25 hours later it falls back to the first
        // day, as does an uncompleted one.
        save.DailyToday = completed && now < save.DailyUnlock.AddHours(dailyExpireHours) ? Math.Min(save.DailyToday + 1, (int)eDailyChallengeDay.DAY_FIFTH) : 0;
        save.DailyLetter = 0;
        // DailyUnlock moves to now; beating the new challenge replaces it in OnEndRun.
        save.DailyUnlock = now;
        save.DailyExpire = now.AddHours(dailyExpireHours);
        // Rewards of the days before today are marked taken: on the third day indices 0 and 1 are.
        for (int i = 0; i < DailyChallengeRewards.Length; i++) DailyChallengeRewards[i].Acquired = i < (int)TodayIndex;
    }

    // Takes today's reward; crates go to the inventory and are then opened one by one.
    public void OpenDailyChallengeReward()
    {
        CReward reward = DailyChallengeRewards[(int)TodayIndex];
        giveReward(reward);
        dailyChallengeCratesLeft = 0;
        // The three crate types are the highest values, so this test picks out crate rewards,
        // whose Value is the number of crates to open.
        if (reward.Type >= eRewardType.REWARD_COMMONCRATE)
        {
            dailyChallengeCratesLeft = reward.Value;
            countEarnedCrates(reward.Type, reward.Value);
        }
    }

    /// <summary>
    /// Takes the first crate without returning its type, since the caller already has the reward.
    /// </summary>
    public void TakeFirstDailyChallengeCrateReward() { dailyChallengeCratesLeft--; }

    public eRewardType GetNextDailyChallengeCrateReward()
    {
        // Returns REWARD_NONE once all of today's crates are used.
        if (dailyChallengeCratesLeft <= 0) return eRewardType.REWARD_NONE;
        dailyChallengeCratesLeft--;
        return DailyChallengeRewards[(int)TodayIndex].Type;
    }

    // Collected letters show solid, the rest faded.
    public void UpdateDailyChallengeProgressUI(List<TextMeshProUGUI> letters)
    {
        // With two letters collected the first two are white and the rest faded.
        for (int i = 0; i < letters.Count; i++)
            letters[i].color = i < LetterIndex ? Color.white : new Color(1f, 1f, 1f, 0.3f);
    }

    // Return rewards fall due after 3, 7 and 15 days away, as in a new save.
    public void UpdateReturnRewards()
    {
        CSave save = game.SaveManager.Save;
        DateTime now = DateTime.Now;
        save.ReturnRewardDateShort = now.AddDays(3);
        save.ReturnRewardDateMedium = now.AddDays(7);
        save.ReturnRewardDateLong = now.AddDays(15);
    }

    // Career and endless progression averaged, as a percentage.
    public void UpdateGlobalProgression()
    {
        // E.g. career 60 and endless 40 give 50.
        totalGoalProgress = (game.CareerManager.GetCareerProgression() + game.EndlessManager.GetEndlessProgression()) / 2;
    }

    public int GetTotalGoalProgress() { return totalGoalProgress; }
    #endregion

    #region achievements and social
    public void IncrementAchievement(CAchievement.eType type) { Achievements[(int)type].Increment(); }

    // Syncs the counters with the save, then shows them in the records.
    public void UpdateAchievements()
    {
        foreach (CAchievement achievement in Achievements) achievement.Update();
        game.MenuManager.menuFrontEnd.menuRecords.UpdateAchievements();
    }

    /// <summary>
    /// Maps an achievement index to its save counter; a type not listed, and any unknown index,
    /// reads EarnedCoins. SaveAchievementCount must keep the same mapping.
    /// </summary>
    public ObscuredInt GetSavedAchievementCount(int index)
    {
        CSave save = game.SaveManager.Save;
        switch ((CAchievement.eType)index)
        {
            case CAchievement.eType.GOALS: return save.CompletedGoals;
            case CAchievement.eType.DAILYCHALLENGES: return save.CompletedDailyChallenges;
            case CAchievement.eType.GAPS: return save.CompletedGaps;
            case CAchievement.eType.RAMPSSMASHED: return save.RampsSmashed;
            case CAchievement.eType.CAMERASSMASHED: return save.CamerasSmashed;
            case CAchievement.eType.DONUTSSMASHED: return save.DonutsSmashed;
            case CAchievement.eType.GRATESSMASHED: return save.GratesSmashed;
            case CAchievement.eType.PEDESTRIANSSTOKED: return save.PedestriansStoked;
            case CAchievement.eType.BIRDSSTARTLED: return save.BirdsStartled;
            case CAchievement.eType.OLLIES: return save.Ollies;
            case CAchievement.eType.WALLPLANTS: return save.Wallplants;
            case CAchievement.eType.VERTAIRS: return save.VertAirs;
            case CAchievement.eType.TRANSFERS: return save.Transfers;
            case CAchievement.eType.SPINS: return save.Spins;
            case CAchievement.eType.FLIPS: return save.Flips;
            case CAchievement.eType.ROLLS: return save.Rolls;
            case CAchievement.eType.FLIPTRICKS: return save.Fliptricks;
            case CAchievement.eType.MANUALS: return save.Manuals;
            case CAchievement.eType.MANUALDISTANCE: return save.ManualDistance;
            case CAchievement.eType.NOSEMANUALS: return save.NoseManuals;
            case CAchievement.eType.NOSEMANUALDISTANCE: return save.NoseManualDistance;
            case CAchievement.eType.GRINDS: return save.Grinds;
            case CAchievement.eType.GRINDDISTANCE: return save.GrindDistance;
            case CAchievement.eType.SLIDES: return save.Slides;
            case CAchievement.eType.SLIDEDISTANCE: return save.SlideDistance;
            case CAchievement.eType.GRABS: return save.Grabs;
            case CAchievement.eType.BAILS: return save.Bails;
            case CAchievement.eType.EPICCRATES: return save.EarnedEpicCrates;
            case CAchievement.eType.RARECRATES: return save.EarnedRareCrates;
            case CAchievement.eType.COMMONCRATES: return save.EarnedCommonCrates;
            case CAchievement.eType.DRINKS: return save.EarnedDrinks;
            default: return save.EarnedCoins;
        }
    }

    /// <summary>
    /// Mirror of GetSavedAchievementCount, so an unlisted index writes EarnedCoins.
    /// </summary>
    public void SaveAchievementCount(int index, ObscuredInt count)
    {
        CSave save = game.SaveManager.Save;
        switch ((CAchievement.eType)index)
        {
            case CAchievement.eType.GOALS: save.CompletedGoals = count; break;
            case CAchievement.eType.DAILYCHALLENGES: save.CompletedDailyChallenges = count; break;
            case CAchievement.eType.GAPS: save.CompletedGaps = count; break;
            case CAchievement.eType.RAMPSSMASHED: save.RampsSmashed = count; break;
            case CAchievement.eType.CAMERASSMASHED: save.CamerasSmashed = count; break;
            case CAchievement.eType.DONUTSSMASHED: save.DonutsSmashed = count; break;
            case CAchievement.eType.GRATESSMASHED: save.GratesSmashed = count; break;
            case CAchievement.eType.PEDESTRIANSSTOKED: save.PedestriansStoked = count; break;
            case CAchievement.eType.BIRDSSTARTLED: save.BirdsStartled = count; break;
            case CAchievement.eType.OLLIES: save.Ollies = count; break;
            case CAchievement.eType.WALLPLANTS: save.Wallplants = count; break;
            case CAchievement.eType.VERTAIRS: save.VertAirs = count; break;
            case CAchievement.eType.TRANSFERS: save.Transfers = count; break;
            case CAchievement.eType.SPINS: save.Spins = count; break;
            case CAchievement.eType.FLIPS: save.Flips = count; break;
            case CAchievement.eType.ROLLS: save.Rolls = count; break;
            case CAchievement.eType.FLIPTRICKS: save.Fliptricks = count; break;
            case CAchievement.eType.MANUALS: save.Manuals = count; break;
            case CAchievement.eType.MANUALDISTANCE: save.ManualDistance = count; break;
            case CAchievement.eType.NOSEMANUALS: save.NoseManuals = count; break;
            case CAchievement.eType.NOSEMANUALDISTANCE: save.NoseManualDistance = count; break;
            case CAchievement.eType.GRINDS: save.Grinds = count; break;
            case CAchievement.eType.GRINDDISTANCE: save.GrindDistance = count; break;
            case CAchievement.eType.SLIDES: save.Slides = count; break;
            case CAchievement.eType.SLIDEDISTANCE: save.SlideDistance = count; break;
            case CAchievement.eType.GRABS: save.Grabs = count; break;
            case CAchievement.eType.BAILS: save.Bails = count; break;
            case CAchievement.eType.EPICCRATES: save.EarnedEpicCrates = count; break;
            case CAchievement.eType.RARECRATES: save.EarnedRareCrates = count; break;
            case CAchievement.eType.COMMONCRATES: save.EarnedCommonCrates = count; break;
            case CAchievement.eType.DRINKS: save.EarnedDrinks = count; break;
            default: save.EarnedCoins = count; break;
        }
    }

    public void OnBeginBalance()
    {
        // Records the start x so the first update measures from here.
        balancePrevious = game.skater.xForm.position.x;
        balanceDistance = 0f;
    }

    // Each whole metre balanced counts once toward the distance achievement of the balance trick.
    public void OnUpdateBalance()
    {
        // Only x distance counts, taken as an absolute value, so moving back also adds.
        balanceDistance += Mathf.Abs(game.skater.xForm.position.x - balancePrevious);
        balancePrevious = game.skater.xForm.position.x;
        CSkaterActionManager actions = game.SkaterActionManager;
        // A nose manual is checked first, then manuals, then grinds; anything else is counted as a
        // slide.
        CAchievement.eType type = actions.currentSkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_NOSEMANUAL ? CAchievement.eType.NOSEMANUALDISTANCE :
            actions.IsInManual() ? CAchievement.eType.MANUALDISTANCE : actions.IsGrinding() ? CAchievement.eType.GRINDDISTANCE : CAchievement.eType.SLIDEDISTANCE;
        // Whole metres only, with the rest kept: 2.7 gives two increments and leaves 0.7 for the
        // next update.
        for (; balanceDistance >= 1f; balanceDistance -= 1f) IncrementAchievement(type);
    }

    // Reported under the enum names, and only when signed in.
    public void UpdateSocialAchievement(eSocialAchievement achievement)
    {
        // The result of the report is ignored.
        if (Social.localUser.authenticated)
            Social.ReportProgress(achievement.ToString(), 100.0, (bool success) => { });
    }

    public void ReportSocialLeaderboard(eSocialLeaderboard leaderboard, int score)
    {
        if (Social.localUser.authenticated)
            Social.ReportScore(score, leaderboard.ToString(), (bool success) => { });
    }
    #endregion

    #region XML
    private void loadRewards()
    {
        // The whole file is loaded into an XDocument; a missing element or attribute makes .Value
        // throw and stops the load.
        XmlReader xml = game.XmlManager.GetXmlReader(CXmlManager.eFile.Rewards);
        XDocument XDoc = XDocument.Load(xml);
        XElement rewards = XDoc.Element("rewards");

        XElement ads = rewards.Element("ads");
        // The attributes are passed in the parameter order of SetAdSettings, so the two must be
        // changed together.
        game.SetAdSettings(toInt(ads, "tipThreshold"), toInt(ads, "chanceAdThreshold"), toFloat(ads, "chanceOfAdBeforeChanceOfAdThreshold"),
            toInt(ads, "numCashInsSwapOurAd"), toInt(ads, "minimumTimeForAd"), toFloat(ads, "chanceOfPaidCustomerOffer"),
            toInt(ads, "sponsorAdInterstitialTime"), toInt(ads, "sponsorAdRewardTime"), ads.Attribute("sponsorContactUsLink").Value);

        XElement pickups = rewards.Element("pickups");
        CoinPickupBaseValue = toInt(pickups, "coinValue");
        EpicCoinPickupBaseValue = toInt(pickups, "epicCoinValue");
        maxCratePickups = toInt(pickups, "maxCrates");
        crateChance = toFloat(pickups, "crateChance");
        rareCrateChance = toFloat(pickups, "rareCrateChance");
        epicCrateChance = toFloat(pickups, "epicCrateChance");
        drinkChance = toFloat(pickups, "drinkChance");
        letterChance = toFloat(pickups, "letterChance");
        largeCoinChance = toFloat(pickups, "largeCoinChance");

        XElement crates = rewards.Element("crates");
        CommonCrateName = crates.Attribute("commonName").Value;
        RareCrateName = crates.Attribute("rareName").Value;
        EpicCrateName = crates.Attribute("epicName").Value;
        TokensToNextEpicCrate = toInt(crates, "tokensToEpicCrate");
        ChanceOfSpecialClothing = toFloat(crates, "specialClothing");
        ChanceOfSpecialTricks = toFloat(crates, "specialTricks");
        ChanceOfSpecialTrickUpgrades = toFloat(crates, "specialTrickUpgrades");
        ChanceOfSpecialPerkUpgrades = toFloat(crates, "specialPerkUpgrades");
        ChanceOfEpicSpecialFromRareCrate = toFloat(crates, "epicFromRare");
        ChanceOfEpicSpecialFromCommonCrate = toFloat(crates, "epicFromCommon");
        ChanceOfRareSpecialFromCommonCrate = toFloat(crates, "rareFromCommon");
        // Reward tables in the order epic, rare, common; type is an eRewardType name.
        string[] tables = { "epic", "rare", "common" };
        crateRewardTypes = new List<CRewardType>[tables.Length];
        for (int t = 0; t < tables.Length; t++)
        {
            crateRewardTypes[t] = new List<CRewardType>();
            foreach (XElement r in crates.Element(tables[t]).Elements())
            {
                CRewardType rewardType = new CRewardType();
                // Enum.Parse is case-sensitive here, so type must spell an eRewardType member
                // exactly or the load throws.
                rewardType.Type = (eRewardType)Enum.Parse(typeof(eRewardType), r.Attribute("type").Value);
                rewardType.Chance = toFloat(r, "chance");
                // Whole min and max are kept as Vector2 floats and cast back to int in
                // SetCrateRewards.
                rewardType.ValueRange = new Vector2(toInt(r, "min"), toInt(r, "max"));
                crateRewardTypes[t].Add(rewardType);
            }
        }

        // One reward per eDailyChallengeDay, in order.
        XElement daily = rewards.Element("daily");
        // Hours used by OnEndRun and UpdateDailyChallenge to time the next unlock and expiry.
        dailyUnlockHours = toFloat(daily, "unlockHours");
        dailyExpireHours = toFloat(daily, "expireHours");
        List<CReward> days = new List<CReward>();
        foreach (XElement d in daily.Elements())
        {
            CReward reward = new CReward();
            reward.Type = (eRewardType)Enum.Parse(typeof(eRewardType), d.Attribute("type").Value);
            reward.Value = toInt(d, "value");
            days.Add(reward);
        }
        DailyChallengeRewards = days.ToArray();

        // One achievement per CAchievement.eType, in order; steps are comma separated counts.
        Achievements = new List<CAchievement>();
        foreach (XElement a in rewards.Element("achievements").Elements())
        {
            CAchievement achievement = new CAchievement();
            achievement.DisplayName = a.Attribute("name").Value;
            achievement.Steps = new List<int>();
            foreach (string step in a.Attribute("steps").Value.Split(',')) achievement.Steps.Add(Convert.ToInt32(step));
            // The index passed to Init is the achievement's place in the list, the value its eType
            // and save counter are read by.
            achievement.Init(this, Achievements.Count);
            Achievements.Add(achievement);
        }

        xml.Close();
        // The temporary document is released once every value has been copied out.
        game.XmlManager.DisposeTempDoc();
    }

    static int toInt(XElement e, string name) { return Convert.ToInt32(e.Attribute(name).Value); }
    /// <summary>
    /// Invariant culture makes "0.5" parse the same on every device locale.
    /// </summary>
    static float toFloat(XElement e, string name) { return (float)Convert.ToDouble(e.Attribute(name).Value, CultureInfo.InvariantCulture); }
    #endregion
}
