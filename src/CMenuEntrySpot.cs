/*
 * Drives the career spot-selection screen: it builds one item button per spot for every city,
 * shows one city's buttons at a time behind tabs, and hands control onward when the screen closes.
 * Initialize must run before PostInitialize, and PostInitialize before the screen first opens,
 * because opening refreshes the buttons PostInitialize creates. All state changes go through
 * SetState, where opening and closing chain straight into their settled state within the same
 * call. Item buttons call back in to flag a save and to move on, and the save itself waits until
 * the screen closes.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CMenuEntrySpot : MonoBehaviour {
    public enum eSpotState {
        SPOT_OPENING,
        SPOT_OPEN,
        SPOT_CLOSING,
        SPOT_CLOSED,
        SPOT_OFF,
    }

    eSpotState spotState = eSpotState.SPOT_OFF;

    public eSpotState SpotState { get { return this.spotState; } }

    /// <summary>
    /// Because opening and closing recurse into SetState, after opening this holds SPOT_OPENING and
    /// after closing it holds SPOT_CLOSING.
    /// </summary>
    eSpotState spotStatePrevious;

    public eSpotState SpotStatePrevious { get { return this.spotStatePrevious; } }

    public bool IncludeBackdrop;

    /// <summary>
    /// Exposes the plain flag as the anti-cheat library's obscured type; it is cleared on each
    /// opening and set by purchases.
    /// </summary>
    public ObscuredBool SaveOnExit { get { return this.saveOnExit; } }

    public string menuTitle;

    [Header("Assets")]
    public Sprite SelectedCitySprite;
    public Sprite UnselectedCitySprite;
    public Sprite FinishLineSprite;
    public Sprite SessionSprite;

    public GameObject ItemButtonPrefab;

    [Header("Tabs")]
    public Image[] CityButtonImages;
    public TextMeshProUGUI[] CityButtonTexts;
    public GameObject[] CityButtonLocks;
    public GameObject[] CityButtonChecksPanels;
    public TextMeshProUGUI[] CityButtonChecksTexts;

    [Header("Menus")]
    public GameObject[] CityMenus;
    public RectTransform[] CityContentPanels;

    /// <summary>
    /// Per city, the spot index last chosen with an item's select button; -1 means none, so no item
    /// shows its selected panel. Initialize creates four slots, one for each city index 0 to 3.
    /// </summary>
    [HideInInspector] public int[] cityButtonIndexes;
    List<CitySpotButtons> citySpotButtons;

    public TextMeshProUGUI[] LocalizedTexts;

    bool saveOnExit = false;

    /// <summary>
    /// Called after a purchase; the SPOT_CLOSED step reads the flag and writes the save once,
    /// rather than once per purchase.
    /// </summary>
    public void SetSaveOnExit() {
        this.saveOnExit = true;
    }

    #region internals

    CGame game;
    CMenuEntry menuEntry;
    CMenuHeader menuHeader;
    GameObject backdrop;

    /// <summary>
    /// Where to go after closing: when the entry state is ENTRY_OFF, nextMenuState goes to the menu
    /// manager instead. Back and Next set these before closing.
    /// </summary>
    CMenuEntry.eEntryState nextEntryState;
    CMenuManager.eMenuState nextMenuState;

    #endregion

    #region methods

    public void Initialize(CGame _game, CMenuEntry _menuEntry, CMenuHeader _menuHeader, GameObject _backdrop) {
        this.game = _game;
        this.menuEntry = _menuEntry;
        this.menuHeader = _menuHeader;
        this.backdrop = _backdrop;

        this.game.LanguageManager.AddLocTexts(LocalizedTexts);

        this.cityButtonIndexes = new int[] { -1, -1, -1, -1 };

        this.citySpotButtons = new List<CitySpotButtons>();

        this.SetState(eSpotState.SPOT_OFF);
    }

    /// <summary>
    /// Builds one CitySpotButtons group per city in city order, so list position matches the city
    /// index updateSpots uses, and fills the unlock-cost text on the city tabs.
    /// </summary>
    public void PostInitialize() {
        List<CCity> cities = this.game.CareerManager.Cities;

        for (int cityIndex = 0; cityIndex < this.game.CareerManager.NumCities; cityIndex++) {
            CCity city = cities[cityIndex];

            CitySpotButtons citySpotButton = new CitySpotButtons();

            // create object instances for each button prefab
            int numSpots = city.Spots.Count;
            for (int spotIndex = 0; spotIndex < numSpots; spotIndex++) {
                CSpot spot = city.Spots[spotIndex];

                if (spotIndex == 0) {
                    // the first spot is always the check requirement to unlock a city so it's the UnlockCost for all other cities, Tijuana is special though and has static locked text
                    this.CityButtonChecksTexts[cityIndex].text = spot.UnlockCost.ToString();
                }

                GameObject spotItemButton = this.game.MenuManager.CreateMenu(this.ItemButtonPrefab, this.CityContentPanels[cityIndex]);

                CMenuEntrySpotItemButton menuEntrySpotItemButton = spotItemButton.GetComponent<CMenuEntrySpotItemButton>();

                menuEntrySpotItemButton.Initialize(this.game, this, spot);

                citySpotButton.Buttons.Add(menuEntrySpotItemButton);
            }

            this.citySpotButtons.Add(citySpotButton);
        }

        // the second city always has the tabbed locked text too
        this.CityButtonChecksTexts[1].text = cities[0].Spots[1].UnlockCost.ToString();
    }

    /// <summary>
    /// Refreshes only the current city's buttons, then redraws every tab. A tab counts as selected
    /// only if its city is both current and unlocked, and only then is its menu shown.
    /// </summary>
    void updateSpots() {
        int activeCityIndex = (int)this.game.CareerManager.CurrentCityIndex;

        List<CMenuEntrySpotItemButton> activeCitySpotButtons = citySpotButtons[activeCityIndex].Buttons;
        for (int buttonIndex = 0; buttonIndex < activeCitySpotButtons.Count; buttonIndex++) {
            activeCitySpotButtons[buttonIndex].UpdateSpotItem();
        }

        // update city tabs
        for (int cityIndex = 0; cityIndex < this.game.CareerManager.NumCities; cityIndex++) {
            if (cityIndex == activeCityIndex && this.game.CareerManager.Cities[cityIndex].Unlocked) {
                CityButtonImages[cityIndex].sprite = SelectedCitySprite;

                CityButtonLocks[cityIndex].SetActive(false);

                CityMenus[cityIndex].SetActive(true);
            } else {
                CityButtonImages[cityIndex].sprite = UnselectedCitySprite;

                CityButtonLocks[cityIndex].SetActive(!this.game.CareerManager.Cities[cityIndex].Unlocked);
                // Tabs past index 1 show checks still missing: an UnlockCost of 30 with 12 career
                // checks gives 18. Tabs 0 and 1 keep the text set in PostInitialize.
                if (cityIndex > 1 && !this.game.CareerManager.Cities[cityIndex].Unlocked) {
                    CityButtonChecksTexts[cityIndex].text = (this.game.CareerManager.Cities[cityIndex].Spots[0].UnlockCost - this.game.SaveManager.Save.CareerChecks).ToString();
                }

                CityMenus[cityIndex].SetActive(false);
            }
        }
    }

    /// <summary>
    /// A panel shows only on the tab of the city holding the next spot, and only while that city is
    /// locked and the next spot is its first, so at most one panel is visible.
    /// </summary>
    public void UpdateCityTabChecks() {
        for (int cityIndex = 0; cityIndex < CityButtonChecksPanels.Length; cityIndex++) {
            this.CityButtonChecksPanels[cityIndex].SetActive(cityIndex == (int)this.game.CareerManager.NextSpotCityIndex
                && !this.game.CareerManager.Cities[(int)this.game.CareerManager.NextSpotCityIndex].Unlocked
                && (int)this.game.CareerManager.NextSpotIndex == 0);
        }
    }

    /// <summary>
    /// Opening resets the save flag, sets up the header and refreshes spots before showing the
    /// screen. Closing goes straight to SPOT_CLOSED, which saves if flagged and then passes control
    /// to the next entry or menu state; that step does not hide this object itself.
    /// </summary>
    public void SetState(eSpotState state) {
        this.spotStatePrevious = this.spotState;
        this.spotState = state;

        switch (this.spotState) {
            case eSpotState.SPOT_OPENING:
                this.saveOnExit = false;
                this.backdrop.SetActive(this.IncludeBackdrop);
                this.menuHeader.Setup(this.menuTitle, false, true);
                this.menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);
                updateSpots();
                SetState(eSpotState.SPOT_OPEN);
                break;
            case eSpotState.SPOT_OPEN:
                this.gameObject.SetActive(true);
                this.menuEntry.CanvasSpot.SetActive(true);
                break;
            case eSpotState.SPOT_CLOSING:
                this.menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
                SetState(eSpotState.SPOT_CLOSED);
                break;
            case eSpotState.SPOT_CLOSED:
                if(this.saveOnExit) {
                    this.game.SaveManager.SaveGame();
                }
                if (this.nextEntryState == CMenuEntry.eEntryState.ENTRY_OFF) {
                    this.game.MenuManager.SetState(this.nextMenuState);
                } else {
                    this.menuEntry.SetState(this.nextEntryState);
                }
                break;
            case eSpotState.SPOT_OFF:
                this.backdrop.SetActive(false);
                this.gameObject.SetActive(false);
                this.menuEntry.CanvasSpot.SetActive(false);
                break;
        }
    }

    #endregion

    #region button delegates

    /// <summary>
    /// A locked city only plays the deny sound and leaves the current city unchanged.
    /// </summary>
    public void btnSelectCity(int cityIndex) {
        if (this.game.CareerManager.Cities[cityIndex].Unlocked) {
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);

            this.game.CareerManager.CurrentCityIndex = cityIndex;
            updateSpots();
        } else {
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_DENY);
        }
    }

    /// <summary>
    /// ENTRY_OFF as the next entry routes the closed step to the menu manager, which returns to the
    /// front end.
    /// </summary>
    public void Back() {
        this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);

        this.nextMenuState = CMenuManager.eMenuState.MENU_FRONTEND;
        this.nextEntryState = CMenuEntry.eEntryState.ENTRY_OFF;
        SetState(eSpotState.SPOT_CLOSING);
    }

    /// <summary>
    /// Leaves nextMenuState untouched; since the entry state is not ENTRY_OFF, the closed step
    /// switches the entry menu to run stats.
    /// </summary>
    public void Next() {
        this.nextEntryState = CMenuEntry.eEntryState.ENTRY_RUNSTATS;
        SetState(eSpotState.SPOT_CLOSING);
    }

    #endregion

    /// <summary>
    /// Holds one city's item buttons in spot order.
    /// </summary>
    class CitySpotButtons {
        public List<CMenuEntrySpotItemButton> Buttons;

        public CitySpotButtons() {
            this.Buttons = new List<CMenuEntrySpotItemButton>();
        }
    }
}
