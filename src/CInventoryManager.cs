/*
 * Keeps the player's coins, drinks and gems. Coins and drinks are split into a saved balance and
 * an amount collected during the current run. Initialize stores the game, and PostInitialize then
 * loads the balances from the save and fills the header and HUD, so PostInitialize must run before
 * any method that writes text. OnBeginRun clears the run amounts and sets the continue cost,
 * pickups add to the run amounts, and OnEndRun moves them into the saved balances and hands
 * CUnlock entries to the career or endless manager. Spending takes from the run amount first and
 * writes the save only when that falls short, while crates, packs and EndlessChecks are read and
 * changed directly in the save.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Text;
using UnityEngine;

public class CInventoryManager : MonoBehaviour
{
    public enum eCoinType
    {
        NORMAL,
        EPIC
    }

    /// <summary>
    /// Saved coin balance; each change to it is followed by writing it to Save.Coins.
    /// </summary>
    private ObscuredInt coins;

    /// <summary>
    /// Coins collected this run, held as a float because each pickup is a base value times
    /// coinBuffMultiplier; readers truncate it with an int cast, so 2.5 counts as 2.
    /// </summary>
    private ObscuredFloat runCoins;

    private ObscuredInt drinks;

    /// <summary>
    /// Drinks picked up this run and not yet saved; spending takes from here first.
    /// </summary>
    private ObscuredInt runDrinks;

    /// <summary>
    /// Counts every pickup this run and is not reduced by spending, so OnEndRun can add the full
    /// count to the lifetime EarnedDrinks total.
    /// </summary>
    private ObscuredInt earnedRunDrinks;

    /// <summary>
    /// Drinks needed for the next continue: OnBeginRun sets 0 or 1, each paid continue outside
    /// career training adds one, and NerfRunDrinkCost can push it below zero, which readers clamp
    /// to 0.
    /// </summary>
    private ObscuredInt runDrinkCost;

    /// <summary>
    /// Scales each coin pickup; OnBeginRun resets it to 1.
    /// </summary>
    private ObscuredFloat coinBuffMultiplier;

    private ObscuredInt gems;

    private CGame game;

    private CMenuHeader header;

    private CMenuHud hud;

    public ObscuredInt Coins
    {
        get
        {
            return coins;
        }
    }

    public ObscuredInt RunCoins
    {
        get
        {
            // Truncates the float, so 7.9 run coins reads as 7.
            return (int)(float)runCoins;
        }
    }

    public ObscuredInt Drinks
    {
        get
        {
            return drinks;
        }
    }

    public ObscuredInt RunDrinks
    {
        get
        {
            return runDrinks;
        }
    }

    public ObscuredInt Tokens
    {
        get
        {
            // Read straight from the save's EndlessChecks, which TryUnlock spends.
            return game.SaveManager.Save.EndlessChecks;
        }
    }

    public ObscuredInt RunDrinkCost
    {
        get
        {
            // Reports 0 while the career manager is testing; otherwise it reports the stored cost
            // clamped at 0, so -2 shows as 0.
            if (game.CareerManager.IsTesting())
            {
                return 0;
            }
            return Math.Max(0, runDrinkCost);
        }
    }

    public void NerfRunDrinkCost(int nerf)
    {
        // No floor here: a cost of 1 nerfed by 3 becomes -2, so the next continues are free while
        // later paid continues count up through -1 and 0 before costing 1.
        runDrinkCost -= nerf;
    }

    public void SetCoinBuffMultiplier(float val)
    {
        // Lasts until the next OnBeginRun resets it to 1.
        coinBuffMultiplier = val;
    }

    public ObscuredInt Gems
    {
        get
        {
            return gems;
        }
    }

    public void Initialize(CGame _game)
    {
        // Only stores the game; menus and save values are read later in PostInitialize.
        game = _game;
    }

    public void PostInitialize()
    {
        // The header and HUD are fetched first because the update calls below write into them.
        header = game.MenuManager.menuHeader;
        hud = game.MenuManager.menuHud;
        coins = game.SaveManager.Save.Coins;
        // Run amounts start at zero, so the HUD shows only the saved balances.
        runCoins = 0f;
        drinks = game.SaveManager.Save.Drinks;
        runDrinks = 0;
        earnedRunDrinks = 0;
        gems = game.SaveManager.Save.Gems;
        updateCoinHud();
        updateDrinkHud();
        updateGemHud();
    }

    public void OnBeginRun()
    {
        coinBuffMultiplier = 1f;
        runCoins = 0f;
        runDrinks = 0;
        earnedRunDrinks = 0;
        // Career training runs start with free continues; every other run starts at one drink.
        if (game.GameMode == CGame.eGameMode.MODE_CAREER && game.CareerManager.InTraining)
        {
            runDrinkCost = 0;
        }
        else
        {
            runDrinkCost = 1;
        }
    }

    public void OnEndRun()
    {
        // In these continue contexts the method returns without changes, leaving the run coins,
        // run drinks and pickup count untouched.
        if (game.ContinueContext == CGame.eContinueContext.GETREWARDS || game.ContinueContext == CGame.eContinueContext.AD || game.ContinueContext == CGame.eContinueContext.DRINK)
        {
            return;
        }
        // Truncation banks 12.6 run coins as 12, and the fraction is lost when runCoins is reset.
        int earnedCoins = (int)(float)runCoins;
        runCoins = 0f;
        if (earnedCoins > 0)
        {
            // With DoubledCoins, 12 becomes 24 in both the balance and EarnedCoins, and the label
            // halves it back to show "+12 X2!".
            if (game.SaveManager.Save.DoubledCoins)
            {
                earnedCoins *= 2;
            }
            coins += earnedCoins;
            game.SaveManager.Save.Coins = coins;
            game.SaveManager.Save.EarnedCoins = earnedCoins + (int)game.SaveManager.Save.EarnedCoins;
            CUnlock coinUnlock = new CUnlock();
            coinUnlock.UnlockType = CUnlock.eUnlockType.UNLOCK_COIN;
            if (game.SaveManager.Save.DoubledCoins)
            {
                coinUnlock.Text = "+" + earnedCoins / 2 + " X2!";
                // runCoins is now zero, so the header shows only the new saved balance.
                updateCoinHud();
            }
            else
            {
                coinUnlock.Text = "+" + earnedCoins + "!";
            }
            // The entry goes to the career manager in career mode and to the endless manager in
            // any other mode.
            if (game.GameMode == CGame.eGameMode.MODE_CAREER)
            {
                game.CareerManager.AddUnlockUnlockedThisRun(coinUnlock);
            }
            else
            {
                game.EndlessManager.AddUnlockUnlockedThisRun(coinUnlock);
            }
        }
        // Run drinks are banked here and the pickup count below: after picking up 2 and spending 1
        // on a continue, 1 drink is added to the balance while EarnedDrinks grows by 2.
        if (runDrinks > 0)
        {
            drinks += runDrinks;
            game.SaveManager.Save.Drinks = drinks;
            CUnlock drinkUnlock = new CUnlock();
            drinkUnlock.UnlockType = CUnlock.eUnlockType.UNLOCK_DRINK;
            drinkUnlock.Text = "+" + runDrinks + "!";
            if (game.GameMode == CGame.eGameMode.MODE_CAREER)
            {
                game.CareerManager.AddUnlockUnlockedThisRun(drinkUnlock);
            }
            else
            {
                game.EndlessManager.AddUnlockUnlockedThisRun(drinkUnlock);
            }
        }
        runDrinks = 0;
        if (earnedRunDrinks > 0)
        {
            game.SaveManager.Save.EarnedDrinks = earnedRunDrinks + (int)game.SaveManager.Save.EarnedDrinks;
        }
        earnedRunDrinks = 0;
    }

    private void updateCoinHud()
    {
        int shownCoins = coins + (int)runCoins;
        // Values of 10 and up use the "0,0" pattern, so 12345 shows with a group separator as
        // 12,345; 0 to 9 use ToString because the pattern would pad them to two digits, such as
        // 05.
        header.txtCoins.text = ((shownCoins < 10) ? shownCoins.ToString() : string.Format("{0:0,0}", shownCoins));
    }

    public void updateDrinkHud()
    {
        int shownDrinks = drinks + runDrinks;
        header.txtDrinks.text = ((shownDrinks < 10) ? shownDrinks.ToString() : string.Format("{0:0,0}", shownDrinks));
        // The off and on pickup icons are toggled opposite each other, depending on whether any
        // run drink is held.
        hud.DrinkPickupOff.SetActive(runDrinks == 0);
        hud.DrinkPickupOn.SetActive(runDrinks != 0);
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append((int)runDrinks);
        // The counter reads held/possible: "N/1" while holding drinks, "0/0" once a drink was
        // already taken this run, "0/3" in career mode with three spawned, and "0/1" otherwise.
        if (runDrinks > 0)
        {
            stringBuilder.Append("/1");
        }
        else if (game.RewardManager.GotDrinkThisRun)
        {
            stringBuilder.Append("/0");
        }
        else if (game.GameMode == CGame.eGameMode.MODE_CAREER)
        {
            stringBuilder.Append("/");
            stringBuilder.Append((int)game.RewardManager.NumDrinksSpawned);
        }
        else
        {
            stringBuilder.Append("/1");
        }
        hud.DrinkPickupAmount.text = ((object)stringBuilder).ToString();
        // Also refreshes the drink entries in the run stats menu.
        game.MenuManager.menuRunStats.UpdateDrinkItems();
    }

    private void updateGemHud()
    {
        header.txtGems.text = ((gems < 10) ? gems.ToString() : string.Format("{0:0,0}", gems));
    }

    public void AddCoins(int amount)
    {
        // Adds straight to the saved balance and the lifetime EarnedCoins, bypassing runCoins and
        // the end-of-run doubling.
        coins += amount;
        game.SaveManager.Save.Coins = coins;
        game.SaveManager.Save.EarnedCoins = amount + (int)game.SaveManager.Save.EarnedCoins;
        updateCoinHud();
    }

    public void AddDrinks(int amount)
    {
        // Adds straight to the saved balance and the lifetime EarnedDrinks, bypassing the run
        // amount.
        drinks += amount;
        game.SaveManager.Save.Drinks = drinks;
        game.SaveManager.Save.EarnedDrinks = amount + (int)game.SaveManager.Save.EarnedDrinks;
        updateDrinkHud();
    }

    public void GetRunCoin(eCoinType coinType)
    {
        // A base value of 5 with a multiplier of 1.5 adds 7.5; any type other than NORMAL uses the
        // epic base value.
        if (coinType == eCoinType.NORMAL)
        {
            runCoins += (float)game.RewardManager.CoinPickupBaseValue * (float)coinBuffMultiplier;
        }
        else
        {
            runCoins += (float)game.RewardManager.EpicCoinPickupBaseValue * (float)coinBuffMultiplier;
        }
        updateCoinHud();
    }

    public void GetRunDrink()
    {
        // Raises both the spendable run count and the lifetime pickup count, then refreshes the
        // HUD and plays the pop.
        runDrinks++;
        earnedRunDrinks++;
        updateDrinkHud();
        hud.DrinkPop.Pop();
    }

    public void GetAdRewardCoins(CUnlock.eUnlockType unlockType)
    {
        // Rewards scale with the current respin cost: a cost of 50 gives 50, 100, 200, 300, 600 or
        // 800 from SMALL through XXXLARGE. Any other type gives 0, yet still saves and queues a
        // "+0!" entry.
        int rewardCoins = 0;
        switch (unlockType)
        {
            case CUnlock.eUnlockType.UNLOCK_ADCOINSMALL:
                rewardCoins = game.PerksManager.GetRespinCost();
                break;
            case CUnlock.eUnlockType.UNLOCK_ADCOINMEDIUM:
                rewardCoins = game.PerksManager.GetRespinCost() * 2;
                break;
            case CUnlock.eUnlockType.UNLOCK_ADCOINLARGE:
                rewardCoins = game.PerksManager.GetRespinCost() * 4;
                break;
            case CUnlock.eUnlockType.UNLOCK_ADCOINXLARGE:
                rewardCoins = game.PerksManager.GetRespinCost() * 6;
                break;
            case CUnlock.eUnlockType.UNLOCK_ADCOINXXLARGE:
                rewardCoins = game.PerksManager.GetRespinCost() * 12;
                break;
            case CUnlock.eUnlockType.UNLOCK_ADCOINXXXLARGE:
                rewardCoins = game.PerksManager.GetRespinCost() * 16;
                break;
        }
        // Goes directly into the saved balance rather than runCoins, so DoubledCoins does not
        // apply to it.
        coins += rewardCoins;
        game.SaveManager.Save.Coins = coins;
        game.SaveManager.Save.EarnedCoins = rewardCoins + (int)game.SaveManager.Save.EarnedCoins;
        CUnlock item = new CUnlock();
        item.UnlockType = unlockType;
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("+");
        stringBuilder.Append(rewardCoins);
        stringBuilder.Append("!");
        item.Text = ((object)stringBuilder).ToString();
        if (game.GameMode == CGame.eGameMode.MODE_CAREER)
        {
            game.CareerManager.AddUnlockUnlockedThisRun(item);
        }
        else
        {
            game.EndlessManager.AddUnlockUnlockedThisRun(item);
        }
    }

    public void GetAdRewardDrinks(CUnlock.eUnlockType unlockType)
    {
        // SINGLE, SMALL and MEDIUM give 1, 3 and 5 drinks; any other type gives 0 and still queues
        // a "+0!" entry.
        int rewardDrinks = 0;
        switch (unlockType)
        {
            case CUnlock.eUnlockType.UNLOCK_ADDRINKSINGLE:
                rewardDrinks = 1;
                break;
            case CUnlock.eUnlockType.UNLOCK_ADDRINKSMALL:
                rewardDrinks = 3;
                break;
            case CUnlock.eUnlockType.UNLOCK_ADDRINKMEDIUM:
                rewardDrinks = 5;
                break;
        }
        drinks += rewardDrinks;
        game.SaveManager.Save.Drinks = drinks;
        game.SaveManager.Save.EarnedDrinks = rewardDrinks + (int)game.SaveManager.Save.EarnedDrinks;
        CUnlock item = new CUnlock();
        item.UnlockType = unlockType;
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("+");
        stringBuilder.Append(rewardDrinks);
        stringBuilder.Append("!");
        item.Text = ((object)stringBuilder).ToString();
        if (game.GameMode == CGame.eGameMode.MODE_CAREER)
        {
            game.CareerManager.AddUnlockUnlockedThisRun(item);
        }
        else
        {
            game.EndlessManager.AddUnlockUnlockedThisRun(item);
        }
    }

    public int GetContinueCost()
    {
        // Clamps a negative cost to 0; unlike RunDrinkCost, it has no career testing check.
        return Math.Max(0, runDrinkCost);
    }

    public bool TryUseDrink()
    {
        int continueCost = GetContinueCost();
        // Affordability counts saved and run drinks together.
        if (drinks + runDrinks >= continueCost)
        {
            // Run drinks pay when they cover the cost. Otherwise they are merged into the saved
            // balance, which pays, so 5 saved and 1 run at a cost of 3 leave 3 saved and 0 run.
            // Only this branch writes the save.
            if (continueCost <= runDrinks)
            {
                runDrinks -= continueCost;
            }
            else
            {
                drinks += runDrinks;
                runDrinks = 0;
                drinks -= continueCost;
                game.SaveManager.Save.Drinks = drinks;
            }
            // The cost rises by one after each continue, except outside endless mode while the
            // career manager reports training.
            if (game.GameMode == CGame.eGameMode.MODE_ENDLESS || !game.CareerManager.InTraining)
            {
                runDrinkCost++;
            }
            updateDrinkHud();
            game.GoalManager.OnUseDrink();
            return true;
        }
        // On a shortfall it plays the upsell sound and offers the shop item for exactly the
        // missing drinks, so a cost of 4 with 1 held asks for 3.
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.DRINKS_UPSELL);
        int amount = continueCost - (drinks + runDrinks);
        game.MenuManager.menuIapDetail.Show(game.ShopManager.GetDrinkSpecialItem(amount));
        return false;
    }

    public bool TryBuyWithDrinks(int cost)
    {
        // Same run-first payment as TryUseDrink, but the continue cost is not raised and goals are
        // not notified.
        if (drinks + runDrinks >= cost)
        {
            if (cost <= runDrinks)
            {
                runDrinks -= cost;
            }
            else
            {
                drinks += runDrinks;
                runDrinks = 0;
                drinks -= cost;
                game.SaveManager.Save.Drinks = drinks;
            }
            updateDrinkHud();
            return true;
        }
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.DRINKS_UPSELL);
        int amount = cost - (drinks + runDrinks);
        game.MenuManager.menuIapDetail.Show(game.ShopManager.GetDrinkSpecialItem(amount));
        return false;
    }

    public bool TryBuy(int cost)
    {
        // Run coins are truncated, so a fractional part never counts toward a price.
        if (coins + (int)runCoins >= cost)
        {
            // When run coins cover the cost only the float is reduced and keeps its fraction, so
            // 7.5 minus 5 leaves 2.5.
            if (cost <= (int)runCoins)
            {
                runCoins -= cost;
            }
            else
            {
                // Otherwise the truncated run coins are merged into the balance, the fraction is
                // dropped, and the balance pays.
                coins += (int)runCoins;
                runCoins = 0f;
                coins -= cost;
                game.SaveManager.Save.Coins = coins;
            }
            updateCoinHud();
            return true;
        }
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.COINS_UPSELL);
        int amount = cost - (coins + (int)runCoins);
        game.MenuManager.menuIapDetail.Show(game.ShopManager.GetCoinSpecialItem(amount));
        return false;
    }

    public bool TryUnlock(int cost)
    {
        // Spends EndlessChecks in the save and writes the new count straight into the header's
        // token text; a failure shows no upsell.
        int checks = (int)game.SaveManager.Save.EndlessChecks;
        if (checks >= cost)
        {
            checks -= cost;
            game.SaveManager.Save.EndlessChecks = checks;
            game.MenuManager.menuHeader.txtTokens.text = checks.ToString();
            return true;
        }
        return false;
    }

    public void AddGems(int amount)
    {
        // Gems have no run amount, so each change goes straight to the save.
        gems += amount;
        game.SaveManager.Save.Gems = gems;
        updateGemHud();
    }

    public bool TryBuyWithGems(int cost)
    {
        // A shortfall just returns false, with no sound or shop prompt.
        if (gems >= cost)
        {
            gems -= cost;
            game.SaveManager.Save.Gems = gems;
            updateGemHud();
            return true;
        }
        return false;
    }

    public void AddCratesOrPacks(CRewardManager.eCrateType crateType, int amount)
    {
        // Only pack types record a purchase. PurchasedCrates grows by the crates per pack of shop
        // pack item 0, 1 or 2 (epic, rare, common), added once per call whatever the amount.
        int purchasedCrates = 0;
        switch (crateType)
        {
            case CRewardManager.eCrateType.CRATEPACK_EPIC:
                game.SaveManager.Save.CratepacksEpic += amount;
                purchasedCrates = (int)game.ShopManager.CratePackItems[0].Amount;
                break;
            case CRewardManager.eCrateType.CRATEPACK_RARE:
                game.SaveManager.Save.CratepacksRare += amount;
                purchasedCrates = (int)game.ShopManager.CratePackItems[1].Amount;
                break;
            case CRewardManager.eCrateType.CRATEPACK_COMMON:
                game.SaveManager.Save.CratepacksCommon += amount;
                purchasedCrates = (int)game.ShopManager.CratePackItems[2].Amount;
                break;
            case CRewardManager.eCrateType.CRATE_EPIC:
                game.SaveManager.Save.CratesEpic += amount;
                break;
            case CRewardManager.eCrateType.CRATE_RARE:
                game.SaveManager.Save.CratesRare += amount;
                break;
            case CRewardManager.eCrateType.CRATE_COMMON:
                game.SaveManager.Save.CratesCommon += amount;
                break;
        }
        // The crate notification is refreshed for every type, including ones matching no case.
        game.MenuManager.menuFrontEnd.menuMain.UpdateCrateNotification();
        if (purchasedCrates > 0)
        {
            game.SaveManager.Save.PurchasedCrates += purchasedCrates;
        }
    }

    public int GetNumCratesOrPacks(int crateTypeIndex)
    {
        // The int is cast to eCrateType, and a value matching no case returns 0.
        switch ((CRewardManager.eCrateType)crateTypeIndex)
        {
            case CRewardManager.eCrateType.CRATEPACK_EPIC:
                return game.SaveManager.Save.CratepacksEpic;
            case CRewardManager.eCrateType.CRATEPACK_RARE:
                return game.SaveManager.Save.CratepacksRare;
            case CRewardManager.eCrateType.CRATEPACK_COMMON:
                return game.SaveManager.Save.CratepacksCommon;
            case CRewardManager.eCrateType.CRATE_EPIC:
                return game.SaveManager.Save.CratesEpic;
            case CRewardManager.eCrateType.CRATE_RARE:
                return game.SaveManager.Save.CratesRare;
            case CRewardManager.eCrateType.CRATE_COMMON:
                return game.SaveManager.Save.CratesCommon;
            default:
                return 0;
        }
    }

    public void TakeCrateOrPack(CRewardManager.eCrateType crateType)
    {
        switch (crateType)
        {
            case CRewardManager.eCrateType.CRATEPACK_EPIC:
                // Each case removes one and never goes below 0; an unmatched type changes nothing
                // but still refreshes the notification.
                game.SaveManager.Save.CratepacksEpic = Math.Max(0, game.SaveManager.Save.CratepacksEpic - 1);
                break;
            case CRewardManager.eCrateType.CRATEPACK_RARE:
                game.SaveManager.Save.CratepacksRare = Math.Max(0, game.SaveManager.Save.CratepacksRare - 1);
                break;
            case CRewardManager.eCrateType.CRATEPACK_COMMON:
                game.SaveManager.Save.CratepacksCommon = Math.Max(0, game.SaveManager.Save.CratepacksCommon - 1);
                break;
            case CRewardManager.eCrateType.CRATE_EPIC:
                game.SaveManager.Save.CratesEpic = Math.Max(0, game.SaveManager.Save.CratesEpic - 1);
                break;
            case CRewardManager.eCrateType.CRATE_RARE:
                game.SaveManager.Save.CratesRare = Math.Max(0, game.SaveManager.Save.CratesRare - 1);
                break;
            case CRewardManager.eCrateType.CRATE_COMMON:
                game.SaveManager.Save.CratesCommon = Math.Max(0, game.SaveManager.Save.CratesCommon - 1);
                break;
        }
        game.MenuManager.menuFrontEnd.menuMain.UpdateCrateNotification();
    }

    public int GetTotalCrates()
    {
        // Loose crates count once and packs count as crates per pack, so 2 loose common crates and
        // 1 epic pack of 5 give 7.
        int total = 0;
        total += game.SaveManager.Save.CratesEpic;
        total += game.SaveManager.Save.CratesRare;
        total += game.SaveManager.Save.CratesCommon;
        total += (int)game.SaveManager.Save.CratepacksEpic * (int)game.ShopManager.CratePackItems[0].Amount;
        total += (int)game.SaveManager.Save.CratepacksRare * (int)game.ShopManager.CratePackItems[1].Amount;
        return total + (int)game.SaveManager.Save.CratepacksCommon * (int)game.ShopManager.CratePackItems[2].Amount;
    }
}
