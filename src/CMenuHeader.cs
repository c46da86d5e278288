/*
 * Drives the top bar shown over both the menus and gameplay. Setup decides which panels appear for
 * the current menu and game mode, UpdateTitle and UpdateLocation refresh the title text and
 * location icon, and UpdateCloudActivity colours the cloud-save indicator. SetState shows or hides
 * the header and its canvas, passing through the opening and closing states at once. The button
 * handlers play a sound or forward to a menu, and btnBack routes to whichever submenu is currently
 * open.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class CMenuHeader : MonoBehaviour
{
	/// <summary>
	/// OPENING and CLOSING are transient: SetState moves from them straight to ON and OFF within
	/// the same call.
	/// </summary>
	public enum eHeaderState
	{
		HEADER_OPENING,
		HEADER_ON,
		HEADER_CLOSING,
		HEADER_OFF
	}

	/// <summary>
	/// OFF hides the indicator; each other value shows it tinted with its own Inspector colour.
	/// </summary>
	public enum eCloudActivity
	{
		OFF,
		SAVING,
		SUCCESS,
		FAILED
	}

	private eHeaderState headerState = eHeaderState.HEADER_OFF;
	/// <summary>
	/// Because OPENING chains into ON, HeaderStatePrevious reads HEADER_OPENING after an open and
	/// HEADER_CLOSING after a close.
	/// </summary>
	private eHeaderState headerStatePrevious;
	public eHeaderState HeaderState
	{
		get { return headerState; }
	}
	public eHeaderState HeaderStatePrevious
	{
		get { return headerStatePrevious; }
	}

	public GameObject panelCloudActivity;
	public Image imgCloudActivity;
	public Color cloudActivitySaving;
	public Color cloudActivitySuccess;
	public Color cloudActivityFailed;

	public GameObject panelScore;
	public TMPro.TextMeshProUGUI Score;
  public TMPro.TextMeshProUGUI Distance;
  public GameObject panelEndlessChecks;

	public TMPro.TextMeshProUGUI txtLevel;
	public TMPro.TextMeshProUGUI txtTokens;
	public TMPro.TextMeshProUGUI txtCoins;
	public TMPro.TextMeshProUGUI txtDrinks;
	public GameObject imgGems;
	public TMPro.TextMeshProUGUI txtGems;
	public GameObject panelBack;
	public GameObject panelBackPlay;
	public GameObject panelPause;
	public GameObject panelSettings;
    public GameObject panelSocial;

	public GameObject imgMenu;
	public GameObject imgStreets;
	public GameObject imgSubways;
	public GameObject imgRooftops;

	public TMPro.TextMeshProUGUI txtMenuTitle;

	private CGame game;
	private CMenuManager menuManager;
	private CMenuFrontEnd menuFrontEnd;
	private CMenuMultiplayer menuMultiplayer;
	private CMenuEntry menuEntry;
	private CMenuHud menuHud;
	private CMenuPause menuPause;
	private CMenuEnd menuEnd;

	/// <summary>
	/// Kept exactly as passed to Setup; UpdateTitle localizes it on every call instead of storing a
	/// translation.
	/// </summary>
	private string EnglishTitleText;
	/// <summary>
	/// Wraps the title text element together with its initial string and font size so the language
	/// manager can write the localized text into it.
	/// </summary>
	private CLocText locTextTitle;



	private ObscuredBool showPause;
	private ObscuredBool showBack;

	/// <summary>
	/// Only stores references and prepares the title wrapper, then starts the header hidden;
	/// UpdateTitle later uses whatever title the latest Setup call provided.
	/// </summary>
	public void Initialize(CGame _game, CMenuManager _menuManager, CMenuFrontEnd _menuFrontEnd, CMenuMultiplayer _menuMultiplayer,
							CMenuEntry _menuEntry, CMenuHud _menuHud, CMenuPause _menuPause, CMenuEnd _menuEnd, CMenuFooter _menuFooter)
	{
		game = _game;

		menuManager = _menuManager;
		menuFrontEnd = _menuFrontEnd;
		menuMultiplayer = _menuMultiplayer;
		menuEntry = _menuEntry;
		menuHud = _menuHud;
		menuPause = _menuPause;
		menuEnd = _menuEnd;

		locTextTitle = new CLocText();
		locTextTitle.String = txtMenuTitle.text;
		locTextTitle.Size = txtMenuTitle.fontSize;
		locTextTitle.Element = txtMenuTitle;

		SetState(eHeaderState.HEADER_OFF);
	}

    /// <summary>
    /// Configures the header for the screen being shown: callers pass an English title and whether
    /// pause and back buttons appear, and every other panel is derived from the current game and
    /// menu states.
    /// </summary>
    public void Setup(string titleText, bool _showPause, bool _showBack)
	{
		EnglishTitleText = titleText;

		showPause = _showPause;
		panelPause.SetActive(showPause);

		showBack = _showBack;
		if (showBack == true)
		{
			// While the pause menu is in its ad state the back button is swapped for the back-play
			// variant; otherwise the plain back button shows.
			if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE && game.MenuManager.menuPause.PauseState == CMenuPause.ePauseState.PAUSE_AD)
			{
				panelBack.SetActive(false);
				panelBackPlay.SetActive(true);
			}
			else
			{
				panelBack.SetActive(true);
				panelBackPlay.SetActive(false);
			}
		}
		else
		{
			panelBack.SetActive(false);
			panelBackPlay.SetActive(false);
		}

        // Settings appears only on the main front-end screen during the menu game state; the score
        // panel appears only in the HUD, pause and end menus.
        panelSettings.SetActive(game.GameState == CGame.eGameState.GAME_MENU && menuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND && menuManager.menuFrontEnd.FrontEndState == CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN);
		panelScore.SetActive(menuManager.MenuState == CMenuManager.eMenuState.MENU_HUD || menuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE || menuManager.MenuState == CMenuManager.eMenuState.MENU_END);

		imgGems.SetActive(true);
		txtGems.gameObject.SetActive(true);

        // Endless checks are hidden by default and shown only in endless mode on the entry, HUD,
        // pause or end menus.
        panelEndlessChecks.SetActive(false);

		if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)
		{
			if (menuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY ||
				menuManager.MenuState == CMenuManager.eMenuState.MENU_HUD ||
				menuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE ||
				menuManager.MenuState == CMenuManager.eMenuState.MENU_END)
			{
                panelEndlessChecks.SetActive(true);
			}
		}
	}

	public void UpdateTitle()
	{
		// Outside the menu game state the title is left untouched, and an empty title clears the
		// text without asking the language manager.
		if (game.GameState == CGame.eGameState.GAME_MENU)
		{
			if (EnglishTitleText == string.Empty)
			{
				txtMenuTitle.text = string.Empty;
				return;
			}

			game.LanguageManager.LocalizeDynamicString(EnglishTitleText, locTextTitle);
		}
	}

	/// <summary>
	/// Hides all four location icons, then shows the current endless layer during HUD, pause and
	/// end, or the menu icon elsewhere; a layer other than the three listed leaves no icon visible.
	/// </summary>
	public void UpdateLocation()
	{
		imgMenu.SetActive(false);
		imgStreets.SetActive(false);
		imgSubways.SetActive(false);
		imgRooftops.SetActive(false);

		if (menuManager.MenuState == CMenuManager.eMenuState.MENU_HUD ||
			menuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE ||
			menuManager.MenuState == CMenuManager.eMenuState.MENU_END)
		{
			if (game.EndlessManager.CurrentLayer == CEndlessManager.eLayer.STREETS)
			{
				imgStreets.SetActive(true);
			}
			else if (game.EndlessManager.CurrentLayer == CEndlessManager.eLayer.SUBWAYS)
			{
				imgSubways.SetActive(true);
			}
			else if (game.EndlessManager.CurrentLayer == CEndlessManager.eLayer.ROOFTOPS)
			{
				imgRooftops.SetActive(true);
			}
		}
		else
		{
			imgMenu.SetActive(true);
		}
	}

	public void UpdateCloudActivity(eCloudActivity activity)
	{
		if (activity == eCloudActivity.OFF)
		{
			panelCloudActivity.SetActive(false);
		}
		else
		{
			switch (activity)
			{
				case eCloudActivity.SAVING:
					imgCloudActivity.color = cloudActivitySaving;
					break;
				case eCloudActivity.SUCCESS:
					imgCloudActivity.color = cloudActivitySuccess;
					break;
				case eCloudActivity.FAILED:
					imgCloudActivity.color = cloudActivityFailed;
					break;
			}
			panelCloudActivity.SetActive(true);
		}
	}

	/// <summary>
	/// Records the outgoing state before switching, so the chained calls below each record their
	/// own transition.
	/// </summary>
	public void SetState(eHeaderState state)
	{
		headerStatePrevious = headerState;
		headerState = state;

		switch (headerState)
		{
			case eHeaderState.HEADER_OPENING:
				UpdateTitle();
				UpdateLocation();
                // Social links appear only on the main front-end screen.
                if (menuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND && menuManager.menuFrontEnd.FrontEndState == CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN)
                {
                    panelSocial.SetActive(true);
                }
                else
                {
                    panelSocial.SetActive(false);
                }
					SetState(eHeaderState.HEADER_ON);
				break;
			case eHeaderState.HEADER_ON:
				gameObject.SetActive(true);
				menuManager.CanvasHeader.SetActive(true);
				break;
			case eHeaderState.HEADER_CLOSING:
				SetState(eHeaderState.HEADER_OFF);
				break;
			case eHeaderState.HEADER_OFF:
				// Hiding also disables the separate header canvas held by the menu manager, when
				// one has been assigned.
				gameObject.SetActive(false);
				if (menuManager != null)
				{
					menuManager.CanvasHeader.SetActive(false);
				}
				break;
			default:
				break;
		}
	}

    public void btnFacebook()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        Application.OpenURL("http://facebook.com/samplestudio");
    }

    public void btnTwitter()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        Application.OpenURL("http://twitter.com/samplestudio");
    }

    public void btnDiscord()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        Application.OpenURL("http://discord.gg/INVITE_CODE");
    }

    public void btnInstagram()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        Application.OpenURL("http://instagram.com/samplestudio");
    }

    public void btnEpicSkater()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		Application.OpenURL("http://samplestudio.example");
    }

    /// <summary>
    /// Reuses the main menu's Settings action instead of opening settings directly.
    /// </summary>
    public void btnSettings()
    {
        menuManager.menuFrontEnd.menuMain.Settings();
    }

  public void btnShop()
  {
  }

	/// <summary>
	/// The pause sound plays only when the HUD reports that the pause was accepted.
	/// </summary>
	public void btnPause()
	{
		if (menuHud.Pause() == true)
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_PAUSE);
		}
	}

	/// <summary>
	/// Forwards Back to whichever submenu is open, chosen first by menu state and then by that
	/// menu's own state; any combination not listed does nothing.
	/// </summary>
	public void btnBack()
	{
		switch (menuManager.MenuState)
		{
			case CMenuManager.eMenuState.MENU_FRONTEND:
				switch (menuFrontEnd.FrontEndState)
				{
					case CMenuFrontEnd.eFrontEndState.FRONTEND_DAILY:
						menuManager.menuDailyChallenge.Back();
						break;
					case CMenuFrontEnd.eFrontEndState.FRONTEND_RECORDS:
						menuFrontEnd.menuRecords.Back();
						break;
					case CMenuFrontEnd.eFrontEndState.FRONTEND_SETTINGS:
						menuFrontEnd.menuSettings.Back();
						break;
					case CMenuFrontEnd.eFrontEndState.FRONTEND_SHOP:
						menuFrontEnd.menuShop.BackFrontEnd();
						break;
					// On the front end both the crate main and rewards views handle Back, while in
					// the pause and end menus only the rewards view does.
					case CMenuFrontEnd.eFrontEndState.FRONTEND_CRATES:
						{
							if (menuFrontEnd.menuCrate.State == CMenuCrate.eState.MAIN)
							{
								menuFrontEnd.menuCrate.menuCrateMain.Back();
							}
							else if (menuFrontEnd.menuCrate.State == CMenuCrate.eState.REWARDS)
							{
								menuFrontEnd.menuCrate.menuCrateRewards.Back();
							}
						}
						break;
				}
				break;
			case CMenuManager.eMenuState.MENU_MULTIPLAYER:
				switch (menuMultiplayer.MultiplayerState)
				{
					case CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_TURNS:
						menuMultiplayer.menuTurns.Back();
						break;
					case CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_NEWMATCH:
						menuMultiplayer.menuNewMatch.Back();
						break;
					case CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_MATCH:
						menuMultiplayer.menuMatch.Back();
						break;
					default:
						break;
				}
				break;
			case CMenuManager.eMenuState.MENU_ENTRY:
				switch (menuEntry.EntryState)
				{
					case CMenuEntry.eEntryState.ENTRY_SPOT:
						menuEntry.menuEntrySpot.Back();
						break;
					case CMenuEntry.eEntryState.ENTRY_RUNSTATS:
						menuEntry.menuRunStats.Back();
						break;
					default:
						break;
				}
				break;
			case CMenuManager.eMenuState.MENU_PAUSE:
				switch (menuPause.PauseState)
				{
					case CMenuPause.ePauseState.PAUSE_RUNSTATS:
						menuPause.menuRunStats.Back();
						break;
					case CMenuPause.ePauseState.PAUSE_SETTINGS:
						menuPause.menuSettings.Back();
						break;
					case CMenuPause.ePauseState.PAUSE_CRATE:
						{
							if (menuPause.menuCrate.State == CMenuCrate.eState.REWARDS)
							{
								menuPause.menuCrate.menuCrateRewards.Back();
							}
						}
						break;
					default:
						break;
				}
				break;
			case CMenuManager.eMenuState.MENU_END:
				switch (menuEnd.EndState)
				{
					case CMenuEnd.eEndState.END_CRATE:
						{
							if (menuEnd.menuCrate.State == CMenuCrate.eState.REWARDS)
							{
								menuEnd.menuCrate.menuCrateRewards.Back();
							}
						}
						break;
					default:
						break;
				}
				break;
			default:
				break;
		}
	}
}
