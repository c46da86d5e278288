/*
 * Runs the in-run heads-up display. SetState is a state machine that switches panels between
 * opening, open, bail, tier-loading, closing and off. Update does per-frame work for the current
 * state: the career countdown, timed message hiding, the swipe-arrow fade, and the bail countdown
 * with its cycling ad-reward icon. Gameplay code calls the public notification methods (GotGoal,
 * GotLetter, GotCrate, GotStoken, TimeAdded, UpdateSpin and others) to refresh widgets and fire
 * UIPopScale pops. Initialize must run first, because it caches the game, header, backdrop and pop
 * components that the other methods use. Leaving the HUD goes through HUD_CLOSING, which passes
 * nextMenuState to the menu manager, so callers set nextMenuState before closing.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CMenuHud : MonoBehaviour {

    public ObscuredFloat HudActionMoveTime = 1.0f;
    public ObscuredFloat HudActionMoveHeight = 150.0f;

    [Header("Training")]
    public GameObject TrainingPanel;

    [Header("Gameplay")]
    public GameObject GameplayPanel;

    [Header("Bail")]
    public GameObject BailPanel;
    public TextMeshProUGUI BailText;
    public GameObject BailComboPanel;
    public TextMeshProUGUI BailComboText;
    public GameObject BailContinueTrainingButton;
    public GameObject BailContinuePanel;
    public GameObject BailContinueCareerPlusTimePanel;
    public GameObject BailContinueDrinkButton;
    public TextMeshProUGUI BailContinueCostText;
    public GameObject BailContinueSprinkles;
    public TextMeshProUGUI BailCountdownText;
    public Button BailContinueAdButton;
    public GameObject BailContinueNoInternetPanel;
    public GameObject BailcontinueAdImage;
    public GameObject BailContinueAdRewardPanel;
    public GameObject[] BailContinuAdRewardIcons;
    /// <summary>
    /// The step sequence for the bail ad-reward cycle. Each entry is used as an index into
    /// BailContinuAdRewardIcons, so every value must be below that array's length. Update advances
    /// through it every bailContinueAdRewardDelay seconds and wraps to the start. btnBailContinueAd
    /// reports the entry shown at the moment of the press.
    /// </summary>
    private ObscuredInt[] bailContinueAdRewardIndexes = new ObscuredInt[] { 0, 1, 11, 1, 0, 9, 0, 3, 1, 0, 6, 0, 10, 0, 9, 1, 8, 0, 2, 0, 9, 1, 0, 4, 0, 6, 1, 0, 3, 1, 9, 0, 7, 1, 6, 0, 9, 0, 10, 0, 2, 1, 9, 0, 6, 1, 3, 0, 6, 1, 9, 0, 6, 0, 10, 1, 9, 0, 5, 1, 0, 6, 1, 11, 0, 8, 0, 9, 1, 7, 0, 1, 2, 0, 9, 0, 1, 0, 8, 0, 10, 1, 2, 0, 9, 0, 6, 0, 1, 9, 0, 1, 4, 0, 10, 0, 1, 6 };
    /// <summary>
    /// Seconds between steps of the reward cycle, so 0.1 gives about ten icon changes per second.
    /// </summary>
    private ObscuredFloat bailContinueAdRewardDelay = 0.1f;
    /// <summary>
    /// The current position in bailContinueAdRewardIndexes. Entering HUD_BAIL does not reset it, so
    /// each bail resumes the cycle where the previous one stopped.
    /// </summary>
    private ObscuredInt bailContinueAdRewardIndex = 0;

    public GameObject FinishPanel;
    public GameObject FinishLinePanel;
    public GameObject FinishTimePanel;

    [Header("Dev")]
    public GameObject DevPanel;
    public TextMeshProUGUI DevPiece;
    public TextMeshProUGUI DevFps;
    public TextMeshProUGUI DevActiveCamera;
    public TextMeshProUGUI DevBuildVersion;

    [Header("Hud")]
    public GameObject TimeRemainingPanel;
    public TextMeshProUGUI TimeRemaining;
    public TextMeshProUGUI PlusTimeRemaining;
    public ParticleSystem PlusTimeRemainingFx;

    public Image[] UsedPerks;
    public TextMeshProUGUI[] UsedPerkLevels;

    public Image LevelType;
    public Sprite LevelTypeFinishLine;
    public Sprite LevelTypeSession;

    public TextMeshProUGUI Multiplier;
    public GameObject MultiplierX;
    public TextMeshProUGUI BaseScore;
    public TextMeshProUGUI ActiveTrick;
    public TextMeshProUGUI TrickLog;
    /// <summary>
    /// A pool of reusable action popups that GetHudAction hands out in rotation. hudActionIndex is
    /// the slot it returns next.
    /// </summary>
    public CMenuHudAction[] HudActions;
    private int hudActionIndex;

    public GameObject TransferButton;
    public UIPopScale TransferPop;
    public GameObject TransferImage;
    public GameObject TurnaroundImage;
    public GameObject TurnaroundCooldownPanel;
    public TextMeshProUGUI TurnaroundCooldownTimer;
    public GameObject SpinButton;
    public UIPopScale SpinPop;
    public GameObject GrabButton;
    public UIPopScale GrabPop;
    public GameObject BalanceMeterPanel;
    public Image BalanceMeterLeftImage;
    public Image BalanceMeterRightImage;
    public RectTransform BalanceMeterPegRoot;

    public RectTransform BalanceInitialTouch;
    public RectTransform BalanceCurrentTouch;
    public RectTransform OllieBar;
    public ParticleSystem HudOllieBarFx;

    public RectTransform HudSwipeArrowXform;

    [Header("Objectives")]
    public GameObject DailyChallengePanel;
    public GameObject CareerStokensPanel;
    public GameObject[] CareerStokenImagesOff;
    public GameObject[] CareerStokenImagesOn;

    public GameObject DrinkPickupOff;
    public GameObject DrinkPickupOn;
    public TextMeshProUGUI DrinkPickupAmount;

    public GameObject CratePickupOff;
    public GameObject CratePickupCommon;
    public GameObject CratePickupRare;
    public GameObject CratePickupEpic;
    public TextMeshProUGUI CratePickupAmount;

    public GameObject GoalsPanel;
    public CMenuGoalsItem[] GoalItems;

    public GameObject RecordsPanel;
    public TextMeshProUGUI HighScore;
    public TextMeshProUGUI HighCombo;

    public GameObject GetRewardsButton;
    public GameObject GetRewardsCrateCommon;
    public GameObject GetRewardsCrateRare;
    public GameObject GetRewardsCrateEpic;
    public GameObject GetRewardsSparkles;

    [Header("Got Objective")]
    public GameObject GotObjectivePanel;
    public GameObject GotLetterPanel;
    public ParticleSystem[] GotLetterFx;
    public List<TextMeshProUGUI>GotLetterLetters;
    public GameObject GotGoalPanel;
    public TextMeshProUGUI GotGoalText;
    public ParticleSystem GotGoalFx;

    [Header("Locs")]
    public TextMeshProUGUI[] LocalizedTexts;

    /// <summary>
    /// Only SetState writes hudStatePrevious. When the tier load completes, Update assigns hudState
    /// directly, and that change does not update the previous state.
    /// </summary>
    private eHudState hudState = eHudState.HUD_OFF;
    private eHudState hudStatePrevious;
    /// <summary>
    /// The menu state passed to MenuManager.SetState once the HUD reaches HUD_CLOSED. Bail, Finish,
    /// Pause and btnGetRewards set it before requesting HUD_CLOSING.
    /// </summary>
    private CMenuManager.eMenuState nextMenuState;

    [HideInInspector]
    public ObscuredBool DevDisplay;

    private CGame game;
    private CMenuManager menuManager;
    private CMenuHeader menuHeader;
    private GameObject backdrop;
    [HideInInspector]
    public CMenuHudTraining menuHudTraining;
    private CScoreManager scoreManager;

    private List<TextMeshProUGUI> dailyChallengeLetters;
    private UIPopScale[] goalItemPops;
    private UIPopScale[] skateLetterPops;
    private UIPopScale[] stokenPops;
    [HideInInspector]
    public UIPopScale DrinkPop;
    private UIPopScale crateCommonPop;
    private UIPopScale crateRarePop;
    private UIPopScale crateEpicPop;
    private UIPopScale gotObjectivePop;
    [HideInInspector]
    public UIPopScale PlusTimeRemainingPop;

    /// <summary>
    /// Below this many seconds left, updateTimeRemaining tints the timer and beeps. The beep gap is
    /// scaled between timerBeepDelay01 (1 s) at the threshold and timerBeepDelay02 (0.1 s) at zero.
    /// </summary>
    private float timerBeepThreshold = 10.0f;
    private float timerBeepTime;
    private float timerBeepDelay01 = 1.0f;
    private float timerBeepDelay02 = 0.1f;
    /// <summary>
    /// Makes sure the time-ended alarm plays once per run. It is cleared only when a run starts
    /// from MENU_ENTRY.
    /// </summary>
    private bool timerPlayedAlarm;

    /// <summary>
    /// These point at either the gameplay HUD's or the training HUD's ollie effect and swipe arrow.
    /// setHudOrTrainingElements chooses which, so both are null until the HUD has opened once.
    /// </summary>
    private ParticleSystem OllieBarFx;
    private RectTransform SwipeArrowXform;

    [HideInInspector]
    public bool TierLoadComplete;

    /// <summary>
    /// The Time.time after which the next reward icon step may happen. It is reset to 0 on each
    /// bail so the first step happens on the next frame.
    /// </summary>
    private ObscuredFloat bailContinueAdRewardTime;

    private InternetReachabilityVerifier netVerification;
    /// <summary>
    /// The single transient message Update hides once Time.time passes hideMsgObjectTime. Showing a
    /// new message first hides the old one and replaces it.
    /// </summary>
    private GameObject hideMsgObject;
    private float hideMsgObjectTime;
    /// <summary>
    /// Starting at -1 makes sure the first updateTimeRemaining call writes the text, since no real
    /// minute or second equals -1.
    /// </summary>
    private int tMinutes = -1;
    private int tSeconds = -1;
    /// <summary>
    /// The whole-second value last written to the turnaround timer, so the text is rebuilt only
    /// when it changes. 0 means the panel is cleared.
    /// </summary>
    private int displayCooldownTime;

    private Image SwipeArrow;
    private bool fadeSwipe;

    /// <summary>
    /// Marks that the "+N" time bonus text is showing. Update hides it after timeAddedRemoveTime,
    /// and HUD_OPENING keeps it visible while this flag is still set.
    /// </summary>
    private bool timeAdded;
    private float timeAddedRemoveTime;

    /// <summary>
    /// Set in HUD_OPENING when the run resumes from the end menu after a drink or ad continue.
    /// setHudOrTrainingElements then calls the training HUD's OnBail.
    /// </summary>
    private bool fromBail = false;

    /// <summary>
    /// One running pop coroutine per goal slot, kept so PulseNewGoals can stop the old one before
    /// starting another. Slot indexes 2 and above share popRoutine03.
    /// </summary>
    private IEnumerator popRoutine01;
    private IEnumerator popRoutine02;
    private IEnumerator popRoutine03;

    /// <summary>
    /// Hands out action popups round-robin and clears each one before returning it. With four
    /// HudActions, successive calls return slots 0, 1, 2, 3, 0, so the oldest popup is reused once
    /// more are requested than the pool holds.
    /// </summary>
    public CMenuHudAction GetHudAction() {
        CMenuHudAction hudAction = HudActions[hudActionIndex];
        hudActionIndex++;
        if (hudActionIndex == HudActions.Length) {
            hudActionIndex = 0;
        }
        hudAction.Clear();
        return hudAction;
    }

    /// <summary>
    /// Blanks every popup and restarts the rotation at slot 0.
    /// </summary>
    public void ClearHudActions() {
        for (int i = 0; i < HudActions.Length; i++) {
            HudActions[i].Clear();
        }
        hudActionIndex = 0;
    }

    public eHudState HudState {
        get {
            return hudState;
        }
    }

    public eHudState HudStatePrevious {
        get {
            return hudStatePrevious;
        }
    }

    /// <summary>
    /// Shows the bonus as "+" plus the amount, for example "+5", and sets a 3 second deadline that
    /// Update uses to hide it. The pop and particles play only while the HUD is open. Otherwise
    /// HUD_OPEN replays them when returning from pause, provided the text is still active.
    /// </summary>
    public void TimeAdded(float amount) {
        timeAdded = true;
        timeAddedRemoveTime = Time.time + 3.0f;
        PlusTimeRemaining.text = "+" + amount;
        PlusTimeRemaining.gameObject.SetActive(true);
        if (hudState == eHudState.HUD_OPEN) {
            PlusTimeRemainingPop.Pop();
            PlusTimeRemainingFx.Play();
        }
    }

    public void ToggleDistance(bool on) {
        menuHeader.Distance.gameObject.SetActive(on);
    }

    /// <summary>
    /// Caches references and collects the UIPopScale for each goal item, daily-challenge letter,
    /// stoken-on image, pickup icon, "+time" text and objective panel. StopPops calls Stop on all
    /// of these without null checks, so each of those objects must carry the component. Finishes in
    /// HUD_OFF, which hides the HUD and shows the menu manager.
    /// </summary>
    public void Initialize(CGame _game, CMenuHeader _menuHeader, GameObject _backdrop) {
        game = _game;
        menuManager = game.MenuManager;
        menuHeader = _menuHeader;
        backdrop = _backdrop;
        netVerification = InternetReachabilityVerifier.Instance;

        DevDisplay = false;
        SwipeArrow = HudSwipeArrowXform.gameObject.GetComponent<Image>();
        // GetComponentsInChildren without the includeInactive argument skips inactive children.
        // Letter objects must therefore be active when Initialize runs to be collected, and their
        // order follows the hierarchy.
        TextMeshProUGUI[] DailyChallengeLetters = DailyChallengePanel.transform.GetComponentsInChildren<TextMeshProUGUI>();
        dailyChallengeLetters = new List<TextMeshProUGUI>();
        for(int i = 0; i < DailyChallengeLetters.Length; i++) {
            dailyChallengeLetters.Add(DailyChallengeLetters[i]);
        }
        goalItemPops = new UIPopScale[GoalItems.Length];
        for (int i = 0; i < GoalItems.Length; i++) {
            goalItemPops[i] = GoalItems[i].gameObject.GetComponent<UIPopScale>();
        }
        // skateLetterPops runs parallel to dailyChallengeLetters, so GotLetter can pop a letter by
        // the same index.
        skateLetterPops = new UIPopScale[dailyChallengeLetters.Count];
        for (int i = 0; i < dailyChallengeLetters.Count; i++) {
            skateLetterPops[i] = dailyChallengeLetters[i].gameObject.GetComponent<UIPopScale>();
        }
        stokenPops = new UIPopScale[CareerStokenImagesOn.Length];
        for (int i = 0; i < CareerStokenImagesOn.Length; i++) {
            stokenPops[i] = CareerStokenImagesOn[i].GetComponent<UIPopScale>();
        }
        DrinkPop = DrinkPickupOn.GetComponent<UIPopScale>();
        crateCommonPop = CratePickupCommon.GetComponent<UIPopScale>();
        crateRarePop = CratePickupRare.GetComponent<UIPopScale>();
        crateEpicPop = CratePickupEpic.GetComponent<UIPopScale>();
        PlusTimeRemainingPop = PlusTimeRemaining.gameObject.GetComponent<UIPopScale>();
        gotObjectivePop = GotObjectivePanel.GetComponent<UIPopScale>();
        GotObjectivePanel.SetActive(false);
        DevBuildVersion.text = game.BuildVersion;
        ClearTurnAround();
        menuHudTraining = TrainingPanel.GetComponent<CMenuHudTraining>();
        menuHudTraining.Initialize(game, this);

        game.LanguageManager.AddLocTexts(LocalizedTexts);

        SetState(eHudState.HUD_OFF);
    }

    /// <summary>
    /// A spin of zero does nothing. Any non-zero spin counts toward the spins achievement, but the
    /// popup only appears while the gameplay panel is visible in the hierarchy, so training runs
    /// count spins without showing them.
    /// </summary>
    public void UpdateSpin(int spin) {
        if (spin != 0) {
            game.RewardManager.IncrementAchievement(CAchievement.eType.SPINS);
            if (game.MenuManager.menuHud.GameplayPanel.activeInHierarchy) {
                CMenuHudAction hudAction = GetHudAction();
                hudAction.SpinText.text = spin.ToString();
                hudAction.Spin.SetActive(true);
                hudAction.Play();
            }
        }
    }

    /// <summary>
    /// Records the previous state, then runs the entry actions for the new one. HUD_OPENING and
    /// HUD_CLOSING call SetState again (to HUD_OPEN and HUD_CLOSED). After such a chain,
    /// HudStatePrevious holds the transitional state; for example, after opening it reads
    /// HUD_OPENING.
    /// </summary>
    public void SetState(eHudState state) {
        hudStatePrevious = hudState;
        hudState = state;
        switch (hudState) {
            case eHudState.HUD_OPENING: {
                // Fetched lazily on the first opening and kept afterwards.
                if (scoreManager == null) {
                    scoreManager = game.ScoreManager;
                }
                TrainingPanel.SetActive(false);
                GameplayPanel.SetActive(!game.ScreenShotMode);
                BailPanel.SetActive(false);
                FinishPanel.SetActive(false);
                DevPanel.SetActive(false);
                fromBail = false;

                // Coming from MENU_ENTRY means a new run. The timer alarm, scores, stokens or
                // daily challenge panel, and turnaround display are reset, and an IronSource
                // interstitial is requested ahead of time.
                if (game.MenuManager.MenuStatePrevious == CMenuManager.eMenuState.MENU_ENTRY) {
                    GetRewardsButton.SetActive(false);
                    timerBeepTime = 0.0f;
                    timerPlayedAlarm = false;

                    scoreManager.ClearAll();
                    if (game.GameMode == CGame.eGameMode.MODE_CAREER) {
                        ClearStokens();
                        DailyChallengePanel.SetActive(false);
                        CareerStokensPanel.SetActive(true);
                    }
                    if (game.GameMode == CGame.eGameMode.MODE_ENDLESS) {
                        CareerStokensPanel.SetActive(false);
                        DailyChallengePanel.SetActive(true);
                    }

                    ClearTurnAround();

                    IronSource.Agent.loadInterstitial();
                } else if (game.MenuManager.MenuStatePrevious == CMenuManager.eMenuState.MENU_PAUSE) {
                    game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.UNPAUSE);
                    if (game.ContinueContext == CGame.eContinueContext.GETREWARDS) {
                        game.SetMinimumTimeForAdStart();
                        game.SetContinueContext(CGame.eContinueContext.NONE);
                        GetRewardsButton.SetActive(false);
                        IronSource.Agent.loadInterstitial();
                    }
                } else if (game.MenuManager.MenuStatePrevious == CMenuManager.eMenuState.MENU_END) {
                    game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.UNPAUSE);
                    if (game.ContinueContext == CGame.eContinueContext.DRINK || game.ContinueContext == CGame.eContinueContext.AD) {
                        game.SetContinueContext(CGame.eContinueContext.NONE);
                        GetRewardsButton.SetActive(false);
                        fromBail = true;
                    }
                }

                // With buttonOn false, ToggleTransfer only hides the transfer button and leaves
                // its images as they were.
                ToggleTransfer(false, false, false);
                game.RewardManager.UpdateDailyChallengeProgressUI(dailyChallengeLetters);

                if (hideMsgObject != null) {
                    hideMsgObject.SetActive(false);
                    hideMsgObject = null;
                }

                updateGoalItems();

                string headerText;

                if (game.GameMode == CGame.eGameMode.MODE_CAREER) {
                    // City index 0 is shown with a "Training: " prefix in front of the spot name.
                    if (game.CareerManager.CurrentCityIndex == 0) {
                        StringBuilder career = new StringBuilder();
                        career.Append("Training: ");
                        career.Append(game.CareerManager.CurrentSpot.DisplayName);
                        headerText = career.ToString();
                    } else {
                        headerText = game.CareerManager.CurrentSpot.DisplayName;
                    }
                    // The finish-line icon is the default. The session icon is used only when a
                    // career level is loaded and the spot's type is SESSION.
                    LevelType.sprite = LevelTypeFinishLine;
                    if (game.CareerManager.currentCLevel != null && game.CareerManager.CurrentSpot.LevelType == CCareerManager.eLevelType.SESSION) {
                        LevelType.sprite = LevelTypeSession;
                    }

                    updateTimeRemaining();
                    TimeRemainingPanel.gameObject.SetActive(true);

                    // Leaves the "+time" text up if its 3 second window from TimeAdded has not run
                    // out yet.
                    if (!timeAdded) {
                        PlusTimeRemaining.gameObject.SetActive(false);
                    }

                    // A beaten spot shows its records in place of goals. The record texts are
                    // refreshed only at run start, not when returning from pause or end.
                    if (game.CareerManager.CurrentSpot.Beaten) {
                        GoalsPanel.SetActive(false);
                        if (game.MenuManager.MenuStatePrevious == CMenuManager.eMenuState.MENU_ENTRY) {
                            // Values of 10 or more use the "0,0" format for digit grouping, so
                            // 1234 becomes "1,234" with the culture's separator. Smaller values
                            // use ToString, because "0,0" would pad 5 to "05".
                            if (game.CareerManager.CurrentSpot.HighScore > 9) {
                                HighScore.text = string.Format("{0:0,0}", game.CareerManager.CurrentSpot.HighScore);
                            } else {
                                HighScore.text = game.CareerManager.CurrentSpot.HighScore.ToString();
                            }
                            if (game.CareerManager.CurrentSpot.HighCombo > 9) {
                                HighCombo.text = string.Format("{0:0,0}", game.CareerManager.CurrentSpot.HighCombo);
                            } else {
                                HighCombo.text = game.CareerManager.CurrentSpot.HighCombo.ToString();
                            }
                        }
                        RecordsPanel.SetActive(true);
                    } else {
                        GoalsPanel.SetActive(true);
                        RecordsPanel.SetActive(false);
                    }
                } else {
                    // Endless runs show the tier number in the header and have no countdown or
                    // records.
                    headerText = game.EndlessManager.TierNumber.ToString();
                    TimeRemainingPanel.gameObject.SetActive(false);
                    PlusTimeRemaining.gameObject.SetActive(false);
                    GoalsPanel.SetActive(true);
                    RecordsPanel.SetActive(false);
                }

                backdrop.SetActive(false);
                if (game.ScreenShotMode) {
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OFF);
                } else {
                    menuHeader.Setup(headerText, true, false);
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);
                }
                // Must run before HUD_OPEN, because it selects the OllieBarFx and SwipeArrow that
                // the open state and other methods use.
                setHudOrTrainingElements();
                SetState(eHudState.HUD_OPEN);
                break;
            }
            case eHudState.HUD_OPEN: {
                // The HUD canvas is shown and the menu manager's own GameObject hidden while
                // playing. HUD_OFF reverses this.
                gameObject.SetActive(true);
                menuManager.CanvasHud.SetActive(true);
                menuManager.gameObject.SetActive(false);

                StopPops();
                // StartCoroutine cannot run on an inactive GameObject, so the staggered goal
                // pulses are started only when this object is active in the hierarchy.
                if (gameObject.activeInHierarchy) {
                    if (game.MenuManager.MenuStatePrevious == CMenuManager.eMenuState.MENU_PAUSE) {
                        PulseNewGoals();
                        if (PlusTimeRemaining.gameObject.activeInHierarchy) {
                            PlusTimeRemainingPop.Pop();
                            PlusTimeRemainingFx.Play();
                        }
                    }
                }
                break;
            }
            // Update does nothing in this state. The HUD stays hidden apart from what the skater's
            // TierLoadingBeginning does, until SetState moves to HUD_TIERLOADING_LOADING.
            case eHudState.HUD_TIERLOADING_BEGINING: {
                TierLoadComplete = false;
                game.skater.TierLoadingBeginning();
                menuHeader.gameObject.SetActive(false);
                GameplayPanel.SetActive(false);
                break;
            }
            // Pauses the skater and shows the loading screen through the menu manager. Update then
            // polls TierLoadComplete to resume.
            case eHudState.HUD_TIERLOADING_LOADING: {
                game.skater.ClearLateJumpCutoff();
                game.skater.TierLoadingTogglePause(true);

                menuManager.gameObject.SetActive(true);
                game.MenuManager.menuEntry.menuEntryLoading.SetState(CMenuEntryLoading.eLoadingState.LOADING_OPENING);
                break;
            }
            case eHudState.HUD_BAIL: {
                TrainingPanel.SetActive(false);
                GameplayPanel.SetActive(false);
                menuManager.menuRunStats.BailSkipContext = CMenuRunStats.eBailSkipContext.NONE;

                // BailReasonText is indexed by the BailReason enum value, so it needs one entry
                // per reason in enum order.
                BailText.text = game.BailReasonText[(int)game.BailReason];
                // The combo shown is base times multiplier; for example, 250 × 4 = 1000 displays
                // as "1,000".
                int comboScore = game.ScoreManager.BaseScore * game.ScoreManager.Multiplier;

                // -1 clears any reward index left over from an earlier bail. Only
                // btnBailContinueAd records a real one.
                menuManager.menuAd.SetRecievedContinueRewardIndex(-1);
                bailContinueAdRewardTime = 0.0f;
                for (int i = 0; i < BailContinuAdRewardIcons.Length; i++) {
                    if (BailContinuAdRewardIcons[i].activeSelf) {
                        BailContinuAdRewardIcons[i].SetActive(false);
                    }
                }
                // The editor counts as verified. On devices the ad button needs a verified
                // connection and an available rewarded video. Both branches show the reward panel
                // starting at icon 0; they differ only in the no-internet notice and whether the
                // ad button is interactable.
                bool isVerified = Application.isEditor || (netVerification.status == InternetReachabilityVerifier.Status.NetVerified && IronSource.Agent.isRewardedVideoAvailable());
                if (isVerified) {
                    BailContinueNoInternetPanel.SetActive(false);
                    BailContinueAdButton.interactable = true;
                    BailcontinueAdImage.SetActive(false);
                    BailContinueAdRewardPanel.SetActive(true);
                    BailContinuAdRewardIcons[0].SetActive(true);
                } else {
                    BailContinueNoInternetPanel.SetActive(true);
                    BailContinueAdButton.interactable = false;
                    BailcontinueAdImage.SetActive(false);
                    BailContinueAdRewardPanel.SetActive(true);
                    BailContinuAdRewardIcons[0].SetActive(true);
                }

                // A combo of zero or less hides the combo panel.
                if (comboScore > 0) {
                    if (comboScore < 10) {
                        BailComboText.text = comboScore.ToString();
                    } else {
                        BailComboText.text = string.Format("{0:0,0}", comboScore);
                    }
                    BailComboPanel.SetActive(true);
                } else {
                    BailComboPanel.SetActive(false);
                }

                BailContinuePanel.SetActive(false);
                BailContinueTrainingButton.SetActive(false);
                // Training runs offer only the training button. Other runs offer the drink
                // continue, with its cost, sprinkles when the cost is zero or less, and the
                // plus-time panel in career.
                if (game.GameMode == CGame.eGameMode.MODE_CAREER && game.CareerManager.InTraining) {
                    BailContinueTrainingButton.SetActive(true);
                } else {
                    BailContinueCareerPlusTimePanel.SetActive(game.GameMode == CGame.eGameMode.MODE_CAREER);
                    BailContinueCostText.text = game.InventoryManager.RunDrinkCost.ToString();
                    BailContinueSprinkles.SetActive(game.InventoryManager.RunDrinkCost <= 0);
                    BailContinueDrinkButton.SetActive(true);
                    // Counts down whole seconds to the skater's transition. Casting to int
                    // truncates, so 2.4 s left shows 3 and 0.3 s shows 1.
                    BailCountdownText.text = ((int)(game.skater.TransitionTime - Time.time) + 1).ToString();
                    BailContinuePanel.SetActive(true);
                }
                BailPanel.SetActive(true);
                break;
            }
            // The header starts its closing animation, and the HUD moves straight on to HUD_CLOSED
            // in the same call.
            case eHudState.HUD_CLOSING: {
                menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
                SetState(eHudState.HUD_CLOSED);
                break;
            }
            // Hands control to the menu manager with the state chosen by the caller. The HUD's own
            // objects are not hidden here.
            case eHudState.HUD_CLOSED: {
                game.MenuManager.SetState(nextMenuState);
                break;
            }
            // Turns the HUD fully off and shows the menu manager.
            case eHudState.HUD_OFF: {
                backdrop.SetActive(false);
                gameObject.SetActive(false);
                menuManager.CanvasHud.SetActive(false);
                menuManager.gameObject.SetActive(true);
                break;
            }
        }
    }

    private void Update() {
        switch (HudState) {
            case eHudState.HUD_OPEN: {
                if (game.GameMode == CGame.eGameMode.MODE_CAREER) {
                    // The countdown is refreshed every frame only in career mode. Endless runs
                    // have no timer.
                    updateTimeRemaining();
                    if (timeAdded && Time.time > timeAddedRemoveTime) {
                        timeAdded = false;
                        PlusTimeRemaining.gameObject.SetActive(false);
                    }
                }

                if (hideMsgObject != null && Time.time > hideMsgObjectTime) {
                    hideMsgObject.SetActive(false);
                    hideMsgObject = null;
                }

                // The swipe arrow's alpha drops by 1 per second, so from the 0.8 set by SetSwipe
                // it disappears in 0.8 s. The fade stops when alpha is clamped at 0.
                if (fadeSwipe) {
                    float fadeAmount = SwipeArrow.color.a;
                    fadeAmount -= 1.0f * Time.deltaTime;
                    if (fadeAmount < 0) {
                        fadeAmount = 0;
                        fadeSwipe = false;
                    }
                    SwipeArrow.color = new Color(SwipeArrow.color.r, SwipeArrow.color.g, SwipeArrow.color.b, fadeAmount);
                }
                break;
            }
            case eHudState.HUD_TIERLOADING_BEGINING: {
                break;
            }
            case eHudState.HUD_TIERLOADING_LOADING: {
                // Once loading finishes, the skater resumes, the header and gameplay panel return
                // (unless in screenshot mode), and the loading screen closes. hudState is then set
                // to HUD_OPEN directly, so HUD_OPEN's entry actions do not run and
                // hudStatePrevious is left unchanged.
                if (TierLoadComplete) {
                    game.skater.TierLoadingTogglePause(false);
                    game.skater.TierLoadingEnding();

                    menuHeader.gameObject.SetActive(!game.ScreenShotMode);
                    GameplayPanel.SetActive(!game.ScreenShotMode);
                    StopPops();

                    game.MenuManager.menuEntry.menuEntryLoading.SetState(CMenuEntryLoading.eLoadingState.LOADING_CLOSING);
                    menuManager.gameObject.SetActive(false);

                    hudState = eHudState.HUD_OPEN;
                }
                break;
            }
            case eHudState.HUD_BAIL: {
                BailCountdownText.text = ((int)(game.skater.TransitionTime - Time.time) + 1).ToString();

                // Steps the reward cycle only while the reward panel is visible.
                if (BailContinueAdRewardPanel.activeSelf && Time.time > bailContinueAdRewardTime) {
                    bailContinueAdRewardTime = Time.time + bailContinueAdRewardDelay;
                    bailContinueAdRewardIndex++;
                    if (bailContinueAdRewardIndex == bailContinueAdRewardIndexes.Length) {
                        bailContinueAdRewardIndex = 0;
                    }
                    int rewardIndex = bailContinueAdRewardIndexes[bailContinueAdRewardIndex];
                    // Ends with only the icon at rewardIndex active. SetActive is called only
                    // where an icon's current state differs.
                    for (int i = 0; i < BailContinuAdRewardIcons.Length; i++) {
                        if (i == rewardIndex) {
                            if (!BailContinuAdRewardIcons[i].activeSelf) {
                                BailContinuAdRewardIcons[i].SetActive(true);
                            }
                        } else {
                            if (BailContinuAdRewardIcons[i].activeSelf) {
                                BailContinuAdRewardIcons[i].SetActive(false);
                            }
                        }
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Passes both HUDs to the skater, then chooses between the training and gameplay widget sets.
    /// It also repoints OllieBarFx and SwipeArrowXform, which GotMaxOllie and SetSwipe rely on.
    /// </summary>
    private void setHudOrTrainingElements() {
        game.skater.SetHudOrTrainingElements(this, menuHudTraining);

        if (game.GameMode == CGame.eGameMode.MODE_CAREER && game.CareerManager.InTraining) {
            menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OFF);
            GameplayPanel.SetActive(false);
            TrainingPanel.SetActive(true);
            OllieBarFx = menuHudTraining.OllieBarFx;
            SwipeArrowXform = menuHudTraining.SwipeArrowXform;

            // At run start, the training HUD is reset to DEFAULT and then moved to the ollie
            // instruction. After a continue from bail it is told about the bail instead.
            if (game.MenuManager.MenuStatePrevious == CMenuManager.eMenuState.MENU_ENTRY) {
                menuHudTraining.SetState(CMenuHudTraining.eState.DEFAULT);
                menuHudTraining.SetState(CMenuHudTraining.eState.OLLIE_INSTRUCTION);
            } else if (fromBail) {
                menuHudTraining.OnBail();
            }
        } else {
            GameplayPanel.SetActive(true);
            TrainingPanel.SetActive(false);
            OllieBarFx = HudOllieBarFx;
            SwipeArrowXform = HudSwipeArrowXform;
        }
        // The arrow image is fetched again from the chosen transform and made fully transparent
        // until SetSwipe shows it.
        SwipeArrow = SwipeArrowXform.gameObject.GetComponent<Image>();
        fadeSwipe = false;
        SwipeArrow.color = new Color(SwipeArrow.color.r, SwipeArrow.color.g, SwipeArrow.color.b, 0.0f);
    }

    /// <summary>
    /// Stops every cached pop. Only the transfer, spin and grab pops are optional and checked for
    /// null.
    /// </summary>
    public void StopPops() {
        for (int i = 0; i < goalItemPops.Length; i++) {
            goalItemPops[i].Stop();
        }
        for (int i = 0; i < skateLetterPops.Length; i++) {
            skateLetterPops[i].Stop();
        }
        for (int i = 0; i < stokenPops.Length; i++) {
            stokenPops[i].Stop();
        }
        DrinkPop.Stop();
        crateCommonPop.Stop();
        crateRarePop.Stop();
        crateEpicPop.Stop();
        gotObjectivePop.Stop();
        PlusTimeRemainingPop.Stop();
        if (TransferPop != null) {
            TransferPop.Stop();
        }
        if (SpinPop != null) {
            SpinPop.Stop();
        }
        if (GrabPop != null) {
            GrabPop.Stop();
        }
    }

    /// <summary>
    /// Works out the tier and layer the loading screen should load next, then begins tier loading.
    /// A layer trigger keeps the current tier (number minus one as index) and moves one layer
    /// deeper when descending. A tier trigger moves one tier in the horizontal direction and keeps
    /// the current layer. If both triggers are null, both indexes stay -1.
    /// </summary>
    public void BeginStreamLoading(CTriggerLayerUI layerUI, CTriggerTierUI tierUI) {
        int nextTierIndex = -1;
        int nextLayerIndex = -1;
        if (layerUI != null) {
            if (game.skater.VerticalDirection < 0) {
                game.skater.ClearLateJumpCutoff();
                nextLayerIndex = (int)layerUI.LayerDivision + 1;
            } else {
                nextLayerIndex = (int)layerUI.LayerDivision;
            }
            nextTierIndex = game.EndlessManager.TierNumber - 1;
        } else if (tierUI != null) {
            int currentTierNumber = game.EndlessManager.TierNumber;
            if (game.skater.HorizontalDirection > 0) {
                currentTierNumber++;
            } else {
                currentTierNumber--;
            }
            // For example, at tier 3 moving right the number becomes 4 and the index 3. With three
            // TierNames the index is clamped to 2, the last one.
            int nextTierNumber = currentTierNumber - 1;
            nextTierNumber = Math.Min(nextTierNumber, game.EndlessManager.TierNames.Length - 1);
            nextTierIndex = nextTierNumber;
            nextLayerIndex = (int)game.EndlessManager.CurrentLayer;
        }
        game.MenuManager.menuEntry.menuEntryLoading.NextEndlessTier = nextTierIndex;
        game.MenuManager.menuEntry.menuEntryLoading.NextEndlessLayer = nextLayerIndex;
        SetState(eHudState.HUD_TIERLOADING_BEGINING);
    }

    /// <summary>
    /// Places the arrow at the touch controller's previous position, rotated about z by the given
    /// degrees, at 0.8 alpha. Update then fades it out.
    /// </summary>
    public void SetSwipe(float rotation) {
        SwipeArrowXform.position = game.TouchController.previousPosition;
        SwipeArrowXform.localRotation = Quaternion.Euler(0.0f, 0.0f, rotation);
        SwipeArrow.color = new Color(SwipeArrow.color.r, SwipeArrow.color.g, SwipeArrow.color.b, 0.8f);
        fadeSwipe = true;
    }

    /// <summary>
    /// OllieBarFx must already have been set by setHudOrTrainingElements. In training the max-ollie
    /// step is also reported to the training HUD.
    /// </summary>
    public void GotMaxOllie() {
        game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.OLLIE_READY);
        OllieBarFx.Play();
        if (game.CareerManager.InTraining) {
            game.MenuManager.menuHud.menuHudTraining.TrackAction(CMenuHudTraining.eState.MAXOLLIE_TRACKING);
        }
    }

    /// <summary>
    /// Fills GoalItems by the same index as the active goals, so GoalItems needs at least as many
    /// entries as there are active goals. Completed goals show the check mark for the current mode
    /// and hide their progress. Others show "current/total", for example "2/5". Endless mode then
    /// refreshes the rewards button.
    /// </summary>
    private void updateGoalItems() {
        int nextRewardNum = 0;

        List<CGoal> activeGoals = game.GoalManager.activeGoals;
        for (int i = 0; i < activeGoals.Count; i++) {
            CGoal goal = activeGoals[i];
            CMenuGoalsItem goalItem = GoalItems[i];

            goalItem.Description.text = game.GoalManager.GetGoalDescription(goal);
            goalItem.CareerCheckMark.SetActive(game.GameMode == CGame.eGameMode.MODE_CAREER && goal.Completed);
            goalItem.EndlessCheckMark.SetActive(game.GameMode == CGame.eGameMode.MODE_ENDLESS && goal.Completed);
            if (goal.Completed) {
                nextRewardNum++;
                goalItem.Progress.gameObject.SetActive(false);
            } else {
                StringBuilder fraction = new StringBuilder();
                fraction.Append(goal.CurrentTimes);
                fraction.Append("/");
                fraction.Append(goal.Times);
                goalItem.Progress.text = fraction.ToString();
                goalItem.Progress.gameObject.SetActive(true);
                goalItem.gameObject.SetActive(true);
            }
            goalItemPops[i].Stop();

        }

        if (game.GameMode == CGame.eGameMode.MODE_ENDLESS) {
            updateGetRewards();
        }
    }

    /// <summary>
    /// Counts this run's completed endless goals from the visible check marks and adds the saved
    /// EndlessChecks. The button appears for any completed goal, all letters, or a picked-up crate.
    /// The sparkles need something stronger: all three goals, all letters, a crate, or reaching the
    /// epic threshold. For example, 1 check with 4 saved and a threshold of 5 gives 5, which shows
    /// the sparkles, the button and the epic crate.
    /// </summary>
    private void updateGetRewards() {
        int nextRewardNum = 0;
        for (int i = 0; i < GoalItems.Length; i++) {
            if (GoalItems[i].EndlessCheckMark.gameObject.activeSelf) {
                nextRewardNum++;
            }
        }

        int totalEndlessGoals = nextRewardNum + game.SaveManager.Save.EndlessChecks;

        if (game.RewardManager.GotAllLettersThisRun || game.RewardManager.CratesPickedUp > 0 || (nextRewardNum == 3) || totalEndlessGoals >= game.RewardManager.TokensToNextEpicCrate) {
            GetRewardsSparkles.SetActive(true);
        } else {
            GetRewardsSparkles.SetActive(false);
        }
        GetRewardsCrateCommon.SetActive(false);
        GetRewardsCrateRare.SetActive(false);
        GetRewardsCrateEpic.SetActive(false);

        if (game.RewardManager.GotAllLettersThisRun || game.RewardManager.CratesPickedUp > 0 || nextRewardNum > 0 || totalEndlessGoals >= game.RewardManager.TokensToNextEpicCrate) {
            GetRewardsButton.SetActive(true);
            // The crate icon is chosen in priority order: epic when the token threshold is
            // reached, then the letters reward (TodayIndex 0–1 common, 2–3 rare, 4 and up epic),
            // then the best crate picked up.
            if (totalEndlessGoals >= game.RewardManager.TokensToNextEpicCrate) {
                GetRewardsCrateEpic.SetActive(true);
            } else if (game.RewardManager.GotAllLettersThisRun) {
                if ((int)game.RewardManager.TodayIndex < 2) {
                    GetRewardsCrateCommon.SetActive(true);
                } else if ((int)game.RewardManager.TodayIndex < 4) {
                    GetRewardsCrateRare.SetActive(true);
                } else {
                    GetRewardsCrateEpic.SetActive(true);
                }
            } else if (game.RewardManager.CratesPickedUp > 0) {
                if (game.RewardManager.BestCratePickup == CRewardManager.eRewardType.REWARD_COMMONCRATE) {
                    GetRewardsCrateCommon.SetActive(true);
                } else if (game.RewardManager.BestCratePickup == CRewardManager.eRewardType.REWARD_RARECRATE) {
                    GetRewardsCrateRare.SetActive(true);
                } else if (game.RewardManager.BestCratePickup == CRewardManager.eRewardType.REWARD_EPICCRATE) {
                    GetRewardsCrateEpic.SetActive(true);
                }
            }

        } else {
            GetRewardsButton.SetActive(false);
        }
    }

    /// <summary>
    /// Pops each incomplete goal in turn, 0.15 s apart. If goals 0 and 2 are incomplete, they pop
    /// after 0 and 0.15 s. The slot's previous coroutine is stopped first so repeated calls do not
    /// stack pops.
    /// </summary>
    public void PulseNewGoals() {
        float delayOffset = 0.0f;
        List<CGoal> activeGoals = game.GoalManager.activeGoals;
        for (int i = 0; i < activeGoals.Count; i++) {
            CGoal goal = activeGoals[i];
            if (!goal.Completed) {
                IEnumerator routine;
                if (i == 0) {
                    routine = popRoutine01;
                } else if (i == 1) {
                    routine = popRoutine02;
                } else {
                    routine = popRoutine03;
                }
                if (routine != null) {
                    StopCoroutine(routine);
                }
                routine = delayPopGoal(delayOffset, i);
                if (i == 0) {
                    popRoutine01 = routine;
                } else if (i == 1) {
                    popRoutine02 = routine;
                } else {
                    popRoutine03 = routine;
                }
                StartCoroutine(routine);
                delayOffset += 0.15f;
            }
        }
    }

    /// <summary>
    /// Waits the given delay, then pops the goal item at that index.
    /// </summary>
    private IEnumerator delayPopGoal(float delay, int goalIndex) {
        yield return new WaitForSeconds(delay);
        goalItemPops[goalIndex].Pop();
    }

    /// <summary>
    /// Marks the goal and, during play, shows the popup and plays a sound offset from GOALSALL0. In
    /// career, the check marks are counted starting from -1; with two checked, gotNextNumber is 1
    /// and the text reads "2/3 &gt;". In endless, the offset comes from the reward manager's token
    /// count. gotNextNumber stays -1 outside play, which skips the sound.
    /// </summary>
    public void GotGoal(CGoal goal, int activeGoalIndex) {
        int gotNextNumber = -1;
        if (game.GameMode == CGame.eGameMode.MODE_CAREER) {
            GoalItems[activeGoalIndex].CareerCheckMark.gameObject.SetActive(true);

            if (game.GameState == CGame.eGameState.GAME_PLAY && game.skater.SkaterState != CSkater.eSkaterState.SKATER_FINISH) {
                for (int i = 0; i < GoalItems.Length; i++) {
                    if (GoalItems[i].CareerCheckMark.gameObject.activeSelf) {
                        gotNextNumber++;
                    }
                }
                StringBuilder progress = new StringBuilder();
                progress.Append((gotNextNumber + 1));
                progress.Append("/3 >");
                game.MenuManager.menuHud.GotGoalText.text = progress.ToString();
                ShowGotGoal();
            }
        } else {
            GoalItems[activeGoalIndex].EndlessCheckMark.gameObject.SetActive(true);
            game.RewardManager.UpdateTokensToNextEpicCrate();
            gotNextNumber = game.RewardManager.HudTokensToNextCrate - 1;
            if (game.GameState == CGame.eGameState.GAME_PLAY) {
                if (goal.GoalType != CGoalManager.eGoalType.GOAL_DODAILYCHALLENGE) {
                    ShowGotGoal();
                }
                updateGetRewards();
            }
        }
        GoalItems[activeGoalIndex].Progress.gameObject.SetActive(false);
        if (game.GameState == CGame.eGameState.GAME_PLAY) {
            if (goal.GoalType != CGoalManager.eGoalType.GOAL_DODAILYCHALLENGE && gotNextNumber != -1) {
                // Adding to GOALSALL0 relies on the sound-event values that follow it being
                // consecutive.
                game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.GOALSALL0 + gotNextNumber);
            }
            goalItemPops[activeGoalIndex].Pop();
        }
    }

    /// <summary>
    /// Refreshes the progress text and, during play, plays the progress sound for every goal type
    /// except coin finding.
    /// </summary>
    public void GotGoalObjective(CGoal goal, int activeGoalIndex) {
        UpdateGoalObjective(goal, activeGoalIndex);
        if (game.GameState == CGame.eGameState.GAME_PLAY && goal.GoalType != CGoalManager.eGoalType.GOAL_FINDCOINS) {
            game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.GOALPROGRESS);
        }
    }

    /// <summary>
    /// Builds text such as "3/10" from the goal's current and required counts.
    /// </summary>
    public void UpdateGoalObjective(CGoal goal, int activeGoalIndex) {
        GoalItems[activeGoalIndex].Progress.text = goal.CurrentTimes + "/" + goal.Times;
    }

    /// <summary>
    /// Replaces any transient message with the goal popup, which Update hides 2 s later.
    /// </summary>
    public void ShowGotGoal() {
        if (hideMsgObject != null) {
            hideMsgObject.SetActive(false);
        }
        GotGoalPanel.SetActive(true);
        GotLetterPanel.SetActive(false);
        GotObjectivePanel.SetActive(true);
        gotObjectivePop.Pop();
        GotGoalFx.Play();
        hideMsgObject = GotObjectivePanel;
        hideMsgObjectTime = Time.time + 2.0f;
    }

    /// <summary>
    /// LetterIndex minus one selects the letter just collected; for example, LetterIndex 3 pops
    /// letter slot 2. Both the HUD letters and the popup's letters are refreshed. The popup hides
    /// after 1 s. The rewards button is re-evaluated once all letters are collected.
    /// </summary>
    public void GotLetter() {
        int letterIndex = (int)game.RewardManager.LetterIndex - 1;

        game.RewardManager.UpdateDailyChallengeProgressUI(dailyChallengeLetters);
        skateLetterPops[letterIndex].Pop();

        if (hideMsgObject != null) {
            hideMsgObject.SetActive(false);
        }

        GotGoalPanel.SetActive(false);
        GotLetterPanel.SetActive(true);
        GotObjectivePanel.SetActive(true);
        // The particle effect plays only when GotLetterFx has an entry for this letter and it is
        // assigned.
        if (GotLetterFx.Length > letterIndex && GotLetterFx[letterIndex] != null) {
            GotLetterFx[letterIndex].Play();
        }
        game.RewardManager.UpdateDailyChallengeProgressUI(GotLetterLetters);
        gotObjectivePop.Pop();
        hideMsgObject = GotObjectivePanel;
        hideMsgObjectTime = Time.time + 1.0f;

        if (game.RewardManager.GotAllLetterPickups()) {
            updateGetRewards();
        }
    }

    /// <summary>
    /// Shows the empty crate icon and refreshes the count text.
    /// </summary>
    public void ClearCrate() {
        CratePickupOff.SetActive(true);
        CratePickupCommon.SetActive(false);
        CratePickupRare.SetActive(false);
        CratePickupEpic.SetActive(false);
        UpdateCrateAmount();
    }

    /// <summary>
    /// Shows the icon for the crate type and pops it. Other reward types change no icon but still
    /// update the count, and in endless mode the rewards button.
    /// </summary>
    public void GotCrate(CRewardManager.eRewardType crateType) {
        if (crateType == CRewardManager.eRewardType.REWARD_COMMONCRATE) {
            CratePickupOff.SetActive(false);
            CratePickupCommon.SetActive(true);
            crateCommonPop.Pop();
        } else if (crateType == CRewardManager.eRewardType.REWARD_RARECRATE) {
            CratePickupOff.SetActive(false);
            CratePickupRare.SetActive(true);
            crateRarePop.Pop();
        } else if (crateType == CRewardManager.eRewardType.REWARD_EPICCRATE) {
            CratePickupOff.SetActive(false);
            CratePickupEpic.SetActive(true);
            crateEpicPop.Pop();
        }
        if (game.GameMode == CGame.eGameMode.MODE_ENDLESS) {
            updateGetRewards();
        }
        UpdateCrateAmount();
    }

    /// <summary>
    /// Shows "picked up/remaining". Career subtracts crates opened this run from crates spawned,
    /// and endless subtracts them from this run's maximum. For example, 1 picked up, 3 spawned and
    /// 0 opened gives "1/3".
    /// </summary>
    public void UpdateCrateAmount() {
        StringBuilder crateAmount = new StringBuilder();
        crateAmount.Append(game.RewardManager.CratesPickedUp);
        crateAmount.Append("/");
        if (game.GameMode == CGame.eGameMode.MODE_CAREER) {
            crateAmount.Append(game.RewardManager.NumCratesSpawned - game.RewardManager.CratePickupsOpenedThisRun);
        } else {
            crateAmount.Append(game.RewardManager.MaxCratePickupsThisRun - game.RewardManager.CratePickupsOpenedThisRun);
        }
        CratePickupAmount.text = crateAmount.ToString();
    }

    /// <summary>
    /// Requires as many level stokens as HUD slots; otherwise it only logs. The pickup is matched
    /// by reference, and only the first matching slot is lit and popped.
    /// </summary>
    public void GotStoken(CTriggerPickup pickup) {

        if (game.CareerManager.LevelStokens.Count != CareerStokenImagesOff.Length) {
            Debug.Log("!!! GotStoken() - LEVEL HAS " + game.CareerManager.LevelStokens.Count + " STOKENS!  NEEDS 3 !!!");
            return;
        }

        for (int i = 0; i < CareerStokenImagesOff.Length; i++) {
            if (game.CareerManager.LevelStokens[i] == pickup) {
                CareerStokenImagesOff[i].SetActive(false);
                CareerStokenImagesOn[i].SetActive(true);
                stokenPops[i].Pop();
                break;
            }
        }
    }

    /// <summary>
    /// Returns every stoken slot to its off image. Run start calls this in career mode.
    /// </summary>
    public void ClearStokens() {
        for (int i = 0; i < CareerStokenImagesOff.Length; i++) {
            CareerStokenImagesOff[i].SetActive(true);
            CareerStokenImagesOn[i].SetActive(false);
        }
    }

    /// <summary>
    /// Hides all perk slots and restarts filling at slot 0.
    /// </summary>
    public void ClearPerks() {
        for (int i = 0; i < UsedPerks.Length; i++) {
            UsedPerks[i].gameObject.SetActive(false);
        }
        usedPerkIndex = 0;
    }

    private int usedPerkIndex;

    /// <summary>
    /// Fills the next perk slot, so each call uses one slot in UsedPerks and the parallel
    /// UsedPerkLevels. The level text is the purchased upgrade index plus one, so index 0 shows
    /// "1".
    /// </summary>
    public void SetPerk(int perkTypeIndex) {
        UsedPerks[usedPerkIndex].sprite = game.MenuManager.menuShop.PerksSprites[perkTypeIndex];
        UsedPerkLevels[usedPerkIndex].text = (game.PerksManager.Perks[perkTypeIndex].UpgradePurchasedIndex + 1).ToString();
        UsedPerks[usedPerkIndex].gameObject.SetActive(true);
        usedPerkIndex++;
    }

    public void UpdateEndlessLocation() {
        game.MenuManager.menuHeader.txtMenuTitle.text = game.EndlessManager.TierNumber.ToString();
    }

    /// <summary>
    /// Freezes the display once the skater is finishing. The text is rebuilt as minutes and
    /// zero-padded seconds only when either changes, so 75.4 s shows "1:15".
    /// </summary>
    private void updateTimeRemaining() {
        if (game.skater.SkaterState == CSkater.eSkaterState.SKATER_FINISH) {
            return;
        }

        TimeSpan timeSpan = TimeSpan.FromSeconds(game.TimeRemaining);
        if (timeSpan.Minutes != tMinutes || timeSpan.Seconds != tSeconds) {
            tMinutes = timeSpan.Minutes;
            tSeconds = timeSpan.Seconds;
            StringBuilder timeRemaining = new StringBuilder();
            timeRemaining.Append(tMinutes);
            timeRemaining.Append(":");
            timeRemaining.Append(tSeconds.ToString("00"));
            TimeRemaining.text = timeRemaining.ToString();
        }
        // When time has ended, the timer turns red and the alarm plays once. Under the threshold,
        // the green channel and the beep gap come from Remap.Scale over 10 s down to 0 s, between
        // 1 and 0 and between 1 s and 0.1 s respectively.
        if (game.TimeEnded) {
            TimeRemaining.color = Color.red;
            if (!timerPlayedAlarm) {
                timerPlayedAlarm = true;
                game.SoundManager.DoSoundTrigger(CSoundManager.eSoundTrigger.GAPALARM);
            }
        } else if (game.TimeRemaining < timerBeepThreshold) {
            float timerColorPercent = Remap.Scale(game.TimeRemaining, timerBeepThreshold, 0.0f, 1.0f, 0.0f);
            TimeRemaining.color = new Color(1.0f, timerColorPercent, 0.0f);
            if (Time.time > timerBeepTime) {
                float delayPercent = Remap.Scale(game.TimeRemaining, timerBeepThreshold, 0.0f, timerBeepDelay01, timerBeepDelay02);
                timerBeepTime = Time.time + delayPercent;
                game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.TIMER_BEEP);
            }
        } else {
            TimeRemaining.color = Color.white;
        }
    }

    /// <summary>
    /// Writes the cooldown value before showing the panel so it never appears with stale text.
    /// </summary>
    public void TurnedAround(float cooldownTime) {
        UpdateTurnAround(cooldownTime);
        TurnaroundCooldownPanel.SetActive(true);
    }

    /// <summary>
    /// Shows floor plus one, so 2.3 s reads 3 and 0.4 s reads 1. Only a cooldown from -1 up to just
    /// below 0 gives 0, which clears the panel.
    /// </summary>
    public void UpdateTurnAround(float _cooldownTime) {
        int displayTime = Mathf.FloorToInt(_cooldownTime) + 1;
        if (displayTime == 0) {
            ClearTurnAround();
        } else {
            if (displayCooldownTime != displayTime) {
                displayCooldownTime = displayTime;
                TurnaroundCooldownTimer.text = displayCooldownTime.ToString();
            }
        }
    }

    public void ClearTurnAround() {
        displayCooldownTime = 0;
        TurnaroundCooldownPanel.SetActive(false);
    }

    /// <summary>
    /// The transfer and turnaround images are changed only when the button is being shown. Hiding
    /// the button leaves them as they were. SetActive is called only on actual changes.
    /// </summary>
    public void ToggleTransfer(bool buttonOn, bool transferOn, bool turnaroundOn) {
        if (buttonOn) {
            if (transferOn != TransferImage.activeSelf) {
                TransferImage.SetActive(transferOn);
            }
            if (turnaroundOn != TurnaroundImage.activeSelf) {
                TurnaroundImage.SetActive(turnaroundOn);
            }
        }
        if (TransferButton.activeSelf != buttonOn) {
            TransferButton.SetActive(buttonOn);
        }
    }

    /// <summary>
    /// Plays the click and pop before handing the spin to the skater.
    /// </summary>
    public void btnSpin() {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_SPIN);
        PopSpinButton();
        game.skater.Spin();
    }

    /// <summary>
    /// Pops only when the button is visible and has a pop component.
    /// </summary>
    public void PopSpinButton() {
        if (SpinButton.activeInHierarchy && SpinPop != null) {
            SpinPop.Pop();
        }
    }

    public void btnGrab(bool pressed) {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_GRAB);
        PopGrabButton();
        game.skater.Grab(pressed);
    }

    public void PopGrabButton() {
        if (GrabButton.activeInHierarchy && GrabPop != null) {
            GrabPop.Pop();
        }
    }

    public void btnTransfer() {
        PopTransferButton();
        game.skater.Transfer();
    }

    /// <summary>
    /// Pops only while the turnaround image is shown, so pressing with just the transfer image
    /// gives no pop.
    /// </summary>
    public void PopTransferButton() {
        if (TurnaroundImage.activeSelf && TransferPop != null) {
            TransferPop.Pop();
        }
    }

    /// <summary>
    /// Ignored while the skater is finishing. The GETREWARDS context set here is consumed by
    /// HUD_OPENING when play resumes from the ad pause.
    /// </summary>
    public void btnGetRewards() {
        if (game.skater.SkaterState != CSkater.eSkaterState.SKATER_FINISH) {
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
            game.SetContinueContext(CGame.eContinueContext.GETREWARDS);

            game.MenuManager.NextPauseState = CMenuPause.ePauseState.PAUSE_AD;
            nextMenuState = CMenuManager.eMenuState.MENU_PAUSE;
            SetState(eHudState.HUD_CLOSING);
        }
    }

    /// <summary>
    /// Responds only while the bail screen is up, which blocks repeated presses after the HUD has
    /// started closing.
    /// </summary>
    public void btnBailContinue() {
        if (hudState == eHudState.HUD_BAIL) {
            menuManager.menuRunStats.BailSkipContext = CMenuRunStats.eBailSkipContext.DRINK;
            Bail();
        }
    }

    /// <summary>
    /// Records the reward icon showing at the moment of the press, but only if the reward panel is
    /// visible. Otherwise the -1 set on entering bail stays.
    /// </summary>
    public void btnBailContinueAd() {
        if (hudState == eHudState.HUD_BAIL) {
            if (BailContinueAdRewardPanel.activeSelf) {
                int rewardIndex = (int)bailContinueAdRewardIndexes[bailContinueAdRewardIndex];
                menuManager.menuAd.SetRecievedContinueRewardIndex(rewardIndex);
            }
            menuManager.menuRunStats.BailSkipContext = CMenuRunStats.eBailSkipContext.AD;
            Bail();
        }
    }

    /// <summary>
    /// Marks the run as bailed and closes the HUD into the end menu.
    /// </summary>
    public void Bail() {
        game.MenuManager.menuEnd.menuRunStats.EndContext = CMenuRunStats.eEndContext.BAILED;
        nextMenuState = CMenuManager.eMenuState.MENU_END;
        SetState(eHudState.HUD_CLOSING);
    }

    /// <summary>
    /// Reaching the end, or any session level, shows the finish-line panel. A finish-line level
    /// that ran out of time shows the time panel.
    /// </summary>
    public void BeginFinish(bool gotToEnd) {
        menuHeader.panelPause.SetActive(false);
        if (gotToEnd || game.CareerManager.CurrentSpot.LevelType == CCareerManager.eLevelType.SESSION) {
            FinishLinePanel.SetActive(true);
            FinishTimePanel.SetActive(false);
        } else {
            FinishLinePanel.SetActive(false);
            FinishTimePanel.SetActive(true);
        }
        FinishPanel.SetActive(true);
    }

    /// <summary>
    /// Reaching the end, or ending a session level, counts as FINISHED. Running out of time on a
    /// finish-line level counts as TIMEENDED.
    /// </summary>
    public void Finish(bool gotToEnd) {
        if (gotToEnd) {
            game.MenuManager.menuEnd.menuRunStats.EndContext = CMenuRunStats.eEndContext.FINISHED;
        } else if (game.CareerManager.CurrentSpot.LevelType == CCareerManager.eLevelType.FINISHLINE) {
            game.MenuManager.menuEnd.menuRunStats.EndContext = CMenuRunStats.eEndContext.TIMEENDED;
        } else {
            game.MenuManager.menuEnd.menuRunStats.EndContext = CMenuRunStats.eEndContext.FINISHED;
        }
        nextMenuState = CMenuManager.eMenuState.MENU_END;
        SetState(eHudState.HUD_CLOSING);
    }

    /// <summary>
    /// Pauses only during open play when the skater is not bailing, drink-bailing, starting,
    /// run-starting or finishing. Returns whether the pause was started.
    /// </summary>
    public bool Pause() {
        if (game.skater != null && game.GameState == CGame.eGameState.GAME_PLAY && HudState == eHudState.HUD_OPEN && game.skater.SkaterState != CSkater.eSkaterState.SKATER_BAIL && game.skater.SkaterState != CSkater.eSkaterState.SKATER_DRINKBAIL && game.skater.SkaterState != CSkater.eSkaterState.SKATER_START && game.skater.SkaterState != CSkater.eSkaterState.SKATER_RUNSTART && game.skater.SkaterState != CSkater.eSkaterState.SKATER_FINISH) {
            nextMenuState = CMenuManager.eMenuState.MENU_PAUSE;
            SetState(eHudState.HUD_CLOSING);
            return true;
        }
        return false;
    }

    /// <summary>
    /// HUD_TIERLOADING_BEGINING is used with this spelling throughout, so any rename must cover
    /// every use.
    /// </summary>
    public enum eHudState {
        HUD_OPENING,
        HUD_OPEN,
        HUD_CLOSING,
        HUD_CLOSED,
        HUD_TIERLOADING_BEGINING,
        HUD_TIERLOADING_LOADING,
        HUD_BAIL,
        HUD_OFF
    }
}
