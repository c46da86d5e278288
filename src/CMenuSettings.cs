/*
 * Runs a settings menu that opens over either the front end or the pause menu. It applies audio,
 * language, quality and game-element choices through the shared CGame managers, then hands control
 * back when it closes. Initialize must run before anything else, because it stores the references
 * that every handler uses. SetState is a small state machine: the OPENING and CLOSING states
 * recurse straight into OPEN and CLOSED, so a single call performs the whole transition. Back
 * stores the front-end or pause state to return to, and the CLOSED state reads that stored target.
 * Most toggle handlers do nothing while the game is in GAME_LOAD.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine.SceneManagement;

public class CMenuSettings : MonoBehaviour
{
    /// <summary>
    /// On opening, the backdrop is shown or hidden to match this flag; in SETTINGS_OFF it is always
    /// hidden.
    /// </summary>
    [SerializeField] public bool IncludeBackdrop;
    /// <summary>
    /// Passed to the header's Setup each time the menu opens.
    /// </summary>
    [SerializeField] public string menuTitle;

    [Header("TOGGLES")]
    public Toggle musicToggle;
    public Toggle sfxToggle;
    public Toggle ambienceToggle;
    public Toggle devToggle;

    [Header("LANGUAGES")]
    public Toggle[] LanguageToggles;

    /// <summary>
    /// btnSetQuality indexes this array with the quality setting, so every valid setting needs an
    /// entry at that index.
    /// </summary>
    [Header("QUALITY")]
    public Image[] QualityButtons;

    [Header("GAME ELEMENTS")]
    public Toggle pedsToggle;
    public Toggle propsToggle;
    public Toggle vehiclesToggle;
    public Toggle shadowsToggle;

    [Header("OTHER BUTTONS")]
    public GameObject RestorePurchasesButton;

    /// <summary>
    /// Container for the credits and sponsors views, which are shown one at a time inside it; it is
    /// hidden again on every opening.
    /// </summary>
    public GameObject SponsorsCreditsPanel;
    public GameObject CreditsPanel;
    public GameObject SponsorsPanel;

    /// <summary>
    /// Registered once with the language manager in Initialize.
    /// </summary>
    public TextMeshProUGUI[] LocalizedTexts;

    public enum eSettingsState
    {
        SETTINGS_OPENING,
        SETTINGS_OPEN,
        SETTINGS_CLOSING,
        SETTINGS_CLOSED,
        SETTINGS_OFF
    }

    /// <summary>
    /// Starts OFF, so the panel is considered closed until SetState(SETTINGS_OPENING) is called.
    /// </summary>
    private eSettingsState settingsState = eSettingsState.SETTINGS_OFF;
    private eSettingsState settingsStatePrevious;

    /// <summary>
    /// Return targets written by Back and read when the state reaches SETTINGS_CLOSED; only the one
    /// that matches the current menu state is used.
    /// </summary>
    private CMenuFrontEnd.eFrontEndState nextFrontEndState;
    private CMenuPause.ePauseState nextPauseState;

    private CGame game;
    private CMenuManager menuManager;
    private CMenuFrontEnd menuFrontEnd;
    private CMenuPause menuPause;
    private CMenuHeader menuHeader;

    private GameObject backdrop;
    /// <summary>
    /// Optional; every use checks it for null.
    /// </summary>
    private GameObject dev;

    #region PROPERTIES
    public eSettingsState SettingsState { get { return settingsState; } }
    public eSettingsState SettingsStatePrevious { get { return settingsStatePrevious; } }
    #endregion

    #region INITIALIZE
    /// <summary>
    /// Must be called before any button handler or SetState, since they all dereference these
    /// references. Ending in SETTINGS_OFF deactivates this GameObject and the backdrop, so
    /// _backdrop must not be null.
    /// </summary>
    public void Initialize(CGame _game, CMenuManager _menuManager, CMenuHeader _menuHeader, GameObject _backdrop, CMenuFrontEnd _menuFrontEnd, CMenuPause _menuPause, GameObject _dev)
    {
        game = _game;
        menuManager = _menuManager;
        menuHeader = _menuHeader;
        menuFrontEnd = _menuFrontEnd;
        menuPause = _menuPause;
        backdrop = _backdrop;
        dev = _dev;

        game.LanguageManager.AddLocTexts(LocalizedTexts);

        SetState(eSettingsState.SETTINGS_OFF);
    }
    #endregion

    #region SETUP
    public void SetState(eSettingsState state)
    {
        // Recorded on every call, including the recursive ones. After SetState(SETTINGS_OPENING),
        // the previous state reads SETTINGS_OPENING and the current one SETTINGS_OPEN.
        settingsStatePrevious = settingsState;
        settingsState = state;
        switch (settingsState)
        {
            case eSettingsState.SETTINGS_OPENING:
                if (dev != null)
                {
                    dev.SetActive(false);
                }
                // The restore-purchases button is hidden on every opening, whatever its earlier
                // state.
                HideRestorePurchasesButton();

                backdrop.SetActive(IncludeBackdrop);
                menuHeader.Setup(menuTitle, false, true);
                menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);
                SponsorsCreditsPanel.SetActive(false);
                // Recursing here means the panel never stays in SETTINGS_OPENING once this call
                // returns.
                SetState(eSettingsState.SETTINGS_OPEN);
                break;

            case eSettingsState.SETTINGS_OPEN:
                // The GameObject is activated in OPEN, after the OPENING setup has finished.
                gameObject.SetActive(true);
                break;

            case eSettingsState.SETTINGS_CLOSING:
                menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
                // SETTINGS_CLOSED does not deactivate this object; only SETTINGS_OFF does that. It
                // just passes control to the menu recorded by Back.
                SetState(eSettingsState.SETTINGS_CLOSED);
                break;

            case eSettingsState.SETTINGS_CLOSED:
                // If the menu manager is in neither FRONTEND nor PAUSE, closing hands control to
                // no one.
                if (menuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND)
                    menuFrontEnd.SetState(nextFrontEndState);
                else if (menuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE)
                    menuPause.SetState(nextPauseState);
                break;

            case eSettingsState.SETTINGS_OFF:
                backdrop.SetActive(false);
                gameObject.SetActive(false);
                break;
        }
    }
    #endregion

    #region BUTTONS

    public void HideRestorePurchasesButton()
    {
        RestorePurchasesButton.SetActive(false);
    }

    public void Back()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
        // Chooses the return target from the current menu state. For example, from the pause menu,
        // closing leads to PAUSE_RUNSTATS.
        if (menuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND)
            nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN;
        else if (menuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE)
            nextPauseState = CMenuPause.ePauseState.PAUSE_RUNSTATS;
        SetState(eSettingsState.SETTINGS_CLOSING);
    }
    public void btnToggleMusic(Toggle toggle)
    {
        // While the game is in GAME_LOAD, toggle handlers return without applying the
        // value. The Toggle widget still shows the new isOn, so the UI and the actual setting can
        // disagree until the toggle is set again.
        if(game.GameState == CGame.eGameState.GAME_LOAD)
        {
            return;
        }

        game.MusicManager.ToggleMusic(toggle.isOn);
        // The accept sound plays when the setting is turned on and the back sound when it is
        // turned off.
        if (toggle.isOn) game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        else game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
    }
    public void btnToggleSfx(Toggle toggle)
    {
        if (game.GameState == CGame.eGameState.GAME_LOAD)
        {
            return;
        }

        // The setting is applied first, so whether the accept sound below is heard can depend on
        // the new sfx setting.
        game.SoundManager.ToggleSfx(toggle.isOn);
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
    }
    public void btnToggleAmbience(Toggle toggle)
    {
        if (game.GameState == CGame.eGameState.GAME_LOAD)
        {
            return;
        }

        game.SoundManager.ToggleAmbience(toggle.isOn);
        if (toggle.isOn) game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        else game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
    }

    /// <summary>
    /// Acts only when the toggle turns on, so a toggle being switched off inside a group is
    /// ignored. Unlike the other handlers, it still applies the language during GAME_LOAD and only
    /// skips the sound.
    /// </summary>
    public void ChangeLanguage(Toggle toggle)
    {
        if (toggle.isOn)
        {
            if (game.GameState != CGame.eGameState.GAME_LOAD)
                game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
            // The language is picked by a substring of the toggle's GameObject name, tested in
            // this order with the first match winning. If no name matches, the language stays the
            // same but the title is still refreshed.
            if (toggle.gameObject.name.Contains("english"))
                game.LanguageManager.ChangeLanguage(CLanguageManager.eLocLanguages.LANG_ENGLISH);
            else if (toggle.gameObject.name.Contains("french"))
                game.LanguageManager.ChangeLanguage(CLanguageManager.eLocLanguages.LANG_FRENCH);
            else if (toggle.gameObject.name.Contains("italian"))
                game.LanguageManager.ChangeLanguage(CLanguageManager.eLocLanguages.LANG_ITALIAN);
            else if (toggle.gameObject.name.Contains("german"))
                game.LanguageManager.ChangeLanguage(CLanguageManager.eLocLanguages.LANG_GERMAN);
            else if (toggle.gameObject.name.Contains("spanish"))
                game.LanguageManager.ChangeLanguage(CLanguageManager.eLocLanguages.LANG_SPANISH);
            else if (toggle.gameObject.name.Contains("portuguese"))
                game.LanguageManager.ChangeLanguage(CLanguageManager.eLocLanguages.LANG_PORTUGUESE);
            else if (toggle.gameObject.name.Contains("russian"))
                game.LanguageManager.ChangeLanguage(CLanguageManager.eLocLanguages.LANG_RUSSIAN);
            else if (toggle.gameObject.name.Contains("chinese"))
                game.LanguageManager.ChangeLanguage(CLanguageManager.eLocLanguages.LANG_CHINESE);

            menuHeader.UpdateTitle();
        }
    }

    /// <summary>
    /// For example, setting 2 first resets every button to the unselected sprite, then marks
    /// QualityButtons[2] as selected. The value is stored, applied to the camera and saved at once,
    /// even during GAME_LOAD.
    /// </summary>
    public void btnSetQuality(int setting)
    {
        if (game.GameState != CGame.eGameState.GAME_LOAD)
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        for (int i = 0; i < QualityButtons.Length; i++)
        {
            QualityButtons[i].sprite = menuManager.menuShop.buttonUnselected;
        }
        QualityButtons[setting].sprite = menuManager.menuShop.buttonSelected;
        game.SaveManager.Save.Quality = setting;
        game.CameraManager.SetQualitySetting(setting);
        game.SaveManager.SaveGame();
    }

    public void btnTogglePeds(Toggle toggle)
    {
        if (game.GameState == CGame.eGameState.GAME_LOAD)
        {
            return;
        }

        // The element is applied in the game and written to the save data, but this handler does
        // not call SaveGame, so the value is persisted only when a save happens elsewhere.
        game.ToggleGameElement(CGame.eElementType.PEDS, toggle.isOn);
        game.SaveManager.Save.PedsOn = toggle.isOn;
        if (toggle.isOn)
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        else game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
    }
    public void btnToggleProps(Toggle toggle)
    {
        if (game.GameState == CGame.eGameState.GAME_LOAD)
        {
            return;
        }

        game.ToggleGameElement(CGame.eElementType.PROPS, toggle.isOn);
        game.SaveManager.Save.PropsOn = toggle.isOn;
        if (toggle.isOn)
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        else game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
    }
    public void btnToggleVehicles(Toggle toggle)
    {
        if (game.GameState == CGame.eGameState.GAME_LOAD)
        {
            return;
        }

        game.ToggleGameElement(CGame.eElementType.VEHICLES, toggle.isOn);
        game.SaveManager.Save.VehiclesOn = toggle.isOn;
        if (toggle.isOn)
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        else game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
    }
    public void btnToggleShadows(Toggle toggle)
    {
        if (game.GameState == CGame.eGameState.GAME_LOAD)
        {
            return;
        }

        game.ToggleGameElement(CGame.eElementType.SHADOWS, toggle.isOn);
        game.SaveManager.Save.ShadowsOn = toggle.isOn;
        if (toggle.isOn)
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        else game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
    }

    /// <summary>
    /// The header is hidden while the credits view is open; btnCloseSponsorsCredits shows it again.
    /// </summary>
    public void btnCredits()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        this.menuHeader.gameObject.SetActive(false);
        CreditsPanel.SetActive(true);
        SponsorsPanel.SetActive(false);
        SponsorsCreditsPanel.SetActive(true);
    }

    public void btnSponsors()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        this.menuHeader.gameObject.SetActive(false);
        CreditsPanel.SetActive(false);
        SponsorsPanel.SetActive(true);
        SponsorsCreditsPanel.SetActive(true);
    }

    public void btnKevinMacLeodLicense()
    {
        // Opens a fixed external page and plays no sound.
        Application.OpenURL("http://www.orangefreesounds.com/elevator-music/");
    }

    public void btnSponsorLink(int sponsorIndex)
    {
        // The index is passed on unchanged; the game resolves which link it means.
        game.GoToSponsorLink(sponsorIndex);
    }

    public void btnBecomeASponsor()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        // The link comes from the game object, not from this menu.
        Application.OpenURL(game.SponsorContactUsLink);
    }

    public void btnCloseSponsorsCredits()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
        SponsorsCreditsPanel.SetActive(false);
        this.menuHeader.gameObject.SetActive(true);
    }

    public void btnFacebook()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        // Forwards to the header reached through the menu manager, not through the menuHeader
        // field set in Initialize.
        menuManager.menuHeader.btnFacebook();
    }
    public void btnTwitter()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        menuManager.menuHeader.btnTwitter();
    }
    public void btnDiscord()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        menuManager.menuHeader.btnDiscord();
    }
    public void btnInstagram()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        menuManager.menuHeader.btnInstagram();
    }
    public void btnEpicSkater()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        menuManager.menuHeader.btnEpicSkater();
    }

    /// <summary>
    /// Does nothing, not even a sound, when no dev object was supplied. The dev object is also
    /// hidden on every opening.
    /// </summary>
    public void btnDev()
    {
        if (dev != null)
        {
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
            dev.SetActive(true);
        }
    }

    public void btnToggleDevHudDisplay(Toggle toggle)
    {
        if(game.GameState == CGame.eGameState.GAME_LOAD)
        {
            return;
        }

        // Changes only the HUD flag; nothing is written to the save data here.
        menuManager.menuHud.DevDisplay = toggle.isOn;
        if (toggle.isOn)
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        else game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
    }

    public void btnRestorePurchases()
    {
    }
    #endregion
}
