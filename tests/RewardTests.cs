using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Crates, the daily challenge, return rewards and achievements.
public class RewardTests
{
    static Play AtMenu(Action<CSave> data) { return Play.AtMenu(data); }

    // Unlocked gear and tricks and unlocked upgrade levels: a crate's special reward adds one.
    static int unlocks(CSave save)
    {
        return save.Cas.Values.Count(c => c.Unlocked) + save.Tricks.Values.Count(t => t.Unlocked)
            + save.Tricks.Values.Sum(t => (int)t.UpgradeUnlockedIndex) + save.Perks.Values.Sum(p => (int)p.UpgradeUnlockedIndex);
    }

    static int sum(List<CReward> rewards, CRewardManager.eRewardType type)
    {
        return rewards.Where(r => r.Type == type).Sum(r => (int)r.Value);
    }

    [Fact]
    public void CratesOpenOneAtATimeGrantEachRewardAndAreSaved()
    {
        Play play = AtMenu(save => { save.CratesEpic = 1; save.CratesCommon = 1; });
        CMenuCrate menuCrate = play.Game.MenuManager.menuCrate;
        int before = unlocks(play.Game.SaveManager.Save);
        Assert.Contains("CrateNotificationText: 2", play.Screen());

        Assert.Contains("CrateTypeText: Epic Crate", play.Do("CMenuMain.btnCrates"));
        play.Do("CMenuCrateMain.btnRewards");
        Assert.Equal(CMenuCrate.eState.REWARDS, menuCrate.State);
        play.Do("CMenuHeader.btnBack");
        Assert.Equal(CMenuCrate.eState.MAIN, menuCrate.State);

        var got = new List<CReward>();
        string shown = play.Do("CMenuCrateMain.btnReveal");
        Assert.All(new[] { "EpicRewardNode01/", "EpicRewardNode02/", "EpicRewardNode03/" }, node => Assert.Contains(node, shown));
        got.AddRange(play.Game.RewardManager.CrateRewards);
        Assert.Equal(3, got.Count);
        play.Do("CMenuCrateReveal.btnTakeRewards");
        play.Do("wait 1");
        Assert.Contains("CrateTypeText: Common Crate", play.Screen());
        Assert.DoesNotContain("RewardNode", play.Screen());

        play.Do("CMenuCrateMain.btnReveal");
        got.AddRange(play.Game.RewardManager.CrateRewards);
        Assert.Equal(4, got.Count);
        play.Do("CMenuCrateReveal.btnTakeRewards");
        play.Do("wait 1");
        Assert.Equal(CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN, play.Game.MenuManager.menuFrontEnd.FrontEndState);
        Assert.All(got, r => Assert.True((bool)r.Acquired));

        CSave saved = new Play(play.SaveFolder).Game.SaveManager.Save;
        Assert.Equal(0, saved.CratesEpic + saved.CratesCommon);
        Assert.Equal(sum(got, CRewardManager.eRewardType.REWARD_COINLARGE), (int)saved.Coins);
        Assert.Equal(sum(got, CRewardManager.eRewardType.REWARD_DRINK), (int)saved.Drinks);
        Assert.Equal(sum(got, CRewardManager.eRewardType.REWARD_GEM), (int)saved.Gems);
        Assert.Equal(before + got.Count(r => r.Type == CRewardManager.eRewardType.REWARD_SPECIAL), unlocks(saved));
    }

    [Fact]
    public void EachCrateDrawsFromItsOwnTableAndAPackGivesItsCrates()
    {
        Play play = Play.AtFrontEnd();
        CRewardManager rewards = play.Game.RewardManager;
        // Coin ranges of the epic, rare and common tables in Rewards.xml; only epic and rare hold gems.
        var crates = new[] { (CRewardManager.eCrateType.CRATE_EPIC, 3, 500, 1500), (CRewardManager.eCrateType.CRATE_RARE, 2, 200, 600), (CRewardManager.eCrateType.CRATE_COMMON, 1, 50, 250) };
        foreach (var (type, amount, min, max) in crates)
        {
            // Enough crates to use up the first epic pool's upgrades of unlocked tricks.
            for (int i = 0; i < 30; i++)
            {
                rewards.SetCrateRewards(amount, type);
                Assert.Equal(amount, rewards.CrateRewards.Count);
                Assert.All(rewards.CrateRewards.Where(r => r.Type == CRewardManager.eRewardType.REWARD_COINLARGE), r => Assert.InRange((int)r.Value, min, max));
                Assert.All(rewards.CrateRewards.Where(r => r.Type == CRewardManager.eRewardType.REWARD_SPECIAL), r => Assert.NotEmpty(r.SpecialText));
                Assert.DoesNotContain(rewards.CrateRewards, r => type == CRewardManager.eCrateType.CRATE_COMMON && r.Type == CRewardManager.eRewardType.REWARD_GEM);
            }
        }

        CConsumableItem pack = play.Game.ShopManager.GetCratePackItem(CRewardManager.eCrateType.CRATEPACK_RARE);
        rewards.SetCrateRewards(3, CRewardManager.eCrateType.CRATEPACK_RARE);
        Assert.Equal(new[] { CRewardManager.eRewardType.REWARD_EPICCRATE, CRewardManager.eRewardType.REWARD_RARECRATE, CRewardManager.eRewardType.REWARD_COMMONCRATE },
            rewards.CrateRewards.Select(r => r.Type));
        Assert.Equal((int)pack.Amount, rewards.CrateRewards.Sum(r => (int)r.Value));
        Assert.True(rewards.CrateRewards[0].Value >= pack.NumEpic);
        Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => rewards.OpenCrateReward(i)));
        CSave save = play.Game.SaveManager.Save;
        Assert.Equal(rewards.CrateRewards.Select(r => (int)r.Value), new[] { (int)save.CratesEpic, (int)save.CratesRare, (int)save.CratesCommon });
    }

    [Fact]
    public void TheDailyChallengeMovesOnADayOnlyWhenDoneAndOpenedInTime()
    {
        Play play = Play.AtFrontEnd();
        CSave save = play.Game.SaveManager.Save;
        CRewardManager rewards = play.Game.RewardManager;
        // Letters found, the day before, hours since the next day unlocked (or since today expired), then the day and letters after.
        var days = new[] {
            (5, 0, 1.0, 1, 0), (5, 3, 1.0, 4, 0), (5, 4, 1.0, 4, 0),   // done: the next day opens, the fifth repeats
            (5, 2, 17.0, 0, 0),                                       // done, but opened after the 16 h window: back to the first
            (5, 2, -1.0, 2, 5),                                       // done, the next day not yet unlocked
            (3, 2, 1.0, 0, 0), (3, 2, -1.0, 2, 3) };                  // not done: expired starts over, else it waits
        foreach (var (letters, today, hoursAgo, dayAfter, lettersAfter) in days)
        {
            save.DailyLetter = letters;
            save.DailyToday = today;
            save.DailyUnlock = save.DailyExpire = DateTime.Now.AddHours(-hoursAgo);
            rewards.UpdateDailyChallenge();
            Assert.Equal((dayAfter, lettersAfter), ((int)save.DailyToday, (int)save.DailyLetter));
            // A new challenge: the days before it count as taken, it and those after it not.
            if (lettersAfter == 0) { Assert.Equal(Enumerable.Range(0, 5).Select(d => d < dayAfter), rewards.DailyChallengeRewards.Select(r => (bool)r.Acquired)); }
        }
    }

    // The return-reward dates as the last visit of hoursAgo sets them: 3, 7 and 15 days on.
    static void lastVisit(CSave save, double hoursAgo)
    {
        DateTime last = DateTime.Now.AddHours(-hoursAgo);
        save.ReturnRewardDateShort = last.AddDays(3);
        save.ReturnRewardDateMedium = last.AddDays(7);
        save.ReturnRewardDateLong = last.AddDays(15);
        save.CratesCommon = save.CratesRare = save.CratesEpic = 0;
    }

    [Fact]
    public void ComingBackAfterDaysAwayGivesCratesByTheDays()
    {
        Play play = AtMenu(save => lastVisit(save, 3 * 24 + 1));
        Assert.Contains("RewardItemText: Common Crates", play.Screen());
        Assert.Contains("CrateNotificationText: 2", play.Screen());

        // Hours away, then the common, rare and epic crates given: the 3- and 7-day windows last 16 h, the 15-day one for good.
        var windows = new[] { (3 * 24 + 17, 0, 0, 0), (7 * 24 + 1, 0, 2, 0), (20 * 24, 0, 0, 2) };
        foreach (var (hoursAgo, common, rare, epic) in windows)
        {
            lastVisit(play.Game.SaveManager.Save, hoursAgo);
            play.Game.SaveManager.SaveGame();
            play = new Play(play.SaveFolder);
            CSave save = play.Game.SaveManager.Save;
            Assert.Equal((common, rare, epic), ((int)save.CratesCommon, (int)save.CratesRare, (int)save.CratesEpic));
            Assert.True(save.ReturnRewardDateShort > DateTime.Now.AddDays(2));
        }
    }

    [Fact]
    public void TheDailyChallengeShowsTodayOnTheClockThenLeadsToTheShopOrBack()
    {
        Play play = AtMenu(save => { save.DailyToday = 1; save.DailyExpire = DateTime.Now.AddHours(2); });
        string shown = play.Do("CMenuMain.btnDaily");
        Assert.Contains("DayPanelTitles0: Challenge 1", shown);
        Assert.Contains("DayPanelTitles1: Current", shown);
        Assert.Contains("DayPanelAmounts1: X2", shown);
        Assert.Contains("TimerTimePrefix: Expires:", shown);
        Assert.Contains("TimerTimeAmount: 01:59:", shown);
        Assert.Equal("DayPanels[] is not interactable", play.Do("CMenuDailyChallenge.btnToday 1"));

        play.Do("CMenuDailyChallenge.Shop");
        Assert.Equal(CMenuFrontEnd.eFrontEndState.FRONTEND_SHOP, play.Game.MenuManager.menuFrontEnd.FrontEndState);
        play.Do("CMenuHeader.btnBack");
        play.Do("CMenuMain.btnDaily");
        play.Do("CMenuDailyChallenge.Back");
        Assert.Equal(CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN, play.Game.MenuManager.menuFrontEnd.FrontEndState);
    }

    // The saved dates come back in the phone's own time: nine hours ahead of UTC, today's challenge still expires in two hours.
    [Fact]
    public void TheDailyChallengesClockKeepsItsTimeThroughTheSaveAheadOfUtc()
    {
        string zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        try { Assert.Contains("TimerTimeAmount: 01:59:", AtMenu(save => save.DailyExpire = DateTime.Now.AddHours(2)).Do("CMenuMain.btnDaily")); }
        finally { Environment.SetEnvironmentVariable("TZ", zone); TimeZoneInfo.ClearCachedData(); }
    }

    [Fact]
    public void TheLastLetterFoundInARunGivesTodaysRewardOnceAndCountsInTheRecords()
    {
        Play play = AtMenu(save => { Play.OpenStreets(save); save.DailyLetter = 4; save.Coins = 99999; });
        CSave save = play.Game.SaveManager.Save;
        play.Do("CMenuMain.btnEndless");
        // New goals bought until one is "Do Daily Challenge", which the run's end completes.
        List<CGoal> goals = play.Game.GoalManager.EndlessGoals;
        for (int i = 0; i < 100 && !goals.Any(g => g.GoalType == CGoalManager.eGoalType.GOAL_DODAILYCHALLENGE); i++) { play.Do("CMenuRunStats.btnBuyRegenEndlessGoals"); }
        play.Do("CMenuRunStats.btnOk");
        play.Do("CMenuFooter.btnOk");
        Assert.True(play.Host.RunUntil(() => play.Game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING, 20));
        // The pieces' special pickup spots bring up the missing letter by themselves.
        Assert.True(play.Host.RunUntil(() => save.DailyLetter == 5, 120));

        Assert.True(play.Host.RunUntil(() => play.Game.MenuManager.menuHud.HudState == CMenuHud.eHudState.HUD_OPEN, 10));
        play.Do("CMenuHeader.btnPause");
        play.Do("CMenuRunStats.btnEndRun");
        play.Do("CMenuRunStats.btnConfirmEndRun");
        string shown = play.EndScreens(play.Do("CMenuAd.btnCloseOurAdOrTip"));
        Assert.Contains("UnlockTypeName: Beat Daily Challenge\nCanvas/menuEnd/xFormUnlock/pfbUnlock(Clone)/UnlockItemName: Challenge 1", shown);
        Assert.True(goals.Single(g => g.GoalType == CGoalManager.eGoalType.GOAL_DODAILYCHALLENGE).Completed);
        Assert.Contains("DayPanelTitles0: Take", play.Screen());

        // A second tap before the screen closes is refused: one common crate, which opens at once.
        int earned = save.EarnedCommonCrates;
        play.Host.Act("CMenuDailyChallenge.btnToday 0", 0.1f);
        play.Host.Act("CMenuDailyChallenge.btnToday 0", 0.1f);
        Assert.Contains("CrateTypeText: Common Crate", play.Do("wait 1"));
        Assert.Equal((earned + 1, 0), ((int)save.EarnedCommonCrates, (int)save.CratesCommon));
        Assert.True(save.DailyUnlock > DateTime.Now);
        play.Do("CMenuCrateReveal.btnTakeRewards");
        play.Do("wait 1");
        // Unlocks sorted after the challenge's come next (a tier reached on the way).
        play.EndScreens("");
        Assert.True(play.Host.RunUntil(() => play.Game.MenuManager.menuFrontEnd.FrontEndState == CMenuFrontEnd.eFrontEndState.FRONTEND_SHOP, 5));
        // The run's end saved its achievement counts; the records show them (the sign-in stand-in took no report).
        Assert.Equal(1, (int)save.CompletedDailyChallenges);
        play.Do("CMenuHeader.btnBack");
        play.Do("CMenuMain.btnRecords");
        Assert.Contains("DailyChallengeText: Daily Challenges: 1", play.Do("CMenuRecords.btnAchievements"));
    }

    [Fact]
    public void ARunsPickupsAreCountedForItsSpawnsAndItsEnd()
    {
        Play play = Play.AtFrontEnd();
        CRewardManager rewards = play.Game.RewardManager;
        CSave save = play.Game.SaveManager.Save;
        play.Game.OnBeginRun();
        save.DailyLetter = 3;
        foreach (var pickup in new[] { CTriggerPickup.ePickupType.CRATE_RARE, CTriggerPickup.ePickupType.LETTER_T, CTriggerPickup.ePickupType.CRATE_COMMON, CTriggerPickup.ePickupType.DRINK })
        {
            rewards.OnPickup(pickup);
        }
        Assert.Equal((2, CRewardManager.eRewardType.REWARD_RARECRATE, true, false), (rewards.CratesPickedUp, rewards.BestCratePickup, rewards.GotDrinkThisRun, rewards.GotAllLettersThisRun));
        rewards.OnPickup(CTriggerPickup.ePickupType.LETTER_E);
        Assert.Equal((5, true), ((int)save.DailyLetter, rewards.GotAllLettersThisRun));
        // All letters, the run's two crates and its drink found: only large coins are left to come up.
        Assert.All(Enumerable.Range(0, 100).Select(i => rewards.GetNextSpecialPickupType()),
            t => Assert.Contains(t, new[] { CTriggerPickup.ePickupType.LARGECOIN, CTriggerPickup.ePickupType.NONE }));

        rewards.OnEndRun();
        Assert.Equal((1, 1), ((int)save.EarnedRareCrates, (int)save.EarnedCommonCrates));
    }
}
