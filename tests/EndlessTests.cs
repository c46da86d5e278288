using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Endless mode from the main menu: the pre-run goals, the perk upsell, the loading, the streamed run and its tokens.
public class EndlessTests
{
    // A player past the first training tier who has unlocked the second city: the next start comes up in the front end with
    // endless open; the boot ad is closed.
    static Play EndlessOpen(Action<CSave> prepare = null)
    {
        return Play.AtMenu(save => { Play.OpenStreets(save); if (prepare != null) { prepare(save); } });
    }

    // Endless, the pre-run goals and the upsell passed: the skater rolls from the skate shop.
    static Play Riding(Action<CSave> prepare = null)
    {
        Play play = EndlessOpen(prepare);
        play.Do("CMenuMain.btnEndless");
        play.Do("CMenuRunStats.btnOk");
        play.Do("CMenuFooter.btnOk");
        Assert.True(play.Host.RunUntil(() => play.Game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING, 20));
        return play;
    }

    // Pause (once the HUD is up), end the run and close the tip: the first unlock of the run's end shows.
    static string EndRun(Play play)
    {
        Assert.True(play.Host.RunUntil(() => play.Game.MenuManager.menuHud.HudState == CMenuHud.eHudState.HUD_OPEN, 10));
        play.Do("CMenuHeader.btnPause");
        play.Do("CMenuRunStats.btnEndRun");
        play.Do("CMenuRunStats.btnConfirmEndRun");
        return play.Do("CMenuAd.btnCloseOurAdOrTip");
    }

    // A piece of a tier comes as a layer piece only by chance; here each of that tier's pieces (but the tier transition) is its
    // layer piece, so the run meets one at once.
    static void PiecesOfTheTierAreItsLayerPieces(CEndlessManager endless, CEndlessManager.eLayer layer, int tier)
    {
        CEndlessManager.CPiecePrefabTier pool = endless.PiecePrefabLayers[(int)layer].Tiers[tier - 1];
        pool.normal.Clear();
        pool.normal.AddRange(pool.layerDown.Concat(pool.layerUp));
    }

    // Endless started in the Subways (the permanent perk that starts there), each piece of its first tier a layer-up piece;
    // shown is what the start of the loading showed.
    static Play FromTheSubwaysAmongLayerUpPieces(out string shown)
    {
        Play play = EndlessOpen(s => s.Coins = 750);
        play.Do("CMenuMain.btnEndless");
        play.Do("CMenuRunStats.btnOk");
        play.Do("CMenuEntryUpsell.btnBuyPermanentPerk 3");
        PiecesOfTheTierAreItsLayerPieces(play.Game.EndlessManager, CEndlessManager.eLayer.SUBWAYS, 1);
        shown = play.Do("CMenuFooter.btnOk");
        return play;
    }

    static List<CEndlessPiece> pieces(Play play)
    {
        return play.Game.LevelRoot.GetComponentsInChildren<CEndlessPiece>().OrderBy(p => p.transform.position.x).ToList();
    }

    [Fact]
    public void EndlessOpensThePreRunGoalsAndNewGoalsCostCoins()
    {
        Play play = EndlessOpen(s => s.Coins = 700);
        string shown = play.Do("CMenuMain.btnEndless");
        Assert.Contains("Title: Get Ready!", shown);
        Assert.Equal(3, shown.Split('\n').Count(l => l.Contains("/Description: ")));
        Assert.Contains("RegenGoalsCostText: 500", shown);
        List<CGoal> goals = play.Game.GoalManager.EndlessGoals.ToList();

        shown = play.Do("CMenuRunStats.btnBuyRegenEndlessGoals");
        Assert.Contains("txtCoins: 200", shown);
        Assert.Equal(3, play.Game.GoalManager.EndlessGoals.Count);
        Assert.DoesNotContain(play.Game.GoalManager.EndlessGoals, g => goals.Contains(g));

        // Short of coins: the coin offer opens and the goals stay.
        goals = play.Game.GoalManager.EndlessGoals.ToList();
        shown = play.Do("CMenuRunStats.btnBuyRegenEndlessGoals");
        Assert.Contains("TitleText: Pocket of Coins", shown);
        Assert.Equal(200, (int)play.Game.SaveManager.Save.Coins);
        Assert.Equal(goals, play.Game.GoalManager.EndlessGoals);
    }

    [Fact]
    public void PerksBoughtWithCoinsAreActiveAndPermanentPerksStartTheRunAhead()
    {
        Play play = EndlessOpen(s => s.Coins = 3000);
        play.Do("CMenuMain.btnEndless");
        play.Do("CMenuRunStats.btnOk");
        CMenuEntryUpsell upsell = play.Game.MenuManager.menuEntry.menuEntryUpsell;
        Assert.All(upsell.PermanentPerkWatchAdButtons, b => Assert.False(b.interactable));
        Assert.All(upsell.PermanentPerkWatchAdNoInternetPanels, p => Assert.True(p.activeSelf));
        Assert.All(upsell.GetComponentsInChildren<CMenuEntryUpsellItemButton>(), c => Assert.False(c.WatchAdButton.interactable));

        string shown = play.Do("CMenuEntryUpsellItemButton.btnPurchase");
        Assert.Contains("txtCoins: 2,900", shown);
        Assert.NotEqual(-1, (int)play.Game.PerksManager.ActivePerks[0]);
        Assert.Equal("PurchaseButton is not interactable", play.Do("CMenuEntryUpsellItemButton.btnPurchase"));
        Assert.Contains("txtCoins: 2,400", play.Do("CMenuFooter.btnRespin False"));
        play.Do("CMenuEntryUpsellItemButton#1.btnPurchase");
        play.Do("CMenuEntryUpsellItemButton#2.btnPurchase");
        // Three perks fill the run: none is left to buy and the respin is gone.
        Assert.Equal(3, play.Game.PerksManager.ActivePerks.Select(p => (int)p).Distinct().Count(p => p >= 0));
        Assert.DoesNotContain(upsell.GetComponentsInChildren<CMenuEntryUpsellItemButton>(), c => c.PurchaseButton.interactable);
        Assert.False(EngineLoop.AllObjects.Select(g => g.GetComponent<CMenuFooter>()).First(f => f).upsellPanel.activeSelf);

        // A head start to tier 2 and the start at the Rooftops: with everything taken the upsell closes into the loading.
        play.Do("CMenuEntryUpsell.btnBuyPermanentPerk 0");
        shown = play.Do("CMenuEntryUpsell.btnBuyPermanentPerk 2");
        Assert.Contains("LocationText: Rooftops: Tier Two", shown);
        Assert.Equal(950, (int)play.Game.SaveManager.Save.Coins);
        Assert.True(play.Host.RunUntil(() => play.Game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING, 20));
        Assert.Equal(CEndlessManager.eLayer.ROOFTOPS, play.Game.EndlessManager.CurrentLayer);
        Assert.Equal(1, (int)play.Game.skater.SpeedIndex);
        Assert.StartsWith("endless_Rooftops_T0", pieces(play)[0].name);
        Assert.All(pieces(play).Skip(1), p => Assert.StartsWith("endless_Rooftops_T2", p.name));
    }

    [Fact]
    public void PerkTapsAreRefusedWhileTheCardsDealAndWhenCoinsAreShort()
    {
        Play play = EndlessOpen(s => s.Coins = 250);
        play.Do("CMenuMain.btnEndless");
        play.Host.Act("CMenuRunStats.btnOk", 0.1f);
        play.Host.Act("CMenuEntryUpsellItemButton.btnPurchase", 0.1f);
        Assert.All(play.Game.PerksManager.ActivePerks, p => Assert.Equal(-1, (int)p));
        Assert.Equal(250, (int)play.Game.SaveManager.Save.Coins);

        play.Do("wait 1");
        play.Do("CMenuEntryUpsellItemButton.btnPurchase");
        play.Do("CMenuEntryUpsellItemButton#1.btnPurchase");
        string shown = play.Do("CMenuEntryUpsellItemButton#2.btnPurchase");
        Assert.Contains("TitleText: Pocket of Coins", shown);
        Assert.Equal(50, (int)play.Game.SaveManager.Save.Coins);
        Assert.Equal(-1, (int)play.Game.PerksManager.ActivePerks[2]);
    }

    [Fact]
    public void LoadingBuildsTheFirstTierFromThePiecePools()
    {
        Play play = EndlessOpen();
        play.Do("CMenuMain.btnEndless");
        play.Do("CMenuRunStats.btnOk");
        string shown = play.Do("CMenuFooter.btnOk");
        Assert.Contains("LoadingText: Generating...", shown);
        Assert.Contains("LocationText: Streets: Tier One", shown);
        Assert.True(play.Host.RunUntil(() => play.Game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_HUD, 10));

        // Three to five pieces end to end from the skate shop's right end, the last the way to tier 2.
        List<CEndlessPiece> streamed = pieces(play);
        Assert.InRange(streamed.Count, 3, 5);
        Assert.Equal(new[] { 0f, 40f, 80f, 120f, 160f }.Take(streamed.Count), streamed.Select(p => p.transform.position.x));
        Assert.All(streamed.Take(streamed.Count - 1), p => Assert.Matches("^endless_Streets_T1(_|LD_)A", p.name));
        Assert.StartsWith("endless_Streets_T1-2_A", streamed.Last().name);
    }

    [Fact]
    public void TheRunCrossesTiersAndDropsALayerAndItsEndSavesTheRecordTierAndTurnsTokensIntoACrate()
    {
        Play play = Riding(s => { s.EndlessChecks = 4; s.Drinks = 1; });
        CEndlessManager endless = play.Game.EndlessManager;
        PiecesOfTheTierAreItsLayerPieces(endless, CEndlessManager.eLayer.STREETS, 2);
        Assert.True(play.Host.RunUntil(() => endless.TierNumber == 2, 120));
        // The first tier's pieces are dropped; the second tier streams on from the transition piece.
        CEndlessPiece transition = endless.currentPiece;
        Assert.True(play.Host.RunUntil(() => play.Game.MenuManager.menuHud.TierLoadComplete, 5));
        Assert.All(pieces(play), p => Assert.True(p.transform.position.x >= transition.transform.position.x));
        Assert.Equal(1, (int)play.Game.skater.SpeedIndex);

        // The first piece after the transition is a layer-down piece: the skater falls through it into the Subways and rides on there.
        Assert.True(play.Host.RunUntil(() => endless.CurrentLayer == CEndlessManager.eLayer.SUBWAYS, 30));
        Assert.True(play.Host.RunUntil(() => endless.currentPiece.layer == CEndlessManager.eLayer.SUBWAYS, 30));
        Assert.Equal(-10f, play.Game.skater.xForm.position.y);

        // A goal bought with a drink in the pause makes at least the fifth token; the crate takes five.
        Assert.True(play.Host.RunUntil(() => play.Game.MenuManager.menuHud.HudState == CMenuHud.eHudState.HUD_OPEN, 10));
        play.Do("CMenuHeader.btnPause");
        play.Do("CMenuGoalsItem.btnBuy");
        play.Do("CMenuHeader.btnBack");
        int tier = Math.Min(endless.TierNumber, 3);
        string shown = EndRun(play);
        int tokens = play.Game.SaveManager.Save.EndlessChecks;
        Assert.True(tokens >= 5);
        shown = play.EndScreens(shown);
        // All five letters found on the way open the daily challenge: today's reward is taken and the unlocks go on.
        if (play.Game.MenuManager.menuEnd.EndState == CMenuEnd.eEndState.END_DAILYCHALLENGE)
        {
            play.Do("CMenuDailyChallenge.btnToday " + (int)play.Game.RewardManager.TodayIndex);
            shown = play.EndScreens(shown + play.Do("wait 1"));
        }
        Assert.Contains("UnlockTypeName: Reached New Endless Tier\nCanvas/menuEnd/xFormUnlock/pfbUnlock(Clone)/UnlockItemName: " + tier, shown);
        Assert.Contains("UnlockTypeName: Earned Crate", shown);
        Assert.Contains("CrateTypeText: Epic Crate", shown);
        CSave save = new Play(play.SaveFolder).Game.SaveManager.Save;
        Assert.Equal(tier, (int)save.RecordTier);
        Assert.Equal(tokens - 5, (int)save.EndlessChecks);
        // The tokens' crate, and any epic crate found on the way.
        Assert.Equal(1 + Regex.Matches(shown, "UnlockItemName: Epic Crate").Count, (int)save.EarnedEpicCrates);
    }

    [Fact]
    public void FromTheSubwaysStartAnOllieIntoTheLayerBoostLiftsTheSkaterIntoTheStreets()
    {
        string shown;
        Play play = FromTheSubwaysAmongLayerUpPieces(out shown);
        Assert.Contains("LocationText: Subways: Tier One", shown);
        CEndlessManager endless = play.Game.EndlessManager;
        CSkater skater = play.Game.skater;
        Assert.True(play.Host.RunUntil(() => skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING, 20));
        Assert.StartsWith("endless_Subways_T0", pieces(play)[0].name);

        // The first piece after the skate shop is a layer-up piece; a quick ollie as it starts reaches the boost.
        Assert.True(play.Host.RunUntil(() => endless.currentPiece.name.Contains("LU_"), 20));
        Transform layerUp = endless.currentPiece.transform;
        play.Do("touch 500 500 0.1");
        Assert.True(play.Host.RunUntil(() => endless.CurrentLayer == CEndlessManager.eLayer.STREETS && skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING, 20));
        // The boost carries the skater over the piece's own upper ground (its last 10), where it lands.
        Assert.Equal(10f, skater.xForm.position.y);
        Assert.InRange(skater.xForm.position.x - layerUp.position.x, 30f, 40f);
    }

    [Fact]
    public void GoingLeftInTheSubwaysAnOllieIntoTheLayerBoostLiftsTheSkaterOntoTheStreetsOnTheLeft()
    {
        string shown;
        Play play = FromTheSubwaysAmongLayerUpPieces(out shown);
        CEndlessManager endless = play.Game.EndlessManager;
        CSkater skater = play.Game.skater;
        // Rolling, the skater passes under the first layer-up piece's boost; on the next piece it turns around.
        Assert.True(play.Host.RunUntil(() => skater.xForm.position.x > 45f && play.Game.MenuManager.menuHud.HudState == CMenuHud.eHudState.HUD_OPEN, 20));
        Assert.Equal(CEndlessManager.eLayer.SUBWAYS, endless.CurrentLayer);
        play.Do("CMenuHud.btnTransfer");
        Transform layerUp = pieces(play).First(p => p.name.Contains("LU_") && p.transform.position.x == 0f).transform;
        Assert.True(play.Host.RunUntil(() => skater.xForm.position.x - layerUp.position.x < 20f, 10));
        play.Do("touch 500 500 0.1");
        // The boost carries the skater to the Streets ground left of the piece, 10 up.
        Assert.True(play.Host.RunUntil(() => endless.CurrentLayer == CEndlessManager.eLayer.STREETS && skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING, 20));
        Assert.Equal(10f, skater.xForm.position.y);
        Assert.True(skater.xForm.position.x < layerUp.position.x);
    }

    [Fact]
    public void TurnedAroundTheSkaterRidesBackToTheSkateShopsWallAndOnToTheRight()
    {
        Play play = Riding();
        CSkater skater = play.Game.skater;
        Assert.True(play.Host.RunUntil(() => play.Game.MenuManager.menuHud.HudState == CMenuHud.eHudState.HUD_OPEN, 10));
        play.Do("CMenuHud.btnTransfer");
        Assert.Equal(-1, (int)skater.HorizontalDirection);
        // The shop is the last piece on the left: its wall sends the skater back, rolling on its ground.
        Assert.True(play.Host.RunUntil(() => skater.HorizontalDirection > 0 && skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING, 20));
        Assert.Equal(0f, skater.xForm.position.y);
        Assert.InRange(skater.xForm.position.x, -40f, 0f);
    }

    [Fact]
    public void RidingLeftAcrossATierTransitionTheLoadBeginsBeforeItAndTheHudComesBackAfterIt()
    {
        Play play = Riding();
        CEndlessManager endless = play.Game.EndlessManager;
        CMenuHud hud = play.Game.MenuManager.menuHud;
        Assert.True(play.Host.RunUntil(() => endless.TierNumber == 2 && hud.HudState == CMenuHud.eHudState.HUD_OPEN, 120));
        float transition = endless.currentPiece.transform.position.x;
        // Turned a second later, the skater meets the loading trigger right of the tier trigger first.
        play.Do("wait 1");
        play.Do("CMenuHud.btnTransfer");
        Assert.True(play.Host.RunUntil(() => hud.HudState == CMenuHud.eHudState.HUD_TIERLOADING_LOADING, 10));
        Assert.Equal(1, endless.TierNumber);
        // Past the loading trigger that stands left of the tier trigger, the header and the gameplay HUD stay open.
        Assert.True(play.Host.RunUntil(() => play.Game.skater.xForm.position.x < transition + 10f, 10));
        Assert.Equal(CMenuHud.eHudState.HUD_OPEN, hud.HudState);
        Assert.True(hud.GameplayPanel.activeInHierarchy);
        play.Do("CMenuHeader.btnPause");
        Assert.Equal(CMenuManager.eMenuState.MENU_PAUSE, play.Game.MenuManager.MenuState);
    }

    [Fact]
    public void ATurnaroundTappedWhileATiersLoadingShowsIsRefused()
    {
        Play play = Riding();
        Assert.True(play.Host.RunUntil(() => play.Game.MenuManager.menuHud.HudState == CMenuHud.eHudState.HUD_TIERLOADING_LOADING, 120));
        // The loading screen is up; the skater stands paused in the tier trigger.
        play.Do("wait 0.1");
        Assert.Equal(CMenuHud.eHudState.HUD_TIERLOADING_LOADING, play.Game.MenuManager.menuHud.HudState);
        Assert.EndsWith("is not shown", play.Do("CMenuHud.btnTransfer"));
        Assert.Equal(1, (int)play.Game.skater.HorizontalDirection);
    }

    [Fact]
    public void TokensSavedBeyondACrateBecomeEpicCratesAtTheNextStart()
    {
        Play first = Play.New();
        first.Game.SaveManager.Save.EndlessChecks = 12;
        first.Game.SaveManager.SaveGame();
        CSave save = new Play(first.SaveFolder).Game.SaveManager.Save;
        Assert.Equal(2, (int)save.EndlessChecks);
        Assert.Equal(2, (int)save.CratesEpic);
    }

    [Fact]
    public void PiecesGoToTheirLayerTierAndTypeByTheirNames()
    {
        Play first = Play.New();
        first.Game.SaveManager.Save.Spots[first.Game.CareerManager.Cities[0].Spots[0].LevelName].RewardPurchased = true;
        first.Game.SaveManager.SaveGame();
        List<CEndlessManager.CPiecePrefabLayer> layers = new Play(first.SaveFolder).Game.EndlessManager.PiecePrefabLayers;

        CEndlessManager.CPiecePrefabTier streets1 = layers[(int)CEndlessManager.eLayer.STREETS].Tiers[0];
        Assert.Equal(new[] { "endless_Streets_T0" }, streets1.skateshop);
        // The bought training reward is a normal piece; the other reward stays locked.
        Assert.Equal(new[] { "endless_Streets_T1_A", "endless_Streets_T1_Locked_A" }, streets1.normal.OrderBy(n => n, StringComparer.Ordinal));
        Assert.Equal(new[] { "endless_Streets_T1_Locked_B" }, streets1.LockedPieces);
        Assert.Equal(new[] { "endless_Streets_T1-2_A" }, streets1.tierTransition);
        Assert.Equal(new[] { "endless_Streets_T1LD_A" }, streets1.layerDown);
        Assert.Empty(streets1.layerUp);

        CEndlessManager.CPiecePrefabTier subways3 = layers[(int)CEndlessManager.eLayer.SUBWAYS].Tiers[2];
        Assert.Equal(new[] { "endless_Subways_T3_A" }, subways3.normal);
        Assert.Equal(new[] { "endless_Subways_T3-4_A" }, subways3.tierTransition);
        Assert.Equal(new[] { "endless_Subways_T3LU_A" }, subways3.layerUp);
        Assert.Empty(subways3.skateshop);
        Assert.Equal(new[] { "endless_Rooftops_T0" }, layers[(int)CEndlessManager.eLayer.ROOFTOPS].Tiers[0].skateshop);
        Assert.Empty(layers[(int)CEndlessManager.eLayer.SPACE].Tiers[0].normal);
    }
}
