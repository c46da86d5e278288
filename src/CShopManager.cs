/*
 * Loads the shop catalogue from an XML file into typed CConsumableItem fields and lists, and
 * answers lookups that pick a coin, drink or crate-pack offer by the amount needed or by crate
 * type. Initialize must run before PostInitialize. loadInventory fills the lists, and the nested
 * CIAPManager constructor then reads them through game.ShopManager by fixed index to register
 * store products. A purchase starts in InitiatePurchase and comes back through ProcessPurchase or
 * OnPurchaseFailed. Those callbacks credit the inventory, set save flags, refresh menus, and on
 * success persist the save locally and to the cloud.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;

using Rewired;

using CodeStage.AntiCheat.ObscuredTypes;

public class CShopManager : MonoBehaviour
{
    /// <summary>
    /// The declaration order is relied on by loadInventory, which picks the amount attribute with
    /// numeric range checks. Coin doubler through small gems read numGems, XXL through small coins
    /// read numCoins, and large through small drinks read numDrinks. Reordering or inserting
    /// members shifts those ranges.
    /// </summary>
    public enum eConsumableItemType
    {
        SHOP_COINDOUBLER,
        SHOP_GEMSPECIAL_S,
        SHOP_GEMS_L,
        SHOP_GEMS_M,
        SHOP_GEMS_S,
        SHOP_CRATEPACK,
        SHOP_COINSPECIAL_XXL,
        SHOP_COINSPECIAL_XL,
        SHOP_COINSPECIAL_L,
        SHOP_COINSPECIAL_M,
        SHOP_COINSPECIAL_S,
        SHOP_DRINKSPECIAL_L,
        SHOP_DRINKSPECIAL_M,
        SHOP_DRINKSPECIAL_S,
    }

    /// <summary>
    /// Set during loading. If the XML holds more than one coinDoubler item, the last one read wins;
    /// the same applies to GemSpecialItem.
    /// </summary>
    [HideInInspector]
    public CConsumableItem CoinDoublerItem;

    [HideInInspector]
    public CConsumableItem GemSpecialItem;

    [HideInInspector]
    public List<CConsumableItem> GemItems;

    [HideInInspector]
    public List<CConsumableItem> CratePackItems;

    [HideInInspector]
    public List<CConsumableItem> CoinSpecialItems;

    [HideInInspector]
    public List<CConsumableItem> DrinkSpecialItems;

    [HideInInspector]
    public CIAPManager IapManager;

    /// <summary>
    /// Assigned in Initialize. Every later call (XML access, save, inventory and menus) goes
    /// through it.
    /// </summary>
    private CGame game;

    public void Initialize(CGame _game)
    {
        game = _game;

        // Loading happens here so the lists exist before PostInitialize builds the store listener
        // from them.
        loadInventory();
    }

    public void PostInitialize()
    {
        // The constructor reads game.ShopManager rather than this instance, and indexes GemItems
        // 0–2, CoinSpecialItems 0–4 and DrinkSpecialItems 0–2. Those lists need at least that many
        // entries, or the constructor throws.
        IapManager = new CIAPManager(game);
    }

    public CConsumableItem GetCoinSpecialItem(int coinsNeeded)
    {
        // Scans from the last entry backwards and returns the first item whose Amount is strictly
        // greater than coinsNeeded. For example, with amounts 5000, 1000, 200 in that order and
        // coinsNeeded 300, index 2 fails (200) and index 1 is returned (1000).
        for (int i = CoinSpecialItems.Count - 1; i >= 0; i--)
        {
            if ((int)CoinSpecialItems[i].Amount > coinsNeeded)
            {
                return CoinSpecialItems[i];
            }
        }
        // Falls back to the first entry when no item exceeds the need, including when an amount
        // equals it exactly. An empty list throws here.
        return CoinSpecialItems[0];
    }

    public CConsumableItem GetDrinkSpecialItem(int drinksNeeded)
    {
        // Same backward scan as GetCoinSpecialItem, applied to drink amounts, with the same strict
        // greater-than test and index 0 fallback.
        for (int i = DrinkSpecialItems.Count - 1; i >= 0; i--)
        {
            if ((int)DrinkSpecialItems[i].Amount > drinksNeeded)
            {
                return DrinkSpecialItems[i];
            }
        }
        return DrinkSpecialItems[0];
    }

    public CConsumableItem GetCratePackItem(CRewardManager.eCrateType crateType)
    {
        // Epic and any crate type not listed below map to index 0, rare maps to 1 and common maps
        // to 2. This matches only if the XML lists the crate packs in that order.
        int index = 0;
        if (crateType == CRewardManager.eCrateType.CRATEPACK_RARE)
        {
            index = 1;
        }
        else if (crateType == CRewardManager.eCrateType.CRATEPACK_COMMON)
        {
            index = 2;
        }
        return CratePackItems[index];
    }

    public void loadInventory()
    {
        // Fresh lists mean a second call replaces the catalogue instead of appending to it.
        // CoinDoublerItem and GemSpecialItem are only overwritten when a matching item is read
        // again.
        GemItems = new List<CConsumableItem>();
        CratePackItems = new List<CConsumableItem>();
        CoinSpecialItems = new List<CConsumableItem>();
        DrinkSpecialItems = new List<CConsumableItem>();

        XmlReader reader = game.XmlManager.GetXmlReader(CXmlManager.eFile.Shop);

        // Every start element is checked, but only elements named item produce a catalogue entry;
        // all other elements are skipped.
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "item":
                        CConsumableItem consumable = new CConsumableItem();

                        // A missing attribute makes the reader indexer return null, so Id, type or
                        // name can be null here.
                        consumable.Id = reader["id"];
                        string itemType = reader["type"];
                        consumable.DisplayType = itemType;

                        // The type attribute picks the category. An item whose type matches none
                        // of the branches is still parsed below but is never stored.
                        if (string.Equals(itemType, "coinDoubler"))
                        {
                            consumable.Type = eConsumableItemType.SHOP_COINDOUBLER;
                            CoinDoublerItem = consumable;
                        }
                        else if (string.Equals(itemType, "gems"))
                        {
                            if (string.Equals(consumable.Id, "gem_special_small"))
                            {
                                consumable.Type = eConsumableItemType.SHOP_GEMSPECIAL_S;
                                GemSpecialItem = consumable;
                            }
                            else
                            {
                                // Gem ids other than the three listed keep whatever Type the new
                                // item started with, but are still added to GemItems.
                                if (string.Equals(consumable.Id, "gems_large"))
                                {
                                    consumable.Type = eConsumableItemType.SHOP_GEMS_L;
                                }
                                else if (string.Equals(consumable.Id, "gems_medium"))
                                {
                                    consumable.Type = eConsumableItemType.SHOP_GEMS_M;
                                }
                                else if (string.Equals(consumable.Id, "gems_small"))
                                {
                                    consumable.Type = eConsumableItemType.SHOP_GEMS_S;
                                }
                                GemItems.Add(consumable);
                            }
                        }
                        else if (string.Equals(itemType, "cratePack"))
                        {
                            consumable.Type = eConsumableItemType.SHOP_CRATEPACK;
                            CratePackItems.Add(consumable);
                        }
                        else if (string.Equals(itemType, "coins"))
                        {
                            // Coin ids select the size member. Every coins item is appended in
                            // file order, which is the order GetCoinSpecialItem scans.
                            if (string.Equals(consumable.Id, "coin_special_xxl"))
                            {
                                consumable.Type = eConsumableItemType.SHOP_COINSPECIAL_XXL;
                            }
                            else if (string.Equals(consumable.Id, "coin_special_xl"))
                            {
                                consumable.Type = eConsumableItemType.SHOP_COINSPECIAL_XL;
                            }
                            else if (string.Equals(consumable.Id, "coin_special_large"))
                            {
                                consumable.Type = eConsumableItemType.SHOP_COINSPECIAL_L;
                            }
                            else if (string.Equals(consumable.Id, "coin_special_medium"))
                            {
                                consumable.Type = eConsumableItemType.SHOP_COINSPECIAL_M;
                            }
                            else if (string.Equals(consumable.Id, "coin_special_small"))
                            {
                                consumable.Type = eConsumableItemType.SHOP_COINSPECIAL_S;
                            }
                            CoinSpecialItems.Add(consumable);
                        }
                        else if (string.Equals(itemType, "drinks"))
                        {
                            if (string.Equals(consumable.Id, "drink_special_large"))
                            {
                                consumable.Type = eConsumableItemType.SHOP_DRINKSPECIAL_L;
                            }
                            else if (string.Equals(consumable.Id, "drink_special_medium"))
                            {
                                consumable.Type = eConsumableItemType.SHOP_DRINKSPECIAL_M;
                            }
                            else if (string.Equals(consumable.Id, "drink_special_small"))
                            {
                                consumable.Type = eConsumableItemType.SHOP_DRINKSPECIAL_S;
                            }
                            DrinkSpecialItems.Add(consumable);
                        }
                        
                        // Crate packs are priced in gems and carry crate counts and chances. All
                        // other items are priced by a store cost tier.
                        if (consumable.Type == eConsumableItemType.SHOP_CRATEPACK)
                        {
                            // An unrecognised cratePackType leaves CratePackType unchanged.
                            string cratePackType = reader["cratePackType"];
                            if (string.Equals(cratePackType, "epic"))
                            {
                                consumable.CratePackType = CRewardManager.eCrateType.CRATEPACK_EPIC;
                            }
                            else if (string.Equals(cratePackType, "rare"))
                            {
                                consumable.CratePackType = CRewardManager.eCrateType.CRATEPACK_RARE;
                            }
                            else if (string.Equals(cratePackType, "common"))
                            {
                                consumable.CratePackType = CRewardManager.eCrateType.CRATEPACK_COMMON;
                            }
                            // Convert.ToInt32 returns 0 for a null string, so a missing gemCost,
                            // numCrates or numEpic becomes 0 rather than throwing. Non-numeric
                            // text does throw.
                            consumable.Cost = Convert.ToInt32(reader["gemCost"]);
                            consumable.DisplayCost = consumable.Cost.ToString();
                            consumable.Amount = Convert.ToInt32(reader["numCrates"]);
                            consumable.NumEpic = Convert.ToInt32(reader["numEpic"]);
                            // Chances are appended in epic, rare, common order. They are parsed
                            // with the invariant culture, so the XML must use a dot decimal
                            // separator whatever the device locale.
                            consumable.CrateChances.Add((float)Convert.ToDouble(reader["chanceEpic"], CultureInfo.InvariantCulture));
                            consumable.CrateChances.Add((float)Convert.ToDouble(reader["chanceRare"], CultureInfo.InvariantCulture));
                            consumable.CrateChances.Add((float)Convert.ToDouble(reader["chanceCommon"], CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            // The cost tier becomes a dollar label: tier 1 gives "$0.99", and tier
                            // 5 gives "$" + 4 + ".99" = "$4.99".
                            consumable.Cost = Convert.ToInt32(reader["cost_tier"]);
                            if ((int)consumable.Cost == 1)
                            {
                                consumable.DisplayCost = "$0.99";
                            }
                            else
                            {
                                consumable.DisplayCost = "$" + ((int)consumable.Cost - 1) + ".99";
                            }
                            // The coin doubler falls in the gem range, so its Amount comes from
                            // numGems. ProcessPurchase grants that Amount as gems.
                            if ((int)consumable.Type >= (int)eConsumableItemType.SHOP_COINDOUBLER && (int)consumable.Type <= (int)eConsumableItemType.SHOP_GEMS_S)
                            {
                                consumable.Amount = Convert.ToInt32(reader["numGems"]);
                            }
                            else if ((int)consumable.Type >= (int)eConsumableItemType.SHOP_COINSPECIAL_XXL && (int)consumable.Type <= (int)eConsumableItemType.SHOP_COINSPECIAL_S)
                            {
                                consumable.Amount = Convert.ToInt32(reader["numCoins"]);
                            }
                            else if ((int)consumable.Type >= (int)eConsumableItemType.SHOP_DRINKSPECIAL_L && (int)consumable.Type <= (int)eConsumableItemType.SHOP_DRINKSPECIAL_S)
                            {
                                consumable.Amount = Convert.ToInt32(reader["numDrinks"]);
                            }
                        }
                        consumable.DisplayName = reader["name"];
                        string itemDescription = reader["description"];
                        // Description is only assigned when the attribute exists, so items without
                        // one keep their existing value.
                        if (itemDescription != null)
                        {
                            consumable.Description = itemDescription;
                        }
                        break;
                }
            }
        }
        // The reader is closed and the temporary document released only after the whole file has
        // been read.
        reader.Close();
        game.XmlManager.DisposeTempDoc();
    }

    /// <summary>
    /// Registers the catalogue's product ids with Unity IAP and handles the store's callbacks for
    /// initialisation and purchases.
    /// </summary>
    public class CIAPManager : IStoreListener
    {
        /// <summary>
        /// Stays null until OnInitialized runs. InitiatePurchase needs the store to have finished
        /// initialising first.
        /// </summary>
        private IStoreController controller;

        private CGame game;
        private CShopManager shopManager;

        public CIAPManager(CGame _game)
        {
            game = _game;
            shopManager = game.ShopManager;

            // The standard purchasing module chooses the store for the platform the game runs on.
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // The coin doubler is registered as non-consumable, so the store treats it as a
            // one-time purchase. Every other product is consumable and can be bought repeatedly.
            builder.AddProduct((string)shopManager.CoinDoublerItem.Id, ProductType.NonConsumable);
            builder.AddProduct((string)shopManager.GemSpecialItem.Id, ProductType.Consumable);
            builder.AddProduct((string)shopManager.GemItems[0].Id, ProductType.Consumable);
            builder.AddProduct((string)shopManager.GemItems[1].Id, ProductType.Consumable);
            builder.AddProduct((string)shopManager.GemItems[2].Id, ProductType.Consumable);
            builder.AddProduct((string)shopManager.CoinSpecialItems[0].Id, ProductType.Consumable);
            builder.AddProduct((string)shopManager.CoinSpecialItems[1].Id, ProductType.Consumable);
            builder.AddProduct((string)shopManager.CoinSpecialItems[2].Id, ProductType.Consumable);
            builder.AddProduct((string)shopManager.CoinSpecialItems[3].Id, ProductType.Consumable);
            builder.AddProduct((string)shopManager.CoinSpecialItems[4].Id, ProductType.Consumable);
            builder.AddProduct((string)shopManager.DrinkSpecialItems[0].Id, ProductType.Consumable);
            builder.AddProduct((string)shopManager.DrinkSpecialItems[1].Id, ProductType.Consumable);
            builder.AddProduct((string)shopManager.DrinkSpecialItems[2].Id, ProductType.Consumable);

            // Initialisation is asynchronous. The result arrives later through OnInitialized or
            // OnInitializeFailed on this object.
            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions)
        {
            controller = _controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }

        public void RestorePurchases()
        {

        }

        public void InitiatePurchase(string productId)
        {
            // The status menu is shown before the request. ProcessPurchase or OnPurchaseFailed
            // hides or updates it when the store answers.
            game.MenuManager.menuIapStatus.Show();
            controller.InitiatePurchase(productId);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // The purchased id is compared against each catalogue item in turn. Every matching
            // branch also sets RemovedAds.
            if (string.Equals(e.purchasedProduct.definition.id, shopManager.CoinDoublerItem.Id))
            {
                game.SaveManager.Save.RemovedAds = true;
                game.SaveManager.Save.DoubledCoins = true;
                // The gem bonus is guarded by a saved flag, so repeat deliveries of the coin
                // doubler set the flags again but grant gems only once.
                if (!(bool)game.SaveManager.Save.GotDoubledCoinsReward)
                {
                    game.SaveManager.Save.GotDoubledCoinsReward = true;
                    game.InventoryManager.AddGems(game.ShopManager.CoinDoublerItem.Amount);
                }
                game.MenuManager.menuSettings.HideRestorePurchasesButton();
                game.MenuManager.menuShop.UpdateCoinDoublerButton();
                game.MenuManager.menuShop.PurchasedIAP(eConsumableItemType.SHOP_COINDOUBLER);
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.GemSpecialItem.Id))
            {
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddGems(game.ShopManager.GemSpecialItem.Amount);
                game.MenuManager.menuAd.BoughtSpecialOffer();
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.GemItems[0].Id))
            {
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddGems(game.ShopManager.GemItems[0].Amount);
                game.MenuManager.menuShop.PurchasedIAP(eConsumableItemType.SHOP_GEMS_L);
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.GemItems[1].Id))
            {
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddGems(game.ShopManager.GemItems[1].Amount);
                game.MenuManager.menuShop.PurchasedIAP(eConsumableItemType.SHOP_GEMS_M);
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.GemItems[2].Id))
            {
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddGems(game.ShopManager.GemItems[2].Amount);
                game.MenuManager.menuShop.PurchasedIAP(eConsumableItemType.SHOP_GEMS_S);
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.CoinSpecialItems[0].Id))
            {
                // Coins are credited with the fixed Amount read from the XML for that list
                // position.
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddCoins(game.ShopManager.CoinSpecialItems[0].Amount);
                game.MenuManager.menuAd.BoughtSpecialOffer();
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.CoinSpecialItems[1].Id))
            {
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddCoins(game.ShopManager.CoinSpecialItems[1].Amount);
                game.MenuManager.menuAd.BoughtSpecialOffer();
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.CoinSpecialItems[2].Id))
            {
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddCoins(game.ShopManager.CoinSpecialItems[2].Amount);
                game.MenuManager.menuAd.BoughtSpecialOffer();
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.CoinSpecialItems[3].Id))
            {
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddCoins(game.ShopManager.CoinSpecialItems[3].Amount);
                game.MenuManager.menuAd.BoughtSpecialOffer();
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.CoinSpecialItems[4].Id))
            {
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddCoins(game.ShopManager.CoinSpecialItems[4].Amount);
                game.MenuManager.menuAd.BoughtSpecialOffer();
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.DrinkSpecialItems[0].Id))
            {
                // Drink offers follow the same pattern, crediting through AddDrinks.
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddDrinks(game.ShopManager.DrinkSpecialItems[0].Amount);
                game.MenuManager.menuAd.BoughtSpecialOffer();
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.DrinkSpecialItems[1].Id))
            {
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddDrinks(game.ShopManager.DrinkSpecialItems[1].Amount);
                game.MenuManager.menuAd.BoughtSpecialOffer();
            }
            else if (string.Equals(e.purchasedProduct.definition.id, shopManager.DrinkSpecialItems[2].Id))
            {
                game.SaveManager.Save.RemovedAds = true;
                game.InventoryManager.AddDrinks(game.ShopManager.DrinkSpecialItems[2].Amount);
                game.MenuManager.menuAd.BoughtSpecialOffer();
            }
            // Saving runs after any branch, including when the id matched no catalogue item, so a
            // delivered purchase is stored locally and then sent to the cloud.
            game.SaveManager.SaveGame();
            game.SaveManager.DoCloudAction(CSaveManager.eCloudAction.SAVE);
            game.MenuManager.menuIapStatus.Hide();
            // Returning Complete tells Unity IAP the purchase is finished, so it is not delivered
            // again on a later launch.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            // Failure reasons not handled below keep this text and are shown as "Unknown".
            string failureReason = "Unknown";
            switch (p)
            {
                case PurchaseFailureReason.DuplicateTransaction:
                    failureReason = "Duplicate Transaction";
                    break;
                case PurchaseFailureReason.ExistingPurchasePending:
                    failureReason = "Existing Purchase Pending";
                    break;
                case PurchaseFailureReason.PaymentDeclined:
                    failureReason = "Payment Declined";
                    break;
                case PurchaseFailureReason.ProductUnavailable:
                    failureReason = "Product Unavailable";
                    break;
                case PurchaseFailureReason.PurchasingUnavailable:
                    failureReason = "Purchasing Unavailable";
                    break;
                case PurchaseFailureReason.SignatureInvalid:
                    failureReason = "Signature Invalid";
                    break;
                // Cancellation by the player only closes the status menu, without showing a
                // failure message.
                case PurchaseFailureReason.UserCancelled:
                    game.MenuManager.menuIapStatus.Hide();
                    return;
                default:
                    break;
            }
            // Every other failure passes its readable reason to the status menu.
            game.MenuManager.menuIapStatus.Failed(failureReason);
        }
    }
}
