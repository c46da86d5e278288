/*
 * Plays runs end to end through the Play harness. Each test builds a save, drives the menus onto a
 * spot, then feeds touches, swipes and HUD presses with Do. It advances play with the polling
 * helpers until a skater, HUD or screen condition holds. Asserts read the rendered screen text,
 * the skater, score and goal managers, and the save; a second Play on the same folder reloads the
 * save where persistence is checked. The world positions passed to at depend on the Main Street
 * layout described on mainStreet, so moving a rail, gap or coin would shift what these tests hit.
 */
using System;
using Xunit;

// Runs started from the player: touches and swipes, tricks, scoring and gaps, bails and continues, the cash-in and the run's end.
public class SkatingTests
{
    // A player past the first training tier with the Streets city open and the save changed as the test needs, at the front end.
    static Play player(Action<CSave> edit) { return Play.AtMenu(save => { Play.OpenStreets(save); edit(save); }); }

    // Main Street, rolling from its start: flat, coins at x 20-34, a rail beside the lane at 60-80, a gap over 100-104,
    // checkpoints every 150 and the finish at 600.
    static Play mainStreet(Action<CSave> edit)
    {
        Play play = player(edit);
        // Each press acts on the menu the previous one opened: the career map, back to the spot
        // list, the city at index 1, buying and then selecting the spot, and finally the run stats
        // and footer OKs that start the run.
        foreach (string line in new[] { "CMenuMain.btnCareer", "CMenuHeader.btnBack", "CMenuEntrySpot.btnSelectCity 1",
            "CMenuEntrySpotItemButton.btnPurchase", "CMenuEntrySpotItemButton.btnSelect", "CMenuRunStats.btnOk", "CMenuFooter.btnOk" }) { play.Do(line); }
        // The helper returns only once the skater rolls with the HUD open, so every test begins
        // with control of the skater.
        rolling(play);
        return play;
    }

    /// <summary>
    /// RunUntil must report that the condition held within its 90 limit; a false result fails the
    /// test here instead of letting later asserts run on a stalled game.
    /// </summary>
    static void until(Play play, Func<bool> done) { Assert.True(play.Host.RunUntil(done, 90f)); }
    /// <summary>
    /// Compares world x, so at(play, 55) stops the skater just short of the rail that starts at 60.
    /// </summary>
    static void at(Play play, float x) { until(play, () => play.Game.skater.xForm.position.x >= x); }
    static void rolling(Play play) { until(play, () => play.Game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING && play.Game.MenuManager.menuHud.HudState == CMenuHud.eHudState.HUD_OPEN); }
    /// <summary>
    /// Any state other than air counts, so a bail also ends this wait.
    /// </summary>
    static void landed(Play play) { until(play, () => play.Game.skater.SkaterState != CSkater.eSkaterState.SKATER_AIR); }
    /// <summary>
    /// The first wait is needed because on the ground landed would be met at once, before the ollie
    /// has started.
    /// </summary>
    static void ollied(Play play) { until(play, () => play.Game.skater.SkaterState == CSkater.eSkaterState.SKATER_AIR); landed(play); }
    static void seen(Play play, string text) { until(play, () => play.Screen().Contains(text)); }
    static void bailed(Play play) { until(play, () => play.Game.MenuManager.menuHud.HudState == CMenuHud.eHudState.HUD_BAIL); }

    [Fact]
    public void TapsAndSwipesReachTheSkaterThroughTheInputMapAndTheHudButtonsDoTheirTricks()
    {
        Play play = mainStreet(s => { });
        CSkater skater = play.Game.skater;
        at(play, 5);

        // A 0.1 s touch at x 5 pops an ollie before the coins at 20; the rightward swipe in the
        // air then gives a Kickflip, which lands for a score of 150.
        play.Do("touch 500 500 0.1");
        ollied(play);
        play.Do("swipe 500 500 800 500");
        seen(play, "ActiveTrick: Kickflip");
        landed(play);
        Assert.Contains("LandedGradeText: Kickflip", play.Screen());
        Assert.Contains("Score: 150", play.Screen());

        // With the grab held, the upward swipe that otherwise gives a Pop Shove-it gives an Indy
        // instead, and releasing the grab lands it.
        play.Do("CMenuHud.btnGrab True");
        play.Do("swipe 500 500 500 800");
        play.Do("wait 0.3");
        Assert.Contains("ActiveTrick: Indy", play.Screen());
        play.Do("CMenuHud.btnGrab False");
        Assert.Contains("LandedGradeText: Indy", play.Screen());

        play.Do("touch 500 500 0.1");
        Assert.Contains("SpinText: 180", play.Do("CMenuHud.btnSpin"));
        Assert.Equal(CSkater.eSkaterState.SKATER_ROLLING, skater.SkaterState);

        // Transfer turns the skater round, so its horizontal direction becomes -1.
        play.Do("CMenuHud.btnTransfer");
        Assert.Equal(-1, (int)skater.HorizontalDirection);
    }

    [Fact]
    public void TheSkaterOlliesOntoTheRailGrindsFlipsIntoAComboThenManualsAndOlliesOut()
    {
        Play play = mainStreet(s => s.Tricks["Frontflip"].Purchased = true);
        // Frontflip is bought by the edit, and a 0.3 s touch at 55 carries the skater onto the
        // rail between 60 and 80.
        at(play, 55);
        play.Do("touch 500 500 0.3");
        until(play, () => play.Game.SkaterActionManager.IsGrinding());
        Assert.Contains("ActiveTrick: BS 50-50", play.Screen());

        // At 84 the rail is behind the skater; a longer 0.6 s touch and a swipe2 to the right give
        // the Frontflip, which joins the grind into a 2x combo.
        at(play, 84);
        play.Do("touch 500 500 0.6");
        play.Do("swipe2 500 500 800 500");
        seen(play, "ActiveTrick: Frontflip");
        landed(play);
        Assert.Contains("LandedGradeText: 2x Combo!", play.Screen());

        at(play, 140);
        play.Do("touch 500 500 0.2");
        play.Do("wait 0.1");
        // The upward swipe at 140 shows Manual while the skater is still in the air, and the
        // manual is graded once the board lands.
        Assert.Contains("ActiveTrick: Manual", play.Do("swipe 500 500 500 200 2"));
        Assert.Equal(CSkater.eSkaterState.SKATER_AIR, play.Game.skater.SkaterState);
        landed(play);
        Assert.Contains("LandedGradeText: Manual", play.Screen());
    }

    [Fact]
    public void AGapJoinsTheComboLandingBanksItAndTheGapIsSaved()
    {
        Play play = mainStreet(s => { });
        at(play, 86);
        // A full 1.0 s touch from 86 carries the skater over the gap at 100-104 while it
        // kickflips. Landing banks 500, a 2x multiplier on a base of 250, and the save counts the
        // gap once.
        play.Do("touch 500 500 1.0");
        play.Do("swipe 500 500 800 500");
        landed(play);
        string screen = play.Screen();
        Assert.Contains("GapSmashText: <#00FFFFFF>Gap00", screen);
        Assert.Contains("LandedGradeText: 2x Combo!", screen);
        Assert.Contains("LandedScoreText: 500", screen);
        Assert.Contains("Score: 500", screen);
        Assert.Equal(1, play.Game.SaveManager.Save.Gaps["Gap00"]);
    }

    // A small ollie with a trick swiped late in the air: the board lands while the trick still turns.
    static void lateTrick(Play play)
    {
        play.Do("touch 500 500 0.1");
        play.Do("wait 0.15");
        play.Do("swipe 500 500 500 800");
    }

    [Fact]
    public void ABailShowsItsReasonADrinkContinuesTheRunAndWhenShortTheDrinkOfferOpens()
    {
        // With one drink, the first continue costs 1 and empties the stock, and the ad continue is
        // not interactable.
        Play play = mainStreet(s => s.Drinks = 1);
        at(play, 5);
        lateTrick(play);
        bailed(play);
        Assert.Contains("BailText: You Didn't Finish the Trick!", play.Screen());
        Assert.Contains("BailContinueCostText: 1", play.Screen());
        Assert.Equal("BailContinueAdButton is not interactable", play.Do("CMenuHud.btnBailContinueAd"));
        play.Do("CMenuHud.btnBailContinue");
        rolling(play);
        Assert.Equal(0, (int)play.Game.SaveManager.Save.Drinks);

        at(play, 5);
        lateTrick(play);
        bailed(play);
        // The second bail in the run costs 2, more than the 0 left, so pressing continue opens the
        // drinks offer titled with the bail reason instead of continuing.
        Assert.Contains("BailContinueCostText: 2", play.Screen());
        string offer = play.Do("CMenuHud.btnBailContinue");
        Assert.Contains("Title: You Didn't Finish the Trick!", offer);
        Assert.Contains("TitleText: Few Drinks", offer);
        play.Do("CMenuIapDetail.btnHide");

        CMenuRunStats stats = play.Game.MenuManager.menuRunStats;
        // The end-run button asks for confirmation first; cancelling hides it and leaves the run
        // menu open for the retry.
        play.Do("CMenuRunStats.btnEndRun");
        Assert.True(stats.ConfirmQuit.activeSelf);
        play.Do("CMenuRunStats.btnCancelEndRun");
        Assert.False(stats.ConfirmQuit.activeSelf);
        play.Do("CMenuRunStats.btnRetry");
        Assert.Contains("UnlockTypeName: New High Score", play.EndScreens(play.Do("CMenuAd.btnCloseOurAdOrTip")));
        // The retry deals the perks again: their OK shows once the cards are down.
        play.Do("wait 1");
        play.Do("CMenuFooter.btnOk");
        rolling(play);
        // The retry starts over, with the score at 0 and the skater back before x 5.
        Assert.Equal(0, (int)play.Game.ScoreManager.Score);
        Assert.True(play.Game.skater.xForm.position.x < 5);
    }

    [Fact]
    public void CashingInMidRunTakesTheGoalsRewardsAndGoesOnThenTheRunsEndKeepsItsRecords()
    {
        // Endless mode with 4 checks and 1 drink; the cash-in button is not shown until a goal is
        // bought from the pause menu.
        Play play = player(s => { s.EndlessChecks = 4; s.Drinks = 1; });
        foreach (string line in new[] { "CMenuMain.btnEndless", "CMenuRunStats.btnOk", "CMenuFooter.btnOk" }) { play.Do(line); }
        rolling(play);
        Assert.StartsWith("GetRewardsButton is not shown", play.Do("CMenuHud.btnGetRewards"));
        foreach (string line in new[] { "CMenuHeader.btnPause", "CMenuGoalsItem.btnBuy", "CMenuHeader.btnBack" }) { play.Do(line); }
        rolling(play);
        // Cashing in passes through an ad, an earned epic crate, its reveal and the next tier's
        // goals, and then play resumes instead of the run ending.
        play.Do("CMenuHud.btnGetRewards");
        string unlocks = play.Do("CMenuAd.btnCloseOurAdOrTip");
        Assert.Contains("UnlockTypeName: Earned Crate", unlocks);
        Assert.Contains("UnlockItemName: Epic!", unlocks);
        play.Do("CMenuEndUnlock.btnOk");
        play.Do("CMenuCrateReveal.btnTakeRewards");
        Assert.Contains("UnlockTypeName: New Tier 1 Goals", play.Screen());
        play.Do("CMenuEndUnlock.btnOk");
        rolling(play);
        Assert.Equal(1, (int)play.Game.SaveManager.Save.EarnedEpicCrates);
        Assert.Equal(CGame.eContinueContext.NONE, play.Game.ContinueContext);

        // A single Kickflip scores 150, which becomes both the record score and the record combo
        // once the run is ended from the pause menu.
        play.Do("swipe 500 500 800 500");
        landed(play);
        play.Do("wait 2");
        play.Do("CMenuHeader.btnPause");
        play.Do("CMenuRunStats.btnEndRun");
        play.Do("CMenuRunStats.btnConfirmEndRun");
        unlocks = play.Do("CMenuAd.btnCloseOurAdOrTip") + play.Do("CMenuEndUnlock.btnOk") + play.Do("CMenuEndUnlock.btnOk");
        Assert.Contains("UnlockTypeName: New High Score", unlocks);
        Assert.Contains("UnlockTypeName: New High Combo", unlocks);
        Assert.Contains("UnlockTypeName: New Furthest Distance", unlocks);
        CSave save = play.Game.SaveManager.Save;
        Assert.Equal(150, (int)save.RecordScore);
        Assert.Equal(150, (int)save.RecordCombo);
        Assert.True(save.RecordDistance > 20);
    }

    [Fact]
    public void TheRunsEndBanksTheCoinsDoubledWithTheDoublerShowsTheRunAndTheSaveKeepsIt()
    {
        // With DoubledCoins set, a Kickflip at 5 and no further input let the skater roll over the
        // coins at 20-34 to the finish at 600.
        Play play = mainStreet(s => s.DoubledCoins = true);
        at(play, 5);
        play.Do("swipe 500 500 800 500");
        until(play, () => play.Game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END);
        play.Do("wait 1");
        string stats = play.Screen();
        Assert.Contains("Title: Streets : Main Street - Finished!", stats);
        Assert.Contains("CurrentScore: 150", stats);
        Assert.Contains("CoinsFound: 32", stats);
        // The 32 coins found are shown as +32 X2, and the reloaded save holds 32 x 2 = 64 coins
        // plus the spot's record score of 150.
        play.Do("CMenuRunStats.btnNext");
        string unlocks = play.Do("CMenuAd.btnCloseOurAdOrTip") + play.Do("CMenuEndUnlock.btnOk") + play.Do("CMenuEndUnlock.btnOk");
        Assert.Contains("UnlockTypeName: Found Coins", unlocks);
        Assert.Contains("UnlockItemName: +32 X2!", unlocks);
        play.Do("CMenuEndUnlock.btnOk");
        until(play, () => play.Game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND);

        Play next = new Play(play.SaveFolder);
        Assert.Equal(64, (int)next.Game.SaveManager.Save.Coins);
        Assert.Equal(150, (int)next.Game.SaveManager.Save.Spots["career_streets_1"].RecordScore);
    }

    [Fact]
    public void EachSwipeDirectionDoesItsSlotsFlipTrickOrAPopShoveItWhenThatTrickIsNotBought()
    {
        // Buys every slot's trick except Heelflip.
        Play play = mainStreet(s => { foreach (string t in new[] { "VarialKickflip", "Hardflip", "Impossible", "360Flip", "VarialHeelflip" }) { s.Tricks[t].Purchased = true; } });
        // From north round by east; the west slot's Heelflip is not bought.
        string[] tricks = { "Pop Shove-it", "Varial Kickflip", "Kickflip", "Hardflip", "Impossible", "360 Flip", "Pop Shove-it", "Varial Heelflip" };
        at(play, 82);
        for (int i = 0; i < 8; i++)
        {
            // Each step turns the swipe 45 degrees clockwise from north. At i = 0 it ends at (500,
            // 800), north; at i = 2 it ends at (800, 500), east, for the Kickflip; at i = 6 it
            // ends at (200, 500), west, where the unbought Heelflip falls back to Pop Shove-it.
            double a = i * Math.PI / 4;
            play.Do("touch 500 500 0.4");
            // Invariant formatting keeps the command culture-independent, and :0 rounds each
            // coordinate to a whole number.
            play.Do(FormattableString.Invariant($"swipe 500 500 {500 + 300 * Math.Sin(a):0} {500 + 300 * Math.Cos(a):0}"));
            seen(play, "ActiveTrick: " + tricks[i]);
            landed(play);
            // Each landing must end in rolling, not a bail, before the next swipe.
            Assert.Equal(CSkater.eSkaterState.SKATER_ROLLING, play.Game.skater.SkaterState);
        }
    }

    [Fact]
    public void AnOllieGrowsWithTheCrouchHeldUpToTheBigOllie()
    {
        // Marks the spot's first six goals as done so that the third tier's goals are the active
        // ones.
        Play play = mainStreet(s => { for (int i = 0; i < 6; i++) { s.Spots["career_streets_1"].Goals[i] = true; } });
        CSkater skater = play.Game.skater;
        at(play, 3);
        float[] force = new float[3], apex = new float[3];
        float[] held = { 0.1f, 0.75f, 1.6f };
        for (int i = 0; i < 3; i++)
        {
            // 0.1 s gives 9 + 0.1 x 5.5 / 1.5 ≈ 9.37, inside 9 to 9.6; 1.6 s is past the full 1.5
            // s crouch, so the force is exactly 14.5.
            play.Do(FormattableString.Invariant($"touch 500 500 {held[i]}"));
            ollied(play);
            force[i] = skater.LastOllieForce;
            apex[i] = skater.Apex;
        }
        // From 9 by 5.5 over the 1.5 s of a full crouch (9 + 0.75 x 5.5 / 1.5 = 11.75), and 14.5 once it is full.
        Assert.InRange(force[0], 9f, 9.6f);
        Assert.InRange(force[1], 11.5f, 12f);
        Assert.Equal(14.5f, force[2]);
        Assert.True(apex[0] < apex[1] && apex[1] < apex[2]);

        // The full ollie on flat ground falls short of the third tier's "Jump up 4 meters"; released on the kicker it makes it.
        CGoal jump = play.Game.GoalManager.activeGoals[1];
        Assert.False(jump.Completed);
        at(play, 176);
        play.Do("touch 500 500 1.6");
        ollied(play);
        Assert.True(skater.Apex > 5f && jump.Completed);
    }

    [Fact]
    public void EachTrickAfterTheFirstRaisesTheMultiplierARepeatScoresLessAndLandingBanksBaseTimesMultiplier()
    {
        Play play = mainStreet(s => { });
        CScoreManager score = play.Game.ScoreManager;
        at(play, 55);
        // A rightward swipe from 55 carries the skater onto the rail; once grinding, the
        // multiplier is 2 on a base of 250.
        play.Do("swipe 500 500 800 500");
        until(play, () => play.Game.SkaterActionManager.IsGrinding());
        Assert.Contains("Multiplier: 2", play.Screen());
        Assert.Contains("BaseScore: 250", play.Screen());

        at(play, 81);
        rolling(play);
        // The second Kickflip of the combo adds 112, less than the first, and lifts the multiplier
        // to 3. If the base were still 250, it would become 362 and land as 1086, after which the
        // multiplier returns to 1.
        int before = score.BaseScore;
        play.Do("swipe 500 500 800 500");
        seen(play, "Multiplier: 3");
        Assert.Equal(before + 112, (int)score.BaseScore);
        landed(play);
        Assert.Equal((before + 112) * 3, (int)score.Score);
        Assert.Contains("LandedGradeText: 3x Combo!", play.Screen());
        Assert.Equal(1, (int)score.Multiplier);
    }

    [Fact]
    public void AFingerKeptDownAndMovedAgainstTheBalanceMetersLeanHoldsTheManual()
    {
        Play play = mainStreet(s => { });
        at(play, 5);
        play.Do("touch 500 500 0.2");
        play.Do("wait 0.1");
        // The finger goes down once the manual has started and stays down, so each later move
        // steers against the balance peg.
        play.Do("down 500 500");
        play.Do("move 500 200 0.15");
        seen(play, "BalanceMeterPegRoot: leans");
        // Twelve seconds on the manual, the finger moved right while the peg leans left and left while it leans right.
        float x = 500;
        for (int i = 0; i < 40; i++)
        {
            // Each step moves the finger 30 to the side opposite the lean shown on screen, then
            // plays 0.2 s.
            x += play.Screen().Contains("° left") ? 30 : -30;
            play.Do("move " + x + " 200");
            play.Do("wait 0.2");
        }
        Assert.Contains("ActiveTrick: Manual", play.Screen());
        play.Do("up");
    }

    [Fact]
    public void EachBadLandingBailsWithItsReasonAndEachContinueCostsADrinkMore()
    {
        Play play = mainStreet(s => { s.Drinks = 10; s.Tricks["Frontflip"].Purchased = true; });
        // In each row, the entries before the last are the commands to play, and the last is the
        // expected bail reason, which the loop checks but does not send.
        string[][] bails = {
            new[] { "CMenuHud.btnGrab True", "swipe 500 500 500 800", "You Didn't Release Grab!" },
            new[] { "touch 500 500 0.1", "wait 0.35", "CMenuHud.btnSpin", "You Landed Sideways!" },
            new[] { "touch 500 500 0.1", "swipe2 500 500 800 500", "You Landed Upsidedown!" } };
        // The continues cost 1, 2 and 3 drinks, so 10 drops to 9, then 7, then 4.
        int[] drinksLeft = { 9, 7, 4 };
        for (int i = 0; i < bails.Length; i++)
        {
            at(play, 5);
            for (int a = 0; a < bails[i].Length - 1; a++) { play.Do(bails[i][a]); }
            bailed(play);
            Assert.Contains("BailText: " + bails[i][bails[i].Length - 1], play.Screen());
            Assert.Contains("BailContinueCostText: " + (i + 1), play.Screen());
            play.Do("CMenuHud.btnBailContinue");
            rolling(play);
            Assert.Equal(drinksLeft[i], (int)play.Game.SaveManager.Save.Drinks);
        }

        // A manual held still tips over the nose in time; the bail's countdown runs out into the run's menu.
        at(play, 5);
        play.Do("touch 500 500 0.2");
        play.Do("wait 0.1");
        // The upward swipe starts a manual that is then left unbalanced.
        play.Do("swipe 500 500 500 200 25");
        Assert.Contains("Title: You Lost Your Balance!", play.Screen());
        // The fourth continue costs 4, the last of the drinks, and is taken from the run menu.
        Assert.Contains("BailContinueCost: 4", play.Screen());
        play.Do("CMenuRunStats.btnContinue");
        rolling(play);
        Assert.Equal(0, (int)play.Game.SaveManager.Save.Drinks);
    }
}
