/*
 * The shop swaps between four category panels and, for the picked category, moves the skate-shop
 * camera and skater pose through game.SetSkateshopState. PostInitialize must run after the CAS,
 * skater action and shop managers have loaded, because it takes the outfit part lists, unlockable
 * tricks and consumables that btnItem, btnBuy and showItem index into. selectedIndex and
 * outfitPart are shared between these methods: the category and part buttons reset them, item
 * buttons set selectedIndex, and btnBuy and showItem read them. A purchase spends coins through
 * the inventory, saves the game and refreshes the name and price text. Closing puts the skate-shop
 * skater back into the equipped outfit before the front end takes over.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Front-end shop: consumables (store items and gem-priced crate packs), perk upgrades, outfits and
/// tricks. Items unlocked by crates are bought here with coins; outfits that are owned are
/// equipped on the skate-shop skater and the skater.
/// </summary>
public class CMenuShop : MonoBehaviour
{
	/// <summary>
	/// OPENING and CLOSING only pass through: SetState goes straight on to OPEN or CLOSED, so only
	/// OPEN, CLOSED and OFF are ever left in shopState.
	/// </summary>
	public enum eShopState
	{
		SHOP_OPENING,
		SHOP_OPEN,
		SHOP_CLOSING,
		SHOP_CLOSED,
		SHOP_OFF
	}

	/// <summary>
	/// CAREER has no panel, button or case here; setCategory with it hides all four panels and uses
	/// the default consumables camera.
	/// </summary>
	public enum eShopCategory
	{
		CAT_CONSUMABLES,
		CAT_PERKS,
		CAT_OUTFITS,
		CAT_TRICKS,
		CAREER
	}

	/// <summary>
	/// Whether the shared backdrop is shown while the shop is open; SHOP_OFF hides it either way.
	/// </summary>
	public bool IncludeBackdrop;
	public string menuTitle;

	[Header("Categories")]
	public GameObject PanelConsumables;
	public GameObject PanelPerks;
	public GameObject PanelOutfits;
	public GameObject PanelTricks;
	public Image ButtonConsumables;
	public Image ButtonPerks;
	public Image ButtonOutfits;
	public Image ButtonTricks;
	/// <summary>
	/// Only the button of the current category gets buttonSelected; setCategory gives the other
	/// three buttonUnselected.
	/// </summary>
	public Sprite buttonSelected;
	public Sprite buttonUnselected;

	[Header("Item")]
	public TextMeshProUGUI ItemNameText;
	public TextMeshProUGUI ItemCostText;
	public GameObject CoinDoublerButton;

	[Header("Perks")]
	public Sprite[] PerksSprites;		// indexed by CPerksManager.ePerkType

	/// <summary>
	/// Set before opening to choose the category that SHOP_OPENING shows; setCategory overwrites it
	/// on each category change.
	/// </summary>
	[HideInInspector] public eShopCategory ShopCategory;

	private eShopState shopState = eShopState.SHOP_OFF;
	/// <summary>
	/// Applied to the front end once SHOP_CLOSED is reached; BackFrontEnd sets it to the main menu
	/// before closing.
	/// </summary>
	private CMenuFrontEnd.eFrontEndState nextFrontEndState;
	private CGame game;
	private CMenuManager menuManager;
	private CMenuHeader menuHeader;
	private GameObject backdrop;
	private CMenuFrontEnd menuFrontEnd;

	/// <summary>
	/// Indexed by eCasParts; the array holds the manager's own list objects in the manager's part
	/// order, so outfitPart picks the matching catalogue list.
	/// </summary>
	private List<CCasItem>[] outfits;
	private List<CSkaterAction> tricks;
	private List<CConsumableItem> consumables;
	private CCasManager.eCasParts outfitPart;
	/// <summary>
	/// Position in the open category's list: the current part's outfit list, tricks, or
	/// PerksManager.Perks. Reset to 0 by setCategory and btnPart.
	/// </summary>
	private int selectedIndex;

	// what the main menu's shop badge counts: unlocked against bought
	public int totalOutfitsUnlocked { get { return countOutfits(false); } }
	public int totalOutfitsPurchased { get { return countOutfits(true); } }
	public int totalTricksUnlocked { get { return tricks.FindAll(t => (bool)t.Unlocked).Count; } }
	public int totalTricksPurchased { get { return tricks.FindAll(t => (bool)t.Purchased).Count; } }
	/// <summary>
	/// Upgrade counts are summed indices, e.g. two perks with unlocked indices 2 and 1 give 3.
	/// </summary>
	public int totalPerkUpgradesUnlocked { get { int n = 0; foreach (CPerk p in game.PerksManager.Perks) { n += (int)p.UpgradeUnlockedIndex; } return n; } }
	public int totalPerkUpgradesPurchased { get { int n = 0; foreach (CPerk p in game.PerksManager.Perks) { n += (int)p.UpgradePurchasedIndex; } return n; } }

	public void Initialize(CGame _game, CMenuManager _menuManager, CMenuHeader _menuHeader, CMenuFooter _menuFooter, GameObject _backdrop, CMenuFrontEnd _menuFrontEnd)
	{
		game = _game;
		menuManager = _menuManager;
		menuHeader = _menuHeader;
		backdrop = _backdrop;
		menuFrontEnd = _menuFrontEnd;

		// The shop starts hidden: SHOP_OFF turns off the backdrop, this object and the shop
		// canvas.
		SetState(eShopState.SHOP_OFF);
	}

	/// <summary>
	/// Runs once the outfits, tricks, perks and store items are loaded.
	/// </summary>
	public void PostInitialize()
	{
		CCasManager cas = game.CasManager;
		outfits = new List<CCasItem>[] { cas.Face, cas.Hat, cas.Hair, cas.FacialHair, cas.FacialAccessory, cas.Torso, cas.Pants, cas.Shoes, cas.Board, cas.Grip, cas.Trucks, cas.Wheels };
		// Only tricks flagged IsUnlockable are sold, kept in skaterActions order, so a trick
		// button's index is its place in this filtered list.
		tricks = game.SkaterActionManager.skaterActions.FindAll(a => (bool)a.IsUnlockable);
		// btnItem's consumable index: the coin doubler, the gems, then the crate packs
		consumables = new List<CConsumableItem>();
		consumables.Add(game.ShopManager.CoinDoublerItem);
		consumables.AddRange(game.ShopManager.GemItems);
		consumables.AddRange(game.ShopManager.CratePackItems);

		UpdateCoinDoublerButton();
	}

	public void SetState(eShopState state)
	{
		shopState = state;

		switch (shopState)
		{
			case eShopState.SHOP_OPENING:
				// The header and category are set up before the object is shown; setCategory
				// resets the item and part, so opening always starts on the first item.
				backdrop.SetActive(IncludeBackdrop);
				menuHeader.Setup(menuTitle, false, true);
				menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);
				UpdateCoinDoublerButton();
				setCategory(ShopCategory);
				SetState(eShopState.SHOP_OPEN);
				break;
			case eShopState.SHOP_OPEN:
				gameObject.SetActive(true);
				menuManager.CanvasShop.SetActive(true);
				break;
			case eShopState.SHOP_CLOSING:
				menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
				SetState(eShopState.SHOP_CLOSED);
				break;
			case eShopState.SHOP_CLOSED:
				// drops any outfit tried on but not bought
				game.CasManager.ClearSkateshopSkater();
				// This object stays active at this point; only SHOP_OFF deactivates it and the
				// canvas.
				menuFrontEnd.SetState(nextFrontEndState);
				break;
			case eShopState.SHOP_OFF:
				backdrop.SetActive(false);
				gameObject.SetActive(false);
				menuManager.CanvasShop.SetActive(false);
				break;
		}
	}

	public void UpdateCoinDoublerButton()
	{
		// The doubler offer disappears once the save records doubled coins.
		CoinDoublerButton.SetActive(!game.SaveManager.Save.DoubledCoins);
	}

	// store callback: the item is already granted and saved
	public void PurchasedIAP(CShopManager.eConsumableItemType itemType)
	{
		showItem();
	}

	// CMenuIapDetail callback, before the pack is added and saved
	public void PurchasedCratepack(CRewardManager.eCrateType crateType)
	{
		showItem();
	}

	public void BackFrontEnd()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN;
		SetState(eShopState.SHOP_CLOSING);
	}

	public void btnConsumables() { selectCategory(eShopCategory.CAT_CONSUMABLES); }
	public void btnPerks() { selectCategory(eShopCategory.CAT_PERKS); }
	public void btnOutfits() { selectCategory(eShopCategory.CAT_OUTFITS); }
	public void btnTricks() { selectCategory(eShopCategory.CAT_TRICKS); }

	/// <summary>
	/// Outfits: picks the part (a CCasManager.eCasParts value) whose items btnItem walks.
	/// </summary>
	public void btnPart(int part)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		// The int from the button is cast unchecked, so it must be a valid eCasParts value; the
		// part's first item is then shown.
		outfitPart = (CCasManager.eCasParts)part;
		selectedIndex = 0;
		showItem();
	}

	/// <summary>
	/// Picks an item of the open category. A consumable opens its store detail; an outfit is tried
	/// on the skate-shop skater, and worn for good when it is owned; a trick is shown.
	/// </summary>
	public void btnItem(int index)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		selectedIndex = index;
		switch (ShopCategory)
		{
			case eShopCategory.CAT_CONSUMABLES:
				// The same index picks the consumable and is handed to the detail screen.
				menuManager.menuIapDetail.Show(consumables[index], index);
				break;
			case eShopCategory.CAT_OUTFITS:
				CCasItem item = outfits[(int)outfitPart][index];
				// An owned item is equipped and saved through equip; an item not owned is only
				// shown on the skate-shop model, with equip and save both false, so closing the
				// shop undoes it.
				if (item.Purchased) { equip(item); }
				else { game.CasManager.SetItem(item, game.CasManager.skateshopCasModel, false, false); }
				break;
			case eShopCategory.CAT_TRICKS:
				game.SetSkateshopState(game.SkateshopTricksNode, tricks[index].SkaterActionEnum, CCameraManager.eCameraState.CAM_SHOPTRICKS, 0f, true);
				break;
		}
		// Runs after the switch so the text matches the item that selectedIndex now points at.
		showItem();
	}

	/// <summary>
	/// Buys the picked outfit, trick or next perk upgrade with coins, once a crate or the catalogue
	/// has unlocked it; a bought outfit is worn at once.
	/// </summary>
	public void btnBuy()
	{
		bool bought = false;
		switch (ShopCategory)
		{
			case eShopCategory.CAT_OUTFITS:
			{
				CCasItem item = outfits[(int)outfitPart][selectedIndex];
				// TryBuy comes last in the condition, so with short-circuit evaluation coins are
				// only spent for an item that is unlocked and not yet owned.
				if (item.Unlocked && !item.Purchased && game.InventoryManager.TryBuy(item.PurchaseCost))
				{
					item.SetPurchased(true);
					equip(item);
					game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_CLOTHES);
					bought = true;
				}
				break;
			}
			case eShopCategory.CAT_TRICKS:
			{
				CSkaterAction trick = tricks[selectedIndex];
				if (trick.Unlocked && !trick.Purchased && game.InventoryManager.TryBuy(trick.PurchaseCost))
				{
					trick.SetPurchased(true);
					menuManager.menuControls.PostInitialize();
					game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_TRICK);
					bought = true;
				}
				break;
			}
			case eShopCategory.CAT_PERKS:
			{
				CPerk perk = game.PerksManager.Perks[selectedIndex];
				// The next level is one past the purchased one and may not pass the unlocked one:
				// purchased 1, unlocked 2 gives next 2 and buys; purchased 2 gives next 3 and
				// refuses.
				int next = (int)perk.UpgradePurchasedIndex + 1;
				if (next <= perk.UpgradeUnlockedIndex && game.InventoryManager.TryBuy(perk.UpgradePurchaseCost))
				{
					perk.SetUpgradePurchasedIndex(next);
					// The sound is an offset from BUY_PERKUP01: next 1 plays BUY_PERKUP01, next 2
					// the enum member after it, so those sounds must stay consecutive.
					game.SoundManager.PlayMenuSound((CSoundManager.eMenuSound)((int)CSoundManager.eMenuSound.BUY_PERKUP01 + next - 1));
					bought = true;
				}
				break;
			}
		}
		// The save is written only after a purchase; a refused or unaffordable one leaves the save
		// and the text unchanged.
		if (bought)
		{
			game.SaveManager.SaveGame();
			showItem();
		}
	}

	private void selectCategory(eShopCategory category)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setCategory(category);
	}

	private void setCategory(eShopCategory category)
	{
		ShopCategory = category;
		selectedIndex = 0;
		outfitPart = CCasManager.eCasParts.CAS_FACE;

		PanelConsumables.SetActive(category == eShopCategory.CAT_CONSUMABLES);
		PanelPerks.SetActive(category == eShopCategory.CAT_PERKS);
		PanelOutfits.SetActive(category == eShopCategory.CAT_OUTFITS);
		PanelTricks.SetActive(category == eShopCategory.CAT_TRICKS);
		ButtonConsumables.sprite = (category == eShopCategory.CAT_CONSUMABLES) ? buttonSelected : buttonUnselected;
		ButtonPerks.sprite = (category == eShopCategory.CAT_PERKS) ? buttonSelected : buttonUnselected;
		ButtonOutfits.sprite = (category == eShopCategory.CAT_OUTFITS) ? buttonSelected : buttonUnselected;
		ButtonTricks.sprite = (category == eShopCategory.CAT_TRICKS) ? buttonSelected : buttonUnselected;

		// Perks, outfits and tricks each have their own node, pose and camera; consumables and any
		// other category use the main node.
		switch (category)
		{
			case eShopCategory.CAT_PERKS:
				game.SetSkateshopState(game.SkateshopInfoNode, CSkaterActionManager.eSkaterAction.ACTION_SHOPINFO, CCameraManager.eCameraState.CAM_SHOPPERKS, 0f, true);
				break;
			case eShopCategory.CAT_OUTFITS:
				game.SetSkateshopState(game.SkateshopOutfitsNode, CSkaterActionManager.eSkaterAction.ACTION_SHOPIDLE, CCameraManager.eCameraState.CAM_SHOPOUTFITS, 0f, true);
				break;
			case eShopCategory.CAT_TRICKS:
				game.SetSkateshopState(game.SkateshopTricksNode, CSkaterActionManager.eSkaterAction.ACTION_SHOPLOOP01, CCameraManager.eCameraState.CAM_SHOPTRICKS, 0f, true);
				break;
			default:
				game.SetSkateshopState(game.SkateshopMainNode, CSkaterActionManager.eSkaterAction.ACTION_SHOPIDLE, CCameraManager.eCameraState.CAM_SHOPCONSUMABLES, 0f, true);
				break;
		}
		showItem();
	}

	// name and price (or state) of the picked item
	private void showItem()
	{
		// Consumables match no case, so both texts are cleared to empty.
		string itemName = string.Empty;
		string cost = string.Empty;
		switch (ShopCategory)
		{
			case eShopCategory.CAT_OUTFITS:
			{
				CCasItem item = outfits[(int)outfitPart][selectedIndex];
				itemName = item.displayName;
				// Equipped beats Owned, which beats a price, which beats Locked; the price is only
				// shown for unlocked items not yet owned.
				if (string.Equals((string)game.SaveManager.Save.CasEquipped[(int)item.part], item.id)) { cost = "Equipped"; }
				else if (item.Purchased) { cost = "Owned"; }
				else { cost = item.Unlocked ? item.PurchaseCost.ToString() : "Locked"; }
				break;
			}
			case eShopCategory.CAT_TRICKS:
			{
				CSkaterAction trick = tricks[selectedIndex];
				itemName = trick.DisplayName;
				if (trick.Purchased) { cost = "Owned"; }
				else { cost = trick.Unlocked ? trick.PurchaseCost.ToString() : "Locked"; }
				break;
			}
			case eShopCategory.CAT_PERKS:
			{
				CPerk perk = game.PerksManager.Perks[selectedIndex];
				// The name shows the level the next purchase would give: none purchased gives
				// "Name 1".
				itemName = perk.Name + " " + ((int)perk.UpgradePurchasedIndex + 1);
				// Once purchased reaches unlocked this reads Locked, including when every upgrade
				// has been bought.
				cost = (perk.UpgradePurchasedIndex < perk.UpgradeUnlockedIndex) ? perk.UpgradePurchaseCost.ToString() : "Locked";
				break;
			}
		}
		ItemNameText.text = itemName;
		ItemCostText.text = cost;
	}

	private void equip(CCasItem item)
	{
		// Only the skate-shop model's call records the item in the save and writes it; the
		// skater's model is just dressed to match.
		game.CasManager.SetItem(item, game.CasManager.skateshopCasModel, true, true);
		game.CasManager.SetItem(item, game.skater.CasModel, false, false);
	}

	private int countOutfits(bool purchased)
	{
		int n = 0;
		for (int p = 0; p < outfits.Length; p++)
		{
			// Each part list is filtered on its own and the counts are added across all twelve
			// parts.
			n += outfits[p].FindAll(i => purchased ? (bool)i.Purchased : (bool)i.Unlocked).Count;
		}
		return n;
	}
}
