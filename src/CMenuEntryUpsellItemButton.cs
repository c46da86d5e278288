/*
 * Shows one random perk slot on the upsell screen. Initialize fills icon, label, cost and level
 * from a CPerk and leaves both buttons disabled; the owning upsell screen enables the slot through
 * ToggleButtons once it is revealed. The purchase and ad buttons call back into that screen, and a
 * bought or ad-claimed slot switches to its purchased panel, which resetPerks checks to keep it
 * across a respin.
 */
using UnityEngine; 
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

public class CMenuEntryUpsellItemButton : MonoBehaviour
{
    public Image PerkIcon;
    public TextMeshProUGUI PerkText;
    public TextMeshProUGUI PerkCost;
    public TextMeshProUGUI PerkLevel;
    public Button PurchaseButton;
    public Button WatchAdButton;
    public GameObject NoInternetPanel;
    public GameObject CostPanel;
    public GameObject PurchasedPanel;
    public ParticleSystem AppearFx;
    public ParticleSystem BuyFx;

    private CMenuEntryUpsell menuEntryUpsell;
    [HideInInspector] public ObscuredInt perkIndex;

    private UIPopScale itemPop;

    void Awake()
    {
        itemPop = gameObject.GetComponent<UIPopScale>();
    }

    public void Initialize(CMenuEntryUpsell _menuEntryUpsell, CPerk perk, int _perkIndex)
    {
        menuEntryUpsell = _menuEntryUpsell;
        perkIndex = _perkIndex;
        // The icon comes from the shop sprite array by the same perk index, so both lists must be
        // in the same order.
        PerkIcon.sprite = CGame.Instance.MenuManager.menuFrontEnd.menuShop.PerksSprites[perkIndex];

        // Label format depends on type: an ollie buff of 0.25 shows "+ 25%", a rotation buff of
        // 1.5 shows "+ 50%"; types not listed leave the text unchanged.
        switch (perk.Type)
        {
            case CPerksManager.ePerkType.PERK_SCORE:
            case CPerksManager.ePerkType.PERK_MULTIPLIER:
            case CPerksManager.ePerkType.PERK_COIN:
            case CPerksManager.ePerkType.PERK_CRATE:
            case CPerksManager.ePerkType.PERK_CONTINUE:
                PerkText.text = perk.Name + "\nx " + perk.Buff;
                break;
            case CPerksManager.ePerkType.PERK_OLLIE:
                PerkText.text = perk.Name + "\n+ " + (float)perk.Buff*100 + "%";
                break;
            case CPerksManager.ePerkType.PERK_ROTATION:
                PerkText.text = perk.Name + "\n+ " + ((float)perk.Buff - 1f)*100 + "%";
                break;
            case CPerksManager.ePerkType.PERK_DRINK:
                PerkText.text = perk.Name + "\n" + perk.Buff + "%";
                break;
        }

        PerkCost.text = perk.UseCost.ToString();
        // Level is shown one-based.
        PerkLevel.text = (int)perk.UpgradePurchasedIndex + 1 + "";

        ToggleButtons(false);
        CostPanel.SetActive(true);
        WatchAdButton.gameObject.SetActive(true);
        NoInternetPanel.SetActive(false);
        PurchasedPanel.SetActive(false);
    }

    /// <summary>
    /// Enabling turns on only the purchase button and leaves the ad button to updateAdButtonStates;
    /// disabling turns both off. Enabling also plays the pop and appear effects.
    /// </summary>
    public void ToggleButtons(bool enable)
    {
        PurchaseButton.interactable = enable;

		if(!enable)
		{
			WatchAdButton.interactable = enable;
		}

        if (enable)
        {
            itemPop.Pop();
            AppearFx.Play();
        }
    }

    private void setPurchased()
    {
        PurchaseButton.interactable = false;
        CostPanel.SetActive(false);
        WatchAdButton.gameObject.SetActive(false);
        PurchasedPanel.SetActive(true);
    }

    public void btnPurchase()
    {
		if(menuEntryUpsell.BuyPerk(this))
		{
			setPurchased();
		}
    }

    public void btnWatchAd()
    {
        // The slot is marked purchased before the ad request closes the screen.
        setPurchased();
        menuEntryUpsell.WatchAdPerk(this);
    }

    public void OnUsed()
    {
        itemPop.Pop();
        BuyFx.Play();
    }
}
