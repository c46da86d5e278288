/*
 * Runs the game scene from one controller: it holds inspector references and the manager
 * components, brings those managers up in a fixed order while loading, and passes run events
 * between them. Awake builds the splash screen and may stop the game on low memory; Start sets up
 * platform services, reads the build version and enters GAME_LOAD. Update then runs one Initialize
 * or PostInitialize step per turn, each at least initDelay after the last, loads the skateshop and
 * crate menu, and switches to GAME_MENU. During a run, OnBeginRun resets per-run counters, Bail
 * and OutOfTime stamp the end time and change the skater state, and OnEndRun and OnContinue update
 * the managers. OnEndUnlocks sends the closing analytics event, and the per-run ad fields feed the
 * two ad decision methods.
 */
using GooglePlayGames;
using System.Xml;
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames.BasicApi;
using UnityEngine.Profiling;
/// <summary>
/// Other code reaches this object through Instance. The manager fields stay null until their own
/// loading step in Update assigns them, so anything that calls these methods before GAME_MENU must
/// respect that step order.
/// </summary>
public class CGame : MonoBehaviour
{
    
#region unity_references

#region sponsors

    /// <summary>
    /// GoToSponsorLink indexes SponsorLinks directly, so an index past the end of that array throws
    /// IndexOutOfRangeException.
    /// </summary>
    [Header("Sponsors")]
    public Sprite[] SponsorSprites;
    public string[] SponsorLinks;

#endregion

#region skateshop

    [Header("Skateshop")]
    public GameObject SkateshopObject;
    public Transform SkateshopMainNode;
    public Transform SkateshopOutfitsNode;
    public Transform SkateshopTricksNode;
    public Transform SkateshopInfoNode;
    public Transform SkateshopRecordsNode;
    public GameObject TricksPropsParent;
    public CContainer TricksPropRailContainer;
    public CContainer TricksPropPlatformContainer;
    public CContainer TricksPropFanContainer;

#endregion

#region crate_menu

    [Header("Crate Menu")]
    public Transform CrateNode;
    public Transform ContainerNode;
    /// <summary>
    /// The skateshop loading step instantiates entries 0 to 5 and casts each index to
    /// CRewardManager.eCrateType, so this array needs at least six prefabs in crate type order.
    /// </summary>
    public GameObject[] CrateMenuTypePrefabs;

    [Header("Crate Menu - Container & Crate FX")]
    public ParticleSystem[] CrateEntering;
    public ParticleSystem[] CrateIdle;
    public ParticleSystem[] CrateOpening;
    public ParticleSystem[] CrateOpen;
    public ParticleSystem[] CrateTake;

    /// <summary>
    /// Set to CrateNode's GameObject in the skateshop step and deactivated once the crate objects
    /// are built.
    /// </summary>
    [HideInInspector]
    public GameObject CratesParent;
    [HideInInspector]
    public CMenuCrateObject[] CrateMenuObjects;

#endregion

    [Header("Endless Special Pickup Pool")]
    public CSpecialPickup[] EndlessSpecialPickups;

#region components

    [Header("Components")]
    public GameObject AmbienceObject;
    public GameObject CameraObject;
    public GameObject CanvasObject;
    /// <summary>
    /// When the screen is at least twice as wide as tall, Start sets each scaler here to match
    /// height only.
    /// </summary>
    public CanvasScaler[] CanvasScalars;
    public GameObject SkaterObject;

#endregion

#region splash

    [Header("Splash")]
    public RectTransform xFormSplash;
    public GameObject pfbSplash;

#endregion

#region level

    [Header("Level")]
    public Transform LevelRoot;

#endregion

#region test

    [Header("Test")]
    public Transform TestPieceRoot;

#endregion

#endregion

#region ad_settings

    /// <summary>
    /// Ad thresholds are written only by SetAdSettings; the two int thresholds are compared against
    /// the saved count of earned epic crates.
    /// </summary>
    private ObscuredInt tipThreshold;
    private ObscuredInt chanceAdThreshold;
    /// <summary>
    /// Stored as a 0 to 1 fraction because SetAdSettings divides the incoming percentage by 100.
    /// </summary>
    private ObscuredFloat chanceOfAdBeforeChanceOfAdThreshold;
    private ObscuredInt numCashInsSwapOurAd;
    private ObscuredFloat minimumTimeForAd;
    private ObscuredFloat chanceOfPaidCustomerOffer;
    private ObscuredInt sponsorAdInterstitialTime;
    private ObscuredInt sponsorAdRewardTime;
    private ObscuredString sponsorContactUsLink;

    /// <summary>
    /// Per-run ad state: OnBeginRun clears the first three, and ShouldSwapEndInterstitialWithOurAd
    /// reads them together with the two time stamps below.
    /// </summary>
    private ObscuredBool watchedRewardAd;
    private ObscuredBool purchasedGoal;
    private ObscuredInt numCashIns;
    /// <summary>
    /// Time.time stamps; the end stamp is taken in Bail and OutOfTime, and their difference is the
    /// run length in seconds.
    /// </summary>
    private ObscuredFloat minimumTimeForAdStart;
    private ObscuredFloat minimumTimeForAdEnd;

#endregion

#region variables

    /// <summary>
    /// Endless is the mode until something assigns GameMode.
    /// </summary>
    private eGameMode gameMode = eGameMode.MODE_ENDLESS;    
    private eGameState gameState;
    private eGameState gameStatePrevious;

    [HideInInspector]
    public eBailReason BailReason;
    [HideInInspector]
    public Vector3 BailHitNormal;
    [HideInInspector]
    public CTriggerBail BailTrigger;
    [HideInInspector]
    public string[] BailReasonText;

    private eContinueContext continueContext;

    /// <summary>
    /// Career time left in seconds; Update subtracts Time.deltaTime from it during play and clamps
    /// it at zero.
    /// </summary>
    private ObscuredFloat timeRemaining;
    private ObscuredBool runEnded;
    private ObscuredBool finished;
    private ObscuredBool timeEnded;

    /// <summary>
    /// A negative value means no collection has happened yet, so the first unforced
    /// DoGarbageCollect call after loading collects at once.
    /// </summary>
    private float collectTime = -1.0f;
    /// <summary>
    /// Minimum seconds between two unforced collections.
    /// </summary>
    private float collectDelay = 10.0f;

#endregion

#region state_machine

    public enum eGameState
    {
        GAME_LOAD,
        GAME_MENU,
        GAME_PLAY,
        GAME_BOOT // never entered here: the scene-boot state of another version, so tests against it stay false
    }

    public enum eContinueContext
    {
        NONE,
        GETREWARDS,
        DRINK,
        AD,
        RETRY
    }

    public enum eBailReason
    {
        BAIL_CRASHED,
        BAIL_SIDEWAYS,
        BAIL_UPSIDEDOWN,
        BAIL_BALANCE,
        BAIL_TRICK,
        BAIL_GRAB
    }

#endregion

#region managers

    [HideInInspector]
    public CSaveManager SaveManager;
    [HideInInspector]
    public CInventoryManager InventoryManager;
    [HideInInspector]
    public CProgressionManager ProgressionManager;
    [HideInInspector]
    public CTouchController TouchController;
    [HideInInspector]
    public CCareerManager CareerManager;
    [HideInInspector]
    public CEndlessManager EndlessManager;
    [HideInInspector]
    public CRewardManager RewardManager;
    [HideInInspector]
    public CPerksManager PerksManager;
    [HideInInspector]
    public CGoalManager GoalManager;
    [HideInInspector]
    public CCasManager CasManager;
    [HideInInspector]
    public CShopManager ShopManager;
    [HideInInspector]
    public CLanguageManager LanguageManager;
    [HideInInspector]
    public CNewsManager NewsManager;
    [HideInInspector]
    public CMenuManager MenuManager;
    [HideInInspector]
    public CScoreManager ScoreManager;
    [HideInInspector]
    public CSkaterActionManager SkaterActionManager;
    [HideInInspector]
    public CMusicManager MusicManager;
    [HideInInspector]
    public CSoundManager SoundManager;
    [HideInInspector]
    public CFxManager FxManager;
    [HideInInspector]
    public CSkater skater;
    [HideInInspector]
    public CCameraManager CameraManager;
    [HideInInspector]
    public CSkyboxManager SkyboxManager;
    [HideInInspector]
    public CDebugCamera DebugCamera;
    [HideInInspector]
    public CAmbienceManager AmbienceManager;
    [HideInInspector]
    public CXmlManager XmlManager;

    [HideInInspector]
    public CCheckpoint RespawnPoint;

#endregion

#region init

    [HideInInspector]
    public Dictionary<string, Dictionary<string, Color>> ColorProfiles;

    /// <summary>
    /// Set at the end of Start; the save step in Update waits for it.
    /// </summary>
    private bool startCompleted;
    /// <summary>
    /// One flag per loading step. Update checks them in its own order, and each flag is set true
    /// once when its step runs, so every step runs a single time.
    /// </summary>
    private bool saveInitialized;
    private bool colorsInitialized;
    private bool resourcesInitialized;
    private bool inventoryInitialized;
    private bool touchInitialized;
    private bool goalInitialized;
    private bool careerInitialized;
    private bool endlessInitialized;
    private bool dailyChallengeInitialized;
    private bool perksInitialized;
    private bool casInitialized;
    private bool shopInitialized;
    private bool languageInitialized;
    private bool newsInitialized;
    private bool menuInitialized;
    private bool scoreInitialized;
    private bool skaterActionInitialized;
    private bool musicInitialized;
    private bool soundInitialized;
    private bool fxInitialized;
    private bool skaterInitialized;
    private bool cameraInitialized;
    private bool skyboxInitialized;
    private bool ambienceInitialized;
    private bool progressionInitialized;
    private bool skaterActionPostInitialized;
    private bool skaterPostInitialized;
    private bool casPostInitialized;
    private bool scorePostInitialized;
    private bool skyboxPostInitialized;
    private bool soundPostInitialized;
    private bool shopPostInitialized;
    private bool languagePostInitialized;
    private bool musicPostInitialized;
    private bool inventoryPostInitialized;
    private bool careerPostInitialized;
    private bool resourcesPostInitialized;
    private bool endlessPostInitialized;
    private bool menuPostInitialized;
    private bool skateshopLoaded;
    private bool loadingFinished;

    /// <summary>
    /// Time.time after which the next loading step may run; doInitContinue sets it initDelay ahead.
    /// </summary>
    private float transitionTime;
    /// <summary>
    /// Seconds between loading steps, which lets at least one frame pass after each step.
    /// </summary>
    private float initDelay = 0.1f;

    /// <summary>
    /// Per-run counters reset in OnBeginRun and reported by OnEndUnlocks.
    /// </summary>
    private ObscuredInt numContinues;
    private ObscuredInt totalGoalsCompletedThisRun;
    /// <summary>
    /// Start time and coin balance taken in OnBeginRun; OnEndUnlocks subtracts them to get run
    /// minutes and coins earned.
    /// </summary>
    private ObscuredFloat runStartTime;
    private ObscuredInt runStartCoins;
    /// <summary>
    /// One-based goal tier stored in OnEndRun for career runs and used by OnEndUnlocks.
    /// </summary>
    private ObscuredInt runCareerGoalTier;

#endregion

    public CMenuSplash menuSplash;

    [HideInInspector]
    public string BuildVersion;

    /// <summary>
    /// Copied from the saved PropsOn flag in setGameElements and changed by ToggleGameElement.
    /// </summary>
    [HideInInspector]
    public bool CreateProps = true;
    public bool CreateVehicles = true;

    /// <summary>
    /// Set true by TryTestPiece before it jumps straight to the entry menu.
    /// </summary>
    [HideInInspector]
    public ObscuredBool BypassEntryMenus = false;
    [HideInInspector]
    public ObscuredBool ScreenShotMode = false;
    [HideInInspector]
    public ObscuredBool PurchasesAvailable = true;

    /// <summary>
    /// True when Start decides the canvas should scale by height.
    /// </summary>
    private bool swapCanvasScaleMatch = false;

    /// <summary>
    /// When true, OnSocialLoginResponse passes the login result on to SaveManager.
    /// </summary>
    private ObscuredBool blockForCloudLoad = false;
    /// <summary>
    /// Gate for the loading chain: a step runs only when this is true and transitionTime has
    /// passed, and each step clears it first.
    /// </summary>
    private bool initContinue;

    /// <summary>
    /// Time.time at which openTime next gains one; doBootAnalytics sets it first, and Update moves
    /// it 60 seconds ahead after each increase.
    /// </summary>
    private ObscuredFloat incrementOpenTime;
    /// <summary>
    /// Minutes the game has been open, loaded from the save in doBootAnalytics and written back to
    /// it each time it grows.
    /// </summary>
    private ObscuredInt openTime;



    /// <summary>
    /// Set in Awake; if more than one CGame wakes, the last one to wake is the one stored here.
    /// </summary>
    public static CGame Instance
    {
        get;
        private set;
    }

    public void GoToSponsorLink(int sponsorIndex)
    {
        // Opens the URL at sponsorIndex with no range check, so an index outside SponsorLinks
        // throws.
        Application.OpenURL(this.SponsorLinks[sponsorIndex]);
    }

    public void DeactivateEndlessSpecialPickups()
    {
        // Deactivates each pooled pickup and moves it back to the world origin with no rotation,
        // so none stays where a previous run placed it.
        for (int i = 0; i < this.EndlessSpecialPickups.Length; i++)
        {
            CSpecialPickup pickup = this.EndlessSpecialPickups[i];

            pickup.Deactivate();

            pickup.gameObject.transform.position = Vector3.zero;
            pickup.gameObject.transform.rotation = Quaternion.identity;
        }
    }

    public void ActivateEndlessSpecialPickup(CTriggerPickup.ePickupType type, Transform location)
    {
        // Chooses the pool entry by the pickup type's integer value; the array needs an entry at
        // that index, and the type is not checked against the type that entry was initialized
        // with.
        CSpecialPickup pickup = this.EndlessSpecialPickups[(int)type];

        pickup.gameObject.transform.position = location.position;
        pickup.gameObject.transform.rotation = location.rotation;

        pickup.Activate();
    }

    #region ads

    public bool IsPlayerOverAdThreshold()
    {
        // Uses the saved count of earned epic crates. With tipThreshold 5, chanceAdThreshold 10
        // and a stored chance of 0.3: 3 crates gives false, 7 crates gives true on about 30% of
        // calls, and 12 crates always gives true.
        int cratesEarned = (int)this.SaveManager.Save.EarnedEpicCrates;

        if (cratesEarned < (int)this.tipThreshold)
        {
            return false;
        }
        else
        {
            if (cratesEarned < (int)this.chanceAdThreshold)
            {
                // Random.value is in the range 0 to 1, so a stored chance of 0 never passes and a
                // chance of 1 always passes.
                if (UnityEngine.Random.value < (float)this.chanceOfAdBeforeChanceOfAdThreshold)
                {
                    return true;
                }

                return false;
            }

            return true;
        }
    }

    public bool ShouldSwapEndInterstitialWithOurAd()
    {
        // A watched reward ad decides the answer before anything else; the two later checks only
        // apply when no goal was bought this run.
        if (this.watchedRewardAd)
        {
            return true;
        }
        else if (!this.purchasedGoal && this.numCashIns >= this.numCashInsSwapOurAd)
        {
            return true;
        }
        else if (!this.purchasedGoal && this.minimumTimeForAdEnd - this.minimumTimeForAdStart < this.minimumTimeForAd)
        {
            return true;
        }

        return false;
    }

    public void SetAdSettings(int _tipThreshold, int _chanceAdThreshold, float _chanceOfAdBeforeChanceOfAdThreshold, int _numCashInsSwapOurAd, int _minimumTimeForAd, float _chanceOfPaidCustomerOffer, int _sponsorAdInterstitialTime, int _sponsorAdRewardTime, string _sponsorContactUsLink)
    {
        // Values arrive as plain numbers and are stored in obscured types; the two chance values
        // come in as percentages and are divided by 100, so 25 becomes 0.25.
        this.tipThreshold = _tipThreshold;
        this.chanceAdThreshold = _chanceAdThreshold;
        this.chanceOfAdBeforeChanceOfAdThreshold = _chanceOfAdBeforeChanceOfAdThreshold / 100.0f;
        this.numCashInsSwapOurAd = _numCashInsSwapOurAd;
        // The int minimum is stored as a float and compared with a difference of Time.time values,
        // so it is in seconds.
        this.minimumTimeForAd = _minimumTimeForAd;
        this.chanceOfPaidCustomerOffer = _chanceOfPaidCustomerOffer / 100.0f;
        this.sponsorAdInterstitialTime = _sponsorAdInterstitialTime;
        this.sponsorAdRewardTime = _sponsorAdRewardTime;
        this.sponsorContactUsLink = _sponsorContactUsLink;
    }

    public ObscuredFloat ChanceOfPaidCustomerOffer
    {
        get
        {
            return this.chanceOfPaidCustomerOffer;
        }
    }

    public ObscuredInt SponsorAdInterstitialTime
    {
        get
        {
            return this.sponsorAdInterstitialTime;
        }
    }

    public ObscuredInt SponsorAdRewardTime
    {
        get
        {
            return this.sponsorAdRewardTime;
        }
    }

    public ObscuredString SponsorContactUsLink
    {
        get
        {
            return this.sponsorContactUsLink;
        }
    }

    public void SetWatchedRewardAd()
    {
        this.watchedRewardAd = true;
    }

    public void SetPurchasedGoal()
    {
        this.purchasedGoal = true;
    }

    public void SetMinimumTimeForAdStart()
    {
        // Start of the span that ShouldSwapEndInterstitialWithOurAd measures; the matching end
        // stamp comes from SetMinimumTimeForAdEnd.
        this.minimumTimeForAdStart = Time.time;
    }

    public void SetMinimumTimeForAdEnd()
    {
        this.minimumTimeForAdEnd = Time.time;
    }

    #endregion

    #region mode

    public eGameMode GameMode
    {
        get
        {
            return this.gameMode;
        }
        set
        {
            this.gameMode = value;
        }
    }

    public eGameState GameState
    {
        get
        {
            return this.gameState;
        }
    }

    public eGameState GameStatePrevious
    {
        get
        {
            return this.gameStatePrevious;
        }
    }

    #endregion

    #region bail_reason

    void setBailReasonText()
    {
        // Six strings in the same order as the six eBailReason values, from BAIL_CRASHED to
        // BAIL_GRAB.
        this.BailReasonText = new string[6] {
            "You Hit Something Gnarly!",
            "You Landed Sideways!",
            "You Landed Upsidedown!",
            "You Lost Your Balance!",
            "You Didn't Finish the Trick!",
            "You Didn't Release Grab!"};
    }

    #endregion

    #region continue

    public eContinueContext ContinueContext
    {
        get
        {
            return this.continueContext;
        }
    }

    public void SetContinueContext(eContinueContext _continueContext)
    {
        // The context stays until it is set again, and OnContinue and OnEndRun read it to decide
        // on analytics, pickup clearing and level unloading.
        this.continueContext = _continueContext;
    }

    public void SetTimeRemaining(float _timeRemaining)
    {
        this.timeRemaining = _timeRemaining;
    }

    public ObscuredFloat TimeRemaining
    {
        get
        {
            return this.timeRemaining;
        }
    }

    public ObscuredBool RunEnded
    {
        get
        {
            return this.runEnded;
        }
    }

    public ObscuredBool Finished
    {
        get
        {
            return this.finished;
        }
    }

    public ObscuredBool TimeEnded
    {
        get
        {
            return this.timeEnded;
        }
    }

    #endregion

    #region start

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Instance is assigned before anything else so that code running later can reach this
        // object, even when the low-memory check below disables it.
        CGame.Instance = this;

        Application.targetFrameRate = 60;

        // The splash is created under xFormSplash with identity rotation, unit scale and zero
        // offsets, so it fills the rectangle its anchors give it inside that parent.
        GameObject obj = Instantiate(this.pfbSplash) as GameObject;
        RectTransform xAction = obj.GetComponent<RectTransform>();
        xAction.SetParent(this.xFormSplash);
        xAction.anchoredPosition3D = new Vector3(0, 0, 0);
        xAction.localRotation = Quaternion.identity;
        xAction.localScale = Vector3.one;
        xAction.offsetMin = Vector2.zero;
        xAction.offsetMax = Vector2.zero;
        this.menuSplash = obj.GetComponent<CMenuSplash>();

        // The popup panel starts hidden and is shown only through ShowRequirmentsPopup in the
        // low-memory branch.
        this.menuSplash.PopupPanel.SetActive(false);

        // SystemInfo.systemMemorySize is reported in megabytes, so devices under about 1000 MB get
        // the requirements popup and a systemReqNotMet event with the size.
        if (SystemInfo.systemMemorySize < 1000)
        {
            this.menuSplash.ShowRequirmentsPopup();
            // The canvas is switched on so that the popup can be seen even though the game object
            // is about to be disabled.
            this.CanvasObject.SetActive(true);

            Analytics.CustomEvent("systemReqNotMet", new Dictionary<string, object>
            {
                { "systemMemorySize", SystemInfo.systemMemorySize },
            });

            // Disabling this object stops its Update, so the loading chain never begins on such a
            // device.
            this.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Everything below runs only while this object is active.
        if (this.gameObject.activeSelf == true)
        {
            // ultra-wide aspect screen hack
            this.swapCanvasScaleMatch = (Camera.main.aspect >= 2.0);

            // check for galaxy s8 (and plus)
            if ((Screen.width == 2960 && Screen.height == 1440) || (Screen.width == 1440 && Screen.height == 2960))
            {
                // Camera aspect is width over height, so a 1440x2960 portrait screen gives about
                // 0.49 and fails the check above; naming both orientations of this exact size sets
                // the swap either way.
                this.swapCanvasScaleMatch = true;
            }

            if (this.swapCanvasScaleMatch == true)
            {
                for (int i = 0; i < this.CanvasScalars.Length; i++)
                {
                    // A match value of 1 makes each CanvasScaler scale by screen height alone.
                    this.CanvasScalars[i].matchWidthOrHeight = 1.0f;
                }
            }

            // Saved games are enabled in the configuration before the platform is initialized;
            // Activate then makes it Social.Active, which DoSocialLogin reaches through
            // Social.localUser.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .Build();

            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();

            UTNotifications.Manager.Instance.Initialize(false, 0, false);

            IronSourceConfig.Instance.setClientSideCallbacks(true);
            IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY");

            // XmlManager is set up here rather than in the loading chain because Start needs it at
            // once to read the build version.
            this.XmlManager = this.gameObject.GetComponent<CXmlManager>();

            this.XmlManager.Initialize();

            // Reads data/settings/@buildVersion from the news file. A missing element makes
            // Element return null, and the next member access on it throws.
            XmlReader xmlReader = this.XmlManager.GetXmlReader(CXmlManager.eFile.News);
            XDocument xdoc = XDocument.Load(xmlReader);
            XElement settingsNode = xdoc.Element("data").Element("settings");
            this.BuildVersion = settingsNode.Attribute("buildVersion").Value;
            this.menuSplash.BuildVersionText.text = this.BuildVersion;
            // The reader is closed and the temporary document disposed only after the value has
            // been copied out.
            xmlReader.Close();
            this.XmlManager.DisposeTempDoc();

            this.setBailReasonText();

            this.CanvasObject.SetActive(true);

            this.ScreenShotMode = false;

            // startCompleted must be true before the save step in Update will run, and
            // SetState(GAME_LOAD) also sets the 60 second transitionTime and clears initContinue.
            this.startCompleted = true;
            this.SetState(eGameState.GAME_LOAD);
        }
    }

#endregion

#region login

    public void DoSocialLogin(bool _blockForCloudLoad)
    {
        Debug.Log("DoSocialLogin(" + _blockForCloudLoad + ")");

        // Stored before Authenticate so that the callback, which may arrive later, sees the flag
        // that goes with this request.
        this.blockForCloudLoad = _blockForCloudLoad;

        Social.localUser.Authenticate((bool success) =>
        {
            this.OnSocialLoginResponse(success);
        });
    }

    private void OnSocialLoginResponse(bool success)
    {
        Debug.Log("OnSocialLoginResponse(" + success + ")");

        // When not blocking for a cloud load, the result is only logged and SaveManager is not
        // told.
        if (this.blockForCloudLoad == true)
        {
            this.SaveManager.LoginResponse(success);
        }
    }

#endregion

#region run

    public void OnBeginRun()
    {
        // Clears the run outcome flags and the per-run ad state, so the ad decisions and the
        // career timer start fresh for each run.
        this.runEnded = false;
        this.finished = false;
        this.timeEnded = false;
        this.watchedRewardAd = false;
        this.purchasedGoal = false;
        this.numCashIns = 0;
        this.numContinues = 0;
        this.totalGoalsCompletedThisRun = 0;
        // Start time and coin balance are kept so that OnEndUnlocks can report minutes played and
        // coins earned.
        this.runStartTime = Time.time;
        this.runStartCoins = this.InventoryManager.Coins;

        // The managers are told in this order, with the skater last, and the drink HUD is
        // refreshed after the inventory manager has run its own OnBeginRun.
        this.CareerManager.OnBeginRun();
        this.EndlessManager.OnBeginRun();
        this.InventoryManager.OnBeginRun();
        this.RewardManager.OnBeginRun();
        this.PerksManager.OnBeginRun();
        this.ScoreManager.OnBeginRun();
        this.GoalManager.OnBeginRun();
        this.skater.OnBeginRun();

        this.InventoryManager.updateDrinkHud();

        // Pickups left from the previous run are cleared and moved back to the origin.
        this.DeactivateEndlessSpecialPickups();
    }

    public void LoadLevel()
    {
        // The skater is placed at the skateshop main node with no rotation before the
        // mode-specific level load runs.
        this.skater.xForm.position = new Vector3(this.SkateshopMainNode.position.x, this.SkateshopMainNode.position.y, this.SkateshopMainNode.position.z);
        this.skater.xForm.rotation = Quaternion.identity;

        // Return rewards are updated before either mode loads its level.
        this.RewardManager.UpdateReturnRewards();

        if (this.GameMode == eGameMode.MODE_CAREER)
        {
            this.CareerManager.LoadLevel();
        }
        else
        {
            this.EndlessManager.LoadLevel();
        }
    }

    public void OnContinue()
    {
        // In endless mode a continue clears purchasedGoal, so a goal bought before it does not
        // count toward the next ad decision.
        if (this.gameMode == eGameMode.MODE_ENDLESS)
        {
            this.purchasedGoal = false;
        }

        // A GETREWARDS continue only counts a cash-in; every other context clears the finish and
        // time-up flags, sends a continued event and counts a continue.
        if (this.ContinueContext == eContinueContext.GETREWARDS)
        {
            this.numCashIns++;
        }
        else
        {
            this.finished = false;
            this.timeEnded = false;

            string goalTier = "";
            StringBuilder sbGoalTier = new StringBuilder();
            if (this.GameMode == eGameMode.MODE_CAREER)
            {
                // Career tier string: city 2, spot index 0 and goal tier 1 give "c_2_1_2", because
                // the spot and goal tier are shown one-based.
                sbGoalTier.Append("c_");
                sbGoalTier.Append((int)this.CareerManager.CurrentCityIndex);
                sbGoalTier.Append("_");
                sbGoalTier.Append(((int)this.CareerManager.CurrentSpotIndex) + 1);
                sbGoalTier.Append("_");
                sbGoalTier.Append(((int)this.CareerManager.CurrentSpot.GoalTier) + 1);
            }
            else
            {
                // Endless tier string: tier number 3 with endless goal tier 0 gives "e_3_1".
                sbGoalTier.Append("e_");
                sbGoalTier.Append(this.EndlessManager.TierNumber);
                sbGoalTier.Append("_");
                sbGoalTier.Append(((int)this.GoalManager.EndlessGoalTier) + 1);
            }

            goalTier = sbGoalTier.ToString();

            // goalTier, cost
            Analytics.CustomEvent("continued", new Dictionary<string, object>
            {
                { "goalTier", goalTier },
                { "cost", this.ContinueContext == eContinueContext.AD ? -1 : InventoryManager.GetContinueCost() },
            });            

            // Counted after the event is sent; the event reports a cost of -1 for an AD continue
            // and the current GetContinueCost otherwise.
            this.numContinues++;
        }

        if (this.GameMode == eGameMode.MODE_ENDLESS)
        {
            // Endless continues reset this run's unlock list and reshuffle pedestrians; career
            // continues skip CareerManager.OnContinue for GETREWARDS but still reset unlocks.
            this.EndlessManager.ResetUnlocksUnlockedThisRun();

            this.CasManager.RandomizePedestrians();
        }
        else
        {
            if (this.ContinueContext != eContinueContext.GETREWARDS)
            {
                this.CareerManager.OnContinue();
            }

            this.CareerManager.ResetUnlocksUnlockedThisRun();
        }

        // Letter and crate pickup tracking restarts and GoalManager begins a new run on every kind
        // of continue.
        this.RewardManager.ResetGotAllLettersThisRun();
        this.RewardManager.ResetCratesPickedUp();

        this.GoalManager.OnBeginRun();
    }

    public void OnEndRun()
    {
        // runEnded stays true until the next OnBeginRun, since OnContinue does not clear it.
        this.runEnded = true;

        // AD and DRINK contexts keep the active special pickups in place; every other context
        // deactivates them.
        if (this.ContinueContext != eContinueContext.AD && this.ContinueContext != eContinueContext.DRINK)
        {
            this.DeactivateEndlessSpecialPickups();
        }

        // Only a RETRY context sends the retried event, with the same tier string layout that
        // OnContinue uses.
        if (this.continueContext == eContinueContext.RETRY)
        {
            // goalTier
            string goalTier = "";
            StringBuilder sbGoalTier = new StringBuilder();
            if (this.GameMode == eGameMode.MODE_CAREER)
            {
                sbGoalTier.Append("c_");
                sbGoalTier.Append((int)this.CareerManager.CurrentCityIndex);
                sbGoalTier.Append("_");
                sbGoalTier.Append(((int)this.CareerManager.CurrentSpotIndex) + 1);
                sbGoalTier.Append("_");
                sbGoalTier.Append(((int)this.CareerManager.CurrentSpot.GoalTier) + 1);
            }
            else
            {
                sbGoalTier.Append("e_");
                sbGoalTier.Append(this.EndlessManager.TierNumber);
                sbGoalTier.Append("_");
                sbGoalTier.Append(((int)this.GoalManager.EndlessGoalTier) + 1);
            }

            goalTier = sbGoalTier.ToString();

            Analytics.CustomEvent("retried", new Dictionary<string, object>
            {
                { "goalTier", goalTier },
            });
        }
        
        // Added rather than assigned, so goals from each stretch between continues add up until
        // OnBeginRun resets the total.
        this.totalGoalsCompletedThisRun += (int)this.GoalManager.GoalsCompletedThisRun;
        this.ScoreManager.OnEndRun();
        this.InventoryManager.OnEndRun();
        this.RewardManager.OnEndRun();
        this.GoalManager.OnEndRun();

        if (this.GameMode == eGameMode.MODE_CAREER)
        {
            // Stored one-based before CareerManager.OnEndRun runs, so OnEndUnlocks reports the
            // value read here instead of reading CurrentSpot again.
            this.runCareerGoalTier = (int)this.CareerManager.CurrentSpot.GoalTier + 1;

            this.CareerManager.OnEndRun();

            // The level is unloaded only for NONE or RETRY; GETREWARDS, DRINK and AD keep it
            // loaded. The endless branch below uses the same rule.
            if (this.continueContext != eContinueContext.GETREWARDS && this.continueContext != eContinueContext.DRINK && this.continueContext != eContinueContext.AD)
            {
                this.CareerManager.UnloadLevel();
            }
        }
        else
        {
            this.EndlessManager.OnEndRun();

            if (this.continueContext != eContinueContext.GETREWARDS && this.continueContext != eContinueContext.DRINK && this.continueContext != eContinueContext.AD)
            {
                this.EndlessManager.UnloadLevel();
            }
        }

        // Achievements are updated after every manager has handled the end of the run.
        this.RewardManager.UpdateAchievements();
    }

    public void OnEndUnlocks()
    {
        // mode, time
        string mode = (this.GameMode == eGameMode.MODE_ENDLESS ? "endless" : "career");
        // Minutes since OnBeginRun with two decimals, so a 150 second run gives "2.50"; coins is
        // the current balance minus the balance at run start.
        string time = ((Time.time - this.runStartTime) / 60.0f).ToString("0.00");

        // coins
        string coins = ((int)this.InventoryManager.Coins - this.runStartCoins).ToString();

        // perk1, perk2, perk3
        string[] outfits;
        // Three analytics slots, each starting empty; the first loop reserves slot 0 for active
        // perk 4 and slot 1 for active perk 6.
        outfits = new string[3];
        for (int i = 0; i < 3; ++i)
        {
            // An ActivePerks entry of -1 means an empty slot, and any other value indexes Perks
            // directly.
            int activePerk = (int)this.PerksManager.ActivePerks[i];

            outfits[i] = string.Empty;

            if (activePerk == 4 || activePerk == 6)
            {
                    StringBuilder sbPerk = new StringBuilder();
                    sbPerk.Append("perk_");
                    // Name layout is perk_, the one-based perk index, an underscore and the
                    // one-based purchased upgrade, so perk 4 at upgrade 2 gives "perk_5_3".
                    sbPerk.Append(activePerk + 1);
                    sbPerk.Append("_");
                    sbPerk.Append((int)this.PerksManager.Perks[activePerk].UpgradePurchasedIndex + 1);
                    string perk = sbPerk.ToString();

                    if (activePerk == 4)
                    {
                        outfits[0] = perk;
                    }
                    else if (activePerk == 6)
                    {
                        outfits[1] = perk;
                    }
            }
        }

        // The second loop puts the other perks into the first empty slot. With ActivePerks {2, 6,
        // -1}, slot 1 gets perk 6, then perk 2 goes to slot 0 and "perk_none" goes to slot 2.
        for (int i = 0; i < 3; ++i)
        {
            int activePerk = (int)this.PerksManager.ActivePerks[i];

            if (activePerk == 4 || activePerk == 6)
            {
                continue;
            }

            string perk = string.Empty;
            if (activePerk == -1)
            {
                perk = "perk_none";
            }
            else
            {
                StringBuilder sbPerk = new StringBuilder();
                sbPerk.Append("perk_");
                sbPerk.Append(activePerk + 1);
                sbPerk.Append("_");
                sbPerk.Append((int)this.PerksManager.Perks[activePerk].UpgradePurchasedIndex + 1);
                perk = sbPerk.ToString();
            }

            // When all three slots are already filled, the perk found in this pass is not
            // reported.
            if (outfits[0] == string.Empty)
            {
                outfits[0] = perk;
            }
            else if (outfits[1] == string.Empty)
            {
                outfits[1] = perk;
            }
            else if (outfits[2] == string.Empty)
            {
                outfits[2] = perk;
            }
        }

        // continues
        string numContinues = this.numContinues.ToString();

        // crates, goals
        string crates = this.RewardManager.TotalCratesAcquiredThisRun.ToString();
        // Uses the total gathered over the run's OnEndRun calls, not only the goals of the last
        // stretch.
        string goals = this.totalGoalsCompletedThisRun.ToString();

        // goalTier
        string goalTier = "";
        StringBuilder sbGoalTier = new StringBuilder();
        if (this.GameMode == eGameMode.MODE_CAREER)
        {
            sbGoalTier.Append("c_");
            sbGoalTier.Append((int)this.CareerManager.CurrentCityIndex);
            sbGoalTier.Append("_");
            sbGoalTier.Append(((int)this.CareerManager.CurrentSpotIndex) + 1);
            sbGoalTier.Append("_");
            // Career uses the value stored in OnEndRun, which is already one-based, while endless
            // still adds one to the current goal tier.
            sbGoalTier.Append((int)this.runCareerGoalTier);
        }
        else
        {
            sbGoalTier.Append("e_");
            sbGoalTier.Append(this.EndlessManager.TierNumber);
            sbGoalTier.Append("_");
            sbGoalTier.Append(((int)this.GoalManager.EndlessGoalTier) + 1);
        }

        goalTier = sbGoalTier.ToString();

        // mode, time, coins, perk1, perk2, perk3, continues, crates, goals, goalTier
        Analytics.CustomEvent("endRun", new Dictionary<string, object>
        {
            { "mode", mode },
            { "time", time },
            { "coins", coins },
            { "perk1", outfits[0] },
            { "perk2", outfits[1] },
            { "perk3", outfits[2] },
            { "continues", numContinues },
            { "crates", crates },
            { "goals", goals },
            { "goalTier", goalTier }
        });
    }

    public void OutOfTime()
    {
        // The end stamp is taken before the skater changes state, so the ad check sees this moment
        // as the end of the run.
        this.SetMinimumTimeForAdEnd();

        this.skater.RestoreTime();

        // Running out of time ends the run through the finish state rather than a bail.
        this.skater.SetState(CSkater.eSkaterState.SKATER_FINISH);
    }

    public void Bail(eBailReason bailReason, Vector3 bailHitNormal)
    {
        this.SetMinimumTimeForAdEnd();

        this.skater.RestoreTime();

        // Reason and hit normal are stored before the skater enters the bail state, so code that
        // reacts to that state can read them.
        this.BailReason = bailReason;
        this.BailHitNormal = bailHitNormal;

        this.skater.SetState(CSkater.eSkaterState.SKATER_BAIL);
        this.GoalManager.OnBail();
        
        // The HUD moves to its bail display and the header is turned off after GoalManager has
        // handled the bail.
        this.MenuManager.menuHud.SetState(CMenuHud.eHudState.HUD_BAIL);

        this.MenuManager.menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OFF);
    }

    /// <summary>
    /// Keeps the text before the first space and then before the first '('; "Box (1)" gives "Box",
    /// "Ramp(Clone)" gives "Ramp", and an empty name gives an empty string.
    /// </summary>
    private string stripName(string name)
    {
        string[] nameWords = name.Split(' ');
        string[] nameAsString = nameWords[0].Split('(');
        return nameAsString[0];
    }

    public void FinishLevel()
    {
        // finished works as a latch, so repeat calls do nothing until OnBeginRun or a
        // non-GETREWARDS continue clears it.
        if (this.finished == false)
        {
            this.finished = true;
            
            // Pending touches are cleared only when the finish line was actually hit, and the HUD
            // is told which case it is.
            if (this.CareerManager.HitFinishLine == true)
            {
                this.TouchController.ClearAll();
            }

            this.MenuManager.menuHud.Finish(this.CareerManager.HitFinishLine == true);
        }
    }

    #endregion

    public void SetSkateshopState(Transform skateshopTransform, CSkaterActionManager.eSkaterAction skateshopAction, CCameraManager.eCameraState skateshopCamera, float transitionTime, bool visualizeStance)
    {
        if (skateshopTransform != null)
        {
            // The world pose is set first and SetParent keeps world position by default, so the
            // model ends up at the target transform's origin as its child.
            this.CasManager.skateshopCasModel.gameObject.transform.position = skateshopTransform.position;
            this.CasManager.skateshopCasModel.gameObject.transform.rotation = skateshopTransform.rotation;
            this.CasManager.skateshopCasModel.gameObject.transform.SetParent(skateshopTransform);
        }

        if (visualizeStance == true)
        {
            // Non-regular stance mirrors the model on the Z axis. In the main menu and outfits
            // cameras it is also turned 180 degrees, so it keeps facing the camera.
            if (this.skater.Stance == CSkater.eStance.REGULAR)
            {
                // Regular stance resets the model's scale to one, which also undoes an earlier
                // mirrored call.
                this.CasManager.skateshopCasModel.gameObject.transform.localScale = Vector3.one;
            }
            else
            {
                this.CasManager.skateshopCasModel.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, -1.0f);

                if (skateshopCamera == CCameraManager.eCameraState.CAM_MAINMENU || skateshopCamera == CCameraManager.eCameraState.CAM_SHOPOUTFITS)
                {
                    this.CasManager.skateshopCasModel.gameObject.transform.Rotate(Vector3.up, 180.0f);
                }
            }
        }
        else
        {
            this.CasManager.skateshopCasModel.gameObject.transform.localScale = Vector3.one;
        }

        if (skateshopAction != CSkaterActionManager.eSkaterAction.ACTION_NONE)
        {
            // The same animation state hash is played on both the skater and the board animator,
            // so the two stay in step.
            this.CasManager.skateshopCasModel.SkaterAnimator.Play(this.SkaterActionManager.GetAnimStateHash(skateshopAction));
            this.CasManager.skateshopCasModel.BoardAnimator.Play(this.SkaterActionManager.GetAnimStateHash(skateshopAction));

            // With real shadows on, the blob shadow is turned off; without them it is shown for
            // every camera but the tricks shop camera. This happens only when an action is given.
            if (this.CameraManager.ShadowsOn() == true)
            {
                if (this.CasManager.skateshopCasModel.BlobShadow.gameObject.activeSelf == true)
                {
                    this.CasManager.skateshopCasModel.BlobShadow.gameObject.SetActive(false);
                }
            }
            else
            {
                this.CasManager.skateshopCasModel.BlobShadow.gameObject.SetActive(skateshopCamera != CCameraManager.eCameraState.CAM_SHOPTRICKS);
            }
        }

        // The camera move happens on every call, even when no transform or action is given.
        this.CameraManager.MenuCamera(skateshopCamera, transitionTime);
    }

    public void ReturnToSkateshop(bool forCrate)
    {
        // The level is hidden and the skateshop shown; a crate visit leaves the ambience profile
        // and the shop model as they were.
        this.LevelRoot.gameObject.SetActive(false);

        this.SkateshopObject.SetActive(true);

        if (forCrate == false)
        {
            this.AmbienceManager.SetProfile((int)CAmbienceManager.AmbienceProfiles.AMBIENCE_SKATESHOP);

            this.CasManager.skateshopCasModel.gameObject.SetActive(true);
        }
    }

    public void ReturnToSkating(bool fromCrate)
    {
        this.LevelRoot.gameObject.SetActive(true);

        // Career hides the skateshop while skating, and endless keeps it active.
        if (this.gameMode == eGameMode.MODE_CAREER)
        {
            this.SkateshopObject.SetActive(false);
        }
        else
        {
            this.SkateshopObject.SetActive(true);
        }

        if (fromCrate == false)
        {
            // The shop model is hidden unless the call comes back from a crate visit, which
            // matches ReturnToSkateshop not showing it for crates.
            this.CasManager.skateshopCasModel.gameObject.SetActive(false);
        }
    }

    public void DoGarbageCollect(bool force)
    {
        // Until the ambience step has run, every call returns here, including the forced calls
        // made by doInitContinue in earlier loading steps.
        if (!this.ambienceInitialized)
        {
            return;
        }

        bool doGC = force;

        if (!doGC)
        {
            // An unforced call collects on its first use, or when more than collectDelay seconds
            // have passed and the used mono memory is over 75% of the heap. With a 100 MB heap, 80
            // MB used and 12 s since the last run, it collects.
            if (this.collectTime < 0.0f || ((Time.time - this.collectTime) > this.collectDelay && Profiler.GetMonoUsedSizeLong() > Profiler.GetMonoHeapSizeLong() * 0.75f))
            {
                doGC = true;
            }
        }

        if (doGC)
        {
            // The time is stamped before collecting, so the delay is counted from when a
            // collection starts.
            this.collectTime = Time.time;

            GC.Collect();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Nothing happens while loading or before SaveManager exists, so an early pause neither
        // saves nor touches HUD objects that are not ready.
        if (this.SaveManager == null || this.GameState == CGame.eGameState.GAME_LOAD)
        {
            return;
        }

        // Going into the background saves the game; coming back puts the HUD into its pause state.
        // The ad SDK is told in both cases.
        if (pauseStatus == true)
        {
            this.SaveManager.SaveGame();
        }
        else
        {
              this.MenuManager.menuHud.Pause();
        }

        IronSource.Agent.onApplicationPause(pauseStatus);
    }

#region game_state

    public void SetState(eGameState newState)
    {
        // The previous state is kept before switching, and the GAME_MENU branch uses it to tell
        // first entry from a return.
        this.gameStatePrevious = this.gameState;
        this.gameState = newState;

        switch (this.gameState)
        {
            case CGame.eGameState.GAME_LOAD:
                {
                    this.initContinue = false;
                    this.transitionTime = Time.time + 60.0f; // end of the line for all major init, we should be done by the 60th second
                }
                break;
            case CGame.eGameState.GAME_MENU:
                {
                    // The first menu after loading opens the front end; later returns save the
                    // minutes counted so far.
                    if (this.gameStatePrevious == CGame.eGameState.GAME_LOAD)
                    {
                        this.MenuManager.SetState(CMenuManager.eMenuState.MENU_FRONTEND);
                    }
                    else
                    {
                        this.SaveManager.Save.OpenTime = this.openTime;
                    }

                    // The skater goes into its menu state on every entry to GAME_MENU.
                    this.skater.SetState(CSkater.eSkaterState.SKATER_MENU);
                }
                break;
            case CGame.eGameState.GAME_PLAY:
                {
                    // The skater state is chosen from the menu that was showing just before play:
                    // entry starts a run (START for endless, RUNSTART for career), end resumes
                    // with CONTINUE, and pause restores the earlier state. Other menus leave the
                    // skater as it is.
                    if (this.MenuManager.MenuStatePrevious == CMenuManager.eMenuState.MENU_ENTRY)
                    {
                        if (this.gameMode == eGameMode.MODE_ENDLESS)
                        {
                            this.skater.SetState(CSkater.eSkaterState.SKATER_START);
                        }
                        else
                        {
                            this.skater.SetState(CSkater.eSkaterState.SKATER_RUNSTART);
                        }
                    }
                    else if (this.MenuManager.MenuStatePrevious == CMenuManager.eMenuState.MENU_END)
                    {
                        this.skater.SetState(CSkater.eSkaterState.SKATER_CONTINUE);
                    }
                    else if (this.MenuManager.MenuStatePrevious == CMenuManager.eMenuState.MENU_PAUSE)
                    {
                        this.skater.RestorePrePauseState();
                    }
                }
                break;
        }
    }

#endregion

    // FixedUpdate should be used instead of LateUpdate cameras movement.
    void FixedUpdate()
    {
        // The camera is not updated during GAME_LOAD, when CameraManager may still be null before
        // its loading step.
        if (this.gameState == eGameState.GAME_MENU || this.gameState == eGameState.GAME_PLAY)
        {
            this.CameraManager.UpdateCamera();
        }
    }

    #region init

    public void doInitContinue()
    {
        // The forced collection does nothing until the ambience step has set ambienceInitialized.
        this.DoGarbageCollect(true);

        // Schedules the next loading step; with initDelay at 0.1, a step that ends at 5.0 s lets
        // the next run on the first frame after 5.1 s.
        this.transitionTime = Time.time + this.initDelay;
        this.initContinue = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame in GAME_LOAD runs at most one step: the first flag still false is the one
        // considered, and later steps wait for it.
        switch (this.gameState)
        {
            case eGameState.GAME_LOAD:
                {
                    // The save step waits only for startCompleted, not for the delay gate.
                    if (this.saveInitialized == false)
                    {
                        if (this.startCompleted == true)
                        {
                            this.initContinue = false;
                            // This step clears initContinue and does not call doInitContinue, so
                            // the chain stays at the color step until something else calls
                            // doInitContinue.
                            this.saveInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tSAVE";

                            this.SaveManager = this.gameObject.GetComponent<CSaveManager>();

                            this.SaveManager.Initialize(this);
                        }
                    }
                    else if (this.colorsInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.colorsInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tCOLOR PROFILES";

                            // MenuManager is taken from the canvas here, before its own Initialize
                            // in the menu step, because the color profiles are built through it
                            // first.
                            this.MenuManager = this.CanvasObject.GetComponent<CMenuManager>();

                            this.MenuManager.InitColorProfiles(this); // intentional for color profiles bleed

                            this.doInitContinue();
                        }
                    }
                    else if (this.endlessInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.endlessInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tENDLESS";

                            this.EndlessManager = this.gameObject.GetComponent<CEndlessManager>();

                            this.EndlessManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.resourcesInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.resourcesInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tRESOURCES";

                            // The resource manager is reached through its static Instance rather
                            // than a component on this object.
                            CResourceManager.Instance.Initialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.inventoryInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.inventoryInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tINVENTORY";

                            // Each later step follows the same pattern: clear the gate, set its
                            // flag, show the step on the splash, fetch the component, initialize
                            // it with this controller, and schedule the next step.
                            this.InventoryManager = this.gameObject.GetComponent<CInventoryManager>();

                            this.InventoryManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.touchInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.touchInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tTOUCH";

                            this.TouchController = this.gameObject.GetComponent<CTouchController>();

                            this.TouchController.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.languageInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.languageInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tLANGUAGES";

                            this.LanguageManager = this.gameObject.GetComponent<CLanguageManager>();

                            this.LanguageManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.newsInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.newsInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tNEWS";

                            this.NewsManager = this.gameObject.GetComponent<CNewsManager>();

                            this.NewsManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.goalInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.goalInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tGOALS";

                            this.GoalManager = this.gameObject.GetComponent<CGoalManager>();

                            this.GoalManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.careerInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.careerInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tCAREER";

                            this.CareerManager = this.gameObject.GetComponent<CCareerManager>();

                            this.CareerManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.dailyChallengeInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.dailyChallengeInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tDAILY CHALLENGE";

                            this.RewardManager = this.gameObject.GetComponent<CRewardManager>();

                            this.RewardManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.perksInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.perksInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tPERKS";

                            this.PerksManager = this.gameObject.GetComponent<CPerksManager>();

                            this.PerksManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.casInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.casInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tCREATE A SKATER";

                            this.CasManager = this.gameObject.GetComponent<CCasManager>();

                            this.CasManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.shopInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.shopInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tSHOP";

                            this.ShopManager = this.gameObject.GetComponent<CShopManager>();

                            this.ShopManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.menuInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.menuInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tMENUS";

                            // The menu manager also receives the splash object along with this
                            // controller.
                            this.MenuManager.Initialize(this, this.menuSplash.gameObject);

                            this.doInitContinue();
                        }
                    }
                    else if (this.scoreInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.scoreInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tSCORE";

                            this.ScoreManager = this.gameObject.GetComponent<CScoreManager>();

                            this.ScoreManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.skaterActionInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.skaterActionInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tTRICKS";

                            this.SkaterActionManager = this.gameObject.GetComponent<CSkaterActionManager>();

                            this.SkaterActionManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.musicInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.musicInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tMUSIC";

                            this.MusicManager = this.gameObject.GetComponent<CMusicManager>();

                            this.MusicManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.soundInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.soundInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tSOUND";

                            this.SoundManager = this.gameObject.GetComponent<CSoundManager>();

                            this.SoundManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.fxInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.fxInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tEFFECTS";

                            this.FxManager = this.gameObject.GetComponent<CFxManager>();

                            this.FxManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.skaterInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.skaterInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tSKATER";

                            // The skater component comes from SkaterObject, not from this object;
                            // the camera and ambience managers below also come from their own
                            // objects.
                            this.skater = this.SkaterObject.GetComponent<CSkater>();

                            this.skater.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.cameraInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.cameraInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tCAMERA";

                            this.CameraManager = this.CameraObject.GetComponent<CCameraManager>();

                            this.CameraManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.skyboxInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.skyboxInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tSKYBOX";

                            this.SkyboxManager = this.gameObject.GetComponent<CSkyboxManager>();

                            this.SkyboxManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.ambienceInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.ambienceInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tAMBIENCE";

                            this.AmbienceManager = this.AmbienceObject.GetComponent<CAmbienceManager>();

                            // Once this step sets ambienceInitialized, the forced collections in
                            // doInitContinue start to run.
                            this.AmbienceManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.progressionInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.progressionInitialized = true;

                            this.menuSplash.SplashText.text = "Initializing:\n\tPROGRESSION";

                            this.ProgressionManager = this.gameObject.GetComponent<CProgressionManager>();

                            this.ProgressionManager.Initialize(this);

                            this.doInitContinue();
                        }
                    }
                    else if (this.skaterActionPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.skaterActionPostInitialized = true;

                            // From here the chain calls PostInitialize on managers that were all
                            // initialized in the steps above.
                            this.menuSplash.SplashText.text = "Post Initializing:\n\tTRICKS";

                            this.SkaterActionManager.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.skaterPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.skaterPostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tSKATER";

                            this.skater.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.casPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.casPostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tCREATE A SKATER";

                            this.CasManager.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.scorePostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.scorePostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tSCORE";

                            this.ScoreManager.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.skyboxPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.skyboxPostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tSKYBOX";

                            // The skybox step also post-initializes the effects manager.
                            this.SkyboxManager.PostInitialize();
                            this.FxManager.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.soundPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.soundPostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tSOUND";

                            this.SoundManager.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.shopPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.shopPostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tSHOP";

                            this.ShopManager.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.languagePostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.languagePostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tLANGUAGES";

                            this.LanguageManager.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.musicPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.musicPostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tMUSIC";

                            this.MusicManager.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.inventoryPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.inventoryPostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tINVENTORY";

                            this.InventoryManager.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.careerPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.careerPostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tCAREER";

                            this.CareerManager.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.resourcesPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.resourcesPostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tRESOURCES";

                            CResourceManager.Instance.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.endlessPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.endlessPostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tENDLESS";

                            this.EndlessManager.PostInitialize();

                            this.doInitContinue();
                        }
                    }
                    else if (this.menuPostInitialized == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.menuPostInitialized = true;

                            this.menuSplash.SplashText.text = "Post Initializing:\n\tMENUS";

                            // Goal post-initialization runs here after the menus, and then the
                            // saved quality and element settings are applied, because both need
                            // the menu and scene managers to exist.
                            this.MenuManager.PostInitialize();
                            this.GoalManager.PostInitialize();

                            this.setSettings();
                            this.setGameElements();

                            this.doInitContinue();
                        }
                    }
                    else if (this.skateshopLoaded == false)
                    {
                        if (this.initContinue == true && Time.time > this.transitionTime)
                        {
                            this.initContinue = false;
                            this.skateshopLoaded = true;

                            this.menuSplash.SplashText.text = "Loading:\n\tSKATESHOP";

                            // An interstitial ad starts loading while the skateshop is built.
                            IronSource.Agent.loadInterstitial();

                            CEndlessPiece pieceSkateshop = this.SkateshopObject.GetComponent<CEndlessPiece>();
                            // The skateshop piece is flagged before Initialize and is then loaded
                            // by its CContainer with this piece.
                            pieceSkateshop.isStreetsSkateshop = true;
                            pieceSkateshop.Initialize(this);

                            CContainer containerSkateshop = this.SkateshopObject.GetComponent<CContainer>();
                            containerSkateshop.Load(true, pieceSkateshop);

                            this.CratesParent = this.CrateNode.gameObject;

                            GameObject cratePrefab;
                            int numCratePrefabs = 6;

                            this.CrateMenuObjects = new CMenuCrateObject[numCratePrefabs];

                            for (int i = 0; i < numCratePrefabs; i++)
                            {
                                // Crate types below the menu's pack threshold go under
                                // ContainerNode and the rest under CrateNode; with a threshold of
                                // 3, types 0 to 2 go to the container and 3 to 5 to the crate
                                // node.
                                cratePrefab = Instantiate(this.CrateMenuTypePrefabs[i], (i < this.MenuManager.menuCrate.CrateTypeOrderCratePackThreshold ? this.ContainerNode : this.CrateNode)) as GameObject;

                                this.CrateMenuObjects[i] = cratePrefab.GetComponent<CMenuCrateObject>();
                                this.CrateMenuObjects[i].Initialize(this, (CRewardManager.eCrateType)i, this.CrateEntering[i], this.CrateIdle[i], this.CrateOpening[i], this.CrateOpen[i], this.CrateTake[i]);
                            }

                            this.CratesParent.SetActive(false);

                            // Fixed type layout of the special pickup pool; indices 0, 1 and 10
                            // all hold coins.
                            this.EndlessSpecialPickups[0].Initialize(CTriggerPickup.ePickupType.COIN, true);
                            this.EndlessSpecialPickups[1].Initialize(CTriggerPickup.ePickupType.COIN, true);
                            this.EndlessSpecialPickups[2].Initialize(CTriggerPickup.ePickupType.DRINK, true);
                            this.EndlessSpecialPickups[3].Initialize(CTriggerPickup.ePickupType.LETTER_S, true);
                            this.EndlessSpecialPickups[4].Initialize(CTriggerPickup.ePickupType.LETTER_K, true);
                            this.EndlessSpecialPickups[5].Initialize(CTriggerPickup.ePickupType.LETTER_A, true);
                            this.EndlessSpecialPickups[6].Initialize(CTriggerPickup.ePickupType.LETTER_T, true);
                            this.EndlessSpecialPickups[7].Initialize(CTriggerPickup.ePickupType.LETTER_E, true);
                            this.EndlessSpecialPickups[8].Initialize(CTriggerPickup.ePickupType.CRATE_COMMON, true);
                            this.EndlessSpecialPickups[9].Initialize(CTriggerPickup.ePickupType.CRATE_RARE, true);
                            this.EndlessSpecialPickups[10].Initialize(CTriggerPickup.ePickupType.COIN, true);
                            this.EndlessSpecialPickups[11].Initialize(CTriggerPickup.ePickupType.CRATE_EPIC, true);

                            // The game is saved before ObscuredPrefs.DeleteAll clears the stored
                            // prefs.
                            this.SaveManager.SaveGame();

                            ObscuredPrefs.DeleteAll();

                            this.DoGarbageCollect(true);

                            // The final step waits one full second rather than initDelay.
                            this.transitionTime = Time.time + 1.0f;
                            this.initContinue = true;
                        }
                    }
                    else if (this.loadingFinished == false && this.initContinue == true && Time.time > this.transitionTime)
                    {
                        this.initContinue = false;
                        this.loadingFinished = true;

                        this.menuSplash.SplashText.text = "Loading:\n\tFINISHED";

                        // Boot analytics run before GAME_MENU so that openTime and its first
                        // increment time are loaded before the minute counter below starts.
                        this.doBootAnalytics();

                        this.DoGarbageCollect(true);

                        this.SetState(eGameState.GAME_MENU);
                    }
                }
                break;
            case eGameState.GAME_PLAY:
                {
                    // The career clock runs during play except while the run is starting,
                    // continuing or finishing.
                    if (this.gameMode == eGameMode.MODE_CAREER && 
                        this.skater.SkaterState != CSkater.eSkaterState.SKATER_RUNSTART && 
                        this.skater.SkaterState != CSkater.eSkaterState.SKATER_CONTINUE && 
                        this.skater.SkaterState != CSkater.eSkaterState.SKATER_FINISH)
                    {
                        this.timeRemaining -= Time.deltaTime;

                        // At zero the clock is clamped and timeEnded set; if the player has no
                        // base score, OutOfTime is called only while the skater is rolling or
                        // crouched. Otherwise the check repeats each frame with time held at 0.
                        if (this.timeRemaining <= 0.0f)
                        {
                            this.timeEnded = true;
                            this.timeRemaining = 0.0f;

                            if (this.ScoreManager.BaseScore == 0)
                            {
                                if (this.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING ||
                                    this.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED)
                                {
                                    this.OutOfTime();
                                }
                            }
                        }
                    }
                }
                break;
        }

        // Outside loading, one minute is added each time Time.time passes incrementOpenTime and is
        // written to the save at once; a saved 120 becomes 123 after about three minutes.
        if (this.gameState != eGameState.GAME_LOAD && Time.time > this.incrementOpenTime)
        {
            this.openTime++;
            this.incrementOpenTime = Time.time + 60.0f;

            this.SaveManager.Save.OpenTime = this.openTime;
        }
    }

    void doBootAnalytics()
    {
        // Starts the minute counter that Update advances, using the saved open time as its base.
        this.incrementOpenTime = Time.time + 60.0f;
        this.openTime = this.SaveManager.Save.OpenTime;

        int bootTimes = this.SaveManager.Save.BootTimes;

        // The first load sends only firstLoad and clears the flag; later boots send two events
        // with purchase, progress and earnings figures.
        if (this.SaveManager.Save.FirstLoad == true)
        {
            this.SaveManager.Save.FirstLoad = false;

            Analytics.CustomEvent("firstLoad");
        }
        else
        {
            Analytics.CustomEvent("bootPart1", new Dictionary<string, object>
            {
                { "times", bootTimes.ToString() },
                { "time", this.openTime.ToString() },
                // casBought
                { "casBought", this.CasManager.TotalPurchased.ToString() },
                // tricksBought
                { "tricksBought", this.SkaterActionManager.TotalPurchased.ToString() },
                // trickUpsBought
                { "trickUpsBought", this.SkaterActionManager.TotalUpgradesPurchased.ToString() },
                // perkUpsBought
                { "perkUpsBought", this.PerksManager.TotalUpgradesPurchased.ToString() },
                // cratesBought
                { "cratesBought", this.SaveManager.Save.PurchasedCrates },
                // careerProg
                { "careerProg", this.CareerManager.GetCareerProgression().ToString() },
                // endlessProg
                { "endlessProg", this.EndlessManager.GetEndlessProgression().ToString() },
            });

            Analytics.CustomEvent("bootPart2", new Dictionary<string, object>
            {
                { "times", bootTimes.ToString() },
                { "time", this.openTime.ToString() },
                // coinsEarned
                { "coinsEarned", this.SaveManager.Save.EarnedCoins },
                // drinksEarned
                { "drinksEarned", this.SaveManager.Save.EarnedDrinks },
                // cratesEarnedC
                { "cratesEarnedC", this.SaveManager.Save.EarnedCommonCrates },
                // cratesEarnedR
                { "cratesEarnedR", this.SaveManager.Save.EarnedRareCrates },
                // cratesEarnedE
                { "cratesEarnedE", this.SaveManager.Save.EarnedEpicCrates },

                { "coinBalance", this.InventoryManager.Coins.ToString() },
                { "drinkBalance", this.InventoryManager.Drinks.ToString() },
                { "crateBalance", this.InventoryManager.GetTotalCrates().ToString() },
            });
        }

        // BootTimes grows by one on each boot, including the first, and the events report the
        // count from before this increase.
        this.SaveManager.Save.BootTimes = bootTimes + 1;
    }

    void setSettings()
    {
        // A negative saved quality means none has been chosen, so one is picked from system memory
        // and the element toggles are set to match; a chosen quality is left as it is.
        if (this.SaveManager.Save.Quality < 0)
        {
            // Tiers in MB: 5000 gives 3, 3500 gives 2, 3000 gives 1 and 2000 gives 0.
            if (SystemInfo.systemMemorySize > 4400)
            {
                this.SaveManager.Save.Quality = 3;
            }
            else if (SystemInfo.systemMemorySize > 3400)
            {
                this.SaveManager.Save.Quality = 2;
            }
            else if (SystemInfo.systemMemorySize > 2400)
            {
                this.SaveManager.Save.Quality = 1;
            }
            else
            {
                this.SaveManager.Save.Quality = 0;
            }

            // Levels 3 and 2 turn on all four elements, level 1 turns off shadows, and level 0
            // turns all four off.
            switch (this.SaveManager.Save.Quality)
            {
                case 3:
                    this.SaveManager.Save.PedsOn = true;
                    this.SaveManager.Save.PropsOn = true;
                    this.SaveManager.Save.VehiclesOn = true;
                    this.SaveManager.Save.ShadowsOn = true;
                    break;
                case 2:
                    this.SaveManager.Save.PedsOn = true;
                    this.SaveManager.Save.PropsOn = true;
                    this.SaveManager.Save.VehiclesOn = true;
                    this.SaveManager.Save.ShadowsOn = true;
                    break;
                case 1:
                    this.SaveManager.Save.PedsOn = true;
                    this.SaveManager.Save.PropsOn = true;
                    this.SaveManager.Save.VehiclesOn = true;
                    this.SaveManager.Save.ShadowsOn = false;
                    break;
                case 0:
                    this.SaveManager.Save.PedsOn = false;
                    this.SaveManager.Save.PropsOn = false;
                    this.SaveManager.Save.VehiclesOn = false;
                    this.SaveManager.Save.ShadowsOn = false;
                    break;
            }
        }

        // The settings menu button is set from the saved quality in both cases.
        this.MenuManager.menuSettings.btnSetQuality(this.SaveManager.Save.Quality);
    }

    void setGameElements()
    {
        // Each saved toggle is applied to its manager or field and mirrored onto the front end
        // settings toggle; effects are switched on and post processing off without reading the
        // save.
        this.CasManager.TogglePedestrians(this.SaveManager.Save.PedsOn);
        this.MenuManager.menuFrontEnd.menuSettings.pedsToggle.isOn = this.SaveManager.Save.PedsOn;

        this.CreateProps = this.SaveManager.Save.PropsOn;
        this.MenuManager.menuFrontEnd.menuSettings.propsToggle.isOn = this.SaveManager.Save.PropsOn;

        this.CreateVehicles = this.SaveManager.Save.VehiclesOn;
        this.MenuManager.menuFrontEnd.menuSettings.vehiclesToggle.isOn = this.SaveManager.Save.VehiclesOn;
        
        this.FxManager.ToggleEffects(true);

        this.CameraManager.ToggleShadows(this.SaveManager.Save.ShadowsOn);
        this.MenuManager.menuFrontEnd.menuSettings.shadowsToggle.isOn = this.SaveManager.Save.ShadowsOn;

        this.AmbienceManager.TogglePostProcessing(false);
    }

    public void ToggleGameElement(eElementType element, bool elementState)
    {
        // Only PEDS, PROPS, VEHICLES and SHADOWS have cases; BUILDINGS, FX and POSTPROCESSING fall
        // through and change nothing.
        switch (element)
        {
            case eElementType.PEDS:
                {
                    this.CasManager.TogglePedestrians(elementState);
                }
                break;
            case eElementType.PROPS:
                {
                    this.CreateProps = elementState;
                }
                break;
            case eElementType.VEHICLES:
                {
                    this.CreateVehicles = elementState;
                }
                break;
            case eElementType.SHADOWS:
                {
                    this.CameraManager.ToggleShadows(elementState);
                }
                break;
        }
    }
    #endregion

    #region for_animator
    /// <summary>
    /// Element kinds passed to ToggleGameElement.
    /// </summary>
    public enum eElementType
    {
        PEDS,
        PROPS,
        VEHICLES,
        BUILDINGS,
        FX,
        SHADOWS,
        POSTPROCESSING
    }

#region game_mode

    public enum eGameMode
    {
        MODE_CAREER,
        MODE_ENDLESS,
        MODE_MULTIPLAYER,
        MODE_FREEPLAY // never set here: a mode of another version, so tests against it stay false
    }
    #endregion

    public void TryTestPiece()
    {
        // A loaded test piece is unloaded and deactivated first; failing that, a loaded test level
        // is unloaded. Only one of the two is cleared per call.
        if (this.CareerManager.TestPiece != null)
        {
            this.CareerManager.TestPiece.Unload();
            this.CareerManager.TestPiece.gameObject.GetComponent<CContainer>().Unload();
            this.CareerManager.TestPiece.gameObject.SetActive(false);
            this.CareerManager.TestPiece = null;
        }
        else if (this.CareerManager.TestLevel != null)
        {
            this.CareerManager.TestLevel.Unload();
            this.CareerManager.TestLevel.gameObject.GetComponent<CContainer>().Unload();
            this.CareerManager.TestLevel = null;
        }

        // Anything under TestPieceRoot becomes the new test piece and level; either may be null
        // when its component is missing.
        if (this.TestPieceRoot.childCount > 0)
        {
            this.CareerManager.TestPiece = this.TestPieceRoot.GetComponentInChildren<CEndlessPiece>();
            this.CareerManager.TestLevel = this.TestPieceRoot.GetComponentInChildren<CLevel>();

            if (this.CareerManager.IsTesting() == true)
            {
                if (this.CareerManager.TestLevel != null)
                {
                    for (int c = 0; c < (int)this.CareerManager.NumCities; ++c)
                    {
                        for (int s = 0; s < this.CareerManager.Cities[c].Spots.Count; ++s)
                        {
                            // Every city and spot is checked, so when several spots share the
                            // level name the last match sets the current city and spot.
                            if (this.CareerManager.TestLevel.gameObject.name == this.CareerManager.Cities[c].Spots[s].LevelName)
                            {
                                this.CareerManager.CurrentCityIndex = c;
                                this.CareerManager.CurrentSpotIndex = s;
                            }
                        }
                    }
                }

                // Testing skips the entry menus and goes straight into a career entry with run
                // stats, after updating global progression.
                this.BypassEntryMenus = true;

                this.RewardManager.UpdateGlobalProgression();

                this.GameMode = eGameMode.MODE_CAREER;
                this.MenuManager.NextEntryState = CMenuEntry.eEntryState.ENTRY_RUNSTATS;
                this.MenuManager.SetState(CMenuManager.eMenuState.MENU_ENTRY);
            }
        }
    }
#endregion
}
