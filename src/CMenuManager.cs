/*
 * Builds the game's menus by instantiating UI prefabs under their parent transforms and handing
 * each menu the shared header, footer, backdrop and the sibling menus it talks to. It then runs a
 * top-level menu state machine. Initialize must run before PostInitialize and SetState, since both
 * use the menus it creates. For each top-level state, SetState switches the other sub-menus off.
 * It picks the sub-menu state from a one-shot Next*State request if one is set, or a default if
 * not, and it adjusts music, slow time and the game state to match. On the first move from loading
 * to the front end it also grants any return reward and may send a new player straight into the
 * first spot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using System;
using PathologicalGames;
using Rewired;
using CodeStage.AntiCheat.ObscuredTypes;

public class CMenuManager : MonoBehaviour {
	public enum eMenuState {
		MENU_LOADING,
		MENU_FRONTEND,
		MENU_MULTIPLAYER,
		MENU_ENTRY,
		MENU_HUD,
		MENU_PAUSE,
		MENU_END,
		MENU_OFF
	};

	private eMenuState menuState = eMenuState.MENU_OFF;		// will get toggled right away so that it is not OFF at end of Initialize
	/// <summary>
	/// Written on every SetState call. The switch branches on it to tell arrivals apart, for
	/// example first arrival from MENU_LOADING versus a return from MENU_END.
	/// </summary>
	private eMenuState menuStatePrevious;
	public eMenuState MenuState { get { return menuState; } }
	public eMenuState MenuStatePrevious { get { return menuStatePrevious; } }

	/// <summary>
	/// Each Next*State is a one-shot request. When SetState enters the matching top-level state, it
	/// copies the value, resets the field to its *_OFF value and then applies the copy. *_OFF means
	/// the default sub-state is used instead.
	/// </summary>
	[HideInInspector]
	public CMenuFrontEnd.eFrontEndState NextFrontEndState;
	[HideInInspector]
	public CMenuMultiplayer.eMultiplayerState NextMultiplayerMenuState;
	[HideInInspector]
	public CMenuEntry.eEntryState NextEntryState;
	[HideInInspector]
	public CMenuEnd.eEndState NextEndState;
	[HideInInspector]
	public CMenuPause.ePauseState NextPauseState;

	// color profile prefabs
	public RectTransform xFormColorProfiles;
	/// <summary>
	/// Each pfb field pairs with the xForm field above it. CreateMenu instantiates the prefab as a
	/// child of that transform.
	/// </summary>
	public GameObject pfbColorProfiles;

	// bg prefab
	public RectTransform xFormBgBackdrop;
	public GameObject pfbBgBackdrop;

	// hud prefabs
	public GameObject CanvasHud;
	public RectTransform xFormHud;
	public GameObject pfbHud;

	// header prefabs
	public GameObject CanvasHeader;
	public RectTransform xFormHeader;
	public GameObject pfbHeader;

	public RectTransform xFormFooter;
	public GameObject pfbFooter;

	public RectTransform xFormSettings;
	public GameObject pfbSettings;

	// menu prefabs
	public GameObject CanvasShop;
	public RectTransform xFormShop;
	public GameObject pfbShop;

	public RectTransform xFormDailyChallenge;
	public GameObject pfbDailyChallenge;

	public RectTransform xFormAd;
	public GameObject pfbAd;

	public RectTransform xFormRunStats;
	public GameObject pfbRunStats;

	// controls prefabs
	public GameObject CanvasControls;
	public RectTransform xFormControls;
	public GameObject pfbControls;

	// iap prefabs
	public GameObject CanvasIAP;
	public RectTransform xFormIapStatus;
	public GameObject pfbIapStatus;
	public RectTransform xFormIapDetail;
	public GameObject pfbIapDetail;

	public RectTransform xFormDev;
	public GameObject pfbDev;

	/// <summary>
	/// These five are not created in this class. Initialize uses them as they are assigned, whereas
	/// the [HideInInspector] menus below are filled in by Initialize from CreateMenu.
	/// </summary>
	public CMenuFrontEnd menuFrontEnd;
	public CMenuCrate menuCrate;

	public CMenuEntry menuEntry;
	public CMenuPause menuPause;
	public CMenuEnd menuEnd;
	[HideInInspector]
	public CMenuSettings menuSettings;
	[HideInInspector]
	public CMenuHeader menuHeader;
	CMenuFooter menuFooter;
	[HideInInspector]
	public CMenuHud menuHud;
	[HideInInspector]
	public CMenuShop menuShop;
	[HideInInspector]
	public CMenuDailyChallenge menuDailyChallenge;
	[HideInInspector]
	public CMenuAd menuAd;
	[HideInInspector]
	public CMenuRunStats menuRunStats;
	[HideInInspector]
	public CMenuControls menuControls;
	[HideInInspector]
	public CMenuIapDetail menuIapDetail;
	[HideInInspector]
	public CMenuIapStatus menuIapStatus;

	GameObject splash;
	GameObject backdrop;
	CMenuDev menuDev;

	CGame game;

	[HideInInspector]
	public bool Initialized = false;
	/// <summary>
	/// Separate from Initialize and takes the game as a parameter rather than reading the stored
	/// field, so it does not depend on Initialize having run.
	/// </summary>
	public void InitColorProfiles(CGame game) {
		GameObject prefab = CreateMenu(pfbColorProfiles, xFormColorProfiles);
		CMenuColorProfiles menu = prefab.GetComponent<CMenuColorProfiles>();
		menu.Initialize(game);
	}

	public void Initialize(CGame _game, GameObject _splash) {

		// assign elements
		splash = _splash;
		NextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_OFF;
		NextMultiplayerMenuState = CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_OFF;
		NextEntryState = CMenuEntry.eEntryState.ENTRY_OFF;
		NextEndState = CMenuEnd.eEndState.END_OFF;
		NextPauseState = CMenuPause.ePauseState.PAUSE_OFF;

		// initialize all menus

		game = _game;

		// The header and footer are created before any menu is initialized, because nearly every
		// Initialize call below takes them.
		backdrop = CreateMenu(pfbBgBackdrop, xFormBgBackdrop);
		menuDev = null;

		// header
		GameObject prefab = CreateMenu(pfbHeader, xFormHeader);
		menuHeader = prefab.GetComponent<CMenuHeader>();

		prefab = CreateMenu(pfbFooter, xFormFooter);
		menuFooter = prefab.GetComponent<CMenuFooter>();

		// shop
		prefab = CreateMenu(pfbShop, xFormShop);
		menuShop = prefab.GetComponent<CMenuShop>();
		// menuFrontEnd is handed over here before its own Initialize runs further down, so this
		// menu receives the reference at this point, not an initialized front end.
		menuShop.Initialize(game, this, menuHeader, menuFooter, backdrop, menuFrontEnd);

		// challenge
		prefab = CreateMenu(pfbRunStats, xFormRunStats);
		menuRunStats = prefab.GetComponent<CMenuRunStats>();
		menuRunStats.Initialize(game, menuEntry, menuPause, menuEnd, menuHeader, backdrop);

		// settings
		prefab = CreateMenu(pfbSettings, xFormSettings);
		menuSettings = prefab.GetComponent<CMenuSettings>();
		menuSettings.Initialize(game, this, menuHeader, backdrop, menuFrontEnd, menuPause, menuDev==null?null:menuDev.gameObject);

		// crate
		menuCrate.Initialize(game, this, menuFrontEnd, menuEnd, menuHeader, menuFooter, backdrop);

		// daily challenge
		prefab = CreateMenu(pfbDailyChallenge, xFormDailyChallenge);
		menuDailyChallenge = prefab.GetComponent<CMenuDailyChallenge>();
		menuDailyChallenge.Initialize(game, this, menuHeader, backdrop);

		// ad
		prefab = CreateMenu(pfbAd, xFormAd);
		menuAd = prefab.GetComponent<CMenuAd>();
		menuAd.Initialize(game);

		// frontend
		menuFrontEnd.Initialize(game, this, menuHeader, backdrop, menuSettings, menuShop, menuDailyChallenge, menuCrate, menuAd);
		// Cleared again after menuFrontEnd.Initialize so that the first entry into MENU_FRONTEND
		// finds no pending request and takes the default path.
		NextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_OFF;

		// entry
		menuEntry.Initialize(game, this, menuHeader, menuFooter, backdrop, menuAd, menuRunStats);

		// hud
		prefab = CreateMenu(pfbHud, xFormHud);
		menuHud = prefab.GetComponent<CMenuHud>();
		menuHud.Initialize(game, menuHeader, backdrop);

		// controls
		prefab = CreateMenu(pfbControls, xFormControls);
		menuControls = prefab.GetComponent<CMenuControls>();
		menuControls.Initialize(game);

		// iap
		prefab = CreateMenu(pfbIapDetail, xFormIapDetail);
		menuIapDetail = prefab.GetComponent<CMenuIapDetail>();
		menuIapDetail.Initialize(game);

		prefab = CreateMenu(pfbIapStatus, xFormIapStatus);
		menuIapStatus = prefab.GetComponent<CMenuIapStatus>();
		menuIapStatus.Initialize(game);


		// end
		menuEnd.Initialize(game, this, menuHeader, menuFooter, backdrop, menuCrate, menuDailyChallenge, menuAd, menuRunStats);

		// pause
		menuPause.Initialize(game, menuSettings, menuRunStats, menuAd, menuEnd.menuEndUnlock, menuDailyChallenge, menuCrate);

		// header / footer
		menuFooter.Initialize(game, this, menuEntry, menuEnd);
		// The header and footer are initialized last, after every menu they are given has been
		// initialized.
		menuHeader.Initialize(game, this, menuFrontEnd, null, menuEntry, menuHud, menuPause, menuEnd, menuFooter);

		// MENU_OFF switches every sub-menu off, and MENU_LOADING then shows the splash. After
		// these two calls menuState is MENU_LOADING and menuStatePrevious is MENU_OFF.
		SetState(CMenuManager.eMenuState.MENU_OFF);
		SetState(CMenuManager.eMenuState.MENU_LOADING);

		prePauseTimeSlowed = false;
		Initialized = true;
	}

	/// <summary>
	/// Call after Initialize, since it reaches into menus created there. The settings dev toggle is
	/// shown only in the editor, where it starts in sync with menuHud.DevDisplay.
	/// </summary>
	public void PostInitialize() {
		menuEntry.menuEntrySpot.PostInitialize();
		menuShop.PostInitialize();
		menuControls.PostInitialize();

		if (Application.isEditor) {
			menuSettings.devToggle.gameObject.SetActive(true);
			menuSettings.devToggle.isOn = menuHud.DevDisplay;
		} else {
			menuSettings.devToggle.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The crate type is first set to TOTAL, so the main menu keeps that value when no window
	/// matches. The windows are tested in order and the first match wins. From ReturnRewardDateLong
	/// onward, with no end, the player gets two epic crates. Within 16 hours after
	/// ReturnRewardDateMedium they get two rare crates, and within 16 hours after
	/// ReturnRewardDateShort two common crates. For example, 20 hours past the short date with
	/// neither other window open grants nothing. UpdateReturnRewards runs in every case.
	/// </summary>
	void checkReturnReward() {
		menuFrontEnd.menuMain.SetReturnRewardCrateType(CRewardManager.eCrateType.TOTAL);

		// back to the menu, show return reward animation if haven't seen it already
		game.NewsManager.GetDate();
		DateTime current = game.NewsManager.TodaysDate;
		CSave save = game.SaveManager.Save;

		if (current >= save.ReturnRewardDateLong) {
			menuFrontEnd.menuMain.SetReturnRewardCrateType(CRewardManager.eCrateType.CRATE_EPIC);
			game.InventoryManager.AddCratesOrPacks(CRewardManager.eCrateType.CRATE_EPIC, 2);

		} else if (current >= save.ReturnRewardDateMedium && current < save.ReturnRewardDateMedium.AddHours(16)) {
			menuFrontEnd.menuMain.SetReturnRewardCrateType(CRewardManager.eCrateType.CRATE_RARE);
			game.InventoryManager.AddCratesOrPacks(CRewardManager.eCrateType.CRATE_RARE, 2);
		
		} else if (current >= save.ReturnRewardDateShort && current < save.ReturnRewardDateShort.AddHours(16)) {
			menuFrontEnd.menuMain.SetReturnRewardCrateType(CRewardManager.eCrateType.CRATE_COMMON);
			game.InventoryManager.AddCratesOrPacks(CRewardManager.eCrateType.CRATE_COMMON, 2);
		}

		// set return rewards for tomorrow
		game.RewardManager.UpdateReturnRewards();
	}

	/// <summary>
	/// menuStatePrevious is saved before the switch. This method can call itself: the front-end
	/// case may enter MENU_ENTRY. The later menuState checks rely on menuState having changed in
	/// that nested call.
	/// </summary>
	public void SetState(eMenuState state) {
		menuStatePrevious = menuState;
		menuState = state;

		// SET STATE!
		switch (menuState) {

		case eMenuState.MENU_LOADING:

			splash.SetActive(true);

			break;

		case eMenuState.MENU_FRONTEND:

			// turn off all the other menus
			menuEntry.SetState(CMenuEntry.eEntryState.ENTRY_OFF);
			menuHud.SetState(CMenuHud.eHudState.HUD_OFF);
			menuPause.SetState(CMenuPause.ePauseState.PAUSE_OFF);
			menuEnd.SetState(CMenuEnd.eEndState.END_OFF);

			// Arriving from loading destroys the splash, and arriving from the end screen unpauses
			// game music. Both then start the shop music. Other arrivals, such as from pause,
			// leave the music as it is.
			if (menuStatePrevious == eMenuState.MENU_LOADING || menuStatePrevious == eMenuState.MENU_END) {
				// first time loading menu...

				if (menuStatePrevious == eMenuState.MENU_LOADING) {
					Destroy(splash);
				} else if (menuStatePrevious == eMenuState.MENU_END) {
					game.MusicManager.PauseGameMusic(false);
				}
				game.MusicManager.Play("shopMusic");
			}

			if (NextFrontEndState != CMenuFrontEnd.eFrontEndState.FRONTEND_OFF) {
				CMenuFrontEnd.eFrontEndState frontEndState = NextFrontEndState;
				NextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_OFF;
				menuFrontEnd.SetState(frontEndState);

			} else {
				if (menuStatePrevious == eMenuState.MENU_LOADING) {

					if (Application.isEditor) {
						game.TryTestPiece();
					}

					// Guards against menuState having been changed by the calls above.
					if(menuState == eMenuState.MENU_FRONTEND) {
						checkReturnReward();

						// skip the intro entry if this is the first time the player has entered this spot
						if (game.CareerManager.Cities[0].Spots[0].GoalTier == (int)CSpot.eGoalTier.TIER_01) {
							game.BypassEntryMenus = true;

							game.GameMode = CGame.eGameMode.MODE_CAREER;
							game.CareerManager.CurrentCityIndex = 0;
							game.CareerManager.CurrentSpotIndex = 0;
							game.MenuManager.menuEntry.menuEntrySpot.cityButtonIndexes[0] = 0;


							game.MenuManager.NextEntryState = CMenuEntry.eEntryState.ENTRY_RUNSTATS;
							game.RewardManager.UpdateGlobalProgression();

							SetState(eMenuState.MENU_ENTRY);
						}
					}
				}

				if (menuState == eMenuState.MENU_FRONTEND) {
					if (menuStatePrevious == eMenuState.MENU_LOADING) {
						// The first front-end view after loading is the ad screen, and later
						// returns go to the main screen.
						menuFrontEnd.SetState(CMenuFrontEnd.eFrontEndState.FRONTEND_AD);

					} else {
						menuFrontEnd.SetState(CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN);
					}

				}
			}

			break;

		case eMenuState.MENU_MULTIPLAYER:

			menuFrontEnd.SetState(CMenuFrontEnd.eFrontEndState.FRONTEND_OFF);
			menuEntry.SetState(CMenuEntry.eEntryState.ENTRY_OFF);
			menuHud.SetState(CMenuHud.eHudState.HUD_OFF);
			menuPause.SetState(CMenuPause.ePauseState.PAUSE_OFF);
			menuEnd.SetState(CMenuEnd.eEndState.END_OFF);

			if(NextMultiplayerMenuState != CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_OFF) {
				CMenuMultiplayer.eMultiplayerState multiplayerState = NextMultiplayerMenuState;
				NextMultiplayerMenuState = CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_OFF;
			}

			break;

		case eMenuState.MENU_ENTRY:

			menuFrontEnd.SetState(CMenuFrontEnd.eFrontEndState.FRONTEND_OFF);
			menuHud.SetState(CMenuHud.eHudState.HUD_OFF);
			menuPause.SetState(CMenuPause.ePauseState.PAUSE_OFF);
			menuEnd.SetState(CMenuEnd.eEndState.END_OFF);

			if(NextEntryState != CMenuEntry.eEntryState.ENTRY_OFF) {
				CMenuEntry.eEntryState entryState = NextEntryState;
				NextEntryState = CMenuEntry.eEntryState.ENTRY_OFF;
				menuEntry.SetState(entryState);

			} else {
				// With no pending request, free play opens on spot selection and other modes open
				// on run stats.
				if(game.GameMode == CGame.eGameMode.MODE_FREEPLAY) {

					menuEntry.SetState(CMenuEntry.eEntryState.ENTRY_SPOT);

				} else {
					menuEntry.SetState(CMenuEntry.eEntryState.ENTRY_RUNSTATS);
				}
			}

			break;

		case eMenuState.MENU_HUD:

			menuFrontEnd.SetState(CMenuFrontEnd.eFrontEndState.FRONTEND_OFF);
			menuEntry.SetState(CMenuEntry.eEntryState.ENTRY_OFF);
			menuPause.SetState(CMenuPause.ePauseState.PAUSE_OFF);
			menuEnd.SetState(CMenuEnd.eEndState.END_OFF);

			// Gameplay music starts only when coming from the entry menus. Returns from pause or
			// the end screen just unpause the music that is already loaded.
			if (menuStatePrevious == eMenuState.MENU_ENTRY) {

				// start playing music when skateboard is about to spawn
				game.MusicManager.Play("gameplayMusic");
				game.MusicManager.PauseGameMusic(false);

			} else if(menuStatePrevious == eMenuState.MENU_PAUSE || menuStatePrevious == eMenuState.MENU_END) {
				game.MusicManager.PauseGameMusic(false);
			}

			// Reapplies slow time if it was active when the game was paused (see the MENU_PAUSE
			// case).
			if (menuStatePrevious == eMenuState.MENU_PAUSE && prePauseTimeSlowed) {
				game.skater.SlowTime();
			}

			menuHud.SetState(CMenuHud.eHudState.HUD_OPENING);

			game.SetState(CGame.eGameState.GAME_PLAY);

			break;

		case eMenuState.MENU_PAUSE:

			menuFrontEnd.SetState(CMenuFrontEnd.eFrontEndState.FRONTEND_OFF);
			menuEntry.SetState(CMenuEntry.eEntryState.ENTRY_OFF);
			menuHud.SetState(CMenuHud.eHudState.HUD_OFF);
			menuEnd.SetState(CMenuEnd.eEndState.END_OFF);

			game.MusicManager.PauseGameMusic(true);

			// The slow-time flag is only recorded when pausing from the HUD, and normal time is
			// restored for the menu. Pauses from other states leave the earlier value in place.
			if (menuStatePrevious == eMenuState.MENU_HUD) {
				// pause to go to menu pause, time slowed?
				prePauseTimeSlowed = game.skater.TimeSlowed;
				game.skater.RestoreTime();
			}

			// With no pending request, the pause menu opens on run stats. The end case below
			// defaults to END_RUNSTATS the same way.
			if (NextPauseState != CMenuPause.ePauseState.PAUSE_OFF) {
				CMenuPause.ePauseState pauseState = NextPauseState;
				NextPauseState = CMenuPause.ePauseState.PAUSE_OFF;
				menuPause.SetState(pauseState);
			} else {
				// from in game
				menuPause.SetState(CMenuPause.ePauseState.PAUSE_RUNSTATS);
			}

			game.SetState(CGame.eGameState.GAME_MENU);

			break;

		case eMenuState.MENU_END:

			menuFrontEnd.SetState(CMenuFrontEnd.eFrontEndState.FRONTEND_OFF);
			menuEntry.SetState(CMenuEntry.eEntryState.ENTRY_OFF);
			menuHud.SetState(CMenuHud.eHudState.HUD_OFF);
			menuPause.SetState(CMenuPause.ePauseState.PAUSE_OFF);

			game.MusicManager.PauseGameMusic(true);

			if(NextEndState != CMenuEnd.eEndState.END_OFF) {
				CMenuEnd.eEndState endState = NextEndState;
				NextEndState = CMenuEnd.eEndState.END_OFF;
				menuEnd.SetState(endState);

			} else {
				// from in game
				menuEnd.SetState(CMenuEnd.eEndState.END_RUNSTATS);
			}


			game.SetState(CGame.eGameState.GAME_MENU);

			break;

		case eMenuState.MENU_OFF:

			menuFrontEnd.SetState(CMenuFrontEnd.eFrontEndState.FRONTEND_OFF);
			menuEntry.SetState(CMenuEntry.eEntryState.ENTRY_OFF);
			menuHud.SetState(CMenuHud.eHudState.HUD_OFF);
			menuPause.SetState(CMenuPause.ePauseState.PAUSE_OFF);
			menuEnd.SetState(CMenuEnd.eEndState.END_OFF);

			break;

		}
	}

	/// <summary>
	/// SetParent keeps the world position by default, so the position, rotation and scale are reset
	/// afterwards. Zero offsets make the menu's edges match its anchors, so a prefab with stretch
	/// anchors fills its parent.
	/// </summary>
	public GameObject CreateMenu(GameObject _prefab, RectTransform _parent) {
		GameObject g = (GameObject)Instantiate(_prefab);
		RectTransform r = g.GetComponent<RectTransform>();
		r.SetParent(_parent);
		r.anchoredPosition3D = new Vector3(0, 0, 0);
		r.localRotation = Quaternion.identity;
		r.localScale = Vector3.one;
		r.offsetMin = Vector2.zero;
		r.offsetMax = Vector2.zero;
		return g;
	}

	public GameObject DebugPanel;
	public Text memoryAmountText;
	public Text heapAmountText;
	long memoryAmount;
	long heapAmount;

	/// <summary>
	/// Set when pausing from MENU_HUD and read when MENU_HUD is entered again from MENU_PAUSE.
	/// </summary>
	ObscuredBool prePauseTimeSlowed;
}
