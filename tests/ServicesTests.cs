using System;
using System.IO;
using UnityEngine;
using Xunit;

// Ads on the ad stand-in (no ad to show), and the cloud save while not signed in.
public class ServicesTests
{
    // Runs an action with the log (standard error) captured, and returns what it logged.
    static string logged(Action a)
    {
        TextWriter before = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try { a(); } finally { Console.SetError(before); }
        return log.ToString();
    }

    // The front end's ad comes up again (the test's own set-up: the front end shows it on its way back from a screen).
    static string frontEndAd(Play play)
    {
        play.Game.MenuManager.menuFrontEnd.SetState(CMenuFrontEnd.eFrontEndState.FRONTEND_AD);
        play.Do("wait 1");
        return play.Screen();
    }

    // A training run under way (a first start goes straight into it).
    static Play inRun(int epicCratesEarned = 0)
    {
        Play play = Play.New();
        play.Game.SaveManager.Save.EarnedEpicCrates = epicCratesEarned;
        play.Do("CMenuFooter.btnOk");
        play.Do("wait 3");
        play.Do("CMenuHudTraining.btnOk");
        return play;
    }

    // Pause, end the run and confirm: the run-end ad comes next.
    static string endRun(Play play)
    {
        play.Do("CMenuHudTraining.btnPause");
        play.Do("CMenuRunStats.btnEndRun");
        return play.Do("CMenuRunStats.btnConfirmEndRun");
    }

    static void adSettings(CGame game, int tip, int chanceAt, float chance, float offer)
    {
        game.SetAdSettings(tip, chanceAt, chance, 2, 30, offer, 5, 15, "https://example.com/contact");
    }

    [Fact]
    public void TheBootAdFallsBackToTheSponsorAdWithItsTimerThenOffersToRemoveAds()
    {
        Play play = Play.AtFrontEnd();
        CMenuAd ad = play.Game.MenuManager.menuAd;
        Assert.Contains("OurAdSkipText: 5", play.Screen());
        Assert.Contains("OurAdSkipButton is not interactable", play.Do("CMenuAd.btnCloseOurAdOrTip"));

        Assert.Contains("OurAdSkipText: Skip", play.Do("wait 5"));
        Assert.True(ad.OurAdSkipButton.interactable);

        play.Do("CMenuAd.btnCloseOurAdOrTip");
        Assert.True(ad.RemoveAdsPanel.activeInHierarchy);
        Assert.DoesNotContain("OurAdSkipText", play.Screen());
        Assert.Contains("StatusText: Payment Declined", play.Do("CMenuAd.btnBuySpecialOffer"));
        Assert.False(play.Game.SaveManager.Save.RemovedAds);

        play.Do("CMenuAd.btnCloseSpecialOffer");
        Assert.Equal(CMenuAd.eAdState.AD_OFF, ad.AdState);
        Assert.Equal(CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN, play.Game.MenuManager.menuFrontEnd.FrontEndState);
        Assert.False(play.Game.MenuManager.menuHeader.panelCloudActivity.activeInHierarchy);
    }

    [Fact]
    public void UnderTheAdThresholdARunEndsWithATipThenTheCloudSaveFailsInTheHeader()
    {
        Play play = inRun();
        CMenuAd ad = play.Game.MenuManager.menuAd;
        Assert.Contains("TipText: ", endRun(play));
        Assert.True(ad.TipsPanel.activeInHierarchy);
        Assert.False(ad.OurAdPanel.activeInHierarchy);

        // The unlocks save locally, then to the cloud, which fails while not signed in: the header's icon shows, then hides.
        GameObject icon = play.Game.MenuManager.menuHeader.panelCloudActivity;
        play.Do("CMenuAd.btnCloseOurAdOrTip");
        play.Do("wait 0.5");
        Assert.Equal(CMenuManager.eMenuState.MENU_FRONTEND, play.Game.MenuManager.MenuState);
        Assert.True(icon.activeInHierarchy);
        play.Do("wait 2");
        Assert.False(icon.activeInHierarchy);
    }

    [Fact]
    public void OverTheAdThresholdACashInFallsBackToTheSponsorAdWithItsTimerThenTheRewardsFollow()
    {
        // An endless run with 4 saved tokens and a goal bought: a reward waits, so the cash-in button shows.
        Play play = Play.AtMenu(save => { Play.OpenStreets(save); save.EndlessChecks = 4; save.Drinks = 1; save.EarnedEpicCrates = 5; });
        foreach (string a in new[] { "CMenuMain.btnEndless", "CMenuRunStats.btnOk",
            "CMenuFooter.btnOk", "wait 3", "CMenuHeader.btnPause", "CMenuGoalsItem.btnBuy", "CMenuHeader.btnBack", "wait 3" }) { play.Do(a); }

        CMenuAd ad = play.Game.MenuManager.menuAd;
        Assert.Contains("OurAdSkipText: ", play.Do("CMenuHud.btnGetRewards"));
        Assert.True(ad.PreAdRewardsText.activeSelf);
        Assert.True(ad.OurAdNoCloudSavePanel.activeInHierarchy);
        Assert.False(ad.OurAdSkipButton.interactable);
        Assert.Contains("OurAdSkipText: Skip", play.Do("wait 5"));

        play.Do("CMenuAd.btnCloseOurAdOrTip");
        Assert.True(ad.RemoveAdsPanel.activeInHierarchy);
        // Pickups found on the way may come first.
        Assert.Contains("UnlockTypeName: Earned Crate", play.EndScreens(play.Do("CMenuAd.btnCloseSpecialOffer"), "UnlockTypeName: Earned Crate"));
    }

    [Fact]
    public void TheRunEndAdFallsBackInTheCodesOrder()
    {
        // Ads removed: still a tip under the threshold.
        Play play = inRun();
        play.Game.SaveManager.Save.RemovedAds = true;
        Assert.Contains("TipText: ", endRun(play));

        // A short run: our sponsor ad with no timer.
        play = inRun(5);
        CMenuAd ad = play.Game.MenuManager.menuAd;
        Assert.Contains("OurAdSkipText: Skip", endRun(play));
        Assert.True(ad.OurAdSkipButton.interactable);
        Assert.False(ad.OurAdNoCloudSavePanel.activeInHierarchy);

        // A goal bought (as TryBuyGoal marks it): no swap, so the platform ad, which falls back to the sponsor ad with its timer.
        play = inRun(5);
        ad = play.Game.MenuManager.menuAd;
        play.Game.SetPurchasedGoal();
        endRun(play);
        Assert.False(ad.OurAdSkipButton.interactable);
        Assert.True(ad.OurAdNoCloudSavePanel.activeInHierarchy);
        Assert.True(ad.PreAdContinueText.activeSelf);

        // Ads removed, no review due: the special offer when it rolls, else nothing.
        play = inRun(5);
        play.Game.SaveManager.Save.RemovedAds = true;
        adSettings(play.Game, 1, 5, 25, 100);
        Assert.Contains("SpecialOfferHeader: Looks like you could use some more", endRun(play));
    }

    [Fact]
    public void WithAdsRemovedTheFrontEndAdIsTheSpecialOfferOrNothing()
    {
        Play play = Play.AtMenu();
        CMenuAd ad = play.Game.MenuManager.menuAd;
        play.Game.SaveManager.Save.RemovedAds = true;

        adSettings(play.Game, 1, 5, 25, 100);
        Assert.Contains("SpecialOfferHeader: Looks like you could use some more", frontEndAd(play));
        Assert.False(ad.OurAdPanel.activeInHierarchy);
        Assert.Contains("StatusText: Payment Declined", play.Do("CMenuAd.btnBuySpecialOffer"));
        Assert.False(ad.SpecialOfferPurchased.activeInHierarchy);
        play.Do("CMenuAd.btnCloseSpecialOffer");
        Assert.Equal(CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN, play.Game.MenuManager.menuFrontEnd.FrontEndState);

        adSettings(play.Game, 1, 5, 25, 0);
        frontEndAd(play);
        Assert.Equal(CMenuAd.eAdState.AD_OFF, ad.AdState);
        Assert.Equal(CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN, play.Game.MenuManager.menuFrontEnd.FrontEndState);
    }

    [Fact]
    public void ReviewUsOpensTheStoreLinkAndSavesThatTheReviewWasDone()
    {
        Play play = Play.AtFrontEnd();
        Assert.Equal("ReviewPanel is not shown", play.Do("CMenuAd.btnReviewUs"));
        // The review request comes up at random after a finished career spot; the test shows it itself.
        play.Game.MenuManager.menuAd.ReviewPanel.SetActive(true);
        string log = logged(() => play.Do("CMenuAd.btnReviewUs"));
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", log);
        Assert.True(play.Game.SaveManager.Save.CompletedReview);
    }

    [Fact]
    public void TheAdThresholdCountsEpicCratesEarned()
    {
        Play play = Play.AtMenu();
        CGame game = play.Game;
        // Rewards.xml: a tip below 1 epic crate, a 25% roll below 5, an ad from 5 on.
        game.SaveManager.Save.EarnedEpicCrates = 0;
        Assert.False(game.IsPlayerOverAdThreshold());
        game.SaveManager.Save.EarnedEpicCrates = 5;
        Assert.True(game.IsPlayerOverAdThreshold());

        game.SaveManager.Save.EarnedEpicCrates = 1;
        adSettings(game, 1, 5, 0, 10);
        Assert.False(game.IsPlayerOverAdThreshold());
        adSettings(game, 1, 5, 100, 10);
        Assert.True(game.IsPlayerOverAdThreshold());
    }

    [Fact]
    public void TheEndAdIsSwappedForOursAfterAShortRunOrAWatchedRewardAdUnlessAGoalWasBought()
    {
        Play play = Play.AtMenu();
        CGame game = play.Game;
        game.SetMinimumTimeForAdStart();
        play.Do("wait 20");
        game.SetMinimumTimeForAdEnd();
        Assert.True(game.ShouldSwapEndInterstitialWithOurAd());

        game.SetMinimumTimeForAdStart();
        play.Do("wait 31");
        game.SetMinimumTimeForAdEnd();
        Assert.False(game.ShouldSwapEndInterstitialWithOurAd());

        game.SetMinimumTimeForAdStart();
        game.SetPurchasedGoal();
        Assert.False(game.ShouldSwapEndInterstitialWithOurAd());
        game.SetWatchedRewardAd();
        Assert.True(game.ShouldSwapEndInterstitialWithOurAd());
    }

    [Fact]
    public void ACloudLoadWhileNotSignedInFails()
    {
        Play play = new Play();
        play.Game.SaveManager.DoCloudAction(CSaveManager.eCloudAction.LOAD);
        play.Do("wait 1");
        Assert.Contains("popupText: Not Logged Into Google Play.", play.Screen());
    }
}
