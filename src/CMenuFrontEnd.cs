/*
 * Coordinates the front-end menus so that each front-end state opens exactly one of seven submenus
 * and turns the rest off. Initialize receives five submenus ready-made, builds the main and
 * records menus from prefabs through the menu manager, and then switches everything off. After
 * that, SetState is the single entry point: it remembers the outgoing state, tells every other
 * submenu to close, and only then opens the chosen one.
 */
using UnityEngine;

public class CMenuFrontEnd : MonoBehaviour
{
	/// <summary>
	/// Each value other than FRONTEND_OFF names the one submenu that SetState opens; FRONTEND_OFF
	/// opens none.
	/// </summary>
	public enum eFrontEndState
	{
		FRONTEND_MAIN,
		FRONTEND_DAILY,
		FRONTEND_SHOP,
		FRONTEND_RECORDS,
		FRONTEND_SETTINGS,
		FRONTEND_CRATES,
		FRONTEND_AD,
		FRONTEND_OFF
	}

	/// <summary>
	/// Starts as FRONTEND_OFF, so the first SetState records FRONTEND_OFF as the previous state.
	/// </summary>
	private eFrontEndState frontEndState = eFrontEndState.FRONTEND_OFF;
	/// <summary>
	/// Updated on every SetState, including repeats, so setting the same state twice makes previous
	/// equal current.
	/// </summary>
	private eFrontEndState frontEndStatePrevious;
	public eFrontEndState FrontEndState
	{
		get { return frontEndState; }
	}
	public eFrontEndState FrontEndStatePrevious
	{
		get { return frontEndStatePrevious; }
	}

	public RectTransform xFormMainMenu;
	public GameObject pfbMainMenu;
	public GameObject CanvasRecords;
	public RectTransform xFormRecords;
	public GameObject pfbRecords;

	/// <summary>
	/// Filled by Initialize rather than the Inspector, either from its arguments or from the
	/// spawned prefabs.
	/// </summary>
	[HideInInspector] public CMenuMain menuMain;
	[HideInInspector] public CMenuRecords menuRecords;
	[HideInInspector] public CMenuSettings menuSettings;
	[HideInInspector] public CMenuShop menuShop;
	[HideInInspector] public CMenuCrate menuCrate;
	[HideInInspector] public CMenuAd menuAd;

	private CGame game;
	private CMenuManager menuManager;
	private CMenuHeader menuHeader;
	private GameObject backdrop;
	private CMenuDailyChallenge menuDailyChallenge;

	/// <summary>
	/// Stores the shared game objects and the five ready-made submenus, then spawns the main and
	/// records menus and hands each the same game, front end, header and backdrop. Ends in
	/// FRONTEND_OFF so all submenus start closed.
	/// </summary>
	public void Initialize(CGame _game, CMenuManager _menuManager, CMenuHeader _menuHeader, GameObject _backdrop,
							CMenuSettings _menuSettings, CMenuShop _menuShop, CMenuDailyChallenge _menuDailyChallenge, CMenuCrate _menuCrate, CMenuAd _menuAd)
	{
		game = _game;
		menuManager = _menuManager;
		menuHeader = _menuHeader;
		backdrop = _backdrop;
		menuSettings = _menuSettings;
		menuShop = _menuShop;
		menuDailyChallenge = _menuDailyChallenge;
		menuCrate = _menuCrate;
		menuAd = _menuAd;

		// Main and records are the only submenus this class spawns itself; their prefabs must
		// carry CMenuMain and CMenuRecords, or the lookup returns null and the following
		// Initialize call throws.
		GameObject meM = menuManager.CreateMenu(pfbMainMenu, xFormMainMenu);
		menuMain = meM.GetComponent<CMenuMain>();
		menuMain.Initialize(game, this, menuHeader, backdrop);

		GameObject meR = menuManager.CreateMenu(pfbRecords, xFormRecords);
		menuRecords = meR.GetComponent<CMenuRecords>();
		menuRecords.Initialize(game, this, menuHeader, backdrop);

		// Every submenu field must be assigned by now, because the FRONTEND_OFF branch calls
		// SetState on all seven.
		SetState(eFrontEndState.FRONTEND_OFF);
	}

	/// <summary>
	/// Records the outgoing state, then switches submenus; a value outside the enum updates both
	/// fields but touches no submenu.
	/// </summary>
	public void SetState(eFrontEndState state)
	{
		frontEndStatePrevious = frontEndState;
		frontEndState = state;

		switch (frontEndState)
		{
			// In each branch every other submenu is turned off first and the target is opened
			// last, so for FRONTEND_SHOP the shop receives SHOP_OPENING only after main, daily,
			// records, settings, crate and ad have been told to close.
			case eFrontEndState.FRONTEND_MAIN:
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				menuRecords.SetState(CMenuRecords.eRecordsState.RECORDS_OFF);
				menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
				menuShop.SetState(CMenuShop.eShopState.SHOP_OFF);
				menuCrate.SetState(CMenuCrate.eState.OFF);
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
				menuMain.SetState(CMenuMain.eMainMenuState.MAINMENU_OPENING);
				break;
			case eFrontEndState.FRONTEND_DAILY:
				menuMain.SetState(CMenuMain.eMainMenuState.MAINMENU_OFF);
				menuRecords.SetState(CMenuRecords.eRecordsState.RECORDS_OFF);
				menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
				menuShop.SetState(CMenuShop.eShopState.SHOP_OFF);
				menuCrate.SetState(CMenuCrate.eState.OFF);
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OPENING);
				break;
			case eFrontEndState.FRONTEND_SHOP:
				menuMain.SetState(CMenuMain.eMainMenuState.MAINMENU_OFF);
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				menuRecords.SetState(CMenuRecords.eRecordsState.RECORDS_OFF);
				menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
				menuCrate.SetState(CMenuCrate.eState.OFF);
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
				menuShop.SetState(CMenuShop.eShopState.SHOP_OPENING);
				break;
			case eFrontEndState.FRONTEND_RECORDS:
				menuMain.SetState(CMenuMain.eMainMenuState.MAINMENU_OFF);
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
				menuShop.SetState(CMenuShop.eShopState.SHOP_OFF);
				menuCrate.SetState(CMenuCrate.eState.OFF);
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
				menuRecords.SetState(CMenuRecords.eRecordsState.RECORDS_OPENING);
				break;
			case eFrontEndState.FRONTEND_SETTINGS:
				menuMain.SetState(CMenuMain.eMainMenuState.MAINMENU_OFF);
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				menuRecords.SetState(CMenuRecords.eRecordsState.RECORDS_OFF);
				menuShop.SetState(CMenuShop.eShopState.SHOP_OFF);
				menuCrate.SetState(CMenuCrate.eState.OFF);
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
				menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OPENING);
				break;
			case eFrontEndState.FRONTEND_CRATES:
				menuMain.SetState(CMenuMain.eMainMenuState.MAINMENU_OFF);
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				menuRecords.SetState(CMenuRecords.eRecordsState.RECORDS_OFF);
				menuShop.SetState(CMenuShop.eShopState.SHOP_OFF);
				menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
				// Crates are opened straight into their MAIN state instead of an opening state
				// like the other submenus.
				menuCrate.SetState(CMenuCrate.eState.MAIN);
				break;
			case eFrontEndState.FRONTEND_AD:
				menuMain.SetState(CMenuMain.eMainMenuState.MAINMENU_OFF);
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				menuRecords.SetState(CMenuRecords.eRecordsState.RECORDS_OFF);
				menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
				menuShop.SetState(CMenuShop.eShopState.SHOP_OFF);
				menuCrate.SetState(CMenuCrate.eState.OFF);
				menuAd.SetState(CMenuAd.eAdState.AD_OPENING);
				break;
			// Closes all seven submenus and opens none, leaving the front end empty.
			case eFrontEndState.FRONTEND_OFF:
				menuMain.SetState(CMenuMain.eMainMenuState.MAINMENU_OFF);
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				menuRecords.SetState(CMenuRecords.eRecordsState.RECORDS_OFF);
				menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
				menuShop.SetState(CMenuShop.eShopState.SHOP_OFF);
				menuCrate.SetState(CMenuCrate.eState.OFF);
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
				break;
			default:
				break;
		}
	}
}
