/*
 * Footer bar for the entry menus: SetState passes OPENING straight to ON and CLOSING to OFF,
 * toggling the game object, and Setup shows or hides the OK button. The upsell panel fields are
 * set by the upsell screen, and the respin and OK buttons route to the upsell screen or the
 * current entry sub-menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CMenuFooter : MonoBehaviour
{
	public enum eFooterState
	{
		FOOTER_OPENING = 0,
		FOOTER_ON,
		FOOTER_CLOSING,
		FOOTER_OFF
	}
	public eFooterState FooterState {  get { return footerState; } }
	public eFooterState FooterStatePrevious {  get { return footerStatePrevious; } }
	
	public GameObject okButton;

    public GameObject upsellPanel;
    public Button upsellRespinButton;
    public GameObject upsellRespinNoInternet;
    public TextMeshProUGUI upsellRespinCost;

    public TextMeshProUGUI[] LocalizedTexts;
	
	private eFooterState footerState = eFooterState.FOOTER_OFF;
	private eFooterState footerStatePrevious;
	private CGame game;
	private CMenuManager menuManager;
	private CMenuEntry menuEntry;
	
	public void Initialize(CGame _game, CMenuManager _menuManager, CMenuEntry _menuEntry, CMenuEnd _menuEnd)
	{
		game = _game;
		menuManager = _menuManager;
		menuEntry = _menuEntry;

        upsellPanel.SetActive(false);

		game.LanguageManager.AddLocTexts(LocalizedTexts);
		
		SetState(eFooterState.FOOTER_OFF);
	}

	public void Setup(bool showRetry, bool showOk)
	{
		okButton.SetActive(showOk);
	}
	
	public void SetState(eFooterState state)
	{
		footerStatePrevious = footerState;
		footerState = state;
		switch(footerState)
		{
		case eFooterState.FOOTER_OPENING:
			SetState(eFooterState.FOOTER_ON);
			break;
		case eFooterState.FOOTER_ON:
			gameObject.SetActive(true);
			break;
		case eFooterState.FOOTER_CLOSING:
			SetState(eFooterState.FOOTER_OFF);
			break;
		case eFooterState.FOOTER_OFF:
			gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// forFree picks the ad path; otherwise coins are charged.
	/// </summary>
	public void btnRespin(bool forFree)
	{
		if(forFree)
		{
			game.MenuManager.menuEntry.menuEntryUpsell.WatchAdRespin();
		}
		else
		{
			game.MenuManager.menuEntry.menuEntryUpsell.BuyRespin();
		}
	}
	
	/// <summary>
	/// OK acts only while the menu manager is in the entry state and the entry is on run stats or
	/// upsell; any other state ignores the press.
	/// </summary>
	public void btnOk()
	{
		CMenuManager.eMenuState menuState = menuManager.MenuState;
		
		if(menuState == CMenuManager.eMenuState.MENU_ENTRY)
		{
			switch(menuEntry.EntryState)
			{
			case CMenuEntry.eEntryState.ENTRY_RUNSTATS:
				menuEntry.menuRunStats.btnOk();
				break;
			case CMenuEntry.eEntryState.ENTRY_UPSELL:
				menuEntry.menuEntryUpsell.btnOk();
				break;
			}
		}
	}
}
