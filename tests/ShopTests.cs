/*
 * Drives the front end and the shop through the Play harness. Each test boots a game, presses
 * named buttons with Do, reads the rendered screen text and then checks the save held by CGame.
 * Store purchases go through IapManager and are either refused or approved with
 * UnityPurchasing.ApproveNextPurchaseForTest. Coin, gem, drink and token prices go through
 * CInventoryManager instead. Several tests boot a second Play on the first one's SaveFolder, so
 * their asserts read what was written to the save rather than what is still in memory.
 */
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    // The front end with the boot ad closed; a folder boots on that save.
    static Play mainMenu(string folder = null)
    {
        // Without a folder the game starts at the front end; with one, it loads that folder's
        // save, which is how the tests check what a restart keeps.
        Play play = folder == null ? Play.AtFrontEnd() : new Play(folder);
        play.Do("wait 6");
        play.Do("CMenuAd.btnCloseOurAdOrTip");
        play.Do("CMenuAd.btnCloseSpecialOffer");
        return play;
    }

    /// <summary>
    /// Looks up one mesh's renderer within one outfit category of a model and reports whether its
    /// object is active; in these tests the hat meshes sit in category 1.
    /// </summary>
    static bool worn(CCasModel model, int part, string mesh) { return model.CasCategoryMeshRenderers[part].MeshRenderers[mesh].gameObject.activeSelf; }

    [Fact]
    public void TheShopOpensOnItsCategoryAndTheMainMenuCountsWhatIsLeftToBuy()
    {
        Play play = mainMenu();
        CMenuShop shop = play.Game.MenuManager.menuShop;
        // 7 outfits and 1 trick are unlocked from the start and not bought
        Assert.Contains("ShopNotificationText: 8", play.Screen());

        // The shop button lands on the consumables panel, while the skater button opens the same
        // shop on its outfits panel with the first item already worn.
        play.Do("CMenuMain.btnShop");
        Assert.True(shop.PanelConsumables.activeInHierarchy);
        play.Do("CMenuHeader.btnBack");
        play.Do("CMenuMain.btnSkater");
        Assert.True(shop.PanelOutfits.activeInHierarchy);
        Assert.Contains("ItemNameText: Classic Face", play.Screen());
        Assert.Contains("ItemCostText: Equipped", play.Screen());
    }

    [Fact]
    public void AStorePurchaseShowsProcessingThenTheStoresRefusalAndGrantsNothing()
    {
        Play play = mainMenu();
        play.Do("CMenuMain.btnShop");
        string detail = play.Do("CMenuShop.btnItem 0");
        Assert.Contains("TitleText: Coin Doubler", detail);
        Assert.Contains("CostText: $4.99", detail);

        // Act with 0 returns the screen while the purchase is still pending, so the status reads
        // Processing; the store's refusal only appears after another second of play.
        Assert.Contains("StatusText: Processing...", play.Host.Act("CMenuIapDetail.btnPurchase", 0));
        Assert.Contains("StatusText: Payment Declined", play.Do("wait 1"));
        // A declined purchase must leave every reward untouched and keep the doubler button on
        // offer.
        CSave save = play.Game.SaveManager.Save;
        Assert.Equal(0, (int)save.Gems);
        Assert.False(save.DoubledCoins);
        Assert.False(save.RemovedAds);
        Assert.True(play.Game.MenuManager.menuShop.CoinDoublerButton.activeSelf);
    }

    [Fact]
    public void AnApprovedStorePurchaseGrantsItsItem()
    {
        Play play = mainMenu();
        CGame game = play.Game;
        CShopManager shop = game.ShopManager;
        // the doubler gives its gems once, and any purchase removes ads
        for (int i = 0; i < 2; i++)
        {
            // Each InitiatePurchase is preceded by its own approval, since the previous test shows
            // that an unapproved purchase is declined.
            UnityPurchasing.ApproveNextPurchaseForTest();
            shop.IapManager.InitiatePurchase(shop.CoinDoublerItem.Id);
            // The short wait lets the approved result be handled before the next purchase starts,
            // and afterwards the status panel must be closed.
            play.Do("wait 0.1");
        }
        UnityPurchasing.ApproveNextPurchaseForTest();
        shop.IapManager.InitiatePurchase(shop.CoinSpecialItems[4].Id);
        play.Do("wait 0.1");
        Assert.False(game.MenuManager.menuIapStatus.gameObject.activeSelf);
        Assert.False(game.MenuManager.menuShop.CoinDoublerButton.activeSelf);

        // Loading the folder again proves the grants were written to the save, not only held in
        // memory.
        CSave save = new Play(play.SaveFolder).Game.SaveManager.Save;
        Assert.Equal(100, (int)save.Gems);
        Assert.Equal(5000, (int)save.Coins);
        Assert.True(save.DoubledCoins && save.RemovedAds);
    }

    [Fact]
    public void GemsBuyACratePackAndAShortfallTakesNothing()
    {
        Play play = mainMenu();
        // 400 gems cover the 300 of the item at index 6 and leave 100, which the pack at index 4
        // does not cover.
        play.Game.InventoryManager.AddGems(400);
        play.Do("CMenuMain.btnShop");
        play.Do("CMenuShop.btnItem 6");
        Assert.Contains("GemCostText: 300", play.Screen());
        // A gem purchase updates the header at once (400 - 300 = 100) and closes the detail panel.
        Assert.Contains("txtGems: 100", play.Do("CMenuIapDetail.btnPurchase"));
        Assert.False(play.Game.MenuManager.menuIapDetail.gameObject.activeSelf);

        play.Do("CMenuShop.btnItem 4");
        play.Do("CMenuIapDetail.btnPurchase");
        // With the shortfall, the detail panel stays open on the Epic Pack and no gems are taken.
        Assert.Contains("TitleText: Epic Pack", play.Screen());

        CSave save = new Play(play.SaveFolder).Game.SaveManager.Save;
        Assert.Equal(100, (int)save.Gems);
        // The order is epic, rare, common: the one completed purchase added a single common pack.
        Assert.Equal(new[] { 0, 0, 1 }, new[] { (int)save.CratepacksEpic, (int)save.CratepacksRare, (int)save.CratepacksCommon });
    }

    [Fact]
    public void EachCurrencyRefusesAShortfallAndTakesNothing()
    {
        Play play = mainMenu();
        CGame game = play.Game;
        CInventoryManager inventory = game.InventoryManager;
        // Starting balances are 100 coins, 2 drinks, 50 gems and 5 endless checks; every request
        // below except the first unlock asks for more than is held.
        inventory.AddCoins(100);
        inventory.AddDrinks(2);
        inventory.AddGems(50);
        game.SaveManager.Save.EndlessChecks = 5;

        // coins and drinks open the smallest store offer that covers the shortfall
        Assert.False(inventory.TryBuy(250));
        Assert.Contains("TitleText: Pocket of Coins", play.Screen());
        Assert.Contains("DescriptionText02: * 5,000 Coins!", play.Screen());
        Assert.False(inventory.TryBuyWithDrinks(5));
        Assert.Contains("TitleText: Few Drinks", play.Screen());
        Assert.False(inventory.TryBuyWithGems(51));
        // 5 checks cover one unlock of 3 and leave 2, so the second unlock of 3 is refused, and
        // the header's token text shows those 2.
        Assert.True(inventory.TryUnlock(3));
        Assert.False(inventory.TryUnlock(3));
        Assert.Equal("2", game.MenuManager.menuHeader.txtTokens.text);

        CSave save = game.SaveManager.Save;
        // None of the refused requests changes a balance; only the successful unlock spent
        // anything (5 - 3 = 2).
        Assert.Equal(new[] { 100, 2, 50, 2 }, new[] { (int)save.Coins, (int)save.Drinks, (int)save.Gems, (int)save.EndlessChecks });
    }

    [Fact]
    public void AnOutfitIsTriedOnBoughtWithCoinsAndWornAfterTheNextStart()
    {
        Play play = mainMenu();
        CGame game = play.Game;
        // 300 coins cover the 250 hat and leave the 50 asserted after the purchase.
        game.InventoryManager.AddCoins(300);
        play.Do("CMenuMain.btnSkater");
        play.Do("CMenuShop.btnPart 1");
        Assert.Contains("ItemCostText: 250", play.Do("CMenuShop.btnItem 1"));
        // Picking an unowned item only tries it on the shop model; the saved outfit stays hat_none
        // until the item is bought.
        Assert.True(worn(game.CasManager.skateshopCasModel, 1, "hat_cap_forward"));
        Assert.Equal("hat_none", (string)game.SaveManager.Save.CasEquipped[1]);

        string bought = play.Do("CMenuShop.btnBuy");
        Assert.Contains("txtCoins: 50", bought);
        Assert.Contains("ItemCostText: Equipped", bought);
        play.Do("CMenuHeader.btnBack");
        // Buying the hat drops the main menu's count of unbought items from 8 to 7.
        Assert.Contains("ShopNotificationText: 7", play.Screen());

        // A second boot on the same folder must dress both the skater and the shop model in the
        // bought cap.
        Play next = mainMenu(play.SaveFolder);
        Assert.True(worn(next.Game.skater.CasModel, 1, "hat_cap_forward"));
        Assert.True(worn(next.Game.CasManager.skateshopCasModel, 1, "hat_cap_forward"));
        // an owned item is worn as soon as it is picked, and saved
        next.Do("CMenuMain.btnSkater");
        next.Do("CMenuShop.btnPart 1");
        Assert.Contains("ItemCostText: Equipped", next.Do("CMenuShop.btnItem 0"));
        Assert.False(worn(next.Game.skater.CasModel, 1, "hat_cap_forward"));
        Assert.Equal("hat_none", (string)new Play(next.SaveFolder).Game.SaveManager.Save.CasEquipped[1]);
    }

    [Fact]
    public void ATriedOnOutfitIsTakenOffOnLeavingAndWhatIsNotUnlockedCannotBeBought()
    {
        Play play = mainMenu();
        CGame game = play.Game;
        game.InventoryManager.AddCoins(5000);
        play.Do("CMenuMain.btnSkater");
        play.Do("CMenuShop.btnPart 1");
        // Item 2 shows Locked, so the buy press that follows takes nothing even though 5000 coins
        // would cover it; the item stays tried on until the shop is left.
        Assert.Contains("ItemCostText: Locked", play.Do("CMenuShop.btnItem 2"));
        play.Do("CMenuShop.btnBuy");
        Assert.True(worn(game.CasManager.skateshopCasModel, 1, "hat_cap_backward"));
        // The trick and perk buy presses below are also expected to charge nothing: the balance
        // stays at 5000 and perk 0 keeps upgrade index 0.
        play.Do("CMenuShop.btnTricks");
        play.Do("CMenuShop.btnItem 0");
        play.Do("CMenuShop.btnBuy");
        play.Do("CMenuShop.btnPerks");
        play.Do("CMenuShop.btnBuy");
        play.Do("CMenuHeader.btnBack");

        // Leaving through the back button takes off the hat that was only tried on.
        Assert.False(worn(game.CasManager.skateshopCasModel, 1, "hat_cap_backward"));
        Assert.Equal(5000, (int)game.SaveManager.Save.Coins);
        Assert.False(game.CasManager.Hat[2].Purchased);
        Assert.Equal(0, (int)game.PerksManager.Perks[0].UpgradePurchasedIndex);
    }

    [Fact]
    public void TricksAndPerkUpgradesAreBoughtWithCoinsInTheShopAndSaved()
    {
        Play play = mainMenu();
        CGame game = play.Game;
        game.InventoryManager.AddCoins(2000);
        // a crate's perk upgrade
        game.PerksManager.UnlockPerkUpgrade(CPerksManager.ePerkType.PERK_SCORE, 1);
        // Heelflip's index among the unlockable actions is used as its shop item index, so this
        // relies on the shop's trick list following that order.
        int heelflip = game.SkaterActionManager.skaterActions.FindAll(a => (bool)a.IsUnlockable).FindIndex(a => a.DisplayName == "Heelflip");

        play.Do("CMenuMain.btnShop");
        play.Do("CMenuShop.btnTricks");
        Assert.Contains("ItemCostText: 1000", play.Do("CMenuShop.btnItem " + heelflip));
        Assert.Contains("ItemCostText: Owned", play.Do("CMenuShop.btnBuy"));
        play.Do("CMenuShop.btnPerks");
        play.Do("CMenuShop.btnItem 0");
        Assert.Contains("ItemCostText: 500", play.Screen());
        // 2000 - 1000 for the trick leaves 1000, and the unlocked perk upgrade at 500 leaves the
        // 500 shown in the header.
        Assert.Contains("txtCoins: 500", play.Do("CMenuShop.btnBuy"));

        // A fresh load checks that the trick, the upgrade index and the balance were all saved.
        CGame next = new Play(play.SaveFolder).Game;
        Assert.True(next.SkaterActionManager.skaterActions.Find(a => a.DisplayName == "Heelflip").Purchased);
        Assert.Equal(1, (int)next.PerksManager.Perks[0].UpgradePurchasedIndex);
        Assert.Equal(500, (int)next.SaveManager.Save.Coins);
    }
}
