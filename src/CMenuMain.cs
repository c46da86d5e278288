/*
 * Runs the main menu screen as a small state machine. Opening it refreshes the shop scene, the
 * daily challenge countdown, the returned-reward popup, the notification badges and the career and
 * endless buttons. Closing it hands control to the front-end submenu or menu manager state chosen
 * by the last button pressed. Initialize must run first: it stores the shared references, builds
 * the daily challenge letter display, subscribes to the IronSource offerwall events and switches
 * to MAINMENU_OFF. Each button handler stores its destination in nextFrontEndState or
 * nextMenuState and then enters MAINMENU_CLOSING, which falls straight through to MAINMENU_CLOSED,
 * where those stored values are read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Rewired;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using Prime31;
using UnityEngine.UI;

public class CMenuMain : MonoBehaviour
{
	/// <summary>
	/// OPENING and CLOSING are transient: SetState moves on to OPEN or CLOSED inside the same call,
	/// so outside code only sees them through MainMenuStatePrevious.
	/// </summary>
	public enum eMainMenuState
	{
		MAINMENU_OPENING,
		MAINMENU_OPEN,
		MAINMENU_CLOSING,
		MAINMENU_CLOSED,
		MAINMENU_OFF,
	}
	private eMainMenuState mainMenuState = eMainMenuState.MAINMENU_OFF;
    public eMainMenuState MainMenuState
    {
        get { return mainMenuState; }
    }
    /// <summary>
    /// Written at the start of every SetState, so after an opening, whose chained call goes to
    /// OPEN, this reads MAINMENU_OPENING.
    /// </summary>
    private eMainMenuState mainMenuStatePrevious;
    public eMainMenuState MainMenuStatePrevious
    {
        get { return mainMenuStatePrevious; }
    }

    public GameObject RewardPanel;
    public TextMeshProUGUI RewardItemText;
    public GameObject RewardCratesCommon;
    public GameObject RewardCratesRare;
    public GameObject RewardCratesEpic;

    public string menuTitle;
    public GameObject CareerButtonTrainingPanel;
    public TextMeshProUGUI CareerButtonProgressText;
    public TextMeshProUGUI CareerButtonProgressionText;
    public GameObject CareerButtonRewardImage;
    public GameObject EndlessButtonLockedPanel;
    public TextMeshProUGUI EndlessButtonUnlockRequirmentText;
    public GameObject EndlessButtonUnlockedPanel;
    public TextMeshProUGUI EndlessButtonProgressText;
    public TextMeshProUGUI EndlessButtonProgressionText;
    public Button EndlessButton;
    public TextMeshProUGUI messageOfTheDay;
    public RectTransform DailyChallengeNode;
    public GameObject DailyChallengeProgressPrefab;
    public TextMeshProUGUI DailyChallengeTimerAmount;
    public GameObject ShopNotification;
    public TextMeshProUGUI ShopNotificationText;
    public GameObject CrateNotification;
    public GameObject CrateNotificationPackEpic;
    public GameObject CrateNotificationPackRare;
    public GameObject CrateNotificationPackCommon;
    public GameObject CrateNotificationEpic;
    public GameObject CrateNotificationRare;
    public GameObject CrateNotificationCommon;
    public TextMeshProUGUI CrateNotificationText;
    public GameObject MotdPanel;
    public TextMeshProUGUI BuildVersion;
    public TextMeshProUGUI OverallHighComboText;
    public TextMeshProUGUI[] LocalizedTexts;

    /// <summary>
    /// Routing targets set by the button handlers before closing. FRONTEND_OFF here means leave the
    /// front end and go to nextMenuState instead. Both values keep whatever an earlier press
    /// stored, and only the handlers that set FRONTEND_OFF also set nextMenuState.
    /// </summary>
    private CMenuFrontEnd.eFrontEndState nextFrontEndState;
    private CMenuManager.eMenuState nextMenuState;
    private CGame game;
    private CMenuFrontEnd menuFrontEnd;
    private CMenuHeader menuHeader;
    private GameObject backdrop;
    /// <summary>
    /// Every TextMeshProUGUI under the instantiated daily challenge prefab, in
    /// GetComponentsInChildren order; RewardManager draws the letter progress into them.
    /// </summary>
    private List<TextMeshProUGUI> dailyChallengeLetters;
    /// <summary>
    /// Time.time at the last countdown reset; Update adds the seconds elapsed since then to the
    /// news manager's date to get the simulated current time.
    /// </summary>
    private float openTime;
    /// <summary>
    /// Deadline the countdown runs toward, taken from the save as either DailyUnlock or
    /// DailyExpire.
    /// </summary>
    private DateTime waitingDate;
    /// <summary>
    /// Last displayed countdown parts; they start at -1 so the first open frame always writes the
    /// timer text.
    /// </summary>
    private int tHours = -1;
    private int tMinutes = -1;
    private int tSeconds = -1;
    /// <summary>
    /// Crate type to announce on the next opening. TOTAL means nothing to announce, and the opening
    /// resets it to TOTAL after handling it.
    /// </summary>
    private CRewardManager.eCrateType returnRewardCrateType;
    
    public void Initialize(CGame _game, CMenuFrontEnd _menuFrontEnd, CMenuHeader _menuHeader, GameObject _backdrop)
	{
        game = _game;
        menuFrontEnd = _menuFrontEnd;
        menuHeader = _menuHeader;
        backdrop = _backdrop;

        // The prefab is parented with worldPositionStays false and then given a zero anchored
        // position, so it sits exactly on DailyChallengeNode.
        GameObject temp = (GameObject)Instantiate(DailyChallengeProgressPrefab, DailyChallengeNode.position, DailyChallengeNode.rotation);
        temp.transform.SetParent(DailyChallengeNode, false);
        temp.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        TextMeshProUGUI[] array = temp.transform.GetComponentsInChildren<TextMeshProUGUI>();
        dailyChallengeLetters = new List<TextMeshProUGUI>();
        for (int i = 0; i < array.Length; i++)
			dailyChallengeLetters.Add(array[i]);

        UpdateOverallHighCombo((int)game.SaveManager.Save.RecordOverallCombo);

        UpdateCrateNotification();

        BuildVersion.text = game.BuildVersion;

		// Offerwall Methods
		IronSourceEvents.onOfferwallAdCreditedEvent += OfferwallAdCreditedEvent;
		IronSourceEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
		IronSourceEvents.onOfferwallShowFailedEvent += OfferwallShowFailedEvent;

        // Registers this screen's texts with the language manager so they receive translated
        // strings.
        game.LanguageManager.AddLocTexts(LocalizedTexts);

        // Entering OFF clears the skateshop skater and hides both the backdrop and this object
        // until the menu is opened.
        SetState(eMainMenuState.MAINMENU_OFF);
    }

    /// <summary>
    /// Values below 10 skip the "0,0" pattern because it pads to two digits (5 would show "05").
    /// From 10 up it inserts group separators, e.g. 12345 shows "12,345" in a culture that uses
    /// commas.
    /// </summary>
    public void UpdateOverallHighCombo(int highCombo)
    {
        if (highCombo < 10)
            OverallHighComboText.text = highCombo.ToString();
        else
            OverallHighComboText.text = string.Format("{0:0,0}", highCombo);
    }

    public void SetReturnRewardCrateType(CRewardManager.eCrateType crateType)
    {
        returnRewardCrateType = crateType;
    }

    /// <summary>
    /// Refreshes the per-type counts and icons on the crate screens, then sets the main menu crate
    /// badge.
    /// </summary>
    public void UpdateCrateNotification()
    {
        CMenuCrate menuCrate = game.MenuManager.menuCrate;

        // Six crate and pack types, indexed by their int value; the icon and amount arrays on both
        // crate screens need at least six entries.
        int numCrates = 6;
        int[] notifyCounts = new int[numCrates];
        // Set once the first type with a nonzero count has been tinted white; every later nonzero
        // type is tinted black on both the main and reveal crate screens.
        bool offWhite = false;
        for (int i = 0; i < numCrates; i++)
        {
            int numCratesOrPacks = game.InventoryManager.GetNumCratesOrPacks(i);
            notifyCounts[i] = numCratesOrPacks;
            if (numCratesOrPacks > 0)
            {
                if (!offWhite)
                {
                    menuCrate.menuCrateMain.CrateTypeIcons[i].GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    menuCrate.menuCrateReveal.CrateTypeIcons[i].GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    offWhite = true;
                }
                else
                {
                    menuCrate.menuCrateMain.CrateTypeIcons[i].GetComponent<Image>().color = new Color(0, 0, 0, 1);
                    menuCrate.menuCrateReveal.CrateTypeIcons[i].GetComponent<Image>().color = new Color(0, 0, 0, 1);
                }
                menuCrate.menuCrateMain.CrateTypeAmountTexts[i].text = numCratesOrPacks.ToString();
                menuCrate.menuCrateMain.CrateTypeIcons[i].SetActive(true);
                menuCrate.menuCrateReveal.CrateTypeAmountTexts[i].text = numCratesOrPacks.ToString();
                menuCrate.menuCrateReveal.CrateTypeIcons[i].SetActive(true);
            }
            else
            {
                menuCrate.menuCrateMain.CrateTypeIcons[i].SetActive(false);
                menuCrate.menuCrateReveal.CrateTypeIcons[i].SetActive(false);
            }
        }

        // Badge icons are all hidden first. A type's icon is switched on only if every type before
        // it in this chain (pack epic, pack rare, pack common, crate epic, crate rare, crate
        // common) is still off at that loop step. The loop runs by numeric index, so which icons
        // end up on depends on the numeric order of the eCrateType values.
        int totalNotifyCount = 0;
        CrateNotificationPackEpic.SetActive(false);
        CrateNotificationPackRare.SetActive(false);
        CrateNotificationPackCommon.SetActive(false);
        CrateNotificationEpic.SetActive(false);
        CrateNotificationRare.SetActive(false);
        CrateNotificationCommon.SetActive(false);
        for (int i = 0; i < numCrates; i++)
        {
            totalNotifyCount += notifyCounts[i];
            if (!CrateNotificationPackEpic.activeSelf && i == (int)CRewardManager.eCrateType.PACK_EPIC && notifyCounts[i] > 0)
            {
                CrateNotificationPackEpic.SetActive(true);
            }
            else if (!CrateNotificationPackEpic.activeSelf && !CrateNotificationPackRare.activeSelf && i == (int)CRewardManager.eCrateType.PACK_RARE && notifyCounts[i] > 0)
            {
                CrateNotificationPackRare.SetActive(true);
            }
            else if (!CrateNotificationPackEpic.activeSelf && !CrateNotificationPackRare.activeSelf &&
                     !CrateNotificationPackCommon.activeSelf && i == (int)CRewardManager.eCrateType.PACK_COMMON && notifyCounts[i] > 0)
            {
                CrateNotificationPackCommon.SetActive(true);
            }
            else if (!CrateNotificationPackEpic.activeSelf && !CrateNotificationPackRare.activeSelf &&
                     !CrateNotificationPackCommon.activeSelf && !CrateNotificationEpic.activeSelf && i == (int)CRewardManager.eCrateType.CRATE_EPIC && notifyCounts[i] > 0)
            {
                CrateNotificationEpic.SetActive(true);
            }
            else if (!CrateNotificationPackEpic.activeSelf && !CrateNotificationPackRare.activeSelf &&
                     !CrateNotificationPackCommon.activeSelf && !CrateNotificationEpic.activeSelf &&
                     !CrateNotificationRare.activeSelf && i == (int)CRewardManager.eCrateType.CRATE_RARE && notifyCounts[i] > 0)
            {
                CrateNotificationRare.SetActive(true);
            }
            else if (!CrateNotificationPackEpic.activeSelf && !CrateNotificationPackRare.activeSelf &&
                     !CrateNotificationPackCommon.activeSelf && !CrateNotificationEpic.activeSelf &&
                     !CrateNotificationRare.activeSelf && !CrateNotificationCommon.activeSelf && i == (int)CRewardManager.eCrateType.CRATE_COMMON && notifyCounts[i] > 0)
            {
                CrateNotificationCommon.SetActive(true);
            }
        }

        // The badge number sums all six counts, e.g. 2 common crates and 1 epic pack show "3"; the
        // badge is hidden when the total is zero.
        if (totalNotifyCount > 0)
        {
            CrateNotificationText.text = totalNotifyCount.ToString();
            CrateNotification.SetActive(true);
        }
        else
            CrateNotification.SetActive(false);
    }

    /// <summary>
    /// Shows how many unlocked outfits, perk upgrades and tricks have not been bought yet, e.g. 12
    /// unlocked and 9 purchased show "3". The badge is hidden when purchases equal or exceed
    /// unlocks.
    /// </summary>
    private void updateShopNotification()
    {
        CMenuShop shop = game.MenuManager.menuShop;

        int totalUnlocked = shop.totalOutfitsUnlocked + shop.totalPerkUpgradesUnlocked + shop.totalTricksUnlocked;
        int totalPurchased = shop.totalOutfitsPurchased + shop.totalPerkUpgradesPurchased + shop.totalTricksPurchased;

        if (totalUnlocked > totalPurchased)
        {
            ShopNotificationText.text = (totalUnlocked - totalPurchased).ToString();
            ShopNotification.SetActive(true);
        }
        else
            ShopNotification.SetActive(false);
    }

    /// <summary>
    /// Records the previous state before acting. OPENING and CLOSING call SetState again, so a
    /// single call passes through two states.
    /// </summary>
    public void SetState(eMainMenuState state)
    {
        mainMenuStatePrevious = mainMenuState;
        mainMenuState = state;

        switch (mainMenuState)
        {
            case eMainMenuState.MAINMENU_OPENING:
                game.ReturnToSkateshop(false);
                // Requests any pending offerwall credits on every opening; the coins arrive later
                // through OfferwallAdCreditedEvent.
                CheckOfferwallCredits();
                UpdateDailyChallengeTimer();
                RewardPanel.SetActive(false);
                // Only the three crate types have popup text. Any other pending type leaves the
                // panel hidden, but the field is reset to TOTAL either way, so each reward is
                // announced at most once.
                if (returnRewardCrateType != CRewardManager.eCrateType.TOTAL)
                {
                    bool enableRewardPanel = false;
                    RewardCratesCommon.SetActive(false);
                    RewardCratesRare.SetActive(false);
                    RewardCratesEpic.SetActive(false);
                    if (returnRewardCrateType == CRewardManager.eCrateType.CRATE_EPIC)
                    {
                        RewardItemText.text = "Epic Crates";
                        RewardCratesEpic.SetActive(true);
                        enableRewardPanel = true;
                    }
                    else if (returnRewardCrateType == CRewardManager.eCrateType.CRATE_RARE)
                    {
                        RewardItemText.text = "Rare Crates";
                        RewardCratesRare.SetActive(true);
                        enableRewardPanel = true;
                    }
                    else if (returnRewardCrateType == CRewardManager.eCrateType.CRATE_COMMON)
                    {
                        RewardItemText.text = "Common Crates";
                        RewardCratesCommon.SetActive(true);
                        enableRewardPanel = true;
                    }
                    if (enableRewardPanel)
                        RewardPanel.SetActive(true);
                    returnRewardCrateType = CRewardManager.eCrateType.TOTAL;
                }

                // fromShop is 1 when the previous front-end state was the shop, and is passed on
                // to SetSkateshopState.
                int fromShop = 0;
                if (menuFrontEnd.FrontEndStatePrevious == CMenuFrontEnd.eFrontEndState.FRONTEND_SHOP)
                    fromShop = 1;
                game.SetSkateshopState(game.SkateshopMainNode, CSkaterActionManager.eSkaterAction.ACTION_SHOPLOOP01, CCameraManager.eCameraState.CAM_MAINMENU, fromShop, true);

                backdrop.SetActive(false);

                messageOfTheDay.text = game.NewsManager.GetNewsText();

                game.RewardManager.UpdateDailyChallengeProgressUI(dailyChallengeLetters);
                game.RewardManager.UpdateGlobalProgression();
                updateShopNotification();
                menuHeader.Setup(menuTitle, false, false);
                menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);
                UpdateButtonStates();
                // OPEN is entered only after everything above has been refreshed; OPEN is what
                // activates the menu object.
                SetState(eMainMenuState.MAINMENU_OPEN);
                break;

            case eMainMenuState.MAINMENU_OPEN:
                gameObject.SetActive(true);
                break;

            case eMainMenuState.MAINMENU_CLOSING:
                menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
                SetState(eMainMenuState.MAINMENU_CLOSED);
                break;

            // Routes using the values the pressed button stored: FRONTEND_OFF hands control to the
            // menu manager, and any other value opens that front-end submenu.
            case eMainMenuState.MAINMENU_CLOSED:
                game.CasManager.ClearSkateshopSkater();
                if (nextFrontEndState == CMenuFrontEnd.eFrontEndState.FRONTEND_OFF)
                    game.MenuManager.SetState(nextMenuState);
                else
                    menuFrontEnd.SetState(nextFrontEndState);
                break;

            case eMainMenuState.MAINMENU_OFF:
                game.CasManager.ClearSkateshopSkater();
                backdrop.SetActive(false);
                gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Does work only while the menu is OPEN.
    /// </summary>
    void Update()
    {
        if (mainMenuState == eMainMenuState.MAINMENU_OPEN)
        {
            // Simulated current time is the news manager's date plus the seconds since openTime,
            // e.g. TodaysDate 10:00:00 with 90 s elapsed gives 10:01:30.
            TimeSpan passedTime = TimeSpan.FromSeconds(Time.time - openTime);
            DateTime currentFakeDateTime = game.NewsManager.TodaysDate.Add(passedTime);

            // After the deadline passes, UpdateDailyChallengeTimer resets openTime and picks a new
            // waitingDate, so the elapsed time restarts from TodaysDate.
            if (currentFakeDateTime > waitingDate)
            {
                UpdateDailyChallengeTimer();
                currentFakeDateTime = game.NewsManager.TodaysDate;
            }

            TimeSpan timeDelta = waitingDate.Subtract(currentFakeDateTime);

            // The text is rebuilt only when the minutes or seconds differ from those last shown; 1
            // h 2 min 5 s remaining shows "01:02:05". TimeSpan.Hours excludes whole days, so a gap
            // over 24 h shows only the remaining hours.
            if (timeDelta.Minutes != tMinutes || timeDelta.Seconds != tSeconds)
            {
                tHours = timeDelta.Hours;
                tMinutes = timeDelta.Minutes;
                tSeconds = timeDelta.Seconds;
                StringBuilder sb = new StringBuilder(tHours.ToString("00"));
                sb.Append(":");
                sb.Append(tMinutes.ToString("00"));
                sb.Append(":");
                sb.Append(tSeconds.ToString("00"));
                DailyChallengeTimerAmount.text = sb.ToString();
            }

            game.DoGarbageCollect(false);
        }
    }

    /// <summary>
    /// Resets the countdown base to now and chooses the deadline: DailyUnlock once every letter
    /// pickup has been collected, otherwise DailyExpire. Runs on opening and from Update when the
    /// deadline passes, and also redraws the letter progress.
    /// </summary>
    public void UpdateDailyChallengeTimer()
    {
        openTime = Time.time;
        game.RewardManager.UpdateDailyChallenge();
        if (game.RewardManager.GotAllLetterPickups())
        {
            waitingDate = game.SaveManager.Save.DailyUnlock;
        }
        else
        {
            waitingDate = game.SaveManager.Save.DailyExpire;
        }

        game.RewardManager.UpdateDailyChallengeProgressUI(dailyChallengeLetters);
    }

    /// <summary>
    /// The career button shows CareerChecks over the next spot's UnlockCost, e.g. "4/10".
    /// Cities[1].Unlocked decides the rest: when set, career and endless percentages are shown and
    /// Endless is enabled; otherwise the training panel and the locked Endless panel appear, with
    /// that same unlock cost. The next spot indices must be valid and at least two cities must
    /// exist.
    /// </summary>
    public void UpdateButtonStates()
    {
        StringBuilder temp = new StringBuilder();
        temp.Append((int)game.SaveManager.Save.CareerChecks);
        temp.Append("/");
        temp.Append((int)game.CareerManager.Cities[(int)game.CareerManager.NextSpotCityIndex].Spots[(int)game.CareerManager.NextSpotIndex].UnlockCost);
        CareerButtonProgressText.text = temp.ToString();
        if (game.CareerManager.Cities[1].Unlocked)
        {
            StringBuilder progString = new StringBuilder();
            progString.Append(game.CareerManager.GetCareerProgression());
            progString.Append("%");
            CareerButtonProgressionText.text = progString.ToString();

            StringBuilder endlessProgressString = new StringBuilder();
            endlessProgressString.Append(game.EndlessManager.GetEndlessProgression());
            endlessProgressString.Append("%");
            EndlessButtonProgressionText.text = endlessProgressString.ToString();

            CareerButtonTrainingPanel.SetActive(false);
            EndlessButtonLockedPanel.SetActive(false);
            EndlessButtonUnlockedPanel.SetActive(true);
            EndlessButton.interactable = true;
            CareerButtonRewardImage.SetActive(true);
        }
        else
        {
            CareerButtonTrainingPanel.SetActive(true);
            EndlessButtonLockedPanel.SetActive(true);
            EndlessButtonUnlockedPanel.SetActive(false);
            EndlessButtonUnlockRequirmentText.text = game.CareerManager.Cities[(int)game.CareerManager.NextSpotCityIndex].Spots[(int)game.CareerManager.NextSpotIndex].UnlockCost.ToString();
            EndlessButton.interactable = false;
            CareerButtonRewardImage.SetActive(false);
        }
    }

    /// <summary>
    /// Each navigation button stores its destination and then closes; routing happens at once in
    /// MAINMENU_CLOSED.
    /// </summary>
    public void btnCrates()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_CRATES;
        SetState(eMainMenuState.MAINMENU_CLOSING);
    }

    public void btnShop()
    {
        nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_SHOP;
        SetState(eMainMenuState.MAINMENU_CLOSING);
    }

    public void btnRecords()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_RECORDS;
        SetState(eMainMenuState.MAINMENU_CLOSING);
    }

    /// <summary>
    /// Presets the shop to the outfits category so the shop opens on that tab.
    /// </summary>
    public void btnSkater()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        menuFrontEnd.menuShop.ShopCategory = CMenuShop.eShopCategory.CAT_OUTFITS;
        nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_SHOP;
        SetState(eMainMenuState.MAINMENU_CLOSING);
    }

    /// <summary>
    /// Career and Endless differ only in sound and GameMode; both clear BypassEntryMenus and leave
    /// the front end for MENU_ENTRY.
    /// </summary>
    public void btnCareer()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_STARTCAREER);
        game.BypassEntryMenus = (ObscuredBool)false;
        game.GameMode = CGame.eGameMode.MODE_CAREER;
        nextMenuState = CMenuManager.eMenuState.MENU_ENTRY;
        nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_OFF;
        SetState(eMainMenuState.MAINMENU_CLOSING);
    }

    public void btnEndless()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_STARTENDLESS);
        game.BypassEntryMenus = (ObscuredBool)false;
        game.GameMode = CGame.eGameMode.MODE_ENDLESS;
        nextMenuState = CMenuManager.eMenuState.MENU_ENTRY;
        nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_OFF;
        SetState(eMainMenuState.MAINMENU_CLOSING);
    }

    /// <summary>
    /// Goes to the multiplayer menu and leaves BypassEntryMenus as it is.
    /// </summary>
    public void btnMultiplayer()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        game.GameMode = CGame.eGameMode.MODE_MULTIPLAYER;
        nextMenuState = CMenuManager.eMenuState.MENU_MULTIPLAYER;
        nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_OFF;
        SetState(eMainMenuState.MAINMENU_CLOSING);
    }

    public void btnDaily()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_DAILY;
        SetState(eMainMenuState.MAINMENU_CLOSING);
    }

    public void Settings()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_SETTINGS;
        SetState(eMainMenuState.MAINMENU_CLOSING);
    }

    /// <summary>
    /// Opens the controls screen on top; the main menu state does not change.
    /// </summary>
    public void btnControls()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        game.MenuManager.menuControls.SetState(CMenuControls.eControlsState.CONTROLS_OPENING);
    }

    /// <summary>
    /// Opens a fixed external feedback page through Application.OpenURL; the menu stays open.
    /// </summary>
    public void btnFeedback()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        Application.OpenURL("https://www.surveymonkey.com/r/XRNTL9M");
    }

    /// <summary>
    /// While the message-of-the-day panel is shown the header is hidden, and btnCloseMotd restores
    /// both.
    /// </summary>
    public void btnOpenMotd()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        MotdPanel.gameObject.SetActive(true);
        menuHeader.gameObject.SetActive(false);
    }
    public void btnCloseMotd()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
        MotdPanel.gameObject.SetActive(false);
        menuHeader.gameObject.SetActive(true);
    }

    /// <summary>
    /// Requests a credit refresh first, then shows the offerwall only if IronSource reports it
    /// available; otherwise the press does nothing.
    /// </summary>
    public void btnShowOfferWall()
    {
        CheckOfferwallCredits();
        if (IronSource.Agent.isOfferwallAvailable())
        {
            IronSource.Agent.showOfferwall();
        }
    }

    #region OFFERWALL
    void CheckOfferwallCredits()
    {
        IronSource.Agent.getOfferwallCredits();
    }

    /// <summary>
    /// Converts the "credits" entry to int and adds that many coins; a missing key makes the
    /// dictionary indexer throw KeyNotFoundException.
    /// </summary>
    void OfferwallAdCreditedEvent(Dictionary<string, object> dict)
    {
        game.InventoryManager.AddCoins(Convert.ToInt32(dict["credits"]));
    }

    /// <summary>
    /// Queries credits again after the offerwall closes so anything earned there is delivered.
    /// </summary>
    void OfferwallClosedEvent()
    {
        Debug.Log("OfferwallClosedEvent");
        CheckOfferwallCredits();
    }

    void OfferwallShowFailedEvent(IronSourceError error)
    {
        Debug.LogError("OfferwallShowFailedEvent - " + error.ToString());
    }
    #endregion

}
