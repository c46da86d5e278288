/*
 * Plays every sound in the game through a pool of twelve AudioSource objects that Initialize
 * creates as children of this manager, so at most twelve clips can sound at once. Gameplay code
 * calls SoundEvent, menus call PlayMenuSound, and level triggers call TriggeredSound,
 * DoSoundTrigger and the terrain, checkpoint and layer methods, which turn terrain and ambience
 * enums into SoundEvent cases. New clips start only in PlaySound, which the replay helpers also
 * call, and sources are matched by clip name. The manager remembers the clip it picked for each
 * ground, override, grind, slide, power-slide and ambience loop, so later events can stop or
 * restart that exact clip. Initialize must run first, then PostInitialize, before any sound call.
 */
using PelroDor.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

// Manages all sounds
public class CSoundManager : MonoBehaviour
{
    #region EVENTS
    // Sounds that Automagically happen from Gameplay
    public enum eSoundEvent
    {
        // SFX
        NONE = 0,

        /// <summary>
        /// PAUSE and UNPAUSE play nothing. They pause every playing source and later resume the
        /// same ones, and until UNPAUSE the paused sources are passed over when PlaySound looks for
        /// a free source.
        /// </summary>
        PAUSE,
        UNPAUSE,

        /// <summary>
        /// RUNSTART starts two clips at once, the start effect and its voice line, so it takes two
        /// sources.
        /// </summary>
        RUNSTART,
        CONTINUE,

        /// <summary>
        /// BAIL starts bailLoop looping, and only POSTBAIL or POSTBAILVO stops it. POSTBAILVO also
        /// plays a random voice clip.
        /// </summary>
        BAIL,
        POSTBAIL,
        POSTBAILVO,

        /// <summary>
        /// POWERSLIDE remembers the clip it picked so that BOARDDROP, ToggleSfx and
        /// StopAllSkateAudio can stop that same clip.
        /// </summary>
        POWERSLIDE,
        BOARDDROP,

        OLLIE_READY,
        /// <summary>
        /// OLLIE and ROLLOFF share the take-off handling. Only OLLIE adds the pop sound and the
        /// ollie dust effect.
        /// </summary>
        OLLIE,
        ROLLOFF,
        LAND,

        FLIPTRICK,
        STARTGRAB,
        RELEASEGRAB,
        WALLPLANT,
        WALLSLIDE,
        SPIN,
        /// <summary>
        /// The five LANDCOMBO values must stay contiguous and in this order, because the handler
        /// indexes landCombo by the offset from LANDCOMBO01. For example, LANDCOMBO04 gives offset
        /// 3 and plays landCombo[3].
        /// </summary>
        LANDCOMBO01, // Modest
        LANDCOMBO02,
        LANDCOMBO03, // Killin' it!
        LANDCOMBO04,
        LANDCOMBO05, // Sick Combo!

        /// <summary>
        /// The five GOALCOMPLETE values index goalComplete by their offset from GOALCOMPLETE01 in
        /// the same way, so they must stay contiguous.
        /// </summary>
        GOALCOMPLETE01,
        GOALCOMPLETE02,
        GOALCOMPLETE03, // Crisis Averted
        GOALCOMPLETE04,
        GOALCOMPLETE05, // Career Advancement
        GOALPROGRESS,
        CLEARGAP,
        LOSEBALANCE,
        EMOTE_HIGH01,
        EMOTE_HIGH02,
        EMOTE_HIGH03,
        EMOTE_WIN,

        /// <summary>
        /// ROLL values set the base surface the board rolls on. A repeated event for the surface
        /// already set is ignored unless ForceReplayRollSfx is raised.
        /// </summary>
        ROLL_BRICK,
        ROLL_CONCRETE,
        ROLL_SIDEWALK,
        ROLL_WOOD,
        ROLL_METAL,

        /// <summary>
        /// Each GRIND value chooses a whole set of grind and slide clips for the rail or ledge
        /// material. It does not by itself mean the skater is grinding.
        /// </summary>
        GRIND_CONCRETE,
        GRIND_METAL,
        GRIND_ELECTRICWIRE,
        GRIND_RUBBERWIRE,

        /// <summary>
        /// The AMB values are reached from doAmbienceEvent. Each one swaps the single ambience loop
        /// only when the clip differs from the one already set.
        /// </summary>
        AMB_SHOP,
        AMB_STREETS,
        AMB_CLOUDS,
        AMB_SUBWAYS,
        AMB_ROOFTOPS,

        /// <summary>
        /// OVERRIDE values lay a temporary surface over the base ROLL surface while the skater is
        /// inside an override volume. OVERRIDE_EXIT drops it and returns to the base loop.
        /// </summary>
        OVERRIDE_BRICK,
        OVERRIDE_CONCRETE,
        OVERRIDE_SIDEWALK,
        OVERRIDE_WOOD,
        OVERRIDE_METAL,
        OVERRIDE_EXIT,

        // Bases of consecutive runs, as aliases so no event number moves: the n-th goal or
        // training objective plays the n-th goal-complete sound.
        GOALSALL0 = GOALCOMPLETE01,
        /// <summary>
        /// SoundEvent has no default case, so only offsets 0 to 4 from these aliases make a sound.
        /// For example, OBJECTIVE_FIRST + 4 equals GOALCOMPLETE05, while OBJECTIVE_FIRST + 5
        /// reaches GOALPROGRESS instead of a sixth goal sound.
        /// </summary>
        OBJECTIVE_FIRST = GOALCOMPLETE01
    }

    // SFX that trigger in response to non gameplay events, like shop purchases or crate opening
    public enum eMenuSound
    {
        // SFX
        MENU_STARTLOADING,
        MENU_STOPLOADING,

        BTN_BACK, // i.e. < BACK, RUN AGAIN?

        BTN_ACCEPT,  // i.e. YES (including spinning perk, please accept rewards)
        BTN_DENY,  // i.e. NO

        BUY_WITHCOINS,
        BUY_WITHDRINKS,
        COINS_UPSELL,
        DRINKS_UPSELL,
        BUY_CAREERSPOTREWARD,
        BUY_CLOTHES,
        BUY_TRICK,
        /// <summary>
        /// Upgrade levels 01 to 09 all play menuButtonBuyTrickUpgrade, with the pitch raised 0.1
        /// per level above 01. Level 10 plays the separate max clip at normal pitch, so these ten
        /// values must stay in order.
        /// </summary>
        BUY_TRICKUP01,
        BUY_TRICKUP02,
        BUY_TRICKUP03,
        BUY_TRICKUP04,
        BUY_TRICKUP05,
        BUY_TRICKUP06,
        BUY_TRICKUP07,
        BUY_TRICKUP08,
        BUY_TRICKUP09,
        BUY_TRICKUP10,
        /// <summary>
        /// Perk upgrade levels follow the same rule as trick upgrades: 01 to 09 step the pitch up
        /// and 10 plays the max clip.
        /// </summary>
        BUY_PERKUP01,
        BUY_PERKUP02,
        BUY_PERKUP03,
        BUY_PERKUP04,
        BUY_PERKUP05,
        BUY_PERKUP06,
        BUY_PERKUP07,
        BUY_PERKUP08,
        BUY_PERKUP09,
        BUY_PERKUP10,

        BTN_TURNAROUND,
        BTN_TRANSFER,
        BTN_SPIN,
        BTN_GRAB,
        BTN_STARTCAREER,
        BTN_STARTENDLESS,
        BTN_PAUSE,
        BTN_RESUME,
        BTN_ENDRUN,

        PERKSPIN_START,
        /// <summary>
        /// The three SHOW values index menuPerkSpinResult by their offset from PERKSPIN_SHOW01.
        /// Only SHOW03 also stops the looping spin sound, so the spin keeps going after SHOW01 or
        /// SHOW02 unless SHOW03 follows.
        /// </summary>
        PERKSPIN_SHOW01, // Heart Full of Soul
        PERKSPIN_SHOW02, // Bone Brittleness
        PERKSPIN_SHOW03, // nothing
        TIMER_BEEP,

        BUY_HEADSTART,
        BUY_DOUBLEHEADSTART,
        BUY_SUBWAYS,
        BUY_ROOFTOPS,
        BUY_CLOUDS,

        BUY_PERK1,    // Coin Magnet I - III
        BUY_PERK2,    // Stoke Extractor I - III
        BUY_PERK3,    // Lucky Charm I - III

        SHOW_UNLOCK,  // Named Crate, Gear, Trick, etc.
        TAKE_CITY,    // City Summary (didn't finish crisis)
        TAKE_SPOT,    // Earned a Crisis Spot
        TAKE_STOKEN,  // Scored around 500 stoke in one trick.
        TAKE_ENDLESSTIER, // Furthest Tier
        TAKE_ENDLESSDISTANCE, // Furthest Distance, every 500'
        TAKE_HIGHSCORE, // New highest stoke in one trick
        TAKE_HIGHCOMBO, // New highest combo
        TAKE_COINS,
        TAKE_DRINKS,
        TAKE_TRICK,
        TAKE_PERK,
        TAKE_GEARCOMMON,
        TAKE_GEARRARE,
        TAKE_GEAREPIC,
        /// <summary>
        /// The IDLE crate sounds are one-shots that CRATES_CLOSE stops together if any of them is
        /// still sounding.
        /// </summary>
        CRATE_COMMONDROP,
        CRATE_COMMONOPEN,
        CRATE_COMMONIDLE,
        CRATE_RAREDROP,
        CRATE_RAREOPEN,
        CRATE_RAREIDLE,
        CRATE_EPICDROP,
        CRATE_EPICOPEN,
        CRATE_EPICIDLE,
        SHIPMENT_COMMONDROP,
        SHIPMENT_RAREDROP,
        SHIPMENT_EPICDROP,
        SHIPMENT_OPEN,
        CRATES_CLOSE,
        /// <summary>
        /// MALLCOP_ENTER remembers its random pick so that MALLCOP_DISCARD or MALLCOP_PURCHASE can
        /// cut it off before playing the outcome.
        /// </summary>
        MALLCOP_ENTER,
        MALLCOP_DISCARD,
        MALLCOP_PURCHASE
    }

    public enum eAmbienceSound
    {
        /// <summary>
        /// doAmbienceEvent has no case for NONE or UNUSED, so a checkpoint or layer with either
        /// value leaves the current ambience playing.
        /// </summary>
        NONE,
        SHOP,
        UNUSED,
        STREETS,
        CLOUDS,
        SUBWAYS,
        ROOFTOPS
    }

    public enum eSoundTrigger
    {
        GAPALARM,
        HITDUMPSTER,
        SHATTERGLASS,
        COIN,
        TURNAROUNDSKID,
        TURNAROUNDDENIED,
        LARGECOIN,
        DRINK,
        LETTER,
        COMMONCRATE,
        RARECRATE,
        CHECKPOINT,
        CAREERPICKUP,
        PIGEON,
        SEAGULL,
        PED_STARTLE,
        PED_CHEER,
        /// <summary>
        /// DoSoundTrigger returns at once for _NONE_ and plays nothing. Trigger objects can carry
        /// this value without effect.
        /// </summary>
        _NONE_,
        STAIRPLANKS,
        EPICCRATE,
        BOOST,
        BARRELEXPLODE,
        CAMERAEXPLODE,
        DONUTEXPLODE,
        GRATEEXPLODE,
        /// <summary>
        /// RAMPDAMAGE01 and RAMPDAMAGE02 play rampDamageLevels[0] and rampDamageLevels[1], so that
        /// array needs at least two clips.
        /// </summary>
        RAMPDAMAGE01,
        RAMPDAMAGE02,
        RAMPBREAK,
        VEHICLETOUCH,
        VEHICLEBAIL,
        ELECTRICITY,
        GOOP,
        CARHORN,
        POLICESIREN,
        TRUCKHORN,
        BOOSTLAYER,
        QPPUMP,
        /// <summary>
        /// LIMBIMPACT plays only when a random value falls above 0.4, which is about six calls in
        /// ten.
        /// </summary>
        LIMBIMPACT,
        CROSS_LAYERUP,
        CROSS_LAYERDOWN,
        CROSS_TIERUP,
        CROSS_TIERDOWN,
        SPEEDUP,
        SPEEDDOWN,
        FINISH,
        FINISHFX,
        LASTLETTER,
        FALLKILL
    }

    public enum eTerrainSound
    {
        /// <summary>
        /// doTerrainEvent has no case for NONE, so a trigger or checkpoint with NONE leaves the
        /// current ground loop as it is.
        /// </summary>
        NONE,
        BRICK,
        CONCRETE,
        SIDEWALK,
        WOOD,
        METAL
    }
    #endregion

    #region SOUNDS
    // SFX
    [Header("Start / Retry")]
    public AudioClip runstartSound;
	/// <summary>
	/// Played in the same RUNSTART event as runstartSound, on a second source.
	/// </summary>
	public AudioClip runstartVO;
    public AudioClip continueSound;

    [Space]
    [Header("Buttons")]
    public AudioClip menuButtonBack;  // i.e. < BACK, RUN AGAIN?

    public AudioClip menuButtonAccept;    // i.e. YES (including spinning perk, please accept rewards)
    public AudioClip menuButtonDeny;    // i.e. NO

    public AudioClip menuButtonBuyWithCoins;
    public AudioClip menuButtonBuyWithDrinks;
    public AudioClip menuButtonBuyCareerSpotReward;
    public AudioClip menuButtonBuyClothes;
    public AudioClip menuButtonBuyTrick;
    /// <summary>
    /// Used for upgrade levels 1 to 9, with a pitch that rises per level.
    /// menuButtonBuyTrickUpgradeMax is used only for level 10.
    /// </summary>
    public AudioClip menuButtonBuyTrickUpgrade;
    public AudioClip menuButtonBuyTrickUpgradeMax;
    /// <summary>
    /// Used for perk upgrade levels 1 to 9 with rising pitch. The Max clip is used for level 10.
    /// </summary>
    public AudioClip menuButtonBuyPerkUpgrade;
    public AudioClip menuButtonBuyPerkUpgradeMax;

    public AudioClip hudButtonTurnaround;
    public AudioClip hudButtonTransfer;
    public AudioClip hudButtonSpin;
    public AudioClip hudButtonGrab;

    public AudioClip hudButtonPause ;
    public AudioClip menuButtonResume;

    public AudioClip menuButtonCareer;
    public AudioClip menuButtonEndless;
    public AudioClip menuButtonEndRun;

    public AudioClip menuButtonBuyHeadStart;
    public AudioClip menuButtonBuyDoubleHeadStart;
    public AudioClip menuButtonBuySubways;
    public AudioClip menuButtonBuyRooftops;
    public AudioClip menuButtonBuyClouds;

    public AudioClip menuButtonBuyPerk1; // Coin Magnet I - III
    public AudioClip menuButtonBuyPerk2; // Stoke Extractor I - III
    public AudioClip menuButtonBuyPerk3; // Lucky Charm I - III

    public AudioClip menuButtonTakeCareerCity;
    public AudioClip menuButtonTakeCareerSpot;
    public AudioClip menuButtonTakeFurthestTier;
    public AudioClip menuButtonTakeFurthestDistance;
    public AudioClip menuButtonTakeHighScore;
    public AudioClip menuButtonTakeHighCombo;
    public AudioClip menuButtonTakeCoins;
    public AudioClip menuButtonTakeDrink;
    public AudioClip menuButtonTakeTrick;
    public AudioClip menuButtonTakePerk;
    public AudioClip menuButtonTakeGearCommon;
    public AudioClip menuButtonTakeGearRare;
    public AudioClip menuButtonTakeGearEpic;

    [Space]
    [Header("UI")]
    public AudioClip menuLoading;

    /// <summary>
    /// Upsell clips are played through PlayMenuSound, so they are skipped while effects are off or
    /// the game is loading.
    /// </summary>
    public AudioClip menuCoinsUpsell;
    public AudioClip menuDrinksUpsell;

    public AudioClip menuPerkSpin;
    /// <summary>
    /// Indexed 0 to 2 by the PERKSPIN_SHOW values, so this array needs at least three clips.
    /// </summary>
    public AudioClip[] menuPerkSpinResult; 

    public AudioClip menuUnlockShow; // Named Crate, Gear, Trick, etc.

    /// <summary>
    /// The Idle clips are also stopped as a group by CRATES_CLOSE.
    /// </summary>
    public AudioClip menuCrateCommonDrop;
    public AudioClip menuCrateCommonOpen;
    public AudioClip menuCrateCommonIdle;

    public AudioClip menuCrateRareDrop;
    public AudioClip menuCrateRareOpen;
    public AudioClip menuCrateRareIdle;

    public AudioClip menuCrateEpicDrop;
    public AudioClip menuCrateEpicOpen;
    public AudioClip menuCrateEpicIdle;

    public AudioClip menuShipmentCommonDrop;
    public AudioClip menuShipmentRareDrop;
    public AudioClip menuShipmentEpicDrop;
    public AudioClip menuShipmentOpen;

    /// <summary>
    /// The mallcop arrays, like every clip array read with a random index here, need at least one
    /// clip. Random.Range(0, 0) returns 0, and indexing an empty array throws.
    /// </summary>
    public AudioClip[] menuMallcopEnter;
    public AudioClip[] menuMallcopDiscard;
    public AudioClip[] menuMallcopPurchase;
    #endregion

    #region BAIL
    [Space]
    [Header("Bail")]
    public AudioClip[] bailHitSound;
    /// <summary>
    /// Read only by the LIMBIMPACT trigger, not by the BAIL event.
    /// </summary>
    public AudioClip[] bailLimbSound;
    public AudioClip[] bailHitVO;
    /// <summary>
    /// Started looping on BAIL, and stopped only by POSTBAIL or POSTBAILVO.
    /// </summary>
    public AudioClip bailLoop;
    public AudioClip[] bailPostVO;
    #endregion

    #region TRICK
    [Space]
    [Header("Tricks")]
    public AudioClip bigOllieReady;
    /// <summary>
    /// One random clip from ollie or land is played per take-off or landing event.
    /// </summary>
    public AudioClip[] ollie;
    public AudioClip[] land;

    /// <summary>
    /// Played without looping and restarted from the beginning on every take-off. Landing, bailing
    /// or turning effects off stops it.
    /// </summary>
    public AudioClip wheelsSpin;
    public AudioClip boardFlip;

    public AudioClip[] grabBoard;
    public AudioClip[] releaseBoard;
    /// <summary>
    /// manualPointLoop and grabPointLoop loop while a manual or grab lasts. Landing, boosting,
    /// bailing and the stop-all paths stop them.
    /// </summary>
    public AudioClip manualPointLoop;
    public AudioClip grabPointLoop;

    /// <summary>
    /// Indexed 0 to 4 by the LANDCOMBO events, so this array needs five clips.
    /// </summary>
    public AudioClip[] landCombo;

    /// <summary>
    /// One clip is used for both the plant and the release of a wall plant. A WALLPLANT event also
    /// stops wallSlide.
    /// </summary>
    public AudioClip[] wallplantOnOff;
    public AudioClip wallSlide;
    public AudioClip spin;
    #endregion

    #region EMOTES
    /// <summary>
    /// The clip picked here is kept in powerSlideSound so that it can be stopped later.
    /// </summary>
    public AudioClip[] powerSlide;
    public AudioClip[] dropBoard;

    public AudioClip[] loseBalance;

    public AudioClip[] emoteHigh01;
    public AudioClip[] emoteHigh02;
    public AudioClip[] emoteHigh03;
    public AudioClip[] emoteWin;
    #endregion

    #region Gameplay
    /// <summary>
    /// goalComplete is indexed 0 to 4 by the GOALCOMPLETE events, so it needs five clips.
    /// </summary>
    [Space]
    [Header("Misc")]
    public AudioClip[] goalComplete;
    public AudioClip goalProgress;
    public AudioClip clearGap;
    /// <summary>
    /// timerBeep is played from PlayMenuSound, so it follows the menu rules: silent while loading
    /// or while effects are off.
    /// </summary>
    public AudioClip timerBeep;
    #endregion

    #region ROLL
    /// <summary>
    /// Each ROLL or OVERRIDE event picks one loop at random from the surface's array and keeps it
    /// until the surface changes again.
    /// </summary>
    [Space]
    [Header("Rolling")]
    public AudioClip[] rollBrickLoop;
    public AudioClip[] rollConcreteLoop;
    public AudioClip[] rollSidewalkLoop;
    public AudioClip[] rollWoodLoop;
    /// <summary>
    /// A one-shot played on entering wood, on take-off and on landing while on wood. The pick is
    /// shared by base and override wood.
    /// </summary>
    public AudioClip[] rollWoodOnOff;
    public AudioClip[] rollMetalLoop;
    public AudioClip[] rollMetalOnOff;
    #endregion

    #region GRIND
    /// <summary>
    /// Each GRIND event picks one clip from every grind array of its material. Together with the
    /// slide arrays, these become the current grind and slide set.
    /// </summary>
    [Space]
    [Header("Grinds")]
    public AudioClip[] grindConcreteOn;
    public AudioClip[] grindConcreteOff;
    public AudioClip[] grindConcreteLoop;
    public AudioClip[] grindMetalOn;
    public AudioClip[] grindMetalOff;
    public AudioClip[] grindMetalLoop;
    /// <summary>
    /// The wire materials have one OnOff array, and the on and off clips are drawn from it
    /// independently, so they can be the same clip or different ones.
    /// </summary>
    public AudioClip[] grindElectricWireOnOff;
    public AudioClip[] grindElectricWireLoop;
    public AudioClip[] grindRubberWireOnOff;
    public AudioClip[] grindRubberWireLoop;
    #endregion

    #region SLIDE
    /// <summary>
    /// Slide arrays are chosen in the same GRIND event as the grind arrays. A grind event decides
    /// the clips for both grinding and sliding.
    /// </summary>
    [Space]
    [Header("Slides")]
    public AudioClip[] slideConcreteOn;
    public AudioClip[] slideConcreteOff;
    public AudioClip[] slideConcreteLoop;
    public AudioClip[] slideMetalOn;
    public AudioClip[] slideMetalOff;
    public AudioClip[] slideMetalLoop;
    public AudioClip[] slideElectricWireOnOff;
    public AudioClip[] slideElectricWireLoop;
    public AudioClip[] slideRubberWireOnOff;
    public AudioClip[] slideRubberWireLoop;
    #endregion

    #region AMB
    /// <summary>
    /// The AMB events compare these clips by reference with ambientLoop to decide whether the
    /// ambience must change.
    /// </summary>
    [Space]
    [Header("Ambience")]
    public AudioClip shopAmbience;
    public AudioClip streetsAmbience;
    public AudioClip cloudsAmbience;
    public AudioClip subwaysAmbience;
    public AudioClip rooftopsAmbience;
    #endregion

    #region SOUND TRIGGERS
    /// <summary>
    /// Each pedestrian or bird trigger plays one random clip from its array.
    /// </summary>
    [Space]
    [Header("Peds")]
    public AudioClip[] pigeon;
    public AudioClip[] seagull;
    public AudioClip[] pedStartle;
    public AudioClip[] pedCheer;

    [Space]
    [Header("Sound Triggers")]
    public AudioClip gapAlarm;
    public AudioClip[] hitDumpster;
    public AudioClip[] shatterGlass;
    public AudioClip[] turnaroundSkid;
    public AudioClip turnaroundDenied;

    /// <summary>
    /// Pickup clips are played once per trigger. The overlap fading in PlaySound lowers earlier
    /// copies when pickups repeat quickly.
    /// </summary>
    public AudioClip pickupCoin;
    public AudioClip pickupLargeCoin;
    public AudioClip pickupDrink;
    public AudioClip pickupLetter;
    public AudioClip pickupLastLetter;
    /// <summary>
    /// pickupCommonCrate is also layered under the rare and epic crate clips when those crates are
    /// picked up.
    /// </summary>
    public AudioClip pickupCommonCrate;
    public AudioClip pickupRareCrate;
    public AudioClip pickupEpicCrate;
    public AudioClip pickupCareer;

    public AudioClip checkpoint;
    public AudioClip stairPlanks;
    public AudioClip boost;
    public AudioClip boostLayer;

    /// <summary>
    /// Each explosion trigger plays one random clip from its array.
    /// </summary>
    public AudioClip[] barrelExplode;
    public AudioClip[] cameraExplode;
    public AudioClip[] donutExplode;
    public AudioClip[] grateExplode;
    /// <summary>
    /// Indexed 0 and 1 by the two ramp damage triggers.
    /// </summary>
    public AudioClip[] rampDamageLevels;
    public AudioClip rampBreak;
    public AudioClip[] vehicleTouch;
    public AudioClip[] vehicleBail;
    public AudioClip electricity;
    public AudioClip[] goop;
    public AudioClip[] carHorn;
    public AudioClip[] policeSiren;
    public AudioClip[] truckHorn;
    public AudioClip[] qpPump;

    public AudioClip crossLayerUp;
    public AudioClip crossLayerDown;

    public AudioClip crossTierUp;
    public AudioClip crossTierDown;

    public AudioClip speedUp;
    public AudioClip speedDown;

    public AudioClip finish;
    /// <summary>
    /// FINISHFX draws three picks from finishFx, and the same clip can come up more than once.
    /// </summary>
    public AudioClip[] finishFx;

    public AudioClip[] fallKill;

    /// <summary>
    /// When set, the next ROLL event restarts the ground loop even if the surface has not changed.
    /// ToggleSfx sets it, and the ROLL handling or StopAllSkateAudio clears it.
    /// </summary>
    [HideInInspector]
    public bool ForceReplayRollSfx = false;

    /// <summary>
    /// When set, the next AMB event restarts its loop even if the same ambience is already chosen.
    /// StopAllSkateAudio and the AMB handling clear it.
    /// </summary>
    [HideInInspector]
    public bool ForceReplayAmbience = false;

    /// <summary>
    /// The fixed pool of sources made in Initialize. PlaySound takes a free source from it or
    /// replaces a busy one.
    /// </summary>
    private AudioSource[] audioSources;
    /// <summary>
    /// Either maxVolume or 0, depending on the effects setting. Gameplay sounds are still started
    /// at 0 when effects are off.
    /// </summary>
    private float sfxVolume;
    private float ambienceVolume;
    /// <summary>
    /// The volume used for effects and ambience when each one is on. These are never set between 0
    /// and 1.
    /// </summary>
    private float maxVolume = 1f;
    /// <summary>
    /// A one-time pitch for the next clip PlaySound starts. PlaySound applies it and then resets it
    /// to 1, so it affects only that clip.
    /// </summary>
    private float soundPitch = 1f;

    /// <summary>
    /// Set by Initialize. Every later method reads the save, menu, skater, action and mode state
    /// through it.
    /// </summary>
    private CGame game;

    /// <summary>
    /// The base surface set by the last ROLL event that acted. NONE means no surface yet, or that
    /// StopAllSkateAudio has run.
    /// </summary>
    private eSoundEvent groundEvent = eSoundEvent.NONE;

    /// <summary>
    /// These fields hold the clips picked for the current surface, grind material and ambience, so
    /// that StopSound and ReplaySound target those same clips. Null means none has been picked yet.
    /// </summary>
    private AudioClip skateGroundLoop = null;
    /// <summary>
    /// Shared by base and override wood events, so an OVERRIDE_WOOD pick replaces the base wood
    /// pick too.
    /// </summary>
    private AudioClip skateWoodOnOff = null;
    private AudioClip skateMetalOnOff = null;
    /// <summary>
    /// The grind set is replaced as a whole by each GRIND event and played on LAND while IsGrinding
    /// is true.
    /// </summary>
    private AudioClip skateGrindLoop = null;
    private AudioClip skateGrindOn = null;
    private AudioClip skateGrindOff = null;
    /// <summary>
    /// The slide set is chosen together with the grind set and used when IsSliding is true.
    /// </summary>
    private AudioClip skateSlideLoop = null;
    private AudioClip skateSlideOn = null;
    private AudioClip skateSlideOff = null;
    /// <summary>
    /// The one current ambience loop. ToggleAmbience plays or stops it, and it stays set while
    /// ambience is off.
    /// </summary>
    private AudioClip ambientLoop = null;
    /// <summary>
    /// The power-slide clip picked last, so BOARDDROP can stop the same clip.
    /// </summary>
    private AudioClip powerSlideSound = null;
    /// <summary>
    /// The mallcop entry clip picked last. It is played without looping, and it is kept so the
    /// discard or purchase sound can cut it off.
    /// </summary>
    private AudioClip mallcopEnterLoop = null;

    /// <summary>
    /// Set by OVERRIDE events and reset to NONE by OVERRIDE_EXIT or StopAllSkateAudio. LAND and the
    /// wood and metal checks prefer it over the base surface.
    /// </summary>
    private eSoundEvent overrideGroundEvent = eSoundEvent.NONE;
    /// <summary>
    /// Null means no override is active. TriggeredTerrainSoundOverride uses this to ignore a second
    /// override volume while one is active.
    /// </summary>
    private AudioClip overrideSkateGroundLoop = null;
    #endregion

    /// <summary>
    /// The sources that PAUSE paused and that UNPAUSE will resume. The first pass in PlaySound
    /// skips them so a paused clip keeps its source.
    /// </summary>
    private List<AudioSource> pausedSources;

    /// <summary>
    /// Read from the save in PostInitialize and changed by ToggleSfx. PlayMenuSound plays nothing
    /// while it is false.
    /// </summary>
    private bool sfxOn;
    private bool ambienceOn;

    /// <summary>
    /// Read-only view of the effects setting for other code.
    /// </summary>
    public bool sfxEnabled { get { return sfxOn; } }

    /// <summary>
    /// Sets up the source pool and must run before any sound call, because PlaySound, StopSound and
    /// PAUSE all walk audioSources and pausedSources.
    /// </summary>
    public void Initialize(CGame _game)
    {
        game = _game;
        // Created before any sound can play, because PlaySound checks pausedSources for every free
        // source it considers.
        pausedSources = new List<AudioSource>();

        // Twelve separate GameObjects, each with its own AudioSource, give twelve channels.
        // Changing this count changes how many clips can overlap before PlaySound starts replacing
        // busy sources.
        audioSources = new AudioSource[] { new GameObject("Audio Source 1", typeof(AudioSource)).GetComponent<AudioSource>(),
            new GameObject("Audio Source 2", typeof(AudioSource)).GetComponent<AudioSource>(), new GameObject("Audio Source 3",
            typeof(AudioSource)).GetComponent<AudioSource>(), new GameObject("Audio Source 4", typeof(AudioSource)).GetComponent<AudioSource>(),
            new GameObject("Audio Source 5", typeof(AudioSource)).GetComponent<AudioSource>(), new GameObject("Audio Source 6", typeof(AudioSource)).GetComponent<AudioSource>(),
            new GameObject("Audio Source 7", typeof(AudioSource)).GetComponent<AudioSource>(), new GameObject("Audio Source 8", typeof(AudioSource)).GetComponent<AudioSource>(),
            new GameObject("Audio Source 9", typeof(AudioSource)).GetComponent<AudioSource>(), new GameObject("Audio Source 10", typeof(AudioSource)).GetComponent<AudioSource>(),
            new GameObject("Audio Source 11", typeof(AudioSource)).GetComponent<AudioSource>(), new GameObject("Audio Source 12", typeof(AudioSource)).GetComponent<AudioSource>()};

        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].loop = false;
            // Parenting them under the manager makes them share its lifetime: destroying the
            // manager's object destroys the pool with it.
            audioSources[i].gameObject.transform.SetParent(gameObject.transform);
        }
    }

    /// <summary>
    /// Needs game.SaveManager and the settings menu to exist, and must follow Initialize because it
    /// reads through game. It sets both volumes from the saved settings and updates the menu
    /// toggles to match.
    /// </summary>
    public void PostInitialize()
    {
        sfxOn = game.SaveManager.Save.SfxOn;
        sfxVolume = sfxOn ? maxVolume : 0f;
        // Keeps the settings toggle showing the saved value.
        game.MenuManager.menuFrontEnd.menuSettings.sfxToggle.isOn = sfxOn;

        ambienceOn = game.SaveManager.Save.AmbienceOn;
        ambienceVolume = ambienceOn ? maxVolume : 0f;
        game.MenuManager.menuFrontEnd.menuSettings.ambienceToggle.isOn = ambienceOn;
    }

    /// <summary>
    /// Turns effects on or off and writes the choice to the save. It does nothing when the setting
    /// is unchanged.
    /// </summary>
    public void ToggleSfx(bool on)
    {
        // Skipping the case where nothing changed avoids stopping loops again, or raising
        // ForceReplayRollSfx, on every toggle callback.
        if (sfxOn != on)
        {
            sfxOn = on;
            sfxVolume = sfxOn ? maxVolume : 0f;
            game.SaveManager.Save.SfxOn = sfxOn;

            if (sfxOn)
            {
                // The ground loop was stopped when effects went off, and groundEvent still names
                // the surface. Raising this flag makes the next ROLL event restart the loop
                // instead of ignoring it as a repeat.
                ForceReplayRollSfx = true;
            }
            else
            {
                // Only the skating loops are stopped here. One-shots already sounding finish at
                // the volume they started with, because sfxVolume is read only when a clip starts.
                StopSound(overrideSkateGroundLoop);
                StopSound(skateGroundLoop);
                StopSound(skateGrindLoop);
                StopSound(skateSlideLoop);
                StopSound(manualPointLoop);
                StopSound(grabPointLoop);
                StopSound(wallSlide);
                StopSound(wheelsSpin);
                StopSound(powerSlideSound);
            }
        }
    }

    /// <summary>
    /// Turns ambience on or off and writes the choice to the save. It does nothing when the setting
    /// is unchanged.
    /// </summary>
    public void ToggleAmbience(bool on)
    {
        if(ambienceOn != on)
        {
            ambienceOn = on;
            ambienceVolume = ambienceOn ? maxVolume : 0f;
            game.SaveManager.Save.AmbienceOn = ambienceOn;

            if(ambienceOn)
            {
                // ambientLoop stays set while ambience is off, so turning it back on resumes that
                // ambience. If no AMB event has happened yet, ambientLoop is null and nothing
                // plays.
                PlaySound(ambientLoop, true, ambienceVolume);
            }
            else
            {
                StopSound(ambientLoop);
            }
        }
    }

    /// <summary>
    /// Ends every skating and ambience loop and forgets all picks, so the next run starts from NONE
    /// surfaces and fresh random choices. bailLoop and the menu loops are not touched.
    /// </summary>
    public void StopAllSkateAudio()
    {
        // Clearing the flags keeps an old request to replay from restarting loops once the next
        // run begins.
        ForceReplayRollSfx = false;
        ForceReplayAmbience = false;

        StopSound(skateGroundLoop);
        StopSound(skateGrindLoop);
        StopSound(skateSlideLoop);
        StopSound(manualPointLoop);
        StopSound(grabPointLoop);
        StopSound(wallSlide);
        StopSound(wheelsSpin);
        StopSound(ambientLoop);
        StopSound(powerSlideSound);

        // Nulling the picks makes the next ROLL, GRIND and AMB events choose new clips. Because
        // groundEvent becomes NONE, the same surface no longer counts as a repeat.
        skateGroundLoop = null;
        skateWoodOnOff = null;
        skateMetalOnOff = null;
        skateGrindLoop = null;
        skateGrindOn = null;
        skateGrindOff = null;
        skateSlideLoop = null;
        skateSlideOn = null;
        skateSlideOff = null;
        ambientLoop = null;
        powerSlideSound = null;

        groundEvent = eSoundEvent.NONE;

        // The override is stopped and cleared last, so a later TriggeredTerrainSoundOverride entry
        // sees no active override and applies its own.
        StopSound(overrideSkateGroundLoop);
        overrideSkateGroundLoop = null;

        overrideGroundEvent = eSoundEvent.NONE;
    }

    /// <summary>
    /// The central handler for gameplay sound events. Values with no case, such as NONE, do
    /// nothing. The terrain and ambience helpers feed their results back into this method.
    /// </summary>
    public void SoundEvent(eSoundEvent soundEvent)
    {
        // Pause and Unpause must have priority
        switch (soundEvent)
        {
            case eSoundEvent.PAUSE:
                // Only sources playing at this moment are paused and recorded. A second PAUSE
                // before UNPAUSE adds nothing, because the sources it would find are no longer
                // playing.
                for (int i = 0; i < audioSources.Length; i++)
                {
                    AudioSource source = audioSources[i];
                    // Sources already stopped are left out, so UNPAUSE will not restart finished
                    // clips.
                    if (source.isPlaying)
                    {
                        source.Pause();
                        pausedSources.Add(source);
                    }
                }
                break;

            case eSoundEvent.UNPAUSE:
                // Resumes only the sources that PAUSE recorded. Clearing the list lets PlaySound
                // use those sources freely again.
                for (int i = 0; i < pausedSources.Count; i++)
                {
                    pausedSources[i].UnPause();
                }
                pausedSources.Clear();
                break;

            case eSoundEvent.RUNSTART:
                PlaySound(runstartSound, false, sfxVolume);
                PlaySound(runstartVO, false, sfxVolume);
                break;

            case eSoundEvent.CONTINUE:
                PlaySound(continueSound, false, sfxVolume);
                break;

            // Cuts every rolling, grinding, sliding, trick and wheel loop so the crash sounds play
            // alone. bailLoop then runs until a POSTBAIL event.
            case eSoundEvent.BAIL:
                StopSound(skateGroundLoop);
                StopSound(overrideSkateGroundLoop);
                StopSound(skateGrindLoop);
                StopSound(skateSlideLoop);
                StopSound(manualPointLoop);
                StopSound(grabPointLoop);
                StopSound(wallSlide);
                StopSound(wheelsSpin);
                // Random.Range with int bounds excludes the upper bound, so for an array of n
                // clips this picks index 0 to n-1.
                PlaySound(bailHitSound[UnityEngine.Random.Range(0, bailHitSound.Length)], false, sfxVolume);
                PlaySound(bailHitVO[UnityEngine.Random.Range(0, bailHitVO.Length)], false, sfxVolume);
                // PlaySound does not check for an existing copy, so a second BAIL before POSTBAIL
                // starts a second bailLoop and fades the first by 0.25.
                PlaySound(bailLoop, true, sfxVolume);
                break;

            case eSoundEvent.POSTBAIL:
                StopSound(bailLoop);
                break;

            case eSoundEvent.POSTBAILVO:
                StopSound(bailLoop);
                PlaySound(bailPostVO[UnityEngine.Random.Range(0, bailPostVO.Length)], false, sfxVolume);
                break;

            case eSoundEvent.POWERSLIDE:
                // The pick is stored before playing so that BOARDDROP and the stop-all paths can
                // stop this exact clip.
                powerSlideSound = powerSlide[UnityEngine.Random.Range(0, powerSlide.Length)];
                PlaySound(powerSlideSound, false, sfxVolume);
                break;

            case eSoundEvent.BOARDDROP:
                PlaySound(dropBoard[UnityEngine.Random.Range(0, dropBoard.Length)], false, sfxVolume);
                // The landing clip plays first, and then the power-slide clip picked earlier is
                // cut off.
                StopSound(powerSlideSound);
                break;

            case eSoundEvent.OLLIE_READY:
                PlaySound(bigOllieReady, false, sfxVolume);
                break;

            // Leaving the ground stops every surface, grind, slide and manual loop. The grab loop
            // is not stopped here; RELEASEGRAB or LAND stops it.
            case eSoundEvent.OLLIE:
            case eSoundEvent.ROLLOFF:
                StopSound(skateGroundLoop);
                StopSound(overrideSkateGroundLoop);
                StopSound(skateGrindLoop);
                StopSound(skateSlideLoop);
                StopSound(manualPointLoop);

                // Only a real ollie plays the pop sound and spawns dust. A roll-off leaves the
                // ground silently apart from the off sound below.
                if (soundEvent == eSoundEvent.OLLIE)
                {
                    PlaySound(ollie[UnityEngine.Random.Range(0, ollie.Length)], false, sfxVolume);

                    // An active override surface counts here too: wood base ground or a wood
                    // override both give the wood ollie effect. Every other surface gives the
                    // concrete effect.
                    if (groundEvent == eSoundEvent.ROLL_WOOD || overrideGroundEvent == eSoundEvent.OVERRIDE_WOOD)
                    {
                        game.FxManager.DoEnvironmentEffect(CFxManager.eEnvironmentEffect.OLLIE_WOOD, game.skater.groundNormal);
                    }
                    else
                    {
                        game.FxManager.DoEnvironmentEffect(CFxManager.eEnvironmentEffect.OLLIE_CONCRETE, game.skater.groundNormal);
                    }
                }

                // The off sounds are checked in order: grind, then slide, then wood or metal
                // ground. Brick, concrete and sidewalk have no off sound, so leaving them plays
                // only the ollie and wheel clips.
                if (game.SkaterActionManager.WasGrinding())
                {
                    PlaySound(skateGrindOff, false, sfxVolume);
                }
                else if (game.SkaterActionManager.WasSliding())
                {
                    PlaySound(skateSlideOff, false, sfxVolume);
                }
                else if (groundEvent == eSoundEvent.ROLL_WOOD || overrideGroundEvent == eSoundEvent.OVERRIDE_WOOD)
                {
                    PlaySound(skateWoodOnOff, false, sfxVolume);
                }
                else if(groundEvent == eSoundEvent.ROLL_METAL || overrideGroundEvent == eSoundEvent.OVERRIDE_METAL)
                {
                    PlaySound(skateMetalOnOff, false, sfxVolume);
                }

                // ReplaySound stops any earlier wheelsSpin first, so repeated take-offs restart it
                // rather than stacking copies.
                ReplaySound(wheelsSpin, false, sfxVolume);
                break;

            // Stops the airborne loops, then either starts the grind or slide set or plays a
            // ground landing and resumes the rolling loop.
            case eSoundEvent.LAND:
                StopSound(wheelsSpin);
                StopSound(grabPointLoop);
                StopSound(wallSlide);

                // While grinding, the landing on the rail replaces the ground landing: the on clip
                // plays and the grind loop restarts from its start. If no GRIND event has chosen a
                // set yet, these clips are null and nothing plays.
                if (game.SkaterActionManager.IsGrinding())
                {
                    PlaySound(skateGrindOn, false, sfxVolume);
                    ReplaySound(skateGrindLoop, true, sfxVolume);
                }
                else if (game.SkaterActionManager.IsSliding())
                {
                    PlaySound(skateSlideOn, false, sfxVolume);
                    ReplaySound(skateSlideLoop, true, sfxVolume);
                }
                else
                {
                    // A landing into a manual restarts the manual loop. Any other landing stops
                    // it.
                    if (game.SkaterActionManager.IsInManual())
                    {
                        ReplaySound(manualPointLoop, true, sfxVolume);
                    }
                    else
                    {
                        StopSound(manualPointLoop);
                    }

                    PlaySound(land[UnityEngine.Random.Range(0, land.Length)], false, sfxVolume);

                    if ((groundEvent == eSoundEvent.ROLL_WOOD) || (overrideGroundEvent == eSoundEvent.OVERRIDE_WOOD))
                    {
                        PlaySound(skateWoodOnOff, false, sfxVolume);

                        // A drop of more than 30 units from the apex counts as a big landing. For
                        // example, an apex of 50 and a landing height of 15 gives 35, which
                        // triggers the big wood effect.
                        if ((float)game.skater.Apex - game.skater.xForm.position.y > 30f)
                        {
                            game.FxManager.DoEnvironmentEffect(CFxManager.eEnvironmentEffect.LANDBIG_WOOD, game.skater.groundNormal);
                        }
                        else
                        {
                            game.FxManager.DoEnvironmentEffect(CFxManager.eEnvironmentEffect.LAND_WOOD, game.skater.groundNormal);
                        }
                    }
                    else
                    {
                        // Metal has its own on/off clip but no effect of its own, so brick,
                        // concrete, sidewalk and metal landings all use the concrete effects.
                        if((groundEvent == eSoundEvent.ROLL_METAL) || (overrideGroundEvent == eSoundEvent.OVERRIDE_METAL))
                        {
                            PlaySound(skateMetalOnOff, false, sfxVolume);
                        }

                        if ((float)game.skater.Apex - game.skater.xForm.position.y > 30f)
                        {
                            game.FxManager.DoEnvironmentEffect(CFxManager.eEnvironmentEffect.LANDBIG_CONCRETE, game.skater.groundNormal);
                        }
                        else
                        {
                            game.FxManager.DoEnvironmentEffect(CFxManager.eEnvironmentEffect.LAND_CONCRETE, game.skater.groundNormal);
                        }
                    }

                    // The override loop resumes only when an override surface is set and its clip
                    // exists. Otherwise the base loop from the last ROLL event resumes, and if
                    // that is still null nothing plays.
                    if ((overrideGroundEvent == eSoundEvent.NONE) || overrideSkateGroundLoop == null)
                    {
                        ReplaySound(skateGroundLoop, true, sfxVolume);
                    }
                    else
                    {
                        ReplaySound(overrideSkateGroundLoop, true, sfxVolume);
                    }
                }
                break;

            case eSoundEvent.FLIPTRICK:
                PlaySound(boardFlip, false, sfxVolume);
                break;

            // The grab loop is restarted rather than stacked. RELEASEGRAB or LAND stops it.
            case eSoundEvent.STARTGRAB:
                PlaySound(grabBoard[UnityEngine.Random.Range(0, grabBoard.Length)], false, sfxVolume);
                ReplaySound(grabPointLoop, true, sfxVolume);
                break;

            case eSoundEvent.RELEASEGRAB:
                PlaySound(releaseBoard[UnityEngine.Random.Range(0, releaseBoard.Length)], false, sfxVolume);
                StopSound(grabPointLoop);
                break;

            // A wall plant ends any wall slide that was running.
            case eSoundEvent.WALLPLANT:
                PlaySound(wallplantOnOff[UnityEngine.Random.Range(0, wallplantOnOff.Length)], false, sfxVolume);
                StopSound(wallSlide);
                break;

            // This uses PlaySound, not ReplaySound, so a second WALLSLIDE while one is looping
            // starts another copy and fades the first by 0.25.
            case eSoundEvent.WALLSLIDE:
                PlaySound(wallSlide, true, sfxVolume);
                break;

            case eSoundEvent.SPIN:
                PlaySound(spin, false, sfxVolume);
                break;

            case eSoundEvent.LANDCOMBO01:
            case eSoundEvent.LANDCOMBO02:
            case eSoundEvent.LANDCOMBO03:
            case eSoundEvent.LANDCOMBO04:
            case eSoundEvent.LANDCOMBO05:
                // The offset turns the event into an array index, from 0 for LANDCOMBO01 to 4 for
                // LANDCOMBO05.
                int idx1 = (int)soundEvent - (int)eSoundEvent.LANDCOMBO01;
                PlaySound(landCombo[idx1], false, sfxVolume);

                // Only the third combo tier adds a random win emote on top of the combo sound.
                if (soundEvent == eSoundEvent.LANDCOMBO03)
                {
                    PlaySound(emoteWin[UnityEngine.Random.Range(0, emoteWin.Length)], false, sfxVolume);
                }
                break;

            case eSoundEvent.GOALCOMPLETE01:
            case eSoundEvent.GOALCOMPLETE02:
            case eSoundEvent.GOALCOMPLETE03:
            case eSoundEvent.GOALCOMPLETE04:
            case eSoundEvent.GOALCOMPLETE05:
                // Same offset scheme as combos: GOALCOMPLETE03 gives index 2.
                int idx2 = (int)soundEvent - (int)eSoundEvent.GOALCOMPLETE01;
                PlaySound(goalComplete[idx2], false, sfxVolume);

                // The win emote goes with the third goal sound in career mode and the fifth in
                // endless mode. Any other mode never adds it.
                if ((game.GameMode == CGame.eGameMode.MODE_CAREER && soundEvent == eSoundEvent.GOALCOMPLETE03) ||
                    (game.GameMode == CGame.eGameMode.MODE_ENDLESS && soundEvent == eSoundEvent.GOALCOMPLETE05))
                {
                    PlaySound(emoteWin[UnityEngine.Random.Range(0, emoteWin.Length)], false, sfxVolume);
                }
                break;

            case eSoundEvent.GOALPROGRESS:
                PlaySound(goalProgress, false, sfxVolume);
                break;

            case eSoundEvent.CLEARGAP:
                PlaySound(clearGap, false, sfxVolume);
                break;

            case eSoundEvent.LOSEBALANCE:
                PlaySound(loseBalance[UnityEngine.Random.Range(0, loseBalance.Length)], false, sfxVolume);
                break;

            case eSoundEvent.EMOTE_HIGH01:
                PlaySound(emoteHigh01[UnityEngine.Random.Range(0, emoteHigh01.Length)], false, sfxVolume);
                break;

            case eSoundEvent.EMOTE_HIGH02:
                PlaySound(emoteHigh02[UnityEngine.Random.Range(0, emoteHigh02.Length)], false, sfxVolume);
                break;

            case eSoundEvent.EMOTE_HIGH03:
                PlaySound(emoteHigh03[UnityEngine.Random.Range(0, emoteHigh03.Length)], false, sfxVolume);
                break;

            case eSoundEvent.EMOTE_WIN:
                PlaySound(emoteWin[UnityEngine.Random.Range(0, emoteWin.Length)], false, sfxVolume);
                break;

            // All five ROLL cases work the same way. A change of surface, or a forced replay,
            // stops both ground loops, picks a new random loop and starts it only if the skater is
            // on the ground and not on a rail. Otherwise LAND or OVERRIDE_EXIT starts the stored
            // loop later.
            case eSoundEvent.ROLL_BRICK:
                if (groundEvent != eSoundEvent.ROLL_BRICK || ForceReplayRollSfx)
                {
                    // The force flag covers only this one restart. Later events for the same
                    // surface are ignored again.
                    ForceReplayRollSfx = false;
                    StopSound(skateGroundLoop);
                    // The override loop is stopped too, but overrideGroundEvent stays set. The
                    // next LAND therefore brings the override loop back if one is active.
                    StopSound(overrideSkateGroundLoop);

                    groundEvent = eSoundEvent.ROLL_BRICK;
                    skateGroundLoop = rollBrickLoop[UnityEngine.Random.Range(0, rollBrickLoop.Length)];

                    // Only run start, rolling and crouched count as on the ground here. In the air
                    // or during a bail, the loop is just remembered.
                    if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART) ||
                        (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                        (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                    {
                        if ((!game.SkaterActionManager.IsGrinding()) && (!game.SkaterActionManager.IsSliding()))
                        {
                            PlaySound(skateGroundLoop, true, sfxVolume);
                        }
                    }
                }
                break;

            // OVERRIDE cases have no same-surface check, so every entry event restarts the
            // override loop with a fresh random pick. The same ground and rail conditions as ROLL
            // decide whether it starts now or at the next LAND.
            case eSoundEvent.OVERRIDE_BRICK:
                StopSound(skateGroundLoop);
                StopSound(overrideSkateGroundLoop);

                overrideGroundEvent = eSoundEvent.OVERRIDE_BRICK;
                overrideSkateGroundLoop = rollBrickLoop[UnityEngine.Random.Range(0, rollBrickLoop.Length)];

                if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART) ||
                    (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                    (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                {
                    if ((!game.SkaterActionManager.IsGrinding()) && (!game.SkaterActionManager.IsSliding()))
                    {
                        PlaySound(overrideSkateGroundLoop, true, sfxVolume);
                    }
                }
                break;

            // Same rules as ROLL_BRICK, using the concrete loop set.
            case eSoundEvent.ROLL_CONCRETE:
                if (groundEvent != eSoundEvent.ROLL_CONCRETE || ForceReplayRollSfx)
                {
                    ForceReplayRollSfx = false;
                    StopSound(skateGroundLoop);
                    StopSound(overrideSkateGroundLoop);

                    groundEvent = eSoundEvent.ROLL_CONCRETE;
                    skateGroundLoop = rollConcreteLoop[UnityEngine.Random.Range(0, rollConcreteLoop.Length)];

                    if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART) ||
                        (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                        (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                    {
                        if ((!game.SkaterActionManager.IsGrinding()) && (!game.SkaterActionManager.IsSliding()))
                        {
                            PlaySound(skateGroundLoop, true, sfxVolume);
                        }
                    }
                }
                break;

            case eSoundEvent.OVERRIDE_CONCRETE:
                StopSound(skateGroundLoop);
                StopSound(overrideSkateGroundLoop);

                overrideGroundEvent = eSoundEvent.OVERRIDE_CONCRETE;
                overrideSkateGroundLoop = rollConcreteLoop[UnityEngine.Random.Range(0, rollConcreteLoop.Length)];

                if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART) ||
                    (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                    (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                {
                    if ((!game.SkaterActionManager.IsGrinding()) && (!game.SkaterActionManager.IsSliding()))
                    {
                        PlaySound(overrideSkateGroundLoop, true, sfxVolume);
                    }
                }
                break;

            // Same rules as ROLL_BRICK, using the sidewalk loop set.
            case eSoundEvent.ROLL_SIDEWALK:
                if (groundEvent != eSoundEvent.ROLL_SIDEWALK || ForceReplayRollSfx)
                {
                    ForceReplayRollSfx = false;

                    StopSound(skateGroundLoop);
                    StopSound(overrideSkateGroundLoop);

                    groundEvent = eSoundEvent.ROLL_SIDEWALK;
                    skateGroundLoop = rollSidewalkLoop[UnityEngine.Random.Range(0, rollSidewalkLoop.Length)];

                    if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART) ||
                       (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                       (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                    {
                        if ((!game.SkaterActionManager.IsGrinding()) && (!game.SkaterActionManager.IsSliding()))
                        {
                            PlaySound(skateGroundLoop, true, sfxVolume);
                        }
                    }
                }
                break;

            case eSoundEvent.OVERRIDE_SIDEWALK:
                StopSound(skateGroundLoop);
                StopSound(overrideSkateGroundLoop);

                overrideGroundEvent = eSoundEvent.OVERRIDE_SIDEWALK;
                overrideSkateGroundLoop = rollSidewalkLoop[UnityEngine.Random.Range(0, rollSidewalkLoop.Length)];

                if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART) ||
                   (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                   (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                {
                    if ((!game.SkaterActionManager.IsGrinding()) && (!game.SkaterActionManager.IsSliding()))
                    {
                        PlaySound(overrideSkateGroundLoop, true, sfxVolume);
                    }
                }
                break;

            // Like the other ROLL cases, but wood also picks an on/off clip. Take-off and landing
            // reuse that clip on this surface.
            case eSoundEvent.ROLL_WOOD:
                if (groundEvent != eSoundEvent.ROLL_WOOD|| ForceReplayRollSfx)
                {
                    ForceReplayRollSfx = false;
                    StopSound(skateGroundLoop);
                    StopSound(overrideSkateGroundLoop);

                    groundEvent = eSoundEvent.ROLL_WOOD;
                    skateGroundLoop = rollWoodLoop[UnityEngine.Random.Range(0, rollWoodLoop.Length)];
                    skateWoodOnOff = rollWoodOnOff[UnityEngine.Random.Range(0, rollWoodOnOff.Length)];

                    if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART) ||
                        (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                        (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                    {
                        if ((!game.SkaterActionManager.IsGrinding()) && (!game.SkaterActionManager.IsSliding()))
                        {
                            // Entering wood on the ground plays the wood on/off clip once before
                            // the loop starts.
                            PlaySound(skateWoodOnOff, false, sfxVolume);
                            PlaySound(skateGroundLoop, true, sfxVolume);
                        }
                    }
                }
                break;

            // Replaces the shared skateWoodOnOff, so after the override ends the base wood surface
            // uses this pick until the next ROLL_WOOD.
            case eSoundEvent.OVERRIDE_WOOD:
                StopSound(skateGroundLoop);
                StopSound(overrideSkateGroundLoop);

                overrideGroundEvent = eSoundEvent.OVERRIDE_WOOD;
                overrideSkateGroundLoop = rollWoodLoop[UnityEngine.Random.Range(0, rollWoodLoop.Length)];
                skateWoodOnOff = rollWoodOnOff[UnityEngine.Random.Range(0, rollWoodOnOff.Length)];

                if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART) ||
                    (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                    (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                {
                    if ((!game.SkaterActionManager.IsGrinding()) && (!game.SkaterActionManager.IsSliding()))
                    {
                        PlaySound(skateWoodOnOff, false, sfxVolume);
                        PlaySound(overrideSkateGroundLoop, true, sfxVolume);
                    }
                }
                break;

            // Like ROLL_WOOD, but with the metal loop and metal on/off clip sets.
            case eSoundEvent.ROLL_METAL:
                if (groundEvent != eSoundEvent.ROLL_METAL || ForceReplayRollSfx)
                {
                    ForceReplayRollSfx = false;
                    StopSound(skateGroundLoop);
                    StopSound(overrideSkateGroundLoop);

                    groundEvent = eSoundEvent.ROLL_METAL;
                    skateGroundLoop = rollMetalLoop[UnityEngine.Random.Range(0, rollMetalLoop.Length)];
                    skateMetalOnOff = rollMetalOnOff[UnityEngine.Random.Range(0, rollMetalOnOff.Length)];

                    if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART) ||
                       (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                       (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                    {
                        if ((!game.SkaterActionManager.IsGrinding()) && (!game.SkaterActionManager.IsSliding()))
                        {
                            PlaySound(skateMetalOnOff, false, sfxVolume);
                            PlaySound(skateGroundLoop, true, sfxVolume);
                        }
                    }
                }
                break;

            // Like OVERRIDE_WOOD, for metal. It also replaces the shared skateMetalOnOff pick.
            case eSoundEvent.OVERRIDE_METAL:
                StopSound(skateGroundLoop);
                StopSound(overrideSkateGroundLoop);

                overrideGroundEvent = eSoundEvent.OVERRIDE_METAL;
                overrideSkateGroundLoop = rollMetalLoop[UnityEngine.Random.Range(0, rollMetalLoop.Length)];
                skateMetalOnOff = rollMetalOnOff[UnityEngine.Random.Range(0, rollMetalOnOff.Length)];

                if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART) ||
                    (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                    (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                {
                    if ((!game.SkaterActionManager.IsGrinding()) && (!game.SkaterActionManager.IsSliding()))
                    {
                        PlaySound(skateMetalOnOff, false, sfxVolume);
                        PlaySound(overrideSkateGroundLoop, true, sfxVolume);
                    }
                }
                break;

            // Clears the override so LAND and the wood and metal checks fall back to the base
            // surface. The base loop restarts at once only if the skater is on the ground and not
            // on a rail.
            case eSoundEvent.OVERRIDE_EXIT:
                StopSound(overrideSkateGroundLoop);
                overrideSkateGroundLoop = null;
                overrideGroundEvent = eSoundEvent.NONE;

                if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_RUNSTART) ||
                    (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                    (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                {
                    if ((!game.SkaterActionManager.IsGrinding()) && (!game.SkaterActionManager.IsSliding()))
                    {
                        // If no ROLL event has set a base loop yet, skateGroundLoop is null and
                        // this plays nothing.
                        PlaySound(skateGroundLoop, true, sfxVolume);
                    }
                }
                break;

            // The rail material changed. The old grind, slide and ground loops are cut, a new clip
            // set is picked, and if the skater is already on a rail, the old off and new on clips
            // bridge the change.
            case eSoundEvent.GRIND_CONCRETE:
            case eSoundEvent.GRIND_METAL:
            case eSoundEvent.GRIND_ELECTRICWIRE:
            case eSoundEvent.GRIND_RUBBERWIRE:
            {
                // The ground loops are stopped whether or not the skater is grinding. If still
                // rolling, the ground loop is not restarted here.
                StopSound(skateGrindLoop);
                StopSound(skateSlideLoop);
                StopSound(skateGroundLoop);
                StopSound(overrideSkateGroundLoop);

                // These flags record whether the skater was grinding or sliding before the clip
                // set changes, so the new set can continue the same action.
                bool replayGrindOn = false;
                bool replaySlideOn = false;

                // We're changing grind styles, but still on the board
                if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING) ||
                    (game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED))
                {
                    if (game.SkaterActionManager.IsGrinding())
                    {
                        replayGrindOn = true;
                        PlaySound(skateGrindOff, false, sfxVolume);
                    }
                    else if (game.SkaterActionManager.IsSliding())
                    {
                        replaySlideOn = true;
                        PlaySound(skateSlideOff, false, sfxVolume);
                    }
                }

                // The off clips above were played from the old set, before these assignments
                // replace them.
                switch (soundEvent)
                {
                    case eSoundEvent.GRIND_CONCRETE:
                        skateGrindLoop = grindConcreteLoop[UnityEngine.Random.Range(0, grindConcreteLoop.Length)];
                        skateGrindOn = grindConcreteOn[UnityEngine.Random.Range(0, grindConcreteOn.Length)];
                        skateGrindOff = grindConcreteOff[UnityEngine.Random.Range(0, grindConcreteOff.Length)];
                        skateSlideLoop = slideConcreteLoop[UnityEngine.Random.Range(0, slideConcreteLoop.Length)];
                        skateSlideOn = slideConcreteOn[UnityEngine.Random.Range(0, slideConcreteOn.Length)];
                        skateSlideOff = slideConcreteOff[UnityEngine.Random.Range(0, slideConcreteOff.Length)];
                        break;

                    case eSoundEvent.GRIND_METAL:
                        skateGrindLoop = grindMetalLoop[UnityEngine.Random.Range(0, grindMetalLoop.Length)];
                        skateGrindOn = grindMetalOn[UnityEngine.Random.Range(0, grindMetalOn.Length)];
                        skateGrindOff = grindMetalOff[UnityEngine.Random.Range(0, grindMetalOff.Length)];
                        skateSlideLoop = slideMetalLoop[UnityEngine.Random.Range(0, slideMetalLoop.Length)];
                        skateSlideOn = slideMetalOn[UnityEngine.Random.Range(0, slideMetalOn.Length)];
                        skateSlideOff = slideMetalOff[UnityEngine.Random.Range(0, slideMetalOff.Length)];
                        break;

                    // Wire materials draw the on and off clips from one OnOff array, each picked
                    // separately.
                    case eSoundEvent.GRIND_ELECTRICWIRE:
                        skateGrindLoop = grindElectricWireLoop[UnityEngine.Random.Range(0, grindElectricWireLoop.Length)];
                        skateGrindOn = grindElectricWireOnOff[UnityEngine.Random.Range(0, grindElectricWireOnOff.Length)];
                        skateGrindOff = grindElectricWireOnOff[UnityEngine.Random.Range(0, grindElectricWireOnOff.Length)];
                        skateSlideLoop = slideElectricWireLoop[UnityEngine.Random.Range(0, slideElectricWireLoop.Length)];
                        skateSlideOn = slideElectricWireOnOff[UnityEngine.Random.Range(0, slideElectricWireOnOff.Length)];
                        skateSlideOff = slideElectricWireOnOff[UnityEngine.Random.Range(0, slideElectricWireOnOff.Length)];
                        break;

                    case eSoundEvent.GRIND_RUBBERWIRE:
                        skateGrindLoop = grindRubberWireLoop[UnityEngine.Random.Range(0, grindRubberWireLoop.Length)];
                        skateGrindOn = grindRubberWireOnOff[UnityEngine.Random.Range(0, grindRubberWireOnOff.Length)];
                        skateGrindOff = grindRubberWireOnOff[UnityEngine.Random.Range(0, grindRubberWireOnOff.Length)];
                        skateSlideLoop = slideRubberWireLoop[UnityEngine.Random.Range(0, slideRubberWireLoop.Length)];
                        skateSlideOn = slideRubberWireOnOff[UnityEngine.Random.Range(0, slideRubberWireOnOff.Length)];
                        skateSlideOff = slideRubberWireOnOff[UnityEngine.Random.Range(0, slideRubberWireOnOff.Length)];
                        break;
                }

                // If the skater was not on a rail, or was in the air, the new set is only stored,
                // and LAND plays it when IsGrinding or IsSliding reports a rail.
                if (replayGrindOn)
                {
                    PlaySound(skateGrindOn, false, sfxVolume);
                    PlaySound(skateGrindLoop, true, sfxVolume);
                }
                else if (replaySlideOn)
                {
                    PlaySound(skateSlideOn, false, sfxVolume);
                    PlaySound(skateSlideLoop, true, sfxVolume);
                }
            }
            break;

            // All five AMB cases work the same way: a different clip, or a forced replay, stops
            // the old ambience and loops the new one at ambienceVolume. With ambience off that
            // volume is 0, but the clip is still remembered and started.
            case eSoundEvent.AMB_SHOP:
                // This compares clip references, so asking again for the ambience already playing
                // does nothing unless ForceReplayAmbience is set.
                if (ambientLoop != shopAmbience || ForceReplayAmbience)
                {
                    ForceReplayAmbience = false;
                    StopSound(ambientLoop);
                    ambientLoop = shopAmbience;
                    PlaySound(ambientLoop, true, ambienceVolume);
                }
                break;

            case eSoundEvent.AMB_STREETS:
                if (ambientLoop != streetsAmbience || ForceReplayAmbience)
                {
                    ForceReplayAmbience = false;
                    StopSound(ambientLoop);
                    ambientLoop = streetsAmbience;
                    PlaySound(ambientLoop, true, ambienceVolume);
                }
                break;

            case eSoundEvent.AMB_CLOUDS:
                if (ambientLoop != cloudsAmbience || ForceReplayAmbience)
                {
                    ForceReplayAmbience = false;
                    StopSound(ambientLoop);
                    ambientLoop = cloudsAmbience;
                    PlaySound(ambientLoop, true, ambienceVolume);
                }
                break;

            case eSoundEvent.AMB_SUBWAYS:
                if (ambientLoop != subwaysAmbience || ForceReplayAmbience)
                {
                    ForceReplayAmbience = false;
                    StopSound(ambientLoop);
                    ambientLoop = subwaysAmbience;
                    PlaySound(ambientLoop, true, ambienceVolume);
                }
                break;

            case eSoundEvent.AMB_ROOFTOPS:
                if (ambientLoop != rooftopsAmbience || ForceReplayAmbience)
                {
                    ForceReplayAmbience = false;
                    StopSound(ambientLoop);
                    ambientLoop = rooftopsAmbience;
                    PlaySound(ambientLoop, true, ambienceVolume);
                }
                break;
        }
    }

    /// <summary>
    /// Called by terrain triggers. It applies the trigger's surface as the base ROLL surface, but
    /// only for triggers on the layer the endless run is currently on.
    /// </summary>
    public void TriggeredTerrainSound(CTriggerTerrainSound terrainSound)
    {
        if (terrainSound.layer == game.EndlessManager.CurrentLayer)
        {
            eTerrainSound sound;

            // A negative direction uses the trigger's left surface. Zero or positive uses the
            // right one, so one trigger can give different surfaces for each travel direction.
            if (game.skater.HorizontalDirection < 0)
            {
                sound = terrainSound.terrainSoundLeft;
            }
            else
            {
                sound = terrainSound.terrainSoundRight;
            }

            doTerrainEvent(sound, false);
        }
    }

    /// <summary>
    /// Called on entering and leaving an override volume. Entering applies the volume's surface as
    /// an override, and leaving sends OVERRIDE_EXIT.
    /// </summary>
    public void TriggeredTerrainSoundOverride(CTriggerTerrainSoundOverride terrainSoundOverride, bool isInside)
    {
        if(isInside)
        {
            // While one override loop is active, entering another volume is ignored. Leaving any
            // override volume still clears whatever override is active.
            if(overrideSkateGroundLoop == null)
            {
                doTerrainEvent(terrainSoundOverride.terrainSoundOverride, true);
            }
        }
        else
        {
            SoundEvent(eSoundEvent.OVERRIDE_EXIT);
        }
    }

    /// <summary>
    /// A checkpoint sets both the base surface and the ambience. NONE for either leaves that one
    /// unchanged.
    /// </summary>
    public void TriggeredCheckpoint(eTerrainSound terrainSound, eAmbienceSound ambienceSound)
    {
        doTerrainEvent(terrainSound, false);
        doAmbienceEvent(ambienceSound);
    }

    /// <summary>
    /// Crossing into a layer changes only the ambience.
    /// </summary>
    public void TriggeredLayer(eAmbienceSound ambienceSound)
    {
        doAmbienceEvent(ambienceSound);
    }

    /// <summary>
    /// Maps an ambience enum to its AMB event. NONE and UNUSED have no case and change nothing.
    /// </summary>
    private void doAmbienceEvent(eAmbienceSound ambienceSound)
    {
		switch (ambienceSound)
		{
			case eAmbienceSound.SHOP:
				SoundEvent(eSoundEvent.AMB_SHOP);
				break;

			case eAmbienceSound.STREETS:
				SoundEvent(eSoundEvent.AMB_STREETS);
				break;

			case eAmbienceSound.CLOUDS:
				SoundEvent(eSoundEvent.AMB_CLOUDS);
				break;

			case eAmbienceSound.SUBWAYS:
				SoundEvent(eSoundEvent.AMB_SUBWAYS);
				break;

			case eAmbienceSound.ROOFTOPS:
				SoundEvent(eSoundEvent.AMB_ROOFTOPS);
				break;
		}
	}

    /// <summary>
    /// Maps a terrain enum to either the ROLL event or the OVERRIDE event for that surface, as
    /// isOverride chooses. NONE has no case and changes nothing.
    /// </summary>
    private void doTerrainEvent(eTerrainSound sound, bool isOverride)
    {
        switch (sound)
        {
            case eTerrainSound.BRICK:
                if (isOverride)
                {
                    SoundEvent(eSoundEvent.OVERRIDE_BRICK);
                }
                else
                {
                    SoundEvent(eSoundEvent.ROLL_BRICK);
                }
                break;

            case eTerrainSound.CONCRETE:
                if (isOverride)
                {
                    SoundEvent(eSoundEvent.OVERRIDE_CONCRETE);
                }
                else
                {
                    SoundEvent(eSoundEvent.ROLL_CONCRETE);
                }
                break;

            case eTerrainSound.SIDEWALK:
                if (isOverride)
                {
                    SoundEvent(eSoundEvent.OVERRIDE_SIDEWALK);
                }
                else
                {
                    SoundEvent(eSoundEvent.ROLL_SIDEWALK);
                }
                break;

            case eTerrainSound.WOOD:
                if (isOverride)
                {
                    SoundEvent(eSoundEvent.OVERRIDE_WOOD);
                }
                else
                {
                    SoundEvent(eSoundEvent.ROLL_WOOD);
                }
                break;

            case eTerrainSound.METAL:
                if (isOverride)
                {
                    SoundEvent(eSoundEvent.OVERRIDE_METAL);
                }
                else
                {
                    SoundEvent(eSoundEvent.ROLL_METAL);
                }
                break;
        }
    }

    /// <summary>
    /// Menu sounds are skipped while the game is in GAME_LOAD. They are also skipped entirely
    /// while effects are off, unlike gameplay sounds, which still take a source at volume 0.
    /// </summary>
    public void PlayMenuSound(eMenuSound menuSound)
    {
        if (game.GameState == CGame.eGameState.GAME_LOAD)
        {
            return;
        }

        if (sfxOn)
        {
            switch (menuSound)
            {
                // The loading sound is the only looping menu sound apart from the perk spin, and
                // it needs MENU_STOPLOADING to end.
                case eMenuSound.MENU_STARTLOADING:
                    PlaySound(menuLoading, true, sfxVolume);
                    break;

                case eMenuSound.MENU_STOPLOADING:
                    StopSound(menuLoading);
                    break;

                case eMenuSound.BTN_BACK:
                    PlaySound(menuButtonBack, false, sfxVolume);
                    break;

                case eMenuSound.BTN_ACCEPT:
                    PlaySound(menuButtonAccept, false, sfxVolume);
                    break;

                case eMenuSound.BTN_DENY:
                    PlaySound(menuButtonDeny, false, sfxVolume);
                    break;

                case eMenuSound.BUY_WITHCOINS:
                    PlaySound(menuButtonBuyWithCoins, false, sfxVolume);
                    break;

                case eMenuSound.BUY_WITHDRINKS:
                    PlaySound(menuButtonBuyWithDrinks, false, sfxVolume);
                    break;

                case eMenuSound.COINS_UPSELL:
                    PlaySound(menuCoinsUpsell, false, sfxVolume);
                    break;

                case eMenuSound.DRINKS_UPSELL:
                    PlaySound(menuDrinksUpsell, false, sfxVolume);
                    break;

                case eMenuSound.BUY_CAREERSPOTREWARD:
                    PlaySound(menuButtonBuyCareerSpotReward, false, sfxVolume);
                    break;

                case eMenuSound.BUY_CLOTHES:
                    PlaySound(menuButtonBuyClothes, false, sfxVolume);
                    break;

                case eMenuSound.BUY_TRICK:
                    PlaySound(menuButtonBuyTrick, false, sfxVolume);
                    break;

                case eMenuSound.BUY_TRICKUP01:
                case eMenuSound.BUY_TRICKUP02:
                case eMenuSound.BUY_TRICKUP03:
                case eMenuSound.BUY_TRICKUP04:
                case eMenuSound.BUY_TRICKUP05:
                case eMenuSound.BUY_TRICKUP06:
                case eMenuSound.BUY_TRICKUP07:
                case eMenuSound.BUY_TRICKUP08:
                case eMenuSound.BUY_TRICKUP09:
                    // The offset runs from 0 for BUY_TRICKUP01 to 8 for BUY_TRICKUP09. For
                    // example, BUY_TRICKUP04 gives 3 and a pitch of 1.3, and BUY_TRICKUP09 gives
                    // 1.8.
                    int trickUpgradeLevel = (int)menuSound - (int)eMenuSound.BUY_TRICKUP01;
                    soundPitch = 1f + 0.1f * (float)trickUpgradeLevel;
                    // PlaySound applies soundPitch to the source it starts and then resets it to
                    // 1. If this clip is null, PlaySound returns before that, and the raised pitch
                    // carries over to the next sound played.
                    PlaySound(menuButtonBuyTrickUpgrade, false, sfxVolume);
                    break;

                // The top level has its own clip and keeps the normal pitch of 1.
                case eMenuSound.BUY_TRICKUP10:
                    PlaySound(menuButtonBuyTrickUpgradeMax, false, sfxVolume);
                    break;

                case eMenuSound.BUY_PERKUP01:
                case eMenuSound.BUY_PERKUP02:
                case eMenuSound.BUY_PERKUP03:
                case eMenuSound.BUY_PERKUP04:
                case eMenuSound.BUY_PERKUP05:
                case eMenuSound.BUY_PERKUP06:
                case eMenuSound.BUY_PERKUP07:
                case eMenuSound.BUY_PERKUP08:
                case eMenuSound.BUY_PERKUP09:
                    // Same pitch steps as trick upgrades: BUY_PERKUP01 plays at 1.0 and
                    // BUY_PERKUP09 at 1.8.
                    int perkUpgradeLevel = (int)menuSound - (int)eMenuSound.BUY_PERKUP01;
                    soundPitch = 1f + 0.1f * (float)perkUpgradeLevel;
                    PlaySound(menuButtonBuyPerkUpgrade, false, sfxVolume);
                    break;

                case eMenuSound.BUY_PERKUP10:
                    PlaySound(menuButtonBuyPerkUpgradeMax, false, sfxVolume);
                    break;

                case eMenuSound.BTN_TURNAROUND:
                    PlaySound(hudButtonTurnaround, false, sfxVolume);
                    break;

                case eMenuSound.BTN_TRANSFER:
                    PlaySound(hudButtonTransfer, false, sfxVolume);
                    break;

                case eMenuSound.BTN_SPIN:
                    PlaySound(hudButtonSpin, false, sfxVolume);
                    break;

                case eMenuSound.BTN_GRAB:
                    PlaySound(hudButtonGrab, false, sfxVolume);
                    break;

                case eMenuSound.BTN_STARTCAREER:
                    PlaySound(menuButtonCareer, false, sfxVolume);
                    break;

                case eMenuSound.BTN_STARTENDLESS:
                    PlaySound(menuButtonEndless, false, sfxVolume);
                    break;

                case eMenuSound.BTN_PAUSE:
                    PlaySound(hudButtonPause, false, sfxVolume);
                    break;

                case eMenuSound.BTN_RESUME:
                    PlaySound(menuButtonResume, false, sfxVolume);
                    break;

                case eMenuSound.BTN_ENDRUN:
                    PlaySound(menuButtonEndRun, false, sfxVolume);
                    break;

                // The spin loops until PERKSPIN_SHOW03 stops it.
                case eMenuSound.PERKSPIN_START:
                    PlaySound(menuPerkSpin, true, sfxVolume);
                    break;

                case eMenuSound.PERKSPIN_SHOW01:
                case eMenuSound.PERKSPIN_SHOW02:
                case eMenuSound.PERKSPIN_SHOW03:
                    // The offset gives index 0 to 2 into menuPerkSpinResult.
                    int resultIdx = (int)menuSound - (int)eMenuSound.PERKSPIN_SHOW01;
                    PlaySound(menuPerkSpinResult[resultIdx], false, sfxVolume);

                    // Only the third result ends the spin loop. After SHOW01 or SHOW02 the loop
                    // goes on.
                    if (menuSound == eMenuSound.PERKSPIN_SHOW03)
                    {
                        StopSound(menuPerkSpin);
                    }
                    break;

                case eMenuSound.TIMER_BEEP:
                    PlaySound(timerBeep, false, sfxVolume);
                    break;

                case eMenuSound.BUY_HEADSTART:
                    PlaySound(menuButtonBuyHeadStart, false, sfxVolume);
                    break;

                case eMenuSound.BUY_DOUBLEHEADSTART:
                    PlaySound(menuButtonBuyDoubleHeadStart, false, sfxVolume);
                    break;

                case eMenuSound.BUY_SUBWAYS:
                    PlaySound(menuButtonBuySubways, false, sfxVolume);
                    break;

                case eMenuSound.BUY_ROOFTOPS:
                    PlaySound(menuButtonBuyRooftops, false, sfxVolume);
                    break;

                case eMenuSound.BUY_CLOUDS:
                    PlaySound(menuButtonBuyClouds, false, sfxVolume);
                    break;

                case eMenuSound.BUY_PERK1:
                    PlaySound(menuButtonBuyPerk1, false, sfxVolume);
                    break;

                case eMenuSound.BUY_PERK2:
                    PlaySound(menuButtonBuyPerk2, false, sfxVolume);
                    break;

                case eMenuSound.BUY_PERK3:
                    PlaySound(menuButtonBuyPerk3, false, sfxVolume);
                    break;

                case eMenuSound.SHOW_UNLOCK:
                    PlaySound(menuUnlockShow, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_CITY:
                    PlaySound(menuButtonTakeCareerCity, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_SPOT:
                    PlaySound(menuButtonTakeCareerSpot, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_ENDLESSTIER:
                    PlaySound(menuButtonTakeFurthestTier, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_ENDLESSDISTANCE:
                    PlaySound(menuButtonTakeFurthestDistance, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_HIGHSCORE:
                    PlaySound(menuButtonTakeHighScore, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_HIGHCOMBO:
                    PlaySound(menuButtonTakeHighCombo, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_COINS:
                    PlaySound(menuButtonTakeCoins, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_DRINKS:
                    PlaySound(menuButtonTakeDrink, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_TRICK:
                    PlaySound(menuButtonTakeTrick, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_PERK:
                    PlaySound(menuButtonTakePerk, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_GEARCOMMON:
                    PlaySound(menuButtonTakeGearCommon, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_GEARRARE:
                    PlaySound(menuButtonTakeGearRare, false, sfxVolume);
                    break;

                case eMenuSound.TAKE_GEAREPIC:
                    PlaySound(menuButtonTakeGearEpic, false, sfxVolume);
                    break;

                case eMenuSound.CRATE_COMMONDROP:
                    PlaySound(menuCrateCommonDrop, false, sfxVolume);
                    break;

                case eMenuSound.CRATE_COMMONOPEN:
                    PlaySound(menuCrateCommonOpen, false, sfxVolume);
                    break;

                case eMenuSound.CRATE_COMMONIDLE:
                    PlaySound(menuCrateCommonIdle, false, sfxVolume);
                    break;

                case eMenuSound.CRATE_RAREDROP:
                    PlaySound(menuCrateRareDrop, false, sfxVolume);
                    break;

                case eMenuSound.CRATE_RAREOPEN:
                    PlaySound(menuCrateRareOpen, false, sfxVolume);
                    break;

                case eMenuSound.CRATE_RAREIDLE:
                    PlaySound(menuCrateRareIdle, false, sfxVolume);
                    break;

                case eMenuSound.CRATE_EPICDROP:
                    PlaySound(menuCrateEpicDrop, false, sfxVolume);
                    break;

                case eMenuSound.CRATE_EPICOPEN:
                    PlaySound(menuCrateEpicOpen, false, sfxVolume);
                    break;

                case eMenuSound.CRATE_EPICIDLE:
                    PlaySound(menuCrateEpicIdle, false, sfxVolume);
                    break;

                case eMenuSound.SHIPMENT_COMMONDROP:
                    PlaySound(menuShipmentCommonDrop, false, sfxVolume);
                    break;

                case eMenuSound.SHIPMENT_RAREDROP:
                    PlaySound(menuShipmentRareDrop, false, sfxVolume);
                    break;

                case eMenuSound.SHIPMENT_EPICDROP:
                    PlaySound(menuShipmentEpicDrop, false, sfxVolume);
                    break;

                case eMenuSound.SHIPMENT_OPEN:
                    PlaySound(menuShipmentOpen, false, sfxVolume);
                    break;

                // Stops all three idle clips by name, whichever of them is actually sounding.
                case eMenuSound.CRATES_CLOSE:
                    StopSound(menuCrateCommonIdle);
                    StopSound(menuCrateRareIdle);
                    StopSound(menuCrateEpicIdle);
                    break;

                case eMenuSound.MALLCOP_ENTER:
                    // The pick is stored so the discard and purchase cases can stop this exact
                    // clip.
                    mallcopEnterLoop = menuMallcopEnter[UnityEngine.Random.Range(0, menuMallcopEnter.Length)];
                    PlaySound(mallcopEnterLoop, false, sfxVolume);
                    break;

                case eMenuSound.MALLCOP_DISCARD:
                    // The entry clip is cut before the outcome plays, so the two never overlap.
                    StopSound(mallcopEnterLoop);
                    PlaySound(menuMallcopDiscard[UnityEngine.Random.Range(0, menuMallcopDiscard.Length)], false, sfxVolume);
                    break;

                case eMenuSound.MALLCOP_PURCHASE:
                    StopSound(mallcopEnterLoop);
                    PlaySound(menuMallcopPurchase[UnityEngine.Random.Range(0, menuMallcopPurchase.Length)], false, sfxVolume);
                    break;
            }
        }
    }
    /// <summary>
    /// Plays a level trigger's sound only if the trigger ignores layers or sits on the current
    /// layer. Its direction must also be 0, meaning any direction, or equal to the skater's current
    /// horizontal direction.
    /// </summary>
    public void TriggeredSound(CTriggerSound sound)
    {
        // The enum direction is cast to int to compare with HorizontalDirection, so the trigger's
        // direction values must match the skater's direction numbers.
        if ((sound.IgnoreLayer || sound.layer == game.EndlessManager.CurrentLayer) &&
            (sound.direction == 0 || (int)sound.direction == game.skater.HorizontalDirection))
        {
            DoSoundTrigger(sound.sound);
        }
    }

    /// <summary>
    /// Plays the clip or clips for one trigger kind. It is public, so code can also call it
    /// directly without the layer and direction checks in TriggeredSound.
    /// </summary>
    public void DoSoundTrigger(eSoundTrigger sound)
    {
        switch (sound)
        {
            // Return and break have the same effect here; for _NONE_ nothing is played.
            case eSoundTrigger._NONE_:
                return;

            case eSoundTrigger.GAPALARM:
                PlaySound(gapAlarm, false, sfxVolume);
                break;

            case eSoundTrigger.HITDUMPSTER:
                PlaySound(hitDumpster[UnityEngine.Random.Range(0, hitDumpster.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.SHATTERGLASS:
                PlaySound(shatterGlass[UnityEngine.Random.Range(0, shatterGlass.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.COIN:
                PlaySound(pickupCoin, false, sfxVolume);
                break;

            case eSoundTrigger.TURNAROUNDSKID:
                PlaySound(turnaroundSkid[UnityEngine.Random.Range(0, turnaroundSkid.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.TURNAROUNDDENIED:
                PlaySound(turnaroundDenied, false, sfxVolume);
                break;

            case eSoundTrigger.LARGECOIN:
                PlaySound(pickupLargeCoin, false, sfxVolume);
                break;

            case eSoundTrigger.DRINK:
                PlaySound(pickupDrink, false, sfxVolume);
                break;

            case eSoundTrigger.LETTER:
                PlaySound(pickupLetter, false, sfxVolume);
                break;

            case eSoundTrigger.COMMONCRATE:
                PlaySound(pickupCommonCrate, false, sfxVolume);
                break;

            case eSoundTrigger.RARECRATE:
                // The common crate clip is layered under the rare one, so a rare pickup takes two
                // sources.
                PlaySound(pickupCommonCrate, false, sfxVolume);
                PlaySound(pickupRareCrate, false, sfxVolume);
                break;
            
            case eSoundTrigger.EPICCRATE:
                PlaySound(pickupCommonCrate, false, sfxVolume);
                PlaySound(pickupEpicCrate, false, sfxVolume);
                break;

            case eSoundTrigger.CHECKPOINT:
                PlaySound(checkpoint, false, sfxVolume);
                break;

            case eSoundTrigger.CAREERPICKUP:
                PlaySound(pickupCareer, false, sfxVolume);
                break;

            case eSoundTrigger.PIGEON:
                PlaySound(pigeon[UnityEngine.Random.Range(0, pigeon.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.SEAGULL:
                PlaySound(seagull[UnityEngine.Random.Range(0, seagull.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.PED_STARTLE:
                PlaySound(pedStartle[UnityEngine.Random.Range(0, pedStartle.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.PED_CHEER:
                PlaySound(pedCheer[UnityEngine.Random.Range(0, pedCheer.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.STAIRPLANKS:
                PlaySound(stairPlanks, false, sfxVolume);
                break;

            case eSoundTrigger.BOOST:
                // A boost ends any manual loop before its own sound plays.
                StopSound(manualPointLoop);
                PlaySound(boost, false, sfxVolume);
                break;

            case eSoundTrigger.BOOSTLAYER:
                PlaySound(boostLayer, false, sfxVolume);
                break;

            case eSoundTrigger.BARRELEXPLODE:
                PlaySound(barrelExplode[UnityEngine.Random.Range(0, barrelExplode.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.CAMERAEXPLODE:
                PlaySound(cameraExplode[UnityEngine.Random.Range(0, cameraExplode.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.DONUTEXPLODE:
                PlaySound(donutExplode[UnityEngine.Random.Range(0, donutExplode.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.GRATEEXPLODE:
                PlaySound(grateExplode[UnityEngine.Random.Range(0, grateExplode.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.RAMPDAMAGE01:
                PlaySound(rampDamageLevels[0], false, sfxVolume);
                break;

            case eSoundTrigger.RAMPDAMAGE02:
                PlaySound(rampDamageLevels[1], false, sfxVolume);
                break;

            case eSoundTrigger.RAMPBREAK:
                PlaySound(rampBreak, false, sfxVolume);
                break;

            case eSoundTrigger.VEHICLETOUCH:
                PlaySound(vehicleTouch[UnityEngine.Random.Range(0, vehicleTouch.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.VEHICLEBAIL:
                PlaySound(vehicleBail[UnityEngine.Random.Range(0, vehicleBail.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.ELECTRICITY:
                PlaySound(electricity, false, sfxVolume);
                break;

            case eSoundTrigger.GOOP:
                PlaySound(goop[UnityEngine.Random.Range(0, goop.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.CARHORN:
                PlaySound(carHorn[UnityEngine.Random.Range(0, carHorn.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.POLICESIREN:
                PlaySound(policeSiren[UnityEngine.Random.Range(0, policeSiren.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.TRUCKHORN:
                PlaySound(truckHorn[UnityEngine.Random.Range(0, truckHorn.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.QPPUMP:
                PlaySound(qpPump[UnityEngine.Random.Range(0, qpPump.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.LIMBIMPACT:
                // Random.value lies from 0 to 1, so this passes on about 60 percent of impacts,
                // which keeps limb hits from sounding on every contact.
                if (UnityEngine.Random.value > 0.4f)
                {
                    PlaySound(bailLimbSound[UnityEngine.Random.Range(0, bailLimbSound.Length)], false, sfxVolume);
                }
                break;

            case eSoundTrigger.CROSS_LAYERUP:
                PlaySound(crossLayerUp, false, sfxVolume);
                break;

            case eSoundTrigger.CROSS_LAYERDOWN:
                PlaySound(crossLayerDown, false, sfxVolume);
                break;

            case eSoundTrigger.CROSS_TIERUP:
                PlaySound(crossTierUp, false, sfxVolume);
                break;

            case eSoundTrigger.CROSS_TIERDOWN:
                PlaySound(crossTierDown, false, sfxVolume);
                break;

            case eSoundTrigger.SPEEDUP:
                PlaySound(speedUp, false, sfxVolume);
                break;

            case eSoundTrigger.SPEEDDOWN:
                PlaySound(speedDown, false, sfxVolume);
                break;

            // The finish clip is paired with a random win emote.
            case eSoundTrigger.FINISH:
                PlaySound(finish, false, sfxVolume);
                PlaySound(emoteWin[UnityEngine.Random.Range(0, emoteWin.Length)], false, sfxVolume);
                break;

            // Three random picks are played at once. If the same clip comes up twice, PlaySound
            // fades the earlier copy by 0.25 when starting the later one.
            case eSoundTrigger.FINISHFX:
                PlaySound(finishFx[UnityEngine.Random.Range(0, finishFx.Length)], false, sfxVolume);
                PlaySound(finishFx[UnityEngine.Random.Range(0, finishFx.Length)], false, sfxVolume);
                PlaySound(finishFx[UnityEngine.Random.Range(0, finishFx.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.FALLKILL:
                PlaySound(fallKill[UnityEngine.Random.Range(0, fallKill.Length)], false, sfxVolume);
                break;

            case eSoundTrigger.LASTLETTER:
                PlaySound(pickupLastLetter, false, sfxVolume);
                break;
        }
    }

    /// <summary>
    /// Reports whether any source is currently sounding a clip with this clip's name. Paused
    /// sources count as not playing. A null clip gives false.
    /// </summary>
    public bool IsPlaying(AudioClip clip)
    {
        if (clip == null)
            return false;

        for (int i = 0; i < audioSources.Length; i++)
        {
            // The match is by name, so two different clip assets with the same name count as the
            // same sound.
            if (audioSources[i].isPlaying && audioSources[i].clip.name == clip.name)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Stops every copy of the clip first, then starts it from the beginning. This keeps looping
    /// sounds from stacking. It returns the source index, or -1 for a null clip.
    /// </summary>
    public int ReplaySound(AudioClip clip, bool loop, float volume)
    {
        if (clip == null)
            return -1;

        // StopSound also clears copies that are paused, so a replay during pause does not leave a
        // stale paused copy behind.
        StopSound(clip);
        return PlaySound(clip, loop, volume);
    }

    /// <summary>
    /// Starts the clip only if no source is sounding it, and returns -1 both for a null clip and
    /// when it is already playing.
    /// </summary>
    public int PlaySoundIfNotPlaying(AudioClip clip, bool loop, float volume)
    {
        if (clip == null)
            return -1;
        else if (IsPlaying(clip))
            return -1;

        return PlaySound(clip, loop, volume);
    }

    /// <summary>
    /// Silences and frees every source whose clip has this clip's name, whether that source is
    /// playing, paused or already finished.
    /// </summary>
    public void StopSound(AudioClip clip)
    {
        if (clip == null)
            return;

        for (int i = 0; i < audioSources.Length; i++)
        {
            // Sources are matched by clip name on every pass. A source that has never been used
            // has a null clip and is skipped.
            if (audioSources[i].clip != null && audioSources[i].clip.name == clip.name)
            {
                // Volume is set to 0 before Stop, so the source is already silent if it is started
                // again before a new volume is set.
                audioSources[i].volume = 0f;
                audioSources[i].Stop();
                // Clearing the clip keeps later StopSound and IsPlaying calls from matching this
                // source until PlaySound gives it a new clip.
                audioSources[i].clip = null;
            }
        }
    }

    /// <summary>
    /// Starts a clip on a pool source and returns that source's index, or -1 for a null clip.
    /// Earlier copies of the same clip are faded, then the first idle, unpaused source is used, and
    /// if there is none a busy source is taken over.
    /// </summary>
    public int PlaySound(AudioClip clip, bool loop, float volume)
    {
        int status = -1;

        if (clip == null)
            return status;

        for (int i = 0; i < audioSources.Length; i++)
        {
            // Each copy of the same clip found before the free source loses 0.25 volume. For
            // example, a coin clip at 1.0 drops to 0.75 on the second pickup and to 0.5 on the
            // third, and a copy reaching 0 is stopped.
            if (audioSources[i].isPlaying && audioSources[i].clip.name == clip.name)
            {
                // The scan breaks as soon as a free source is found, so copies sitting at higher
                // indices than that source are not faded.
                audioSources[i].volume -= 0.25f;

                if (audioSources[i].volume <= 0f)
                {
                    audioSources[i].Stop();
                }
            }

            // A source counts as free only when it is not playing and was not paused by PAUSE.
            // Sources that finished on their own, or that StopSound stopped, qualify.
            if ((status < 0) && (!audioSources[i].isPlaying) && (!pausedSources.Contains(audioSources[i])))
            {
                audioSources[i].clip = clip;
                audioSources[i].timeSamples = 0;
                audioSources[i].loop = loop;
                audioSources[i].volume = volume;
                // The one-time pitch goes to this source and is reset at once, so only this clip
                // gets a pitch other than 1.
                audioSources[i].pitch = soundPitch;
                soundPitch = 1f;
                audioSources[i].Play();
                status = i;
                break;
            }
        }

        // Reaching the code below means all twelve sources are playing or paused.
        if (status > -1)
        {
            return status; // success
        }

        // clear best candidate and start sounds
        int bestcandidate = 0;
        // The source to replace is the non-looping one with the most samples already played, which
        // is most likely to be near its end. If every source loops or none has advanced past
        // sample 0, index 0 is used, even if it is looping.
        int playedsamples = 0;

        for (int i = 0; i < audioSources.Length; i++)
        {
            // The comparison is strict, so on a tie the lower index wins. Paused sources are not
            // excluded in this pass, so a paused one-shot can be taken over.
            if ((!audioSources[i].loop) && (audioSources[i].timeSamples > playedsamples))
            {
                playedsamples = audioSources[i].timeSamples;
                bestcandidate = i;
            }
        }

        // The chosen source's clip is replaced and started from sample 0 with the requested loop,
        // volume and one-time pitch. Whatever it was playing is cut off.
        audioSources[bestcandidate].clip = clip;
        audioSources[bestcandidate].timeSamples = 0;
        audioSources[bestcandidate].loop = loop;
        audioSources[bestcandidate].volume = volume;
        audioSources[bestcandidate].pitch = soundPitch;
        soundPitch = 1f;
        audioSources[bestcandidate].Play();

        // This path never returns -1. A non-null clip always gets a source, even when that means
        // cutting off another sound.
        return bestcandidate; // using forceful candidate status
    }
}
