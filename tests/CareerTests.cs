/*
 * Drives career mode end to end through the scripted Play harness. Each test seeds a save, starts
 * at the main menu and issues button presses, waits, touches and swipes through Play.Do, then
 * checks the returned screen text, the managers' state and the save. The helpers follow the order
 * the menus need: Career seeds the save, spots goes from the main menu through the run stats to a
 * city's spot list, skate goes from a spot into its run, and claimAll steps through the end
 * screens. Several tests open a fresh Play on the same save folder, which reloads from disk, to
 * check what was saved. A press the screen can't take comes back as text such as "X is not shown"
 * or "X is not interactable", which tests assert on.
 */
using System;
using Xunit;

// Career: cities and spots, purchases, intro cameras and loading, goals and time limits, the run's end and progression, training.
public class CareerTests
{
    // A player at the main menu (boot ad closed) whose save holds these unspent checks, coins and drinks; edit changes it further.
    static Play Career(int checks, int coins = 0, int drinks = 0, Action<CSave> edit = null)
    {
        // The save is edited before the game reads it, so any spot unlocks paid by these checks
        // happen at that start (see the Theory below).
        return Play.AtMenu(save =>
        {
            save.CareerChecks = checks;
            save.Coins = coins;
            save.Drinks = drinks;
            // edit runs after the three fields are set, so it can override them.
            if (edit != null) { edit(save); }
        });
    }

    // The spot's goals done ("1") or not, in Career.xml's order.
    static void goals(CSave save, string level, string done)
    {
        // Each character sets the goal at its own index: "111000000" marks goals 0 to 2 done and 3
        // to 8 not. Any character other than '1' counts as not done.
        for (int i = 0; i < done.Length; i++) { save.Spots[level].Goals[i] = done[i] == '1'; }
    }

    // Main menu -> the current spot's run stats -> the spots page, on a city's tab.
    static string spots(Play play, int city)
    {
        // The Career button opens the current spot's run stats, not the spot list, so Back is
        // needed to reach the spots page before the city tab is chosen.
        play.Do("CMenuMain.btnCareer");
        play.Do("CMenuHeader.btnBack");
        play.Do("CMenuEntrySpot.btnSelectCity " + city);
        return play.Screen();
    }

    // From the spots page: the spot, its run stats, the perks offer, the loading screen and (skipped) intro, into the run.
    static string skate(Play play, int spot)
    {
        // "#n" picks the nth spot button on the page, and no suffix picks the first one: Main
        // Street is the plain button and Skate Plaza is "#1".
        play.Do("CMenuEntrySpotItemButton#" + spot + ".btnSelect");
        play.Do("CMenuRunStats.btnOk");
        play.Do("CMenuFooter.btnOk");
        play.Do("wait 3");
        // After the 3 second wait the intro may still be showing (menu still MENU_ENTRY). Only
        // then is Skip pressed, so the helper works whether or not the intro has already ended.
        if (play.Game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY) { play.Do("CMenuEntryCareerCameras.btnSkip"); }
        return play.Screen();
    }

    // At the run's end: on through the ad and each unlock (a crate's rewards taken), to the menu that follows.
    static void claimAll(Play play)
    {
        play.Do("CMenuRunStats.btnNext");
        // Closing the ad shows the first unlock, and EndScreens takes that text and presses on
        // through the rest.
        play.EndScreens(play.Do("CMenuAd.btnCloseOurAdOrTip"));
    }

    /// <summary>
    /// Used as a RunUntil condition: the run counts as over once the menu state reaches MENU_END.
    /// </summary>
    static bool finished(Play play) { return play.Game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END; }

    [Fact]
    public void TheCareerButtonLeadsToTheSpotsWhereOnlyUnlockedCitiesOpen()
    {
        Play play = Career(6);   // pays Advanced Training and Main Street (3 each); Skate Plaza needs 6 more
        Assert.Contains("Title: Training : Basic Training - Get Ready!", play.Do("CMenuMain.btnCareer"));
        string training = play.Do("CMenuHeader.btnBack");
        Assert.Contains("CityMenus0/CityContentPanels0/ItemButtonPrefab(Clone)/NameText: Advanced Training", training);
        Assert.DoesNotContain("Main Street", training);

        // The locked third city gives no screen text and leaves the current city index at 0.
        Assert.Equal("", play.Do("CMenuEntrySpot.btnSelectCity 2"));
        Assert.Equal(0, (int)play.Game.CareerManager.CurrentCityIndex);
        string streets = play.Do("CMenuEntrySpot.btnSelectCity 1");
        Assert.Contains("CityMenus1/CityContentPanels1/ItemButtonPrefab(Clone)/NameText: Main Street", streets);
        Assert.Contains("LockedPanel/ChecksRequiredPanel/ChecksRequiredText: 6", streets);
        // The spots page shows only the selected city's panels, so city 0's spots drop out.
        Assert.DoesNotContain("Advanced Training", play.Screen());

        // Skate Plaza is locked, so its select button is hidden.
        Assert.Equal("SelectButton is not shown", play.Do("CMenuEntrySpotItemButton#1.btnSelect"));
        Assert.Contains("Title: Streets : Main Street - Get Ready!", play.Do("CMenuEntrySpotItemButton.btnSelect"));
        play.Do("CMenuHeader.btnBack");
        // Two Backs return to the main menu. All 6 checks went to Advanced Training and Main
        // Street, so 0 of Skate Plaza's 6 are shown.
        Assert.Contains("CareerButtonProgressText: 0/6", play.Do("CMenuHeader.btnBack"));
    }

    [Fact]
    public void SpotsAndRewardsAreBoughtOnceWithCoinsAndSavedAndAShortfallOpensTheOffer()
    {
        // 21 checks open every spot to Platform; Main Street is beaten, Skate Plaza and Platform are not bought.
        Play play = Career(21, coins: 2500, edit: s => goals(s, "career_streets_1", "111111111"));
        Assert.Contains("PurchaseButton/PurchaseCostText: 1,000", spots(play, 1));

        play.Do("CMenuEntrySpotItemButton.btnPurchaseReward");
        // Main Street's reward costs 1,000: 2,500 − 1,000 = 1,500.
        Assert.Equal(1500, (int)play.Game.SaveManager.Save.Coins);
        Assert.Contains("BeatenPanel/RecordScoreText: 00", play.Screen());
        // Once bought, the reward button is hidden, so it can't be bought twice.
        Assert.Equal("RewardPurchaseButton is not shown", play.Do("CMenuEntrySpotItemButton.btnPurchaseReward"));

        play.Do("CMenuEntrySpotItemButton#1.btnPurchase");
        // Skate Plaza also costs 1,000: 1,500 − 1,000 = 500.
        Assert.Equal(500, (int)play.Game.SaveManager.Save.Coins);
        Assert.Contains("RewardPanel/RewardNameText: Big Stair Set", play.Screen());
        Assert.Equal("PurchaseButton is not shown", play.Do("CMenuEntrySpotItemButton#1.btnPurchase"));
        Assert.Equal("RewardPurchaseButton is not interactable", play.Do("CMenuEntrySpotItemButton#1.btnPurchaseReward"));

        play.Do("CMenuEntrySpot.btnSelectCity 2");
        // With 500 coins the purchase opens the in-app purchase detail instead. Platform stays
        // unbought and the coins are unchanged.
        play.Do("CMenuEntrySpotItemButton.btnPurchase");
        Assert.True(play.Game.MenuManager.menuIapDetail.gameObject.activeInHierarchy);
        Assert.False(play.Game.CareerManager.Cities[2].Spots[0].Purchased);
        Assert.Equal(500, (int)play.Game.SaveManager.Save.Coins);
        play.Do("CMenuIapDetail.btnHide");
        play.Do("CMenuHeader.btnBack");

        // A new Play on the same folder reads the save back, so these checks prove the purchases
        // were written to disk.
        Play next = new Play(play.SaveFolder);
        CSaveSpot mainStreet = next.Game.SaveManager.Save.Spots["career_streets_1"], plaza = next.Game.SaveManager.Save.Spots["career_streets_2"];
        Assert.True(mainStreet.RewardPurchased && plaza.Purchased);
        Assert.False(next.Game.SaveManager.Save.Spots["career_subways_1"].Purchased);
        Assert.Equal(500, (int)next.Game.SaveManager.Save.Coins);
    }

    [Fact]
    public void ASpotLoadsItsLevelBehindTheLoadingScreenThenPlaysItsIntroShotsThenTheRunWithItsTiersGoalsAndTime()
    {
        Play play = Career(6);
        spots(play, 1);
        // Selecting the spot shows its run stats, with a 1:30 time limit.
        Assert.Contains("TimeRemaining: 01:30", play.Do("CMenuEntrySpotItemButton.btnSelect"));
        play.Do("CMenuRunStats.btnOk");
        string loading = play.Do("CMenuFooter.btnOk");
        Assert.Contains("LoadingText: Loading...", loading);
        Assert.Contains("LocationText: Streets: Main Street", loading);
        CLevel level = play.Game.CareerManager.currentCLevel;
        Assert.Equal(5, level.checkpoints.Count);
        // RunUntil advances the game for up to 5 seconds, waiting for the intro's first shot.
        Assert.True(play.Host.RunUntil(() => play.Screen().Contains("ShotPanel/ShotText: Main Street"), 5f));
        Assert.Contains("ShotPanel/ShotText: Reach the finish line!", play.Do("CMenuEntryCareerCameras.btnNext"));
        // After the last shot there is no Next button.
        Assert.Equal("NextButton is not shown", play.Do("CMenuEntryCareerCameras.btnNext"));

        string hud = play.Do("wait 4");
        Assert.Contains("GoalItems0/Description: Score 5,000 Points", hud);
        Assert.Contains("GoalItems1/Description: Grind or Slide 5x", hud);
        Assert.Contains("GoalItems2/Description: Gap", hud);
        // After about 4 seconds of the run the timer reads 1:2x.
        Assert.Contains("TimeRemaining: 1:2", hud);
        play.Do("wait 15");
        Assert.Equal(CSkater.eSkaterState.SKATER_ROLLING, play.Game.skater.SkaterState);
        // Fifteen seconds later the skater is still rolling and the respawn point has moved to the
        // level's second checkpoint.
        Assert.Same(level.checkpoints[1], play.Game.RespawnPoint);
    }

    [Fact]
    public void AtTheFinishEachUnlockIsClaimedAndTheChecksPayForTheNextSpotThenAllIsSaved()
    {
        // 11 checks leave 5 toward Skate Plaza (6); Main Street has 8 of its 9 goals, the last one is bought mid-run.
        Play play = Career(11, drinks: 5, edit: s => goals(s, "career_streets_1", "111111110"));
        spots(play, 1);
        skate(play, 0);
        play.Do("CMenuHeader.btnPause");
        // The third goal on the pause list is bought with a drink, completing the spot's ninth
        // goal.
        play.Do("CMenuGoalsItem#2.btnBuy");
        play.Do("CMenuHeader.btnBack");
        play.Do("swipe 300 300 700 300");
        // The run is given up to 70 seconds of game time to reach the end menu.
        Assert.True(play.Host.RunUntil(() => finished(play), 70f));
        play.Do("wait 2");
        Assert.Contains("Title: Streets : Main Street - Finished!", play.Screen());
        play.Do("CMenuRunStats.btnNext");
        // The unlocks come one at a time, each Ok showing the next. The crate's screen is left
        // through Take Rewards.
        Assert.Contains("UnlockTypeName: New High Score", play.Do("CMenuAd.btnCloseOurAdOrTip"));
        Assert.Contains("UnlockTypeName: New High Combo", play.Do("CMenuEndUnlock.btnOk"));
        // This is the coin unlock, matched by the coin check below.
        Assert.Contains("UnlockItemName: +32!", play.Do("CMenuEndUnlock.btnOk"));
        Assert.Contains("UnlockItemName: Epic Crate!", play.Do("CMenuEndUnlock.btnOk"));
        Assert.Contains("CrateTypeText: Epic Crate", play.Do("CMenuEndUnlock.btnOk"));
        Assert.Contains("UnlockItemName: Skate Plaza", play.Do("CMenuCrateReveal.btnTakeRewards"));
        Assert.Contains("UnlockItemName: Fountain Plaza", play.Do("CMenuEndUnlock.btnOk"));
        play.Do("CMenuEndUnlock.btnOk");
        // The 5 held checks plus the run's check paid Skate Plaza's 6. The menu now counts toward
        // the next spot's 9.
        Assert.Contains("CareerButtonProgressText: 0/9", play.Do("wait 2"));

        CSave save = new Play(play.SaveFolder).Game.SaveManager.Save;
        Assert.True(save.Spots["career_streets_1"].Beaten && save.Spots["career_streets_1"].Goals[8] && save.Spots["career_streets_1"].PurchasedGoals[8]);
        Assert.True(save.Spots["career_streets_2"].Unlocked);
        // The checks unlocked Skate Plaza, but buying it with coins is a separate step.
        Assert.False(save.Spots["career_streets_2"].Purchased);
        Assert.Equal(0, (int)save.CareerChecks);
        Assert.True(save.Coins >= 32);
        Assert.Equal(150, (int)save.Spots["career_streets_1"].RecordScore);
    }

    [Theory]
    [InlineData(20, false, 8, "8/9")]   // 3 + 3 + 6 paid for Advanced Training, Main Street and Skate Plaza; Platform needs 9
    [InlineData(21, true, 0, "0/9")]    // Platform paid too, which opens the Subways; Tunnel needs 9
    public void UnspentChecksPayForTheNextSpotsInOrderUntilOneCostsMore(int checks, bool subways, int left, string shown)
    {
        Play play = Career(checks);
        // The Subways open only when the 21st check pays Platform. With 20 the last 8 stay
        // unspent.
        Assert.Equal(subways, (bool)play.Game.CareerManager.Cities[2].Unlocked);
        Assert.Equal(left, (int)play.Game.SaveManager.Save.CareerChecks);
        Assert.True(play.Game.CareerManager.Cities[1].Spots[1].Unlocked);
        // In both cases Skate Plaza is unlocked by checks and still not bought with coins.
        Assert.False(play.Game.CareerManager.Cities[1].Spots[1].Purchased);
        Assert.Contains("CareerButtonProgressText: " + shown, play.Screen());
    }

    [Fact]
    public void ASessionSpotsRunEndsWhenItsTimeRunsOut()
    {
        // 12 checks pay up to Skate Plaza, and the edit buys it, so its session run can start.
        Play play = Career(12, edit: s => s.Spots["career_streets_2"].Purchased = true);
        spots(play, 1);
        Assert.Contains("TimeRemaining: 0:5", skate(play, 1));
        // The run is still going after 50 seconds and ends within the next 15, when its clock runs
        // out.
        Assert.False(play.Host.RunUntil(() => finished(play), 50f));
        Assert.True(play.Host.RunUntil(() => finished(play), 15f));
        play.Do("wait 2");
        Assert.Contains("Title: Streets : Skate Plaza - Finished!", play.Screen());   // a session's end is its time
        Assert.Contains("TimeRemaining: 00:00", play.Screen());
    }

    [Fact]
    public void CollectingCoinsCompletesTheFindCoinsGoalAndTheRunsEndPaysItsCheck()
    {
        // With goals 0 to 2 done, the run's three active goals are 3, 4 and 5. activeGoals[2] is
        // goal 5, "Collect 20 Coins", which is what Goals[5] checks at the end.
        Play play = Career(6, edit: s => goals(s, "career_streets_1", "111000000"));
        spots(play, 1);
        Assert.Contains("GoalItems2/Description: Collect 20 Coins", skate(play, 0));
        CGoal coins = play.Game.GoalManager.activeGoals[2];
        Assert.True(play.Host.RunUntil(() => coins.Completed, 40f));
        Assert.Contains("pfbHud(Clone)/GotGoalPanel/GotGoalText: 1/3", play.Screen());
        // A completed goal's progress text is removed from the HUD.
        Assert.DoesNotContain("GoalItems2/Progress", play.Screen());
        Assert.False(play.Game.GoalManager.activeGoals[1].Completed);
        Assert.True(play.Host.RunUntil(() => finished(play), 40f));
        claimAll(play);
        // The one goal completed in this run paid 1 check toward Skate Plaza's 6.
        Assert.Contains("CareerButtonProgressText: 1/6", play.Screen());
        Assert.True(play.Game.SaveManager.Save.Spots["career_streets_1"].Goals[5]);
    }

    [Fact]
    public void GoalsAreBoughtWithDrinksDuringTheRunOnlyWhileNotCompleteAndAffordable()
    {
        Play play = Career(6, drinks: 3);
        spots(play, 1);
        play.Do("CMenuEntrySpotItemButton.btnSelect");
        // Goals can't be bought from the pre-run stats, only during the run.
        Assert.Equal("BuyButton is not shown", play.Do("CMenuGoalsItem.btnBuy"));
        play.Do("CMenuRunStats.btnOk");
        play.Do("CMenuFooter.btnOk");
        play.Do("wait 3");
        play.Do("CMenuEntryCareerCameras.btnSkip");
        play.Do("CMenuHeader.btnPause");
        // The first goal costs 2 drinks: 3 − 2 = 1 left.
        Assert.Contains("txtDrinks: 1", play.Do("CMenuGoalsItem.btnBuy"));
        Assert.True(play.Game.GoalManager.activeGoals[0].Completed);
        // A completed goal's buy button is hidden.
        Assert.Equal("BuyButton is not shown", play.Do("CMenuGoalsItem.btnBuy"));
        // With 1 drink left, the second goal opens the drinks offer instead. The goal stays
        // incomplete and the drink count is unchanged.
        Assert.Contains("pfbIapDetail(Clone)/TitleText: Few Drinks", play.Do("CMenuGoalsItem#1.btnBuy"));
        Assert.False(play.Game.GoalManager.activeGoals[1].Completed);
        Assert.Equal(1, (int)play.Game.SaveManager.Save.Drinks);
    }

    [Fact]
    public void TrainingStepsThroughItsLessonsAndItsContinuesCostNothing()
    {
        // A fresh save starts in training, and Ok on the footer starts the first lesson.
        Play play = Play.New();
        play.Do("CMenuFooter.btnOk");
        Assert.True(play.Host.RunUntil(() => play.Screen().Contains("PopupPanel/PopupHeaderText: Ollie"), 15f));
        // Ok closes the lesson popup and the header starts the count at 0/3.
        Assert.Contains("Header/HeaderTitle: Ollies / 0/3", play.Do("CMenuHudTraining.btnOk"));
        Assert.Equal("PopupPanel is not shown", play.Do("CMenuHudTraining.btnOk"));
        for (int ollie = 1; ollie <= 3; ollie++)
        {
            // Each 0.3 second touch is one ollie and raises the count by one. The wait lets the
            // skater land before the next one.
            Assert.Contains("HeaderTitle: Ollies / " + ollie + "/3", play.Do("touch 500 300 0.3"));
            play.Do("wait 1");
        }
        Assert.Contains("PopupPanel/PopupHeaderText: Max Ollie", play.Do("wait 1"));
        Assert.Contains("HeaderTitle: Max Ollies / 0/3", play.Do("CMenuHudTraining.btnOk"));
        // Help reopens the lesson popup, and while it shows the skater is held in SKATER_MENU.
        Assert.Contains("PopupHeaderText: Max Ollie", play.Do("CMenuHudTraining.btnHelp"));
        Assert.Equal(CSkater.eSkaterState.SKATER_MENU, play.Game.skater.SkaterState);
        play.Do("CMenuHudTraining.btnOk");

        // A kickflip still turning at the landing bails; the continue takes no drink from a player who has none.
        play.Do("touch 500 300 0.3");
        play.Do("wait 0.4");
        play.Do("swipe 300 300 700 300");
        Assert.Contains("BailText: You Didn't Finish the Trick!", play.Do("wait 1"));
        play.Do("CMenuHud.btnBailContinue");
        play.Do("wait 2");
        Assert.Equal(CSkater.eSkaterState.SKATER_ROLLING, play.Game.skater.SkaterState);
        // The continue works with 0 drinks and leaves the count at 0, and the lesson count is not
        // reset.
        Assert.Equal(0, (int)play.Game.SaveManager.Save.Drinks);
        Assert.Contains("HeaderTitle: Max Ollies / 0/3", play.Screen());

        // The Transfer lesson: up a vert wall past its lip, Transfer levels the skater out over the wall and it rolls on.
        play.Game.MenuManager.menuHud.menuHudTraining.SetState(CMenuHudTraining.eState.TRANSFER_INSTRUCTION);
        play.Do("CMenuHudTraining.btnOk");
        CSkater skater = play.Game.skater;
        // Up to 60 seconds are allowed for the skater to ride up the vert wall above height 2.1.
        Assert.True(play.Host.RunUntil(() => skater.SkaterState == CSkater.eSkaterState.SKATER_VERT && skater.xForm.position.y > 2.1f, 60f));
        Assert.Contains("HeaderTitle: Transfers / 1/3", play.Do("CMenuHud.btnTransfer"));
        Assert.True(play.Host.RunUntil(() => skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING, 5f));
        // After the transfer the skater rolls on facing right (direction 1).
        Assert.Equal(1, (int)skater.HorizontalDirection);
    }
}
