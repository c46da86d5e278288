/*
 * Drives an in-app purchase detail panel. Show fills the title, icon, amount, cost and up to three
 * description lines from one consumable item, then turns on the panel and the shared IAP canvas.
 * btnPurchase then acts on that stored item: crate packs are paid in gems through the inventory,
 * and every other item type is handed to the store purchase flow. Initialize must run first,
 * because Show, hide and btnPurchase all use the game and menu manager it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Analytics;

public class CMenuIapDetail : MonoBehaviour
{
    public TextMeshProUGUI TitleText;
    public GameObject CoinDoublerIcon;
    public GameObject GemsLargeIcon;
    public GameObject GemsMediumIcon;
    public GameObject GemsSmallIcon;
    public GameObject CoinsXxlIcon;
    public GameObject CoinsXlIcon;
    public GameObject CoinsLargeIcon;
    public GameObject CoinsMediumIcon;
    public GameObject CoinsSmallIcon;
    public GameObject DrinksLargeIcon;
    public GameObject DrinksMediumIcon;
    public GameObject DrinksSmallIcon;
    public GameObject CratePackCommonIcon;
    public GameObject CratePackRareIcon;
    public GameObject CratePackEpicIcon;
    public GameObject CoinIcon;
    public GameObject GemIcon;
    public GameObject DrinkIcon;
    public GameObject CratesIcon;
    public TextMeshProUGUI AmountText;
    public TextMeshProUGUI DescriptionText01;
    public TextMeshProUGUI DescriptionText02;
    public TextMeshProUGUI DescriptionText03;
    public TextMeshProUGUI CostText;
    public GameObject GemCostPanel;
    public TextMeshProUGUI GemCostText;
    private CGame game;
    /// <summary>
    /// Set only by Show and read again by btnPurchase, so a purchase always acts on the item last
    /// shown.
    /// </summary>
    private CConsumableItem item;
    private ObscuredInt cratePackIndex;
    private CMenuManager menuManager;

    public void Initialize(CGame _game)
    {
        game = _game;
        menuManager = game.MenuManager;
        // Starts hidden, which also switches off the shared IAP canvas that the status panel
        // toggles too.
        hide();
    }

    public void Show(CConsumableItem _item, int _cratePackIndex = -1)
    {
        item = _item;
        cratePackIndex = _cratePackIndex;

        // hide all icons
        CostText.gameObject.SetActive(false);
        // Every cost and unit element is reset first, because the panel is reused between items
        // and the branches below turn on only the ones this item needs.
        GemCostPanel.SetActive(false);
        CoinIcon.SetActive(false);
        GemIcon.SetActive(false);
        DrinkIcon.SetActive(false);
        CratesIcon.SetActive(false);

        // show the right icon
        CoinDoublerIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_COINDOUBLER);

        GemsLargeIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_GEMS_L);
        // The special small gem pack reuses the medium gem artwork.
        GemsMediumIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_GEMS_M || item.Type == CShopManager.eConsumableItemType.SHOP_GEMSPECIAL_S);
        GemsSmallIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_GEMS_S);

        CoinsXxlIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_COINSPECIAL_XXL);
        CoinsXlIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_COINSPECIAL_XL);
        CoinsLargeIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_COINSPECIAL_L);
        CoinsMediumIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_COINSPECIAL_M);
        CoinsSmallIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_COINSPECIAL_S);

        DrinksLargeIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_DRINKSPECIAL_L);
        DrinksMediumIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_DRINKSPECIAL_M);
        DrinksSmallIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_DRINKSPECIAL_S);

        // Crate pack art depends on both the item type and the pack's rarity, so a pack of any
        // other crate type shows none of the three.
        CratePackCommonIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_CRATEPACK && item.CratePackType == CRewardManager.eCrateType.CRATEPACK_COMMON);
        CratePackRareIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_CRATEPACK && item.CratePackType == CRewardManager.eCrateType.CRATEPACK_RARE);
        CratePackEpicIcon.SetActive(item.Type == CShopManager.eConsumableItemType.SHOP_CRATEPACK && item.CratePackType == CRewardManager.eCrateType.CRATEPACK_EPIC);

        DescriptionText01.gameObject.SetActive(false);
        DescriptionText02.gameObject.SetActive(false);
        DescriptionText03.gameObject.SetActive(false);

        // setup the title text and cost
        TitleText.text = item.DisplayName;
        // Crate packs are priced in gems and use the gem cost panel, while other items show the
        // store price string from DisplayCost.
        if (item.Type == CShopManager.eConsumableItemType.SHOP_CRATEPACK)
        {
            // The "0,0" custom format adds thousands separators, so 1500 becomes "1,500". It also
            // forces at least two digits, so single-digit values use plain ToString to avoid
            // showing "05".
            GemCostText.text = ((int)item.Cost < 10) ? item.Cost.ToString() : string.Format("{0:0,0}", item.Cost);
            GemCostPanel.SetActive(true);
        }
        else
        {
            CostText.text = item.DisplayCost;
            CostText.gameObject.SetActive(true);
        }

        // fill out the detailed description
        if (item.Type == CShopManager.eConsumableItemType.SHOP_COINDOUBLER)
        {
            CoinIcon.SetActive(true);
            // The coin doubler shows a fixed X2 multiplier, and its Amount is listed as a gem
            // bonus rather than as coins.
            AmountText.text = "X2";
            DescriptionText01.text = "* Disables Pop Up Ads";
            DescriptionText02.text = "* " + item.Description;
            DescriptionText03.text = "* " + item.Amount + " Gems!";
            DescriptionText01.gameObject.SetActive(true);
            DescriptionText02.gameObject.SetActive(true);
            DescriptionText03.gameObject.SetActive(true);
        }
        else
        if (item.Type == CShopManager.eConsumableItemType.SHOP_CRATEPACK)
        {
            // The epic chance shown below comes from CrateChances[0] cast to int, which truncates
            // rather than rounds, so 12.7 displays as 12%.
            AmountText.text = (((int)item.Amount < 10) ? item.Amount.ToString() : string.Format("{0:0,0}", item.Amount)) + " Crates!";
            CratesIcon.SetActive(true);
            // description line 1 is the number of possible epic crates
            DescriptionText01.text = "* " + (((int)item.NumEpic < 10) ? item.NumEpic.ToString() : string.Format("{0:0,0}", item.NumEpic)) + " Epic Crates!";
            // description line 2 is the odds of getting an epic
            DescriptionText02.text = "* " + ((int)(float)item.CrateChances[0]) + "% chance of Epic Crates";
            DescriptionText01.gameObject.SetActive(true);
            DescriptionText02.gameObject.SetActive(true);
        }
        else
        {
            AmountText.text = ((int)item.Amount < 10) ? item.Amount.ToString() : string.Format("{0:0,0}", item.Amount);
            string unit = String.Empty;
            // These range tests depend on enum order: every gem type must lie between SHOP_GEMS_L
            // and SHOP_GEMS_S, and the same holds for coins and drinks. A type outside all three
            // ranges leaves unit empty and shows no unit icon.
            if (item.Type >= CShopManager.eConsumableItemType.SHOP_GEMS_L && item.Type <= CShopManager.eConsumableItemType.SHOP_GEMS_S)
            {
                unit = " Gems!";
                GemIcon.SetActive(true);
            }
            else
            if (item.Type >= CShopManager.eConsumableItemType.SHOP_COINSPECIAL_XXL && item.Type <= CShopManager.eConsumableItemType.SHOP_COINSPECIAL_S)
            {
                unit = " Coins!";
                CoinIcon.SetActive(true);
            }
            else
            if (item.Type >= CShopManager.eConsumableItemType.SHOP_DRINKSPECIAL_L && item.Type <= CShopManager.eConsumableItemType.SHOP_DRINKSPECIAL_S)
            {
                unit = " Drinks!";
                DrinkIcon.SetActive(true);
            }
            DescriptionText01.text = "* Disables Pop Up Ads";
            DescriptionText02.text = "* " + ((int)item.Amount < 10 ? item.Amount.ToString() : string.Format("{0:0,0}", item.Amount)) + unit;
            DescriptionText01.gameObject.SetActive(true);
            DescriptionText02.gameObject.SetActive(true);
        }

        // display the detail screen panel
        gameObject.SetActive(true);
        // The panel and the shared IAP canvas must both be active for the panel to appear.
        menuManager.CanvasIAP.SetActive(true);
    }

    // hide screen
    private void hide()
    {
        // hide screen
        gameObject.SetActive(false);
        // Turning off the shared canvas here also hides anything else placed on it.
        menuManager.CanvasIAP.SetActive(false);
    }

    // called when the close button is hit
    public void btnHide()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
        hide();
    }

    // user wants to buy a consumable
    public void btnPurchase()
    {
        // make sure we can purchase
        if (item.Type == CShopManager.eConsumableItemType.SHOP_CRATEPACK)
        {
            // Crate packs never go to the store. The gem cost is checked through the inventory,
            // and on failure only the deny sound plays and the panel stays open.
            if (game.InventoryManager.TryBuyWithGems((int)item.Cost))
            {
                game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
                game.MenuManager.menuShop.PurchasedCratepack(item.CratePackType);
                // analytics event
                Analytics.CustomEvent("boughtCratePack", new Dictionary<string, object>
                {
                    { "type", item.DisplayName },
                    { "cost", item.Cost }
                });
                // The crate is granted before SaveGame and the cloud save request, in that order,
                // so both saves run after the inventory change.
                game.InventoryManager.AddCratesOrPacks(item.CratePackType, 1);
                game.SaveManager.SaveGame();
                game.SaveManager.DoCloudAction(CSaveManager.eCloudAction.SAVE);
                hide();
            }
            else
            {
                game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_DENY);
            }
        }
        else
        {
            // Real-money items need purchases to be available, except in the editor, where this
            // check is skipped.
            if (Application.isEditor || game.PurchasesAvailable)
            {
                game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
                // This call only starts the purchase, and the panel closes right away, so the
                // result has to be shown elsewhere.
                game.ShopManager.IapManager.InitiatePurchase(item.Id);
                hide();
            }
            else
            {
                game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_DENY);
            }
        }
    }
}
