/*
 * Drives a single skater as a state machine: SetState runs one-off entry actions for each
 * eSkaterState, and FixedUpdate runs the per-step movement for the current state. Movement uses
 * raycasts against the skaterCollision layer, and the hit collider's tag decides whether the
 * skater lands, plants on a wall, enters vert, rides a rail or switches layer. Rewired input
 * callbacks only set flags or queue spins, flips, rolls and air tricks. FixedUpdate consumes those
 * flags and clears them at the end of each step. Initialize, then PostInitialize, then OnBeginRun
 * must run before a run starts. Teleport resets all per-run motion and trick state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

using Rewired;

/// <summary>
/// Component on the skater GameObject. Initialize reads a CCasModel from the same GameObject, so
/// that component must be present. horizontalSpeed and verticalSpeed are distances per fixed step,
/// not per second. Each step, positions are built from them directly and then corrected by
/// raycasts.
/// </summary>
public class CSkater : MonoBehaviour {
    /// <summary>
    /// SetState handles entry into each value and FixedUpdate handles the per-step logic.
    /// SKATER_OLLIE has no FixedUpdate case, because its entry always ends by switching to
    /// SKATER_VERT or SKATER_AIR. SKATER_TELEPORT's entry calls Teleport, which switches to
    /// SKATER_ROLLING.
    /// </summary>
    public enum eSkaterState {
        SKATER_MENU,
        SKATER_START,
        SKATER_RUNSTART,
        SKATER_CONTINUE,
        SKATER_TELEPORT,
        SKATER_BAIL,
        SKATER_FINISH,
        SKATER_ROLLING,
        SKATER_CROUCHED,
        SKATER_OLLIE,
        SKATER_BOOST,
        SKATER_WALLPLANT,
        SKATER_WALLPUSH,
        SKATER_TRANSFER,
        SKATER_AIR,
        SKATER_VERT,
        SKATER_WALLDROP,
        SKATER_DRINKBAIL // never entered here: a state of another version, so tests against it stay false
    }

    /// <summary>
    /// Read from the save as an int in PostInitialize. GOOFY mirrors the roll transform on z in
    /// VisualizeStance, and it swaps which yaw counts as frontside in IsFrontside.
    /// </summary>
    public enum eStance {
        REGULAR,
        GOOFY
    }

    // Names for the values of SpeedIndex (0 to 2), HorizontalDirection and VerticalDirection (signs).
    public enum eSpeedIndex {
        TIER1,
        TIER2,
        TIER3
    }

    public enum eHorizontalDirection {
        HORZ_LEFT = -1,
        HORZ_RIGHT = 1
    }

    public enum eVerticalDirection {
        VERT_DOWN = -1,
        VERT_UP = 1
    }

    /// <summary>
    /// Result of getCollisionTypeForTag. NONE covers any untagged or unknown collider, and every
    /// movement branch ignores it.
    /// </summary>
    enum eMovementCollision {
        NONE,
        GROUND,
        GRIND_COLLISION,
        WALL,
        VERT,
        LAYER
    }

    /// <summary>
    /// Maps a TouchController compass index (0 to 7) to a trick index: 0 to 6 are reversed (0
    /// becomes 6, 3 stays 3, 6 becomes 0) and 7 stays 7. SKATER_ROLLING entry uses the result to
    /// pick grind, slide or manual tricks. Values 4 to 7 give a manual and 0 to 3 a nose manual.
    /// The lookup expects the compass index to be -1 or 0 to 7.
    /// </summary>
    static int[] swipeCompassDirTrickIndexes = {6, 5, 4, 3, 2, 1, 0, 7};

    /// <summary>
    /// When the crouch is released, the ollie's vertical acceleration is interpolated from
    /// ollieForce toward bigOllieForce over runBigOllieTime. For example, holding for 0.75 s of 1.5
    /// gives 9 + 0.75 * 5.5 / 1.5 = 11.75. lateJumpTime sets the window after rolling off an edge
    /// in which a late ollie is still allowed. rollOffTime delays gravity after a flat roll-off.
    /// </summary>
    ObscuredFloat ollieForce = 9.0f, bigOllieForce = 14.5f, bigOllieTime = 1.5f, lateJumpTime = 1.5f, rollOffTime = 0.1f;
    /// <summary>
    /// kickerInertia launches the skater when rolling off an upslope without ollieing, scaled by 1,
    /// 1.333 or 2 per tier. kickerOllieInertia is added to an ollie taken on an upslope, scaled by
    /// 1, 1.2 or 1.35.
    /// </summary>
    ObscuredFloat kickerInertia = 4.5f, kickerOllieInertia = 4.25f;
    /// <summary>
    /// vertInertia feeds vertLaunchForce. vertLateJumpTime is the ollie window after leaving a vert
    /// ramp. vertCumulativeForceFactor is the share of existing rising speed kept on a repeat vert
    /// launch, and the share of ollie force added when ollieing from vert.
    /// vertDescentTransferWindow is the number of seconds past the apex during which a vert
    /// transfer is still allowed.
    /// </summary>
    ObscuredFloat vertInertia = 25.0f, vertLateJumpTime = 0.2f, vertCumulativeForceFactor = 0.3f, vertDescentTransferWindow = 0.1f;
    /// <summary>
    /// Used instead of acceleration only on the first ground step after entering SKATER_ROLLING,
    /// while hasFollowedContour is false. That step therefore gains 0.6 * dt on a downhill instead
    /// of 0.08 * dt.
    /// </summary>
    ObscuredFloat slopeLandInertia = 0.6f;
    /// <summary>
    /// Seconds a wall plant holds with almost no gravity (scale 0.1) before gravity rises to scale
    /// 0.8, once the skater is no longer rising.
    /// </summary>
    ObscuredFloat wallPlantSlideTime = 0.2f;
    /// <summary>
    /// On an ollie out of a wall plant, x adds horizontal speed per second (only while below
    /// maxSpeed) and y is the full vertical acceleration. A partial crouch scales linearly from 70%
    /// of y up to y.
    /// </summary>
    ObscuredVector2 wallplantInertia = new Vector2(1.4f, 16.0f);
    /// <summary>
    /// Applied each step as verticalSpeed -= (gravity * dt)^2. At dt 0.02 that is 0.11 squared, so
    /// 0.0121 is removed from the per-step vertical speed.
    /// </summary>
    ObscuredFloat gravity = 5.5f;
    /// <summary>
    /// Per-second changes to horizontalSpeed, which is itself a per-step distance. At dt 0.02,
    /// acceleration adds 0.0016 per step.
    /// </summary>
    ObscuredFloat acceleration = 0.08f;
    ObscuredFloat deceleration = 0.005f;
    /// <summary>
    /// Minimum and maximum per-step horizontal speed for each tier. minSpeed and maxSpeed multiply
    /// these by Time.timeScale, so slow motion shrinks the per-step distance.
    /// </summary>
    ObscuredFloat speedMin01 = 0.21f, speedMax01 = 0.24f;
    ObscuredFloat speedMin02 = 0.33f, speedMax02 = 0.40f;
    ObscuredFloat speedMin03 = 0.45f, speedMax03 = 0.49f;
    /// <summary>
    /// spinSpeed is the yaw speed in degrees per second. spinSlop and flipSlop are the tolerances
    /// in degrees within which a landing counts as straight or upright. swipeDistance is only
    /// exposed through SwipeDistance.
    /// </summary>
    ObscuredFloat spinSpeed = 500.0f, spinSlop = 30.0f, flipSlop = 30.0f, swipeDistance = 65.0f;
    /// <summary>
    /// Seconds SKATER_WALLPUSH lasts before the skater turns around and returns to the state it
    /// pushed from.
    /// </summary>
    ObscuredFloat wallPushDuration = 0.075f;

    /// <summary>
    /// balanceMinWeight and balanceMaxWeight are the ends of the base weight in updateBalance.
    /// balanceMinSpeed and balanceMaxSpeed are the ends of the peg's touch-driven target range. All
    /// of them are interpolated by difficultyTime.
    /// </summary>
    [Range(1,20)]
    ObscuredFloat balanceMinWeight = 9.0f;
    [Range(10,100)]
    ObscuredFloat balanceMaxWeight = 50.0f;
    [Range(10,30)]
    ObscuredFloat balanceMinSpeed = 19.0f;
    [Range(40,200)]
    ObscuredFloat balanceMaxSpeed = 120.0f;
    /// <summary>
    /// Seconds of manual or grind after which balance difficulty stops rising. updateBalance clamps
    /// difficultyTime to the range 1 to this value.
    /// </summary>
    ObscuredFloat balanceDifficultyCapTime = 20.0f;

    /// <summary>
    /// Tier applied on SKATER_START. The StartSpeedIndex setter clamps it to 0 to 2.
    /// </summary>
    ObscuredInt startSpeedIndex = 0;

    /// <summary>
    /// Rotation pivots: yaw carries spins (Euler y), pitch carries flips (Euler z), and roll
    /// carries rolls (Euler x). roll's scale also carries the stance mirror.
    /// </summary>
    public Transform pitch;
    public Transform yaw;
    public Transform roll;

    public CSkaterColliderBoard boardCollider;
    public CSkaterColliderPickups pickupCollider;

    [HideInInspector]
    public CCasModel CasModel;

    /// <summary>
    /// PrePause values are captured only when SetState enters SKATER_MENU while the game was just
    /// in GAME_PLAY. RestorePrePauseState copies them back.
    /// </summary>
    [HideInInspector]
    public eStance Stance;
    [HideInInspector]
    public eSkaterState SkaterState;
    [HideInInspector]
    public eSkaterState PreviousSkaterState;
    [HideInInspector]
    public eSkaterState PrePauseSkaterState;
    [HideInInspector]
    public eSkaterState PrePausePreviousSkaterState;

    /// <summary>
    /// Displacement of the last movement step in x and y, with z always 0. It is per step, not per
    /// second. Bails use its reverse as the push direction.
    /// </summary>
    [HideInInspector]
    public ObscuredVector3 Velocity = Vector3.zero;
    /// <summary>
    /// Highest rise above airStartHeight recorded while verticalSpeed is not negative. It is reset
    /// on every air or vert entry.
    /// </summary>
    [HideInInspector]
    public ObscuredFloat Apex = 0.0f;
    ObscuredFloat apexTime = 0.0f;
    [HideInInspector]
    public ObscuredFloat Airtime = 0.0f;
    ObscuredFloat airDistance = 0.0f;
    ObscuredFloat verticalSpeed = 0.0f;
    ObscuredFloat verticalAcceleration = 0.0f;
    /// <summary>
    /// Distance moved along x per fixed step, before collision corrections. It is always multiplied
    /// by horizontalDirection (+1 or -1).
    /// </summary>
    ObscuredFloat horizontalSpeed = 0.0f;
    ObscuredInt horizontalDirection = 1;
    [HideInInspector]
    public ObscuredVector3 groundNormal = Vector3.up;
    [HideInInspector]
    public bool IsSwitch;

    /// <summary>
    /// Raw tier index. It is written through the clamping SpeedIndex setter or by ChangeSpeed, so
    /// it stays between 0 and 2.
    /// </summary>
    ObscuredInt speedIndex = new ObscuredInt();
    /// <summary>
    /// Snapshot of height, time and x taken on air or vert entry. Airtime, air distance and Apex
    /// are measured from these.
    /// </summary>
    ObscuredFloat airStartHeight = new ObscuredFloat();
    ObscuredFloat airStartTime = new ObscuredFloat();
    ObscuredFloat airStartDistance = new ObscuredFloat();

    [HideInInspector]
    public ObscuredFloat LastOllieForce = new ObscuredFloat();

    [HideInInspector]
    public CGame game;
    [HideInInspector]
    public Transform xForm;
    /// <summary>
    /// Roots that UpdateScaleX mirrors on x so the model and board face the direction of travel.
    /// </summary>
    Transform playerOrientationScale;
    Transform boardOrientationScale;
    Player player;
    CSkaterActionManager skaterActionManager;
    CSkaterActionManager.eSkaterAction previousAction;
    CCameraManager cameraManager;
    CSoundManager soundManager;
    /// <summary>
    /// Input and trigger flags, set between physics steps and consumed by FixedUpdate. They are
    /// cleared at the end of every FixedUpdate that runs to completion. An early return, such as a
    /// bail, failsafe, teleport, transfer or boost arrival, leaves them set for the next step.
    /// </summary>
    ObscuredBool hitBailTrigger = false, crouchPressed = false, crouchReleased = false;
    [HideInInspector]
    public ObscuredBool HitFailsafeTrigger = false;
    ObscuredFloat crouchTime = 0.0f;
    /// <summary>
    /// True while a crouch started off the ground (in air, at run start or on continue) is still
    /// held. Landing then enters SKATER_CROUCHED, and the ollie bar is shown.
    /// </summary>
    ObscuredBool _crouchOnLand = false;
    /// <summary>
    /// spin180 collects degrees toward the next scored half turn. totalSpin counts scored degrees.
    /// targetSpin is the yaw goal, raised 180 per Spin call.
    /// </summary>
    ObscuredFloat spin180 = 0.0f;
    ObscuredInt totalSpin = 0;
    ObscuredInt targetSpin = 0;
    [HideInInspector]
    public ObscuredFloat currentYaw = 0.0f;
    /// <summary>
    /// Each queued flip is +360 (backflip) or -360 (frontflip). Only the head is animated, and a
    /// new head takes its speed when the previous flip completes.
    /// </summary>
    Queue<int> targetFlips;
    ObscuredFloat currentPitch = 0.0f;
    Queue<int> targetRolls;
    ObscuredFloat currentRoll = 0.0f;
    ObscuredBool grabHeld = false;
    /// <summary>
    /// Set when a trick is queued from the ground or when ollieing out of a wall plant.
    /// SKATER_OLLIE entry then skips its own ollie animation, and the flag is cleared there.
    /// </summary>
    ObscuredBool trickFromGround = false;
    ObscuredFloat wallPlantStartTime = 0.0f;
    /// <summary>
    /// Air tricks waiting to play. The air update dequeues one each time the previous trick's
    /// airTrickEndTime has passed.
    /// </summary>
    Queue<CSkaterActionManager.eSkaterAction> airTrickQueue;
    /// <summary>
    /// State of the orientation blend. setOrientation fills these fields and updateOrientation
    /// advances them once per FixedUpdate.
    /// </summary>
    ObscuredFloat currentRotationLerpTime = 0.0f;
    Quaternion startRotation, endRotation;
    ObscuredFloat rotationTime = 0.0f;
    ObscuredFloat groundRotationTime = 0.07f, airRotationTime = 0.2f;
    [HideInInspector]
    public ObscuredFloat grindZ = 0.0f;
    ObscuredFloat skaterZ = 0.0f;
    ObscuredBool atRotation = true;
    /// <summary>
    /// transferRotationTime is half the transfer distance divided by transferRotationSpeed, so a
    /// 20.8-unit transfer rotates over 1 s. From vert, the launch speed per step is 1.514 * |dx| *
    /// fixedDeltaTime. For example, dx 10 at 0.02 gives 0.3028.
    /// </summary>
    ObscuredFloat transferRotationSpeed = 10.4f;
    ObscuredFloat transferVerticalForceDistanceFactor = 1.514f;
    /// <summary>
    /// Height threshold for walls while rolling, height of the confirming wall ray in the air, and,
    /// times 3 (0.3 s), the airtime after which a vert surface acts as a wall.
    /// </summary>
    ObscuredFloat wallSlop = 0.1f;
    [HideInInspector]
    public CTriggerTeleport teleportTrigger;
    [HideInInspector]
    public CTriggerTransfer TransferTrigger;
    Transform transferLanding;
    ObscuredBool hitTransferMidPoint = false;
    ObscuredFloat transferMidPoint;
    ObscuredBool hitTransferEndPoint = false;
    ObscuredFloat transferEndPoint;
    /// <summary>
    /// Landing data copied from TransferTrigger for the current travel direction when a transfer
    /// starts. The mid and end points are x positions that the transfer update compares against the
    /// candidate x.
    /// </summary>
    CTriggerTransfer.eLandingType transferLandingType;
    ObscuredFloat transferDeltaX;
    ObscuredBool transferPressed = false;
    ObscuredBool transferedThisAir = false;
    ObscuredFloat transferRotationTime;
    ObscuredFloat transitionTime = 0.0f;
    /// <summary>
    /// Absolute times. Before lateJumpCutoff a crouch release still ollies from the air.
    /// ClearLateJumpCutoff sets it to -999 so that window is closed. Before rollOffCutoff gravity
    /// is not applied after a flat roll-off.
    /// </summary>
    ObscuredFloat lateJumpCutoff = 0.0f, rollOffCutoff = 0.0f;
    /// <summary>
    /// vertLandDuration holds an end time, not a length: until then the rolling ground probe
    /// reaches twice as far. vertLandTime is when the last vert landing happened, and finish entry
    /// checks it.
    /// </summary>
    ObscuredFloat vertLandDuration = 0.0f, vertLandTime = 0.0f;
    /// <summary>
    /// False on each SKATER_ROLLING entry and true after the first ground step, so only that first
    /// step uses slopeLandInertia.
    /// </summary>
    ObscuredBool hasFollowedContour = false;
    /// <summary>
    /// Absolute time the current air trick animation ends. landedMidTrick compares against it, and
    /// Teleport sets it far in the past.
    /// </summary>
    ObscuredFloat airTrickEndTime = 0.0f;
    /// <summary>
    /// Pending boost strength. -1 means none, and values above 0 make the rolling and air updates
    /// enter SKATER_BOOST.
    /// </summary>
    ObscuredFloat boostAmount = -1.0f;
    /// <summary>
    /// Seconds left before another turnaround is allowed. A turnaround needs a negative value, the
    /// countdown runs only while it is above 0, and Teleport sets it to -1.
    /// </summary>
    ObscuredFloat turnAroundCooldownTime = 0.0f;
    /// <summary>
    /// Balance peg blend factor per step. It starts at lerpTimeInitial for the first manual or
    /// grind of a combo and grows by lerpIncrement for each later one.
    /// balanceTrickDirectionChangeTimeBump, at 50 s, pushes difficultyTime straight to its 20 s
    /// cap.
    /// </summary>
    ObscuredFloat lerpTimeInitial = 0.001f;
    ObscuredFloat lerpIncrement = 0.0002f;
    ObscuredFloat balanceTrickDirectionChangeTimeBump = 50.0f;

    bool initialized;
    GameObject balanceMeterObj;
    Image balanceMeterLeftImage, balanceMeterRightImage;
    RectTransform balancePegXform, balanceInitialTouchXform, balanceCurrentTouchXform, maxOllieTouchXform;
    Transform balanceMeterLeftTransform, balanceMeterRightTransform;
    /// <summary>
    /// Per-run copies of spin, flip, roll and big-ollie settings. OnBeginRun resets them, and the
    /// Buff methods multiply them.
    /// </summary>
    ObscuredFloat runSpinSpeed = 0.0f;
    ObscuredFloat runFlipSpeedMultiplier = 0.0f;
    ObscuredFloat runRollSpeedMultiplier = 0.0f;
    ObscuredFloat currentFlipSpeed = 0.0f;
    ObscuredFloat currentRollSpeed = 0.0f;
    ObscuredFloat runBigOllieTime = 0.0f;
    [HideInInspector]
    public ObscuredInt tierTransitionRespawnSpeedIndex = 0;
    [HideInInspector]
    public ObscuredInt tierTransitionRightSpeedIndex = 0;
    [HideInInspector]
    public ObscuredInt tierTransitionLeftSpeedIndex = 0;
    /// <summary>
    /// Per-second speed loss during the finish slide, chosen per tier. For example, tier 1 uses 65
    /// * 0.005 = 0.325.
    /// </summary>
    float finishDeceleration = 0.0f;
    /// <summary>
    /// Finish phases: finishedAir false means still airborne, true means the finish slide has
    /// started on the ground, and finishedGround true means waiting to call FinishLevel.
    /// </summary>
    bool finishedAir = false, finishedGround = false;
    ObscuredInt landingAngle = 0;
    /// <summary>
    /// False during the short slide-bail delay before the ragdoll is switched on. True once the
    /// ragdoll runs.
    /// </summary>
    bool completedBailSlideAnimResetDelay = false;
    /// <summary>
    /// Touch x, as a fraction of screen width, taken when balancing begins. updateBalance steers
    /// the peg by the offset from it.
    /// </summary>
    ObscuredFloat balanceStartPos = 0.0f;
    ObscuredFloat lerpTimeCurrent = 0.0f;
    /// <summary>
    /// Seconds spent balancing in the current manual or grind combo. They are reset in beginBalance
    /// when the ScoreManager count is 1.
    /// </summary>
    ObscuredFloat manualTime = 0.0f, grindTime = 0.0f;
    /// <summary>
    /// Stops the lose-balance voice from repeating until the peg has come back under 14.5 degrees.
    /// </summary>
    ObscuredBool playedLostBalanceVo = false;
    /// <summary>
    /// Target and normalized direction of a boost, and the factor applied to its exit launch. Boost
    /// fills them and the boost step uses them.
    /// </summary>
    Transform boostTarget;
    Vector3 boostVector;
    ObscuredFloat boostTargetPostBoostFactor;
    /// <summary>
    /// Lets the editor skip the turnaround cooldown. Outside the editor the cooldown always
    /// applies.
    /// </summary>
    ObscuredBool doTurnaroundCooldown = true;

    ObscuredBool timeSlowed = false, timePaused = false, camFlying = false;
    ObscuredFloat prePauseTimeHorizontalSpeed = 0.0f, prePauseTimeVerticalSpeed = 0.0f;

    /// <summary>
    /// Set by TierLoadingTogglePause. While true, FixedUpdate returns at once.
    /// </summary>
    bool loadPause = false;

    public ObscuredFloat SwipeDistance {
        get {
            return swipeDistance;
        }
    }

    [HideInInspector]
    public ObscuredFloat Speed {
        get {
            return horizontalSpeed;
        }
    }

    [HideInInspector]
    public ObscuredInt SpeedIndex {
        get {
            return speedIndex;
        }
        set {
            speedIndex = Mathf.Min(2, Mathf.Max(0, value));
        }
    }

    [HideInInspector]
    public ObscuredInt StartSpeedIndex {
        get {
            return startSpeedIndex;
        }
        set {
            startSpeedIndex = Mathf.Min(2, Mathf.Max(0, value));
        }
    }

    [HideInInspector]
    public ObscuredInt VerticalDirection {
        // A speed of exactly 0 counts as downward.
        get {
            return verticalSpeed > 0f ? 1 : -1;
        }
    }

    [HideInInspector]
    public ObscuredInt HorizontalDirection {
        get {
            return horizontalDirection;
        }
    }

    /// <summary>
    /// Per-step speed cap for the tier, scaled by Time.timeScale. For example, tier 2 at timeScale
    /// 0.2 gives 0.49 * 0.2 = 0.098.
    /// </summary>
    ObscuredFloat maxSpeed {
        get {
            if (SpeedIndex == 0) {
                return speedMax01 * Time.timeScale;
            } else if (SpeedIndex == 1) {
                return speedMax02 * Time.timeScale;
            } else if (SpeedIndex == 2) {
                return speedMax03 * Time.timeScale;
            }

            return speedMax01;
        }
    }

    ObscuredFloat minSpeed {
        get {
            if (SpeedIndex == 0) {
                return speedMin01 * Time.timeScale;
            } else if (SpeedIndex == 1) {
                return speedMin02 * Time.timeScale;
            } else if (SpeedIndex == 2) {
                return speedMin03 * Time.timeScale;
            }

            return speedMin01;
        }
    }

    /// <summary>
    /// Vert launch acceleration per tier: 15, 20 and 25 with vertInertia at 25.
    /// </summary>
    ObscuredFloat vertLaunchForce {
        get {
            if (SpeedIndex == 0) {
                return vertInertia * 0.6f;
            } else if (SpeedIndex == 1) {
                return vertInertia * 0.8f;
            } else if (SpeedIndex == 2) {
                return vertInertia;
            } else {
                return vertInertia;
            }
        }
    }

    /// <summary>
    /// Ignored at run start. Otherwise the bail happens on the next FixedUpdate outside SKATER_MENU
    /// and SKATER_BAIL, pushed opposite to Velocity.
    /// </summary>
    public void HitBailTrigger(CTriggerBail bailTrigger) {
        if (SkaterState != eSkaterState.SKATER_RUNSTART) {
            hitBailTrigger = true;
            game.BailTrigger = bailTrigger;
        }
    }

    ObscuredBool crouchOnLand {
        get {
            return _crouchOnLand;
        }
        set {
            _crouchOnLand = value;
        }
    }

    public void ClearLateJumpCutoff() {
        lateJumpCutoff = -999f;
    }

    /// <summary>
    /// Decided from the skater's actual z offset, not the action. Because skaterZ eases toward
    /// grindZ by half each step, a rail at z 0.3 reads as grinding after one step (0.15).
    /// </summary>
    public bool IsGrinding() {
        return Mathf.Abs(skaterZ) > 0.1f;
    }

    public ObscuredFloat TransitionTime {
        get {
            return transitionTime;
        }
    }

    /// <summary>
    /// Multiplies the run values, so repeated calls compound until OnBeginRun resets them.
    /// </summary>
    public void BuffRotationSpeed(float val) {
        runSpinSpeed *= val;
        runFlipSpeedMultiplier *= val;
        runRollSpeedMultiplier *= val;
    }

    public void BuffBigOllieTime(float val) {
        runBigOllieTime *= val;
    }

    /// <summary>
    /// Every state starts at SKATER_MENU, so RestorePrePauseState before any pause also yields
    /// SKATER_MENU.
    /// </summary>
    void Awake() {
        SkaterState = eSkaterState.SKATER_MENU;
        PreviousSkaterState = eSkaterState.SKATER_MENU;
        PrePauseSkaterState = eSkaterState.SKATER_MENU;
        PrePausePreviousSkaterState = eSkaterState.SKATER_MENU;
    }

    /// <summary>
    /// Points the balance meter and ollie bar at the training HUD during career training, otherwise
    /// at the normal HUD. The left and right scale transforms are refreshed from the chosen images.
    /// </summary>
    public void SetHudOrTrainingElements(CMenuHud hud, CMenuHudTraining training) {
        if ((game.GameMode == CGame.eGameMode.MODE_CAREER) && (game.CareerManager.InTraining)) {
            balanceMeterObj = training.BalanceMeterPanel;
            balanceMeterLeftImage = training.BalanceMeterLeftImage;
            balanceMeterRightImage = training.BalanceMeterRightImage;
            balancePegXform = training.BalanceMeterPegRoot;
            balanceInitialTouchXform = training.BalanceInitialTouch;
            balanceCurrentTouchXform = training.BalanceCurrentTouch;

            maxOllieTouchXform = training.OllieBar;
        } else {
            balanceMeterObj = hud.BalanceMeterPanel;
            balanceMeterLeftImage = hud.BalanceMeterLeftImage;
            balanceMeterRightImage = hud.BalanceMeterRightImage;
            balancePegXform = hud.BalanceMeterPegRoot;
            balanceInitialTouchXform = hud.BalanceInitialTouch;
            balanceCurrentTouchXform = hud.BalanceCurrentTouch;

            maxOllieTouchXform = hud.OllieBar;
        }

        balanceMeterLeftTransform = balanceMeterLeftImage.gameObject.transform;
        balanceMeterRightTransform = balanceMeterRightImage.gameObject.transform;
    }

    /// <summary>
    /// Must run before PostInitialize. CasModel is initialized before its skater and board roots
    /// are read. The input handlers are registered for player 0 on the Update loop and only set
    /// flags or queue actions, so their effect shows in the next FixedUpdate.
    /// </summary>
    public void Initialize(CGame _game) {
        game = _game;

        xForm = gameObject.transform;

        CasModel = gameObject.GetComponent<CCasModel>();
        CasModel.Initialize();

        playerOrientationScale = CasModel.SkaterRoot;
        boardOrientationScale = CasModel.BoardRoot;

        boardCollider.Initialize(this);
        pickupCollider.Initialize(this);

        airTrickQueue = new Queue<CSkaterActionManager.eSkaterAction>();

        balanceMeterObj = game.MenuManager.menuHud.BalanceMeterPanel;
        balanceMeterLeftImage = game.MenuManager.menuHud.BalanceMeterLeftImage;
        balanceMeterRightImage = game.MenuManager.menuHud.BalanceMeterRightImage;
        balancePegXform = game.MenuManager.menuHud.BalanceMeterPegRoot;
        balanceInitialTouchXform = game.MenuManager.menuHud.BalanceInitialTouch;
        balanceCurrentTouchXform = game.MenuManager.menuHud.BalanceCurrentTouch;
        balanceMeterLeftTransform = balanceMeterLeftImage.gameObject.transform;
        balanceMeterRightTransform = balanceMeterRightImage.gameObject.transform;
        maxOllieTouchXform = game.MenuManager.menuHud.OllieBar;

        player = ReInput.players.GetPlayer(0);
        player.AddInputEventDelegate(OnPauseButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Pause");
        player.AddInputEventDelegate(OnOllieButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Ollie");
        player.AddInputEventDelegate(OnOllieButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Ollie");
        player.AddInputEventDelegate(OnSpinButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Spin");
        player.AddInputEventDelegate(OnGrabButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Grab");
        player.AddInputEventDelegate(OnGrabButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Grab");
        player.AddInputEventDelegate(OnTransferButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Transfer");
        player.AddInputEventDelegate(OnFrontFlipButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "FrontFlip");
        player.AddInputEventDelegate(OnBackFlipButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "BackFlip");
        player.AddInputEventDelegate(OnFrontRollButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "FrontRoll");
        player.AddInputEventDelegate(OnBackRollButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "BackRoll");
        player.AddInputEventDelegate(OnTrickNorthButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "TrickNorth");
        player.AddInputEventDelegate(OnTrickNorthEastButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "TrickNorthEast");
        player.AddInputEventDelegate(OnTrickEastButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "TrickEast");
        player.AddInputEventDelegate(OnTrickSouthEastButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "TrickSouthEast");
        player.AddInputEventDelegate(OnTrickSouthButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "TrickSouth");
        player.AddInputEventDelegate(OnTrickSouthWestButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "TrickSouthWest");
        player.AddInputEventDelegate(OnTrickWestButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "TrickWest");
        player.AddInputEventDelegate(OnTrickNorthWestButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "TrickNorthWest");

        // initialized lets FixedUpdate run. SKATER_MENU entry needs only the game's touch
        // controller and CAS manager, not the managers cached in PostInitialize.
        initialized = true;
        SetState(eSkaterState.SKATER_MENU);
    }

    /// <summary>
    /// Caches the action, camera and sound managers. Teleport and most SetState cases call them
    /// through these fields, so this must run before a run starts.
    /// </summary>
    public void PostInitialize() {
        Stance = (eStance)game.SaveManager.Save.Stance;

        skaterActionManager = game.SkaterActionManager;
        cameraManager = game.CameraManager;
        soundManager = game.SoundManager;
    }

    /// <summary>
    /// Resets the per-run rotation and big-ollie values that the Buff methods may have scaled
    /// during the previous run.
    /// </summary>
    public void OnBeginRun() {
        runSpinSpeed = spinSpeed;
        runFlipSpeedMultiplier = 1.0f;
        runRollSpeedMultiplier = 1.0f;
        runBigOllieTime = bigOllieTime;
    }

    /// <summary>
    /// Places the skater and resets motion, trick queues, balance and rotations for a fresh start,
    /// continue or teleport. The caller sets SkaterState first, and that state picks the camera and
    /// landing action. Time is restored before horizontalSpeed is set, so minSpeed uses timeScale
    /// 1. RespawnPoint is cleared here, so callers read it before calling. The flip and roll queues
    /// are created here, and the air code needs them.
    /// </summary>
    public void Teleport(Vector3 position, int direction) {
        RestoreTime();
        loadPause = false;

        boardCollider.OnBeginRun();

        horizontalDirection = direction;
        grindZ = 0.0f;
        skaterZ = position.z;
        xForm.position = new Vector3(position.x, position.y, position.z);
        xForm.rotation = Quaternion.identity;
        horizontalSpeed = minSpeed;
        verticalSpeed = 0f;
        verticalAcceleration = 0f;
        Velocity = Vector3.zero;
        airTrickEndTime = -100f;
        airTrickQueue.Clear();

        skaterActionManager.Reset();

        game.ScoreManager.ClearBalanceCounters();

        if (SkaterState == eSkaterState.SKATER_CONTINUE) {
            game.CameraManager.OnContinue();
            skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_LAND);
        } else {
            // This local shadows the transitionTime field, so the field keeps its value and only
            // the camera blend receives this number.
            float transitionTime = -1.0f;
            if (SkaterState == eSkaterState.SKATER_START) {
                transitionTime = 0.0f;
            } else if (SkaterState == eSkaterState.SKATER_TELEPORT) {
                transitionTime = -1.0f;
                skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_LAND);
            }

            CCameraManager.eCameraState cameraState;
            if (SpeedIndex == 0) {
                cameraState = CCameraManager.eCameraState.CAM_TIER1;
            } else if (SpeedIndex == 1) {
                cameraState = CCameraManager.eCameraState.CAM_TIER2;
            } else if (SpeedIndex == 2) {
                cameraState = CCameraManager.eCameraState.CAM_TIER3;
            } else {
                cameraState = CCameraManager.eCameraState.CAM_TIER1;
            }

            game.CameraManager.ChangeProfile(CCameraManager.eCameraProfile.NORMAL, cameraState, transitionTime);
        }
        game.RespawnPoint = null;

        endBalance();

        grabHeld = false;
        atRotation = true;

        totalSpin = 0;
        spin180 = 0f;
        targetSpin = 0;
        currentYaw = 0f;
        yaw.localRotation = Quaternion.identity;

        targetFlips = new Queue<int>();
        currentPitch = 0f;
        pitch.localRotation = Quaternion.identity;

        targetRolls = new Queue<int>();
        currentRoll = 0f;
        roll.localRotation = Quaternion.identity;

        // yaw has just been reset to identity, so a left-facing direction (-1) mirrors the model
        // here.
        UpdateScaleX();
        VisualizeStance(true);

        game.MenuManager.menuHud.UpdateSpin(0);

        vertLandDuration = 0.0f;
        vertLandTime = 0.0f;
        lateJumpCutoff = 0.0f;
        rollOffCutoff = 0.0f;
        turnAroundCooldownTime = -1.0f;
        transferPressed = false;
        transferedThisAir = false;

        crouchPressed = false;
        crouchReleased = false;
        crouchOnLand = false;
        hitBailTrigger = false;

        HitFailsafeTrigger = false;
        TransferTrigger = null;

        // Only an endless start goes into the run-start roll. A teleport resumes rolling at once.
        // A career start and a continue stay in their state, and their own logic moves on later.
        if ((SkaterState == eSkaterState.SKATER_START) && (game.GameMode == CGame.eGameMode.MODE_ENDLESS)) {
            SetState(eSkaterState.SKATER_RUNSTART);
        } else if (SkaterState == eSkaterState.SKATER_TELEPORT) {
            SetState(eSkaterState.SKATER_ROLLING);
        }
    }

    /// <summary>
    /// Mirrors both roots on x when travelling left with world yaw 0 or right with yaw 180. The yaw
    /// is compared exactly, so only yaw snapped to 0 or 180 mirrors. During a spin the scale is 1.
    /// </summary>
    public void UpdateScaleX() {
        float scaleX = 1.0f;

        if (((horizontalDirection < 0) && (yaw.rotation.eulerAngles.y == 0f)) ||
            ((horizontalDirection > 0) && (yaw.rotation.eulerAngles.y == 180f))) {
            scaleX = -1.0f;
        }

        playerOrientationScale.localScale = new Vector3(scaleX, 1.0f, 1.0f);
        boardOrientationScale.localScale = new Vector3(scaleX, 1.0f, 1.0f);
    }

    /// <summary>
    /// Goofy stance mirrors the roll pivot on z. Passing false always restores the regular scale,
    /// as the finish does.
    /// </summary>
    public void VisualizeStance(bool visualize) {
        if (visualize) {
            if (Stance == eStance.REGULAR) {
                roll.localScale = Vector3.one;
            } else {
                roll.localScale = new Vector3(1.0f, 1.0f, -1.0f);
            }
        } else {
            roll.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Probes from 0.5 above the feet down 1 unit, so only ground or rail within 0.5 below counts.
    /// Otherwise it returns the reversed, unnormalized Velocity. Callers pass the result to
    /// game.Bail as a direction.
    /// </summary>
    Vector3 getGroundNormal() {
        RaycastHit hit;
        if (Physics.Raycast(xForm.position + (Vector3.up * 0.5f), Vector3.down, out hit, 1.0f,1 << LayerMask.NameToLayer("skaterCollision"))) {
            eMovementCollision movementCollision = getCollisionTypeForTag(hit.collider.gameObject);
            if (movementCollision == eMovementCollision.GROUND || movementCollision == eMovementCollision.GRIND_COLLISION) {
                return hit.normal;
            }
        }

        Debug.Log("getGroundNormal() didn't hit ground, returning reverse velocity");

        return Velocity * -1f;
    }

    /// <summary>
    /// Assigns directly instead of calling SetState, so no entry actions run again.
    /// </summary>
    public void RestorePrePauseState() {
        PreviousSkaterState = PrePausePreviousSkaterState;
        SkaterState = PrePauseSkaterState;
    }

    /// <summary>
    /// Stores the old state as PreviousSkaterState, then runs the new state's entry actions. Many
    /// cases call SetState again, after which PreviousSkaterState is the intermediate state, so
    /// those cases return or break right after the nested call.
    /// </summary>
    public void SetState(eSkaterState state) {
        if ((state == eSkaterState.SKATER_MENU) && (game.GameStatePrevious == CGame.eGameState.GAME_PLAY)) {
            PrePauseSkaterState = SkaterState;
            PrePausePreviousSkaterState = PreviousSkaterState;
        }

        PreviousSkaterState = SkaterState;
        SkaterState = state;

        // The trails follow the requested state even when its entry immediately moves on to
        // another state.
        game.FxManager.SetTrailsForState(state);

        switch (SkaterState) {
        case eSkaterState.SKATER_MENU:
            game.TouchController.ClearAll();
            game.CasManager.ToggleRagdollSkater(false);
            break;
        // Starts at the skateshop node's x at height 0 and z 2. In career it starts at the current
        // position, or 0.1 left of the respawn point. The tier is applied before Teleport so its
        // minSpeed and camera tier match.
        case eSkaterState.SKATER_START:
            teleportTrigger = null;
            game.MenuManager.menuHud.DevPiece.text = string.Empty;
            SpeedIndex = StartSpeedIndex;

            Vector3 startPosition = new Vector3(game.SkateshopInfoNode.position.x, 0f, 2f);
            if (game.GameMode == CGame.eGameMode.MODE_CAREER) { 
                game.CareerManager.CheckTrainingUnlock();
                if (game.RespawnPoint == null) {
                    startPosition = xForm.position;
                } else {
                    startPosition = game.RespawnPoint.gameObject.transform.position + Vector3.left * 0.1f;
                }

                game.SkaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_SHOPLOOP01);
            }

            Teleport(startPosition, 1);
            break;
        // Career keeps the idle pose and re-blends the current camera over 0.75 s. Other modes
        // play the run-start animation and hide the HUD and header until the run begins.
        case eSkaterState.SKATER_RUNSTART:
            game.SoundManager.StopAllSkateAudio();
            if (!game.CareerManager.InTraining) {
                soundManager.SoundEvent(CSoundManager.eSoundEvent.RUNSTART);
            }

            if (game.GameMode == CGame.eGameMode.MODE_CAREER) {
                game.SkaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_IDLE);

                game.CameraManager.SetState(game.CameraManager.CameraState, 0.75f);

                if (game.RespawnPoint != null) {
                    game.SoundManager.TriggeredCheckpoint(game.RespawnPoint.TerrainSound, game.RespawnPoint.AmbienceSound);
                }
            } else {
                game.SkaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_RUNSTART);

                game.MenuManager.menuHud.gameObject.SetActive(false);
                game.MenuManager.menuHeader.gameObject.SetActive(false);
            }
            break;
        // Respawns 0.1 left of and 0.1 above the respawn point at full tier speed. FixedUpdate
        // switches to SKATER_ROLLING once transitionTime, 0.75 s later, passes. RespawnPoint is
        // read before Teleport because Teleport clears it.
        case eSkaterState.SKATER_CONTINUE:
            if ((game.GameMode != CGame.eGameMode.MODE_CAREER) &&
                game.EndlessManager.currentPiece.isTierTransition) {

                SpeedIndex = tierTransitionRespawnSpeedIndex;
            }

            game.SoundManager.StopAllSkateAudio();
            soundManager.SoundEvent(CSoundManager.eSoundEvent.CONTINUE);

            if (game.GameMode == CGame.eGameMode.MODE_ENDLESS) {
                game.EndlessManager.currentPiece = game.RespawnPoint.endlessPiece;
            }

            Teleport(game.RespawnPoint.gameObject.transform.position + (Vector3.left * 0.1f) + (Vector3.up * 0.1f), 1);

            CCameraManager.eCameraState cameraState1;
            if (SpeedIndex == 0) {
                cameraState1 = CCameraManager.eCameraState.CAM_TIER1;
            } else if (SpeedIndex == 1) {
                cameraState1 = CCameraManager.eCameraState.CAM_TIER2;
            } else if (SpeedIndex == 2) {
                cameraState1 = CCameraManager.eCameraState.CAM_TIER3;
            } else {
                cameraState1 = CCameraManager.eCameraState.CAM_TIER1;
            }

            game.CameraManager.ChangeProfile(CCameraManager.eCameraProfile.NORMAL, cameraState1, 0.75f);

            // Teleport set the minimum speed. A continue overrides it so the skater leaves the
            // respawn point at the tier's top speed.
            horizontalSpeed = maxSpeed;
            game.SkaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_RUNSTART);
            transitionTime = Time.time + 0.75f;

            game.MenuManager.menuHud.gameObject.SetActive(false);
            game.MenuManager.menuHeader.gameObject.SetActive(false);
            break;
        // Teleport has already switched to SKATER_ROLLING. Clearing the trigger stops FixedUpdate
        // from teleporting again next step.
        case eSkaterState.SKATER_TELEPORT:
            Teleport(teleportTrigger.TeleportNode.position, 1);
            teleportTrigger = null;

            game.TouchController.ClearAll();
            break;
        // A skater on the ground goes straight into the finish slide (finishedAir true). An
        // airborne skater keeps flying in FixedUpdate's finish branch until it lands. A held grab
        // is released.
        case eSkaterState.SKATER_FINISH:
            finishedAir = false;
            finishedGround = false;

            if (PreviousSkaterState == eSkaterState.SKATER_ROLLING || PreviousSkaterState == eSkaterState.SKATER_CROUCHED) {
                endBalance();

                game.SoundManager.StopAllSkateAudio();

                yaw.localRotation = Quaternion.identity;
                pitch.localRotation = Quaternion.identity;
                roll.localRotation = Quaternion.identity;

                UpdateScaleX();
                VisualizeStance(false);

                finishedAir = true;

                soundManager.DoSoundTrigger(CSoundManager.eSoundTrigger.FINISH);

                // Three ground finishes are handled. A finish line gives a 1 s slide at the tier's
                // deceleration. A landing from vert within the last 0.2 s gives a 0.5 s slide at
                // (tier + 1) * 0.25 per second. Otherwise (timeout) transitionTime is already
                // past, so the next step moves to the final phase.
                if (game.CareerManager.HitFinishLine) {
                    transitionTime = Time.time + 1.0f;

                    if (SpeedIndex == 0) {
                        finishDeceleration = 25f * deceleration;
                    }

                    if (SpeedIndex == 1) {
                        finishDeceleration = 65f * deceleration;
                    }

                    if (SpeedIndex == 2) {
                        finishDeceleration = 105f * deceleration;
                    }

                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_LAND);
                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_FINISHLINESTART);

                    soundManager.DoSoundTrigger(CSoundManager.eSoundTrigger.FINISHFX);
                } else if ((Time.time - vertLandTime) < 0.2f) {
                    transitionTime = Time.time + 0.5f;

                    finishDeceleration = (SpeedIndex + 1) * (50f * deceleration);

                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_LAND);
                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_FINISHLINESTART);
                } else {
                    transitionTime = Time.time - 1.0f;

                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_LAND);
                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_FINISHTIME);
                }

                soundManager.SoundEvent(CSoundManager.eSoundEvent.POWERSLIDE);
            } else if (skaterActionManager.IsGrabbing()) {
                soundManager.SoundEvent(CSoundManager.eSoundEvent.RELEASEGRAB);
                skaterActionManager.DoAction(skaterActionManager.GetGrabOut(skaterActionManager.currentSkaterActionEnum));
            }

            if (game.CareerManager.HitFinishLine) {
                game.CameraManager.ChangeProfile(CCameraManager.eCameraProfile.FINISH, game.CameraManager.CameraState, 1.0f);
                game.MenuManager.menuHud.BeginFinish(true);

                game.GoalManager.OnFinish();
            } else {
                game.CameraManager.ChangeProfile(CCameraManager.eCameraProfile.TIMEOUT, game.CameraManager.CameraState, 1.0f);
                game.MenuManager.menuHud.BeginFinish(false);
            }
            break;
        // A sliding bail first plays the ollie pose for 0.15 s and FixedUpdate switches on the
        // ragdoll afterwards. Any other bail ragdolls at once for the trigger's RagdollTime, or 3
        // s without a trigger.
        case eSkaterState.SKATER_BAIL:
            hitBailTrigger = false;

            if (skaterActionManager.IsSliding()) {
                completedBailSlideAnimResetDelay = false;
                transitionTime = Time.time + 0.15f;

                skaterActionManager.SetAction(CSkaterActionManager.eSkaterAction.ACTION_OLLIE);
                skaterActionManager.PlayCurrentActionAnim();
            } else {
                completedBailSlideAnimResetDelay = true;
                if (game.BailTrigger != null) {
                    transitionTime = Time.time + game.BailTrigger.RagdollTime;
                } else {
                    transitionTime = Time.time + 3.0f;
                }
                game.CasManager.ToggleRagdollSkater(true);
            }

            soundManager.SoundEvent(CSoundManager.eSoundEvent.BAIL);
            game.FxManager.DoSkaterEffect(CFxManager.eSkaterEffect.BAIL);

            game.RewardManager.IncrementAchievement(CAchievement.eType.BAILS);
            break;
        // Landing evaluation. Checks run in order: sideways without a rail bails, upside down
        // bails, then after more than 0.3 s of air an unfinished air trick or a held grab bails.
        // Landing on a rail picks a grind or slide. A swipe picks a manual, a held crouch
        // crouches, and otherwise the landing animation depends on the previous state. Both landed
        // checks also reset the spin and score completed flips or rolls.
        case eSkaterState.SKATER_ROLLING:
            lateJumpCutoff = 0.0f;

            verticalSpeed = 0f;
            verticalAcceleration = 0f;

            hasFollowedContour = false;
            transferedThisAir = false;

            // The swipe read here is the one still held as the skater touches down. -1 means no
            // swipe.
            int swipeCompassDirectionIndex = game.TouchController.GetCompassDirectionIndex();
            int swipeCompassDirTrickIndex = -1;
            if (swipeCompassDirectionIndex != -1) {
                swipeCompassDirTrickIndex = swipeCompassDirTrickIndexes[swipeCompassDirectionIndex];
            }

            // landedSideways also snaps the yaw and clears spin counters. That is why it is called
            // once here and its result kept.
            bool landedSidewaysOnRail = landedSideways();

            if (landedSidewaysOnRail && grindZ == 0f) {
                game.Bail(CGame.eBailReason.BAIL_SIDEWAYS, getGroundNormal());
                return;
            }

            bool upsidedown = landedUpsidedown();
            if (upsidedown) {
                game.Bail(CGame.eBailReason.BAIL_UPSIDEDOWN, getGroundNormal());
                return;
            }

            if ((Airtime > 0.3f) && landedMidTrick()) {
                game.Bail(CGame.eBailReason.BAIL_TRICK, getGroundNormal());
                return;
            }

            if ((Airtime > 0.3f) && skaterActionManager.IsGrabbing()) {
                game.Bail(CGame.eBailReason.BAIL_GRAB, getGroundNormal());
                return;
            }

            UpdateScaleX();

            // grindZ is only non-zero when EnterGrind ran during an airborne state, so this is a
            // rail landing.
            if (grindZ != 0f) {
                if ((PreviousSkaterState == eSkaterState.SKATER_AIR) ||
                        (PreviousSkaterState == eSkaterState.SKATER_TRANSFER) ||
                        (PreviousSkaterState == eSkaterState.SKATER_WALLDROP) ||
                        (PreviousSkaterState == eSkaterState.SKATER_WALLPLANT)) {

                    bool crouch = false;
                    bool clear = false;

                    CSkaterActionManager.eSkaterAction action;
                    if (landedSidewaysOnRail) {
                        action = skaterActionManager.DefaultSlideAction;
                    } else {
                        action = skaterActionManager.DefaultGrindAction;
                    }

                    if (swipeCompassDirTrickIndex != -1) {
                        crouch = true;
                        clear = true;

                        // Uses the assigned slide trick for the swipe when landing sideways and it
                        // is purchased. Otherwise it uses the assigned grind trick if purchased,
                        // else the default action chosen above. skaterActions is indexed by the
                        // action's enum value.
                        if (landedSidewaysOnRail && game.SkaterActionManager.skaterActions[(int)skaterActionManager.AssignedSlideTricks[swipeCompassDirTrickIndex]].Purchased) {
                            action = skaterActionManager.AssignedSlideTricks[swipeCompassDirTrickIndex];
                        } else if (game.SkaterActionManager.skaterActions[(int)skaterActionManager.AssignedGrindTricks[swipeCompassDirTrickIndex]].Purchased) {
                            action = skaterActionManager.AssignedGrindTricks[swipeCompassDirTrickIndex];
                        }

                        // The HUD swipe arrow angle: trick index 2, for example, shows -90
                        // degrees.
                        game.MenuManager.menuHud.SetSwipe(swipeCompassDirTrickIndex * -45f);
                    } else if (crouchOnLand) {
                        crouch = true;
                        clear = true;
                    }

                    if (clear) {
                        game.TouchController.ClearSwipeDirection();
                    }

                    skaterActionManager.DoAction(action);
                    beginBalance();

                    soundManager.SoundEvent(CSoundManager.eSoundEvent.LAND);

                    if (crouch) {
                        SetState(eSkaterState.SKATER_CROUCHED);
                        return;
                    }

                    return;
                }
            }

            if ((PreviousSkaterState == eSkaterState.SKATER_AIR) ||
                (PreviousSkaterState == eSkaterState.SKATER_TRANSFER) ||
                (PreviousSkaterState == eSkaterState.SKATER_WALLDROP) ||
                (PreviousSkaterState == eSkaterState.SKATER_WALLPLANT) ||
                (PreviousSkaterState == eSkaterState.SKATER_VERT)) {

                // Trick indexes 4 to 7 land in a manual.
                if ((swipeCompassDirTrickIndex > 3) && (swipeCompassDirTrickIndex < 8)) {
                    game.TouchController.ClearSwipeDirection();
                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_MANUAL);
                    beginBalance();

                    soundManager.SoundEvent(CSoundManager.eSoundEvent.LAND);

                    game.MenuManager.menuHud.SetSwipe(swipeCompassDirTrickIndex * -45f);
                    SetState(eSkaterState.SKATER_CROUCHED);

                    return;
                }
            }

            if ((PreviousSkaterState == eSkaterState.SKATER_AIR) ||
                (PreviousSkaterState == eSkaterState.SKATER_TRANSFER) ||
                (PreviousSkaterState == eSkaterState.SKATER_WALLDROP) ||
                (PreviousSkaterState == eSkaterState.SKATER_WALLPLANT) ||
                (PreviousSkaterState == eSkaterState.SKATER_VERT)) {

                // Trick indexes 0 to 3 land in a nose manual, falling back to a plain manual when
                // it isn't purchased.
                if ((swipeCompassDirTrickIndex > -1) && (swipeCompassDirTrickIndex < 4)) {
                    game.TouchController.ClearSwipeDirection();
                    if (skaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_NOSEMANUAL).Purchased) {
                        skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_NOSEMANUAL);
                    } else {
                        skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_MANUAL);
                    }

                    beginBalance();

                    soundManager.SoundEvent(CSoundManager.eSoundEvent.LAND);

                    game.MenuManager.menuHud.SetSwipe(swipeCompassDirTrickIndex * -45f);
                    SetState(eSkaterState.SKATER_CROUCHED);

                    return;
                }
            }

            // A crouch from run start or continue only crouches. A crouch held through the air
            // plays the land-crouch animation. Both keep crouchTime from when the crouch began, so
            // the ollie charge carries over.
            if (crouchOnLand) {
                if ((PreviousSkaterState == eSkaterState.SKATER_RUNSTART) ||
                        (PreviousSkaterState == eSkaterState.SKATER_CONTINUE)) {
                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_CROUCH);
                } else {
                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_LANDCROUCH);
                }

                SetState(eSkaterState.SKATER_CROUCHED);
                return;
            }

            // Short hops from SKATER_AIR (0.3 s or less) skip the full landing animation. Every
            // other airborne source plays it.
            if (((PreviousSkaterState == eSkaterState.SKATER_AIR) && (Airtime > 0.3f)) ||
                ((PreviousSkaterState == eSkaterState.SKATER_TRANSFER) ||
                (PreviousSkaterState == eSkaterState.SKATER_WALLDROP) ||
                (PreviousSkaterState == eSkaterState.SKATER_WALLPLANT) ||
                (PreviousSkaterState == eSkaterState.SKATER_VERT))) {

                skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_LAND);
                return;
            }
            // Coming back from a wall push: with no combo running (multiplier 1) it counts as a
            // landing, otherwise it resumes the manual or nose manual that was active before the
            // push.
            if (PreviousSkaterState == eSkaterState.SKATER_WALLPUSH) {
                if (game.ScoreManager.Multiplier == 1) {
                    game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.LAND);
                    game.ScoreManager.Land();
                } else {
                    if (previousAction == CSkaterActionManager.eSkaterAction.ACTION_MANUAL) {
                        skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_MANUAL);
                        return;
                    }

                    if (previousAction == CSkaterActionManager.eSkaterAction.ACTION_NOSEMANUAL) {
                        skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_NOSEMANUAL);
                        return;
                    }
                }
                return;
            }

            if ((PreviousSkaterState == eSkaterState.SKATER_RUNSTART) ||
                (PreviousSkaterState == eSkaterState.SKATER_CONTINUE)) {

                return;
            }

            bool tiny = PreviousSkaterState == eSkaterState.SKATER_AIR && Airtime <= 0.3f;
            if (tiny) {
                // Land sound for tiny air
                soundManager.SoundEvent(CSoundManager.eSoundEvent.LAND);
            }

            // A trick animation still playing at touchdown is left to finish instead of being cut
            // to idle.
            if (!landedMidTrick()) {
                skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_IDLE);
            }

            break;

        // crouchTime is kept when the crouch was already held in the air, so the charge keeps
        // counting from the original press.
        case eSkaterState.SKATER_CROUCHED:
            if (!crouchOnLand) {
                crouchTime = Time.time;
            }

            if (PreviousSkaterState == eSkaterState.SKATER_WALLPUSH) {
                if (game.ScoreManager.Multiplier == 1) {
                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_LANDCROUCH);
                } else {
                    if (previousAction == CSkaterActionManager.eSkaterAction.ACTION_MANUAL) {
                        skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_MANUAL);
                    } else if (previousAction == CSkaterActionManager.eSkaterAction.ACTION_NOSEMANUAL) {
                        skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_NOSEMANUAL);
                    }
                }
                
            }
            
            break;
        // Computes the launch strength from how long crouch was held and stores it in
        // verticalAcceleration. It then passes on to SKATER_VERT or SKATER_AIR, which turn it into
        // the first step's vertical speed.
        case eSkaterState.SKATER_OLLIE:
            endBalance();

            game.GoalManager.OnEnterAir();
            soundManager.SoundEvent(CSoundManager.eSoundEvent.OLLIE);

            // The max-ollie effect plays when the crouch has been held for the full
            // runBigOllieTime.
            if (Time.time >= (crouchTime + runBigOllieTime)) {
                game.FxManager.DoSkaterEffect(CFxManager.eSkaterEffect.MAX_OLLIE);
            }

            if (PreviousSkaterState == eSkaterState.SKATER_WALLPLANT) {
                float ollieAcceleration;
                if (Time.time >= (crouchTime + runBigOllieTime)) {
                    ollieAcceleration = wallplantInertia.y;
                } else {
                    // Linear from 70% of wallplantInertia.y at 0 s to the full value at
                    // runBigOllieTime. With y = 16 and 0.75 s of 1.5, the result is 11.2 + 0.75 *
                    // 4.8 / 1.5 = 13.6.
                    ollieAcceleration = ((Time.time - crouchTime) * (wallplantInertia.y - (wallplantInertia.y * 0.7f)) /
                                            ((crouchTime + runBigOllieTime) - crouchTime)) + (wallplantInertia.y * 0.7f);
                }

                verticalAcceleration = ollieAcceleration;

                if (horizontalSpeed < maxSpeed) {
                    horizontalSpeed += (wallplantInertia.x * Time.deltaTime);
                }
            } else {
                float ollieAcceleration;
                if (Time.time >= (crouchTime + runBigOllieTime)) {
                    ollieAcceleration = bigOllieForce;
                } else {
                    ollieAcceleration = ((Time.time - crouchTime) * (bigOllieForce - ollieForce) /
                                            ((crouchTime + runBigOllieTime) - crouchTime)) + ollieForce;
                }

                // From vert, 30% of the ollie force is added onto the existing acceleration
                // instead of replacing it.
                if (PreviousSkaterState == eSkaterState.SKATER_VERT) {
                    verticalAcceleration += ollieAcceleration * vertCumulativeForceFactor;
                } else {
                    float adjustedOllieAcceleration = ollieAcceleration;

                    Vector3 crossVec = Vector3.right * horizontalDirection;
                    // A normal that points against the travel direction means the skater is on an
                    // upslope (kicker), which adds the tiered kicker bonus.
                    float dotDir = Vector3.Dot(crossVec, groundNormal);
                    if (dotDir < -0.1f) { // Hitting a kicker
                        if (SpeedIndex == 0) {
                            adjustedOllieAcceleration += kickerOllieInertia;
                        } else if (SpeedIndex == 1) {
                            adjustedOllieAcceleration += kickerOllieInertia * 1.2f;
                        } else if (SpeedIndex == 2) {
                            adjustedOllieAcceleration += kickerOllieInertia * 1.35f;
                        }
                    }

                    // A late ollie after rolling off an edge is allowed from 0.12 s (1.5 * 0.08)
                    // after leaving the ground. Its force fades linearly to 0 at lateJumpCutoff.
                    // For example, with the cutoff 1.5 s after leaving and the ollie at 0.81 s,
                    // the force is (0.81 - 0.12) / (1.5 - 0.12) = 50% below full, so half.
                    float latejumpActiveTime = airStartTime + (lateJumpTime * 0.08f);
                    if ((Time.time > latejumpActiveTime) && (Time.time < lateJumpCutoff)) {
                        float scaledOllieAcceleration = ((Time.time - latejumpActiveTime) * (0f - adjustedOllieAcceleration) /
                                                        (lateJumpCutoff - latejumpActiveTime)) + adjustedOllieAcceleration;

                        adjustedOllieAcceleration = scaledOllieAcceleration;
                    }

                    verticalAcceleration = adjustedOllieAcceleration;

                    game.RewardManager.IncrementAchievement(CAchievement.eType.OLLIES);
                }
            }

            LastOllieForce = verticalAcceleration;

            // When a ground trick was queued, its animation plays instead of the plain ollie.
            if (!trickFromGround) {
                skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_OLLIE);
            }

            trickFromGround = false;
            crouchOnLand = false;

            if (PreviousSkaterState == eSkaterState.SKATER_VERT) {
                SetState(eSkaterState.SKATER_VERT);
            } else {
                if (PreviousSkaterState == eSkaterState.SKATER_WALLDROP) {
                    game.CameraManager.SetState(CCameraManager.eCameraState.CAM_EXITVERT, -1f);
                }

                SetState(eSkaterState.SKATER_AIR);
            }

            break;
        // Without a target the boost is an instant vertical launch. With a target the state stays
        // SKATER_BOOST and FixedUpdate flies toward it. Either way boostAmount is reset so the
        // boost doesn't trigger again.
        case eSkaterState.SKATER_BOOST:
            endBalance();

            if (boostTarget == null) { 
                verticalAcceleration = boostAmount;
                boostAmount = -1.0f;
                SetState(eSkaterState.SKATER_AIR);
            } else {
                boostAmount = -1.0f;
            }
            break;
        // A plant while upside down or grabbing bails, pushed back opposite the travel direction.
        // Otherwise the spin is snapped straight and the orientation squared instantly. Rising
        // speed is kept and falling speed is stopped, and a held crouch is backdated so the ollie
        // out is fully charged.
        case eSkaterState.SKATER_WALLPLANT:

            if (landedUpsidedown()) {
                game.Bail(CGame.eBailReason.BAIL_UPSIDEDOWN, Vector3.right * (float)horizontalDirection * -1f);
                return;
            }

            if (skaterActionManager.IsGrabbing()) {
                game.Bail(CGame.eBailReason.BAIL_GRAB, Vector3.right * (float)horizontalDirection * -1f);
                return;
            }

            soundManager.SoundEvent(CSoundManager.eSoundEvent.WALLPLANT);
            soundManager.SoundEvent(CSoundManager.eSoundEvent.WALLSLIDE);

            transferedThisAir = false;

            // Only its side effects are wanted here: snapping yaw to 0 or 180 and clearing the
            // spin count.
            landedSideways();
            UpdateScaleX();
            setOrientation(Quaternion.identity, true);

            wallPlantStartTime = Time.time;
            skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_WALLPLANT);

            if (verticalSpeed < 0f) {
                verticalSpeed = 0f;
            }

            if (crouchOnLand) {
                crouchTime = Time.time - runBigOllieTime;
            }

            game.RewardManager.IncrementAchievement(CAchievement.eType.WALLPLANTS);

            break;
        // Remembers the action active before the push so ROLLING and CROUCHED entry can resume a
        // manual afterwards.
        case eSkaterState.SKATER_WALLPUSH:
            soundManager.SoundEvent(CSoundManager.eSoundEvent.WALLPLANT);

            transitionTime = Time.time + (float)wallPushDuration;
            previousAction = skaterActionManager.currentSkaterActionEnum;

            skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_WALLPUSH);
            break;
        // Transfer with a trigger: records the landing for the travel direction, a midpoint where
        // the skater turns to the landing's rotation, and an endpoint where it drops. From vert,
        // vertical speed grows with the distance. Without a trigger it is a small hop into
        // SKATER_AIR, giving at least ollieForce * 0.25 * dt (0.045 at dt 0.02). transferedThisAir
        // blocks a second transfer before landing.
        case eSkaterState.SKATER_TRANSFER:
            if (game.CareerManager.InTraining) {
                game.MenuManager.menuHud.menuHudTraining.TrackAction(CMenuHudTraining.eState.TRANSFER_TRACKING);
            }

            game.RewardManager.IncrementAchievement(CAchievement.eType.TRANSFERS);

            soundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_TRANSFER);

            transferPressed = false;
            transferedThisAir = true;

            if (!skaterActionManager.IsGrabbing()) {
                skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_TRANSFER);
            }

            if ((PreviousSkaterState == eSkaterState.SKATER_VERT) ||
                (PreviousSkaterState == eSkaterState.SKATER_WALLPLANT)) {
                cameraManager.SetState(CCameraManager.eCameraState.CAM_EXITVERT, -1f);
            }

            if (transferTriggerAvailable()) {
                lateJumpCutoff = 0.0f;

                transferLandingType = (HorizontalDirection > 0) ? TransferTrigger.RightLandingType : TransferTrigger.LeftLandingType;
                transferLanding = (HorizontalDirection > 0) ? TransferTrigger.RightLanding : TransferTrigger.LeftLanding;
                transferDeltaX = transferLanding.position.x - xForm.position.x;

                hitTransferMidPoint = false;
                transferMidPoint = xForm.position.x + (transferDeltaX * 0.5f);
                hitTransferEndPoint = false;
                transferEndPoint = transferLanding.position.x;

                // Rotation over the first half of the distance: |dx| = 10.4 turns in 0.5 s.
                transferRotationTime = Mathf.Abs(transferDeltaX * 0.5f) / transferRotationSpeed;

                setOrientation(Quaternion.identity, false);

                if (PreviousSkaterState == eSkaterState.SKATER_VERT) {
                    horizontalSpeed = speedMin01;
                    float verticalFactor = transferVerticalForceDistanceFactor * Mathf.Abs(transferDeltaX);
                    verticalSpeed = verticalFactor * Time.fixedDeltaTime;
                }
            } else {
                transferRotationTime = airRotationTime;
                setOrientation(Quaternion.identity, false);

                verticalSpeed = Mathf.Max(ollieForce * 0.25f * Time.fixedDeltaTime, verticalSpeed);

                SetState(eSkaterState.SKATER_AIR);
            }
            break;
        // Entering from a transfer only switches the camera, because the transfer already set the
        // launch. Any other entry resets the air measurements and launches. When falling, speed is
        // set to vertLaunchForce * dt (tier 2 at 0.02 gives 0.5). When rising, 30% of the current
        // speed is kept and that amount is added on (0.4 becomes 0.12 + 0.5 = 0.62).
        case eSkaterState.SKATER_VERT:
            if (PreviousSkaterState != eSkaterState.SKATER_TRANSFER) {
                Apex = 0.0f;
                airStartHeight = xForm.position.y;
                Airtime = 0.0f;
                airStartTime = Time.time;
                airDistance = 0.0f;
                airStartDistance = xForm.position.x;

                endBalance();

                lateJumpCutoff = 0.0f;

                // Rolling straight up a vert ramp without an ollie opens a short vertLateJumpTime
                // window for a late ollie, and carries a held crouch into the air.
                if (PreviousSkaterState != eSkaterState.SKATER_OLLIE) {
                    game.GoalManager.OnEnterAir();

                    if (PreviousSkaterState == eSkaterState.SKATER_CROUCHED) {
                        crouchOnLand = true;
                    }

                    lateJumpCutoff = Time.time + vertLateJumpTime;

                    if (!landedMidTrick() && !skaterActionManager.IsGrabbing()) {
                        skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_OLLIEIDLE);
                    }

                    soundManager.SoundEvent(CSoundManager.eSoundEvent.ROLLOFF);
                    game.RewardManager.IncrementAchievement(CAchievement.eType.VERTAIRS);
                }

                if (verticalSpeed < 0f) {  // Add fixed force each launch if not already ascending
                    verticalSpeed = vertLaunchForce * Time.deltaTime;
                } else {  // Otherwise add scaling force
                    verticalSpeed = (verticalSpeed * vertCumulativeForceFactor) +
                                    (vertLaunchForce * Time.deltaTime);
                }

                transferPressed = false;
            }

            cameraManager.SetState(CCameraManager.eCameraState.CAM_VERT, -1f);
            break;
        // Resets the air measurements and decides the initial vertical speed. After an ollie,
        // boost, transfer or wall plant the launch was already set. Rolling off an edge opens a
        // late-jump window, which is shorter on faster tiers. An upslope (kicker) launches with
        // kickerInertia, while a flat edge delays gravity for rollOffTime.
        case eSkaterState.SKATER_AIR:
        case eSkaterState.SKATER_WALLDROP:
            Apex = 0.0f;
            airStartHeight = xForm.position.y;
            Airtime = 0.0f;
            airStartTime = Time.time;
            airDistance = 0.0f;
            airStartDistance = xForm.position.x;

            rollOffCutoff = 0.0f;

            endBalance();
            game.FxManager.StopBoardEffects();

            lateJumpCutoff = 0.0f;

            // Late-jump window per tier: tier 0 gets 1.5 s, tier 1 about 1.0 s, and tier 2 about
            // 0.5 s.
            float SpeedModifier = 1f;

            if (SpeedIndex == 1) {
                SpeedModifier = 0.666f;
            }

            if (SpeedIndex == 2) {
                SpeedModifier = 0.333f;
            }

            if (PreviousSkaterState != eSkaterState.SKATER_OLLIE) {
                game.GoalManager.OnEnterAir();
            }

            if (PreviousSkaterState == eSkaterState.SKATER_OLLIE ||
                (PreviousSkaterState == eSkaterState.SKATER_BOOST) ||
                (PreviousSkaterState == eSkaterState.SKATER_TRANSFER) ||
                (PreviousSkaterState == eSkaterState.SKATER_WALLPLANT)) {

                vertLandDuration = 0.0f;
            } else {
                if (PreviousSkaterState == eSkaterState.SKATER_CROUCHED) {
                    crouchOnLand = true;
                }

                if (PreviousSkaterState == eSkaterState.SKATER_WALLDROP) {
                    lateJumpCutoff = 0.0f;
                } else {
                    lateJumpCutoff = Time.time + (lateJumpTime * SpeedModifier);
                }

                if ((SkaterState == eSkaterState.SKATER_AIR) && (PreviousSkaterState != eSkaterState.SKATER_WALLDROP)) {
                    Vector3 crossVec = Vector3.right * horizontalDirection;
                    float dotDir = Vector3.Dot(crossVec, groundNormal);

                    if (dotDir < -0.1f) { // Hitting a kicker
                        verticalAcceleration = kickerInertia;

                        if (SpeedIndex == 1) {
                            verticalAcceleration *= 1.333f;
                        }

                        if (SpeedIndex == 2) {
                            verticalAcceleration *= 2.0f;
                        }
                    } else {
                        // On a flat edge verticalAcceleration is still 0 from SKATER_ROLLING
                        // entry, so the skater leaves level and gravity starts after rollOffTime.
                        rollOffCutoff = Time.time + rollOffTime;
                    }
                }

                if (PreviousSkaterState != eSkaterState.SKATER_OLLIE) {
                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_OLLIEIDLE);

                    soundManager.SoundEvent(CSoundManager.eSoundEvent.ROLLOFF);
                }
            }

            // Turns the launch acceleration into this step's rise. For example, 11.2 at dt 0.02
            // gives 0.224 units per step.
            if ((SkaterState == eSkaterState.SKATER_AIR) && (PreviousSkaterState != eSkaterState.SKATER_WALLDROP)) {
                verticalSpeed = verticalAcceleration * Time.deltaTime;
            }

            transferPressed = false;
            break;
        }
    }

    /// <summary>
    /// Returns a default RaycastHit, with a null collider, when nothing on the skaterCollision
    /// layer is hit.
    /// </summary>
    RaycastHit testCollision(Vector3 pos, Vector3 dir, float length) {
        RaycastHit hit;
        Physics.Raycast(pos, dir, out hit, length, 1 << LayerMask.NameToLayer("skaterCollision"));

        return hit;
    }

    /// <summary>
    /// Restarts from SKATER_START when no respawn point is set, otherwise continues from it. The
    /// flag is cleared first so it doesn't fire again during the restart.
    /// </summary>
    void handleFailsafe() {
        HitFailsafeTrigger = false;

        // Restore / respawn the skater, keep score
        skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_LAND);

        if (game.RespawnPoint == null) {
            SetState(eSkaterState.SKATER_START);
        }
        else {
            SetState(eSkaterState.SKATER_CONTINUE);
        }
    }

    /// <summary>
    /// Pushes transitionTime far ahead so the bail update's own timed HUD bail won't also fire,
    /// then shows it now.
    /// </summary>
    public void HandleFailsafeInRagdoll() {
        if (SkaterState == eSkaterState.SKATER_BAIL) {
            Debug.Log("Ragdoll hit Failsafe, ending early");
            transitionTime = Time.time + 999.0f;

            game.MenuManager.menuHud.Bail();
        }
    }

    /// <summary>
    /// Each step: a bail, failsafe or teleport takes priority and ends the step. Otherwise input is
    /// polled, the current state's movement runs, then orientation, camera, rail offset, flag
    /// reset, transfer button, shadow and turnaround cooldown are updated.
    /// </summary>
    public void FixedUpdate() {
        if (!Application.isPlaying || !initialized || (game.GameState == CGame.eGameState.GAME_LOAD) || timePaused || loadPause) {
            return;
        }

        if ((SkaterState != eSkaterState.SKATER_MENU) && (SkaterState != eSkaterState.SKATER_BAIL)) {
            if (hitBailTrigger) {
                game.Bail(CGame.eBailReason.BAIL_CRASHED, Velocity * -1f);
                return;
            }

            if (HitFailsafeTrigger) {
                handleFailsafe();
                return;
            }

            if (teleportTrigger != null) {
                SetState(eSkaterState.SKATER_TELEPORT);
                return;
            }

            if (!game.Finished) {
                game.TouchController.CheckInput();
                updateOllieUi();
            }
        }

        switch (SkaterState) {
            // A crouch during continue is backdated by 65% of the charge time (0.975 s of 1.5), so
            // the first ollie starts part-charged.
            case eSkaterState.SKATER_CONTINUE:
                if (crouchPressed) {
                    crouchOnLand = true;
                    crouchTime = Time.time - (runBigOllieTime * 0.65f);
                }
                if (crouchReleased) {
                    crouchOnLand = false;
                }

                if (Time.time > transitionTime) {
                    SetState(eSkaterState.SKATER_ROLLING);
                }
                break;
            // The run start only runs while no respawn point exists. It rolls with the same speed
            // rules as SKATER_ROLLING and follows "ground" surfaces, but does no wall or vert
            // checks.
            case eSkaterState.SKATER_RUNSTART:
                if (game.RespawnPoint == null) {
                    if (crouchPressed) {
                        crouchOnLand = true;
                        crouchTime = Time.time - (runBigOllieTime * 0.65f);
                    }
                    if (crouchReleased) {
                        crouchOnLand = false;
                    }

                    if (game.GameMode == CGame.eGameMode.MODE_CAREER) {
                        if (!game.SkaterActionManager.casModel.SkaterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
                            game.SkaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_IDLE);
                        }
                    }

                    float dotRun = Vector3.Dot(Vector3.right * horizontalDirection, groundNormal);
                    float dotRunUp = Vector3.Dot(Vector3.up, groundNormal);
                    // Accelerates on downhills below the cap and whenever under the tier minimum.
                    // It slows toward the minimum only on flat ground (normal within about 2.6
                    // degrees of up). On an upslope above the minimum the speed is left unchanged.
                    if ((horizontalSpeed < maxSpeed) && (dotRun > 0.1f)) {
                        if (hasFollowedContour) {
                            horizontalSpeed += acceleration * Time.deltaTime;
                        } else {
                            horizontalSpeed += slopeLandInertia * Time.deltaTime;
                        }
                    } else if (horizontalSpeed < minSpeed) {
                        horizontalSpeed += acceleration * Time.deltaTime;
                    } else if ((horizontalSpeed > minSpeed) && (dotRunUp > 0.999f)) {
                        horizontalSpeed -= deceleration * Time.deltaTime;
                    }

                    // Compute candidate positions for movement
                    Vector3 run = new Vector3(xForm.position.x + (horizontalSpeed * horizontalDirection), xForm.position.y, skaterZ);

                    float vertBumpCheckHeight = 4.0f;
                    RaycastHit hit;
                    // Probes down from 2 units above the next position for 4 + speed units, so it
                    // finds steps up to 2 units up and drops up to 2 + speed units down.
                    if (Physics.Raycast(run + new Vector3(0f, vertBumpCheckHeight / 2.0f, 0f), Vector3.down, out hit, vertBumpCheckHeight + horizontalSpeed, 1 << LayerMask.NameToLayer("skaterCollision")) && 
                        hit.collider.gameObject.CompareTag("ground")) {

                        setOrientation(Quaternion.LookRotation(Vector3.forward, hit.normal), false);
                        groundNormal = hit.normal;
                        run = new Vector3(run.x, hit.point.y, skaterZ);
                    }

                    xForm.position = run;
                } else {
                    SetState(eSkaterState.SKATER_ROLLING);
                }
                break;
            // The finish runs in three phases. In the air it repeats the airborne spin, flip, roll
            // and gravity logic but lands only on "ground". On the ground it slides with
            // finishDeceleration until transitionTime. The last phase waits before calling
            // FinishLevel once.
            case eSkaterState.SKATER_FINISH:
                if (!finishedAir) {
                    float candidateX = xForm.position.x + (horizontalSpeed * horizontalDirection);
                    float candidateZ = skaterZ;

                    float prevJumpVertSpeed = verticalSpeed;

                    // Gravity is applied as (gravity * dt)^2 per step, 0.0121 at dt 0.02.
                    verticalSpeed -= gravity * Time.deltaTime * (gravity * Time.deltaTime);

                    float candidateY = xForm.position.y + verticalSpeed;

                    RaycastHit hit;
                    // When rising under a "ceiling" within 2 units, the skater holds its height
                    // and the upward speed is cut to two thirds.
                    if ((verticalSpeed > 0f) &&
                        Physics.Raycast(xForm.position, Vector3.up * 2.0f, out hit, 2.0f, 1 << LayerMask.NameToLayer("skaterCollision")) &&
                        hit.collider.gameObject.CompareTag("ceiling") &&
                        ((hit.point - xForm.position).sqrMagnitude <= 4f)) { // 2.0f squared

                        candidateY = xForm.position.y;
                        verticalSpeed = verticalSpeed * (0.666f * Time.timeScale);
                    }

                    // Compute candidate positions for movement
                    Vector3 run = new Vector3(candidateX, candidateY, candidateZ);

                    // Yaw advances toward targetSpin. Each full 180 degrees scores the spin action
                    // for totalSpin. On arrival, the target is folded so a multiple of 360 becomes
                    // 0 and any other multiple of 180 becomes 180, and yaw snaps to it. For
                    // example, 540 becomes 180.
                    if (targetSpin > currentYaw) {
                        float spinDelta = runSpinSpeed * Time.deltaTime;
                        spin180 += spinDelta;
                        if (spin180 >= 180f) {
                            spin180 = 0f;
                            totalSpin += 180;
                            game.GoalManager.OnTrick(skaterActionManager.GetSpinAction((int)totalSpin));
                            game.MenuManager.menuHud.UpdateSpin(totalSpin);
                        }
                        currentYaw += spinDelta;

                        if (currentYaw >= targetSpin) {
                            if ((targetSpin % 360) == 0) {
                                targetSpin = 0;
                            } else if ((targetSpin % 180) == 0) {
                                targetSpin = 180;
                            }

                            currentYaw = (int)targetSpin;
                        }

                        yaw.localRotation = Quaternion.Euler(0f, currentYaw, 0f);
                    }

                    // Only the head flip advances. Reaching +360 scores a backflip and -360 a
                    // frontflip, after which pitch resets to 0 and the next flip's speed is
                    // loaded. At 720 degrees per second with multiplier 1, a flip takes 0.5 s.
                    if (targetFlips.Count > 0) {
                        CSkaterActionManager.eSkaterAction action = CSkaterActionManager.eSkaterAction.ACTION_NONE;
                        if (targetFlips.Peek() > 0) {
                            currentPitch += currentFlipSpeed * runFlipSpeedMultiplier * Time.deltaTime;
                            if (currentPitch >= targetFlips.Peek()) {
                                action = CSkaterActionManager.eSkaterAction.ACTION_BACKFLIP;
                            }
                        } else {
                            currentPitch -= currentFlipSpeed * runFlipSpeedMultiplier * Time.deltaTime;
                            if (currentPitch <= targetFlips.Peek()) {
                                action = CSkaterActionManager.eSkaterAction.ACTION_FRONTFLIP;
                            }
                        }

                        if (action != CSkaterActionManager.eSkaterAction.ACTION_NONE) {
                            currentPitch = 0f;
                            targetFlips.Dequeue();
                            game.ScoreManager.AddTrick(skaterActionManager.GetAction(action));

                            if (targetFlips.Count > 0) {
                                if (targetFlips.Peek() > 0) {
                                    currentFlipSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_BACKFLIP).FlipRollSpeed;
                                } else {
                                    currentFlipSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_FRONTFLIP).FlipRollSpeed;
                                }
                            }
                        }

                        pitch.localRotation = Quaternion.Euler(0f, 0f, currentPitch);
                    }

                    // Same as the flip queue but on the roll pivot, scoring back or front rolls.
                    if (targetRolls.Count > 0) {
                        CSkaterActionManager.eSkaterAction action = CSkaterActionManager.eSkaterAction.ACTION_NONE;
                        if (targetRolls.Peek() > 0) {
                            currentRoll += currentRollSpeed * runRollSpeedMultiplier * Time.deltaTime;
                            if (currentRoll >= targetRolls.Peek()) {
                                action = CSkaterActionManager.eSkaterAction.ACTION_BACKROLL;
                            }
                        } else {
                            currentRoll -= currentRollSpeed * runRollSpeedMultiplier * Time.deltaTime;
                            if (currentRoll <= targetRolls.Peek()) {
                                action = CSkaterActionManager.eSkaterAction.ACTION_FRONTROLL;
                            }
                        }

                        if (action != CSkaterActionManager.eSkaterAction.ACTION_NONE) {
                            currentRoll = 0f;
                            targetRolls.Dequeue();
                            game.ScoreManager.AddTrick(skaterActionManager.GetAction(action));

                            if (targetRolls.Count > 0) {
                                if (targetRolls.Peek() > 0) {
                                    currentRollSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_BACKROLL).FlipRollSpeed;
                                } else {
                                    currentRollSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_FRONTROLL).FlipRollSpeed;
                                }
                            }
                        }

                        roll.localRotation = Quaternion.Euler(currentRoll, 0f, 0f);
                    }

                    bool didHit = false;
                    // Casts from the centre and 0.05 behind and ahead along x, so a thin edge
                    // between rays still lands.
                    float[] xPointOffsets = { 0f, -horizontalDirection * 0.05f, horizontalDirection * 0.05f };

                    float runDistance = Vector3.Distance(xForm.position, run);

                    int collisionLoopIndex = 0;
                    while (!didHit && (collisionLoopIndex < xPointOffsets.Length)) {
                        Vector3 xFormPoint = xForm.position + (Vector3.right * xPointOffsets[collisionLoopIndex]);
                        Vector3 runPoint = run + (Vector3.right * xPointOffsets[collisionLoopIndex]);

                        RaycastHit collisionHit;
                        if (Physics.Raycast(xFormPoint, Vector3.Normalize(runPoint - xFormPoint), out collisionHit, runDistance, 1 << LayerMask.NameToLayer("skaterCollision"))) {
                            eMovementCollision movementCollision = getCollisionTypeForTag(collisionHit.collider.gameObject);

                            if (movementCollision == eMovementCollision.GROUND) {
                                setOrientation(Quaternion.LookRotation(Vector3.forward, collisionHit.normal), true);
                                groundNormal = collisionHit.normal;
                                didHit = true;

                                run = new Vector3(collisionHit.point.x, collisionHit.point.y, skaterZ);
                            }
                        }
                        collisionLoopIndex++;
                    }

                    if (verticalSpeed >= 0f) {
                        if (Mathf.Abs(xForm.position.y - airStartHeight) > Apex) {
                            Apex = Mathf.Abs(xForm.position.y - airStartHeight);
                        }
                    }

                    // The step where vertical speed turns from not negative to negative is the
                    // apex, and Apex is reported once then.
                    if (prevJumpVertSpeed >= 0f && verticalSpeed < 0f) {
                        game.GoalManager.OnApex(Apex);

                        if (SkaterState == eSkaterState.SKATER_VERT) {
                            apexTime = Time.time;
                        }
                    }

                    Velocity = new Vector3(run.x - xForm.position.x, run.y - xForm.position.y, 0.0f);
                    xForm.position = run;

                    // Landing at the finish: record air stats, straighten all pivots, then slide
                    // for 1 s at the tier's finish deceleration.
                    if (didHit) {
                        Airtime = Time.time - airStartTime;
                        airDistance = Mathf.Abs(xForm.position.x - airStartDistance);

                        game.GoalManager.OnEndJump(airDistance);

                        landedSideways();
                        landedUpsidedown();
                        yaw.localRotation = Quaternion.identity;
                        pitch.localRotation = Quaternion.identity;
                        roll.localRotation = Quaternion.identity;

                        UpdateScaleX();
                        VisualizeStance(false);

                        finishedAir = true;
                        transitionTime = Time.time + 1.0f;

                        if (SpeedIndex == 0) {
                            finishDeceleration = 25f * deceleration;
                        }

                        if (SpeedIndex == 1) {
                            finishDeceleration = 65f * deceleration;
                        }

                        if (SpeedIndex == 2) {
                            finishDeceleration = 105f * deceleration;
                        }

                        skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_LAND);
                        soundManager.StopAllSkateAudio();
                        skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_FINISHLINESTART);
                        soundManager.SoundEvent(CSoundManager.eSoundEvent.POWERSLIDE);
                    } else {
                        // While still airborne, begins easing toward the slope of "ground" up to
                        // 12 units below. This only happens once falling, past the late-jump
                        // window and more than 0.15 above it.
                        RaycastHit nextground;
                        if (Physics.Raycast(xForm.position, Vector3.down, out nextground, 12f, 1 << LayerMask.NameToLayer("skaterCollision")) &&
                            nextground.collider.gameObject.tag.Equals("ground") &&
                            verticalSpeed < 0f &&
                            Time.time > lateJumpCutoff &&
                            (nextground.point - xForm.position).sqrMagnitude > 0.15f * 0.15f) {

                            setOrientation(Quaternion.LookRotation(Vector3.forward, nextground.normal), false);
                        }
                    }
                } else if (!finishedGround) {
                    // When the slide time ends, the win sounds play. The wait before finishing is
                    // 2 s after a finish-line slide (playing its end animation) and 3 s otherwise.
                    if (Time.time > transitionTime) {
                        soundManager.StopAllSkateAudio();
                        soundManager.SoundEvent(CSoundManager.eSoundEvent.EMOTE_WIN);
                        soundManager.SoundEvent(CSoundManager.eSoundEvent.BOARDDROP);

                        finishedGround = true;

                        if (skaterActionManager.currentSkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_FINISHLINESTART) {
                            transitionTime = Time.time + 2.0f;

                            skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_FINISHLINEEND);
                        } else {
                            transitionTime = Time.time + 3.0f;
                        }
                    } else {
                        // Speed drops by finishDeceleration per second and never below 0. At tier
                        // 0 that is 0.125, taking 1.92 s from 0.24.
                        horizontalSpeed = Mathf.Max(0f, horizontalSpeed - (finishDeceleration * Time.deltaTime));

                        // Compute candidate positions for movement
                        Vector3 step = new Vector3(xForm.position.x + (horizontalSpeed * horizontalDirection), xForm.position.y, skaterZ);

                        float vertBumpCheckHeight = 4.0f;
                        RaycastHit hit;
                        if (Physics.Raycast(step + new Vector3(0.0f, vertBumpCheckHeight / 2.0f, 0.0f), Vector3.down, out hit, vertBumpCheckHeight + horizontalSpeed, 1 << LayerMask.NameToLayer("skaterCollision")) &&
                            hit.collider.gameObject.CompareTag("ground")) {

                            setOrientation(Quaternion.LookRotation(Vector3.forward, hit.normal), false);
                            groundNormal = hit.normal;
                            step = new Vector3(step.x, hit.point.y, skaterZ);
                        }

                        xForm.position = step;
                    }
                } else {
                    // The 999 s push makes FinishLevel run only once.
                    if (Time.time > transitionTime) {
                        transitionTime = Time.time + 999.0f;
                        game.FinishLevel();
                    }
                }

                break;
            case eSkaterState.SKATER_BAIL:
                // After the 0.15 s slide delay, the ragdoll starts with the trigger's time or 3 s.
                if (!completedBailSlideAnimResetDelay) {
                    if (Time.time > transitionTime) {
                        completedBailSlideAnimResetDelay = true;
                        if (game.BailTrigger != null) {
                            transitionTime = Time.time + game.BailTrigger.RagdollTime;
                        } else {
                            transitionTime = Time.time + 3.0f;
                        }
                        game.CasManager.ToggleRagdollSkater(true);
                    }
                } else {
                    if (Time.time > transitionTime) {
                        transitionTime = Time.time + 999.0f;
                        game.MenuManager.menuHud.Bail();
                    } else {
                        // Moves 20% of the way to the ragdoll's hips each step, so the transform
                        // and camera follow the falling body.
                        xForm.position = Vector3.Lerp(xForm.position, game.CasManager.RagdollHipsRigidBody.gameObject.transform.position, 0.2f);
                    }
                }
                break;
            // Ground movement. Speed is adjusted by slope, the next x position is found, walls and
            // vert ramps are scanned for along the path, and the skater is snapped to the ground
            // below. The state then changes on wall, vert, crouch, release or losing the ground,
            // and turnarounds and pending boosts are handled.
            case eSkaterState.SKATER_ROLLING:
            case eSkaterState.SKATER_CROUCHED: {
                float dotRunGround = Vector3.Dot(Vector3.right * horizontalDirection, groundNormal);
                float dotRunUpGround = Vector3.Dot(Vector3.up, groundNormal);
                if ((horizontalSpeed < maxSpeed) && (dotRunGround > 0.1f)) {
                    if (hasFollowedContour) {
                        horizontalSpeed += acceleration * Time.deltaTime;
                    } else {
                        horizontalSpeed += slopeLandInertia * Time.deltaTime;
                    }
                } else if (horizontalSpeed < minSpeed) {
                    horizontalSpeed += acceleration * Time.deltaTime;
                } else if ((horizontalSpeed > minSpeed) && (dotRunUpGround > 0.999f)) {
                    horizontalSpeed -= deceleration * Time.deltaTime;
                }

                // Compute candidate positions for movement
                Vector3 gounderRun = new Vector3(xForm.position.x + (horizontalSpeed * horizontalDirection), xForm.position.y, skaterZ);

                float runDistanceGround = Vector3.Distance(xForm.position, gounderRun);

                RaycastHit runHit;

                bool didHitWall = false;
                bool didHitVert = false;

                // index both raises the ray and is added to the start each pass, so the rays sit
                // at heights 0, 0.1, 0.3, 0.6, 1.0 and 1.5 (six passes while index is under
                // 0.501).
                float index = 0.0f;

                Vector3 start = xForm.position;
                Vector3 normalizedDir = Vector3.Normalize(gounderRun - xForm.position);

                while (!didHitWall && !didHitVert && index < 0.501f) {
                    start += new Vector3(0f, index, 0f);
                    if (Physics.Raycast(start, normalizedDir, out runHit, runDistanceGround, 1 << LayerMask.NameToLayer("skaterCollision"))) {
                        eMovementCollision movementCollision = getCollisionTypeForTag(runHit.collider.gameObject);

                        // A wall counts only once index exceeds wallSlop, so the first two rays
                        // (heights 0 and 0.1) ignore walls. The skater stops at the wall's x at
                        // its current height.
                        if (movementCollision == eMovementCollision.WALL && index > wallSlop) {
                            setOrientation(Quaternion.identity, false);
                            didHitWall = true;
                            gounderRun = new Vector3(runHit.point.x, xForm.position.y, skaterZ);

                            CUseLimitCollision useLimitCollision = runHit.collider.transform.gameObject.GetComponent<CUseLimitCollision>();
                            if (useLimitCollision != null) {
                                useLimitCollision.Use();
                            }
                        }

                        // A vert surface ends this step 0.1 back from the hit point, and
                        // SKATER_VERT entry then launches.
                        if (movementCollision == eMovementCollision.VERT) {
                            setOrientation(Quaternion.LookRotation(Vector3.forward, runHit.normal), false);
                            didHitVert = true;
                            gounderRun = new Vector3(runHit.point.x + 0.1f * -HorizontalDirection, runHit.point.y, skaterZ);
                        }
                    }
                    index += 0.1f;
                }

                bool didHitGround = false;

                if (!didHitWall && !didHitVert) {
                    float checkDistanceGround = 2f;
                    // The probe reaches 2 units below the next position normally, and 4 while in
                    // the post-vert window or grinding, plus this step's speed.
                    if (Time.time < vertLandDuration || IsGrinding()) {
                        checkDistanceGround *= 2;
                    }

                    checkDistanceGround += horizontalSpeed;

                    Vector3 vertBumpCheckStart = gounderRun + (new Vector3(0f, 2f, 0f));

                    RaycastHit groundHit;
                    if (Physics.Raycast(vertBumpCheckStart, Vector3.down, out groundHit, checkDistanceGround, 1 << LayerMask.NameToLayer("skaterCollision"))) {
                        bool checkForBumpGround = false;

                        eMovementCollision movementCollision = getCollisionTypeForTag(groundHit.collider.gameObject);

                        // While grinding, a "ground" hit counts only within 2 units of the probe
                        // start, which is at or above the skater's height. Ground lower down
                        // doesn't pull the skater off the rail.
                        if (movementCollision == eMovementCollision.GROUND && IsGrinding() && (groundHit.point - vertBumpCheckStart).sqrMagnitude <= 4f) {
                            checkForBumpGround = true;
                        }


                        if ((movementCollision == eMovementCollision.GRIND_COLLISION)
                            || ((movementCollision == eMovementCollision.GROUND) && (checkForBumpGround || !IsGrinding()))) {

                            // Snaps only onto surfaces within about 26 degrees of the current
                            // slope (dot 0.9). A sharper change counts as no ground, so the skater
                            // goes airborne.
                            float dot = Vector3.Dot(groundNormal, groundHit.normal);
                            if (dot >= 0.9f) {
                                setOrientation(Quaternion.LookRotation(Vector3.forward, groundHit.normal), false);
                                didHitGround = true;
                                groundNormal = groundHit.normal;
                                gounderRun = new Vector3(gounderRun.x, groundHit.point.y, skaterZ);
                            }
                        }
                    }
                }

                game.ScoreManager.UpdateDistance(gounderRun.x);
                Velocity = new Vector3(gounderRun.x - xForm.position.x, gounderRun.y - xForm.position.y, 0.0f);
                xForm.position = gounderRun;

                hasFollowedContour = true;

                if (didHitWall) {
                    SetState(eSkaterState.SKATER_WALLPUSH);
                } else if (didHitVert) {
                    SetState(eSkaterState.SKATER_VERT);
                } else if (didHitGround) {
                    // Pressing crouch while rolling enters SKATER_CROUCHED. On a rail it only
                    // moves the balance anchor to the current touch, since the grind animation
                    // continues.
                    if ((SkaterState == eSkaterState.SKATER_ROLLING) && crouchPressed) {
                        if (skaterActionManager.IsGrinding() || skaterActionManager.IsSliding()) {
                            Vector2 touchPos = game.TouchController.GetBalancePos();
                            balanceInitialTouchXform.position = touchPos;
                            balanceStartPos = touchPos.x / Screen.width;
                        } else {
                            skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_CROUCH);
                        }

                        SetState(eSkaterState.SKATER_CROUCHED);
                    } else if ((SkaterState == eSkaterState.SKATER_CROUCHED) || skaterActionManager.IsBalancing()) {
                        if (crouchReleased) {
                            SetState(eSkaterState.SKATER_OLLIE);
                        } else {
                            if (skaterActionManager.IsBalancing()) {
                                updateBalance();

                                skaterActionManager.UpdateActionScore(skaterActionManager.currentSkaterActionEnum);
                            }
                        }
                    }
                } else {
                    // Leaving the ground with a release in the same step still ollies. Otherwise
                    // the skater rolls off into SKATER_AIR.
                    if ((SkaterState == eSkaterState.SKATER_CROUCHED) && crouchReleased) {
                        SetState(eSkaterState.SKATER_OLLIE);
                    } else {
                        SetState(eSkaterState.SKATER_AIR);
                    }
                }

                // Checked after the transitions, so a turnaround needs the skater to still be on
                // the ground this step. It costs 30% of speed and starts a 5 s cooldown. During a
                // balance trick the turnaround animation is skipped.
                if ((SkaterState == eSkaterState.SKATER_ROLLING) || (SkaterState == eSkaterState.SKATER_CROUCHED)) {
                    if (transferPressed) {
                        transferPressed = false;
                        if (turnAroundCooldownTime < 0f) {
                            soundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_TURNAROUND);
                            soundManager.DoSoundTrigger(CSoundManager.eSoundTrigger.TURNAROUNDSKID);

                            horizontalSpeed = (float)horizontalSpeed * 0.7f;
                            if (!Application.isEditor || doTurnaroundCooldown) {
                                turnAroundCooldownTime = 5f;
                                game.MenuManager.menuHud.TurnedAround((float)turnAroundCooldownTime);
                            }

                            if (!skaterActionManager.IsBalancing()) {
                                if (player.GetButton("Ollie")) {
                                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_CROUCHTURNAROUND);
                                } else {
                                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_TURNAROUND);
                                }

                                skaterActionManager.SetAction(CSkaterActionManager.eSkaterAction.ACTION_IDLE);
                            }

                            game.GoalManager.OnTurnaround();
                            changeDirection();
                        } else {
                            soundManager.DoSoundTrigger(CSoundManager.eSoundTrigger.TURNAROUNDDENIED);
                        }
                    }
                }

                // A pending boost from Boost starts on the ground at the end of this step.
                if ((float)boostAmount > 0f) {
                    SetState(eSkaterState.SKATER_BOOST);
                }

                break;
            }
            // A crouch press backdates crouchTime by the full charge time, so a plant ollie is
            // always fully charged. Release turns the skater around and ollies out without the
            // ollie animation. Otherwise the skater slides down the wall with staged gravity.
            case eSkaterState.SKATER_WALLPLANT:

                if (crouchPressed) {
                    crouchOnLand = true;
                    crouchTime = Time.time - runBigOllieTime;
                }

                if (crouchReleased) {
                    soundManager.SoundEvent(CSoundManager.eSoundEvent.WALLPLANT);

                    changeDirection();

                    trickFromGround = true;

                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_WALLPLANT_OUT);
                    skaterActionManager.SetAction(CSkaterActionManager.eSkaterAction.ACTION_OLLIEIDLE);
                    SetState(eSkaterState.SKATER_OLLIE);
                } else {
                    // Gravity
                    if (verticalSpeed > 0f) {
                        // Gravity scale depends on the phase: 0.75 while rising, 0.1 during the
                        // first wallPlantSlideTime, then 0.8. At dt 0.02, one step removes
                        // 0.000121 in the slow slide phase and 0.007744 after it.
                        verticalSpeed -= gravity * 0.75f * Time.deltaTime * (gravity * 0.75f * Time.deltaTime);
                    } else if ((Time.time - wallPlantStartTime) > wallPlantSlideTime) {
                        verticalSpeed -= gravity * 0.8f * Time.deltaTime * (gravity * 0.8f * Time.deltaTime);
                    } else {
                        verticalSpeed -= gravity * 0.1f * Time.deltaTime * (gravity * 0.1f * Time.deltaTime);
                    }

                    // Compute candidate positions for movement
                    Vector3 wallplant = new Vector3(xForm.position.x, xForm.position.y + verticalSpeed, skaterZ);

                    // Determine distance to next step for wall collision detection)
                    RaycastHit hit;
                    bool foundGround = false;
                    float wallplantDistance = Vector3.Distance(xForm.position, wallplant);

                    // Only vertical movement is cast. Ground or grind below ends the plant, and a
                    // layer trigger switches the endless layer.
                    if (Physics.Raycast(xForm.position, Vector3.Normalize(wallplant - xForm.position), out hit, wallplantDistance, 1 << LayerMask.NameToLayer("skaterCollision"))) {
                        eMovementCollision movementCollision = getCollisionTypeForTag(hit.collider.gameObject);

                        if ((hit.point - xForm.position).sqrMagnitude < (wallplantDistance * wallplantDistance)) {
                            if ((movementCollision == eMovementCollision.GROUND) ||
                                    (movementCollision == eMovementCollision.GRIND_COLLISION)) {

                                setOrientation(Quaternion.LookRotation(Vector3.forward, hit.normal), true);
                                groundNormal = hit.normal;
                                foundGround = true;

                                wallplant = new Vector3(hit.point.x, hit.point.y, skaterZ);

                                CUseLimitCollision useLimitCollision = hit.collider.transform.gameObject.GetComponent<CUseLimitCollision>();
                                if (useLimitCollision != null) {
                                    useLimitCollision.Use();
                                }
                            } else if (movementCollision == eMovementCollision.LAYER) {
                                CTriggerLayerTransition transitionTrigger = hit.collider.gameObject.GetComponent<CTriggerLayerTransition>();
                                if (transitionTrigger != null) {
                                    game.EndlessManager.SwitchLayer(transitionTrigger);
                                }
                            }
                        }
                    }

                    bool wallHit = false;
                    
                    // With no ground below, a 0.2 ray ahead checks that the wall is still there,
                    // and "ground" found there also ends the plant.
                    if (!foundGround) {
                        RaycastHit wallHit2;
                        Vector3 wallCheckRayStart = xForm.position;
                        Vector3 wallCheckRayDir = Vector3.right * horizontalDirection;
                        if (Physics.Raycast(wallCheckRayStart, wallCheckRayDir, out wallHit2, 0.2f, 1 << LayerMask.NameToLayer("skaterCollision"))) {
                            eMovementCollision movementCollision = getCollisionTypeForTag(wallHit2.collider.gameObject);
                            
                            if ((movementCollision == eMovementCollision.WALL) || (movementCollision == eMovementCollision.VERT)) {
                                if ((wallHit2.point - wallCheckRayStart).sqrMagnitude <= 0.2f * 0.2f) {
                                    wallHit = true;
                                }
                            }

                            if (movementCollision == eMovementCollision.GROUND) {
                                setOrientation(Quaternion.LookRotation(Vector3.forward, wallHit2.normal), true);
                                groundNormal = wallHit2.normal;
                                foundGround = true;

                                wallplant = new Vector3(wallHit2.point.x, wallHit2.point.y, skaterZ);
                                CUseLimitCollision useLimitCollision = wallHit2.collider.transform.gameObject.GetComponent<CUseLimitCollision>();
                                if (useLimitCollision != null) {
                                    useLimitCollision.Use();
                                }
                            }
                        }
                    }

                    Velocity = new Vector3(wallplant.x - xForm.position.x, wallplant.y - xForm.position.y, 0.0f);
                    xForm.position = wallplant;

                    // Landing from a plant doubles the ground probe for 2 s. Running off the
                    // wall's edge becomes a transfer if still rising and a drop if falling.
                    if (foundGround) {
                        soundManager.SoundEvent(CSoundManager.eSoundEvent.WALLPLANT);
                        vertLandDuration = Time.time + 2.0f;
                        SetState(eSkaterState.SKATER_ROLLING);
                    } else if (!wallHit) {
                        soundManager.SoundEvent(CSoundManager.eSoundEvent.WALLPLANT);
                        if (VerticalDirection > 0) {
                            SetState(eSkaterState.SKATER_TRANSFER);
                        } else {
                            SetState(eSkaterState.SKATER_WALLDROP);
                        }
                    }
                }
                break;
            // A crouch press records crouchTime. A release turns the skater around and ollies, and
            // otherwise the skater turns around and goes back to its previous state after
            // wallPushDuration.
            case eSkaterState.SKATER_WALLPUSH:
                if (crouchPressed) {
                    crouchTime = Time.time;
                }

                if (crouchReleased) {
                    changeDirection();

                    SetState(eSkaterState.SKATER_OLLIE);
                } else if (Time.time > transitionTime) {
                    changeDirection();
                    SetState(PreviousSkaterState);
                }

                break;
            // Airborne movement shared by boost, transfer, air, vert and wall drop. Each step
            // handles transfer requests, horizontal and transfer-path motion, queued air tricks
            // and grab scoring, gravity and ceilings, boost flight, spins, flips and rolls, and
            // collision. The step ends in landing, wall plant, vert or a late ollie.
            case eSkaterState.SKATER_BOOST:
            case eSkaterState.SKATER_TRANSFER:
            case eSkaterState.SKATER_AIR:
            case eSkaterState.SKATER_VERT:
            case eSkaterState.SKATER_WALLDROP: {
                if (crouchPressed) {
                    crouchOnLand = true;
                    crouchTime = Time.time;
                }
                if (crouchReleased) {
                    crouchOnLand = false;
                }

                // A transfer needs an open vert window or an available trigger. It also needs no
                // vert or ground surface within 0.2 ahead, so the skater isn't launched into a
                // surface it is touching.
                if (transferPressed && !transferedThisAir) {
                    if (((SkaterState == eSkaterState.SKATER_VERT) && inVertTransferWindow()) ||
                        (((SkaterState == eSkaterState.SKATER_AIR) || (SkaterState == eSkaterState.SKATER_BOOST)) && transferTriggerAvailable())) {

                        bool noClipHit = true;

                        RaycastHit clipHit;
                        if (Physics.Raycast(xForm.position, Vector3.right * horizontalDirection, out clipHit, 0.2f, 1 << LayerMask.NameToLayer("skaterCollision"))) {
                            eMovementCollision movementCollision = getCollisionTypeForTag(clipHit.collider.gameObject);

                            if ((movementCollision == eMovementCollision.VERT) ||
                                    (movementCollision == eMovementCollision.GROUND)) {

                                if ((clipHit.point - xForm.position).sqrMagnitude <= 0.2f * 0.2f) {
                                    noClipHit = false;
                                }
                            }
                        }

                        if (noClipHit) {
                            SetState(eSkaterState.SKATER_TRANSFER);
                            return;
                        }
                    }
                }

                transferPressed = false;

                float candidateX = xForm.position.x;
                float candidateZ = skaterZ;

                CSkaterActionManager.eSkaterAction flipRollTrickAction = CSkaterActionManager.eSkaterAction.ACTION_NONE;

                // Only air and transfer move along x. Vert and wall drop move straight up and
                // down, and a boost replaces the whole step below.
                if ((SkaterState == eSkaterState.SKATER_AIR) || (SkaterState == eSkaterState.SKATER_TRANSFER)) {
                    if ((SkaterState == eSkaterState.SKATER_AIR) && (horizontalSpeed < minSpeed)) {
                        horizontalSpeed += acceleration * Time.fixedDeltaTime;
                    }

                    candidateX = xForm.position.x + (horizontalSpeed * horizontalDirection);
                }

                if (SkaterState == eSkaterState.SKATER_TRANSFER) {
                    // Past the midpoint the skater turns to the landing's rotation and stops
                    // descending. Past the endpoint it is set to full tier speed, pinned to the
                    // endpoint x and forced down at least ollieForce * dt per step (0.18 at 0.02).
                    // A vert landing type hands over to SKATER_VERT.
                    if (!hitTransferMidPoint) {
                        if ((HorizontalDirection > 0 && (candidateX > transferMidPoint)) ||
                            (HorizontalDirection < 0 && (candidateX < transferMidPoint))) {

                            hitTransferMidPoint = true;

                            setOrientation(transferLanding.rotation, false);

                            verticalSpeed = Mathf.Max(0f, verticalSpeed);
                        }
                    } else {
                        if (!hitTransferEndPoint) {
                            if ((HorizontalDirection > 0 && (candidateX > transferEndPoint)) ||
                                 (HorizontalDirection < 0 && (candidateX < transferEndPoint))) {

                                hitTransferEndPoint = true;

                                horizontalSpeed = maxSpeed;

                                verticalSpeed = Mathf.Min(verticalSpeed, ollieForce * -1f * Time.fixedDeltaTime);

                                xForm.position = new Vector3(transferEndPoint, xForm.position.y, xForm.position.z);

                                if (transferLandingType == CTriggerTransfer.eLandingType.VERT) {
                                    SetState(eSkaterState.SKATER_VERT);
                                }
                                return;
                            }
                        }

                        if (hitTransferEndPoint) {
                            candidateX = transferEndPoint;
                        }
                    }
                }

                if (skaterActionManager.IsGrabbing()) {
                    // With grab held and no trick playing, an empty queue settles into the grab's
                    // idle hold, while a queued trick plays next.
                    if (grabHeld) {
                        if (Time.time > (float)airTrickEndTime) {
                            if (airTrickQueue.Count == 0) {
                                if (skaterActionManager.currentSkaterActionEnum != skaterActionManager.GetGrabIdle(skaterActionManager.currentSkaterActionEnum)) {
                                    skaterActionManager.SetAction(skaterActionManager.GetGrabIdle(skaterActionManager.currentSkaterActionEnum));
                                    soundManager.SoundEvent(CSoundManager.eSoundEvent.STARTGRAB);

                                    game.GoalManager.OnBeginGrab();
                                }
                            } else {
                                flipRollTrickAction = airTrickQueue.Dequeue();
                                skaterActionManager.DoAction(flipRollTrickAction);
                                airTrickEndTime = Time.time + skaterActionManager.GetAction(flipRollTrickAction).AirTrickDuration;
                            }
                        }
                    } else {
                        // Once grab is released and the current trick has ended, the grab-out
                        // animation plays, unless a trick is queued.
                        if (Time.time > (float)airTrickEndTime) {
                            if (airTrickQueue.Count == 0) {
                                soundManager.SoundEvent(CSoundManager.eSoundEvent.RELEASEGRAB);
                                skaterActionManager.DoAction(skaterActionManager.GetGrabOut(skaterActionManager.currentSkaterActionEnum));
                            } else {
                                flipRollTrickAction = airTrickQueue.Dequeue();
                                skaterActionManager.DoAction(flipRollTrickAction);
                                airTrickEndTime = Time.time + skaterActionManager.GetAction(flipRollTrickAction).AirTrickDuration;
                            }
                        }
                    }
                } else {
                    if ((Time.time > (float)airTrickEndTime) && (airTrickQueue.Count > 0)) {
                        soundManager.SoundEvent(CSoundManager.eSoundEvent.FLIPTRICK);
                        flipRollTrickAction = airTrickQueue.Dequeue();
                        skaterActionManager.DoAction(flipRollTrickAction);
                        airTrickEndTime = Time.time + skaterActionManager.GetAction(flipRollTrickAction).AirTrickDuration;
                    }
                }

                // Grab points accrue only in the idle hold and only while the HUD is open.
                if (skaterActionManager.IsGrabbing() && (skaterActionManager.currentSkaterActionEnum == skaterActionManager.GetGrabIdle(skaterActionManager.currentSkaterActionEnum))) {
                    if (game.MenuManager.menuHud.HudState == CMenuHud.eHudState.HUD_OPEN) {
                        skaterActionManager.UpdateActionScore(skaterActionManager.currentSkaterActionEnum);
                        game.GoalManager.OnUpdateGrab();
                    }
                }

                float prevJumpVertSpeed = verticalSpeed;

                // A flat roll-off gets no gravity until rollOffCutoff. After the transfer
                // endpoint, gravity's doubled factor sits inside the square, giving four times the
                // drop (0.0484 per step at dt 0.02).
                if ((SkaterState == eSkaterState.SKATER_VERT) || (SkaterState == eSkaterState.SKATER_WALLDROP) ||
                        ((SkaterState == eSkaterState.SKATER_AIR) && (Time.time > rollOffCutoff))) {
                    verticalSpeed -= gravity * Time.deltaTime * (gravity * Time.deltaTime);
                } else if (SkaterState == eSkaterState.SKATER_TRANSFER) {
                    if (hitTransferEndPoint) {
                        verticalSpeed -= gravity * 2.0f * Time.deltaTime * (gravity * 2.0f * Time.deltaTime);
                    } else {
                        verticalSpeed -= gravity * Time.deltaTime * (gravity * Time.deltaTime);
                    }
                }

                float candidateY = xForm.position.y + verticalSpeed;

                RaycastHit tHit;
                if ((verticalSpeed > 0f) &&
                    Physics.Raycast(xForm.position, Vector3.up * 2.0f, out tHit, 2.0f, 1 << LayerMask.NameToLayer("skaterCollision")) &&
                    tHit.collider.gameObject.CompareTag("ceiling") &&
                    ((tHit.point - xForm.position).sqrMagnitude <= 4f)) { // 2.0f squared

                    candidateY = xForm.position.y;
                    verticalSpeed = verticalSpeed * (0.666f * Time.timeScale);
                }

                // Compute candidate positions for movement
                Vector3 step = new Vector3(candidateX, candidateY, candidateZ);

                // Gamercize for boosts
                if (SkaterState == eSkaterState.SKATER_BOOST) {
                    float boostVal = bigOllieForce * 2;
                    step = xForm.position + (boostVector * boostVal * Time.deltaTime);

                    if ((boostTarget.position - step).sqrMagnitude >= (boostTarget.position - xForm.position).sqrMagnitude) {
                        step = boostTarget.position;
                        verticalAcceleration = boostVal * 0.65f * boostTargetPostBoostFactor;
                        horizontalSpeed = maxSpeed;

                        boostAmount = -1f;
                        boostTarget = null;

                        SetState(eSkaterState.SKATER_AIR);

                        return;
                    }
                }

                if (targetSpin > currentYaw) {
                    float spinDelta = runSpinSpeed * Time.deltaTime;
                    spin180 += spinDelta;
                    if (spin180 >= 180f) {
                        spin180 = 0f;
                        totalSpin += 180;

                        game.GoalManager.OnTrick(skaterActionManager.GetSpinAction((int)totalSpin));

                        game.MenuManager.menuHud.UpdateSpin(totalSpin);
                    }
                    currentYaw += spinDelta;

                    if (currentYaw >= targetSpin) {
                        if ((targetSpin % 360) == 0) {
                            targetSpin = 0;
                        } else if ((targetSpin % 180) == 0) {
                            targetSpin = 180;
                        }

                        currentYaw = (int)targetSpin;
                    }

                    yaw.localRotation = Quaternion.Euler(0f, currentYaw, 0f);
                }

                if (targetFlips.Count > 0) {
                    CSkaterActionManager.eSkaterAction action = CSkaterActionManager.eSkaterAction.ACTION_NONE;
                    if (targetFlips.Peek() > 0) {
                        currentPitch += currentFlipSpeed * runFlipSpeedMultiplier * Time.deltaTime;
                        if (currentPitch >= targetFlips.Peek()) {
                            action = CSkaterActionManager.eSkaterAction.ACTION_BACKFLIP;
                        }
                    } else {
                        currentPitch -= currentFlipSpeed * runFlipSpeedMultiplier * Time.deltaTime;
                        if (currentPitch <= targetFlips.Peek()) {
                            action = CSkaterActionManager.eSkaterAction.ACTION_FRONTFLIP;
                        }
                    }

                    if (action != CSkaterActionManager.eSkaterAction.ACTION_NONE) {
                        currentPitch = 0f;
                        targetFlips.Dequeue();
                        game.ScoreManager.AddTrick(skaterActionManager.GetAction(action));

                        if (targetFlips.Count > 0) {
                            if (targetFlips.Peek() > 0) {
                                currentFlipSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_BACKFLIP).FlipRollSpeed;
                            } else {
                                currentFlipSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_FRONTFLIP).FlipRollSpeed;
                            }
                        }
                    }

                    pitch.localRotation = Quaternion.Euler(0f, 0f, currentPitch);
                }

                if (targetRolls.Count > 0) {
                    CSkaterActionManager.eSkaterAction action = CSkaterActionManager.eSkaterAction.ACTION_NONE;
                    if (targetRolls.Peek() > 0) {
                        currentRoll += currentRollSpeed * runRollSpeedMultiplier * Time.deltaTime;
                        if (currentRoll >= targetRolls.Peek()) {
                            action = CSkaterActionManager.eSkaterAction.ACTION_BACKROLL;
                        }
                    } else {
                        currentRoll -= currentRollSpeed * runRollSpeedMultiplier * Time.deltaTime;
                        if (currentRoll <= targetRolls.Peek()) {
                            action = CSkaterActionManager.eSkaterAction.ACTION_FRONTROLL;
                        }
                    }

                    if (action != CSkaterActionManager.eSkaterAction.ACTION_NONE) {
                        currentRoll = 0f;
                        targetRolls.Dequeue();
                        game.ScoreManager.AddTrick(skaterActionManager.GetAction(action));

                        if (targetRolls.Count > 0) {
                            if (targetRolls.Peek() > 0) {
                                currentRollSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_BACKROLL).FlipRollSpeed;
                            } else {
                                currentRollSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_FRONTROLL).FlipRollSpeed;
                            }
                        }
                    }

                    roll.localRotation = Quaternion.Euler(currentRoll, 0f, 0f);
                }

                RaycastHit hit;
                bool didHit = false;
                bool didHitWall = false;
                bool didHitVert = false;
                CTriggerLayerTransition transitionTrigger2 = null;

                float runDistance = Vector3.Distance(xForm.position, step);

                float[] offsets;
                // Wall drop and vert use only the centre ray. The loop below also stops after one
                // pass in vert.
                if ((SkaterState == eSkaterState.SKATER_WALLDROP) || (SkaterState == eSkaterState.SKATER_VERT)) {
                    offsets = new float[] { 0f };
                } else {
                    offsets = new float[] { 0f, -horizontalDirection * 0.05f, horizontalDirection * 0.05f };
                }

                int collisionLoopIndex = 0;
                while (!didHit && !didHitWall && !didHitVert && collisionLoopIndex < offsets.Length) {
                    Vector3 xFormPoint = xForm.position + (Vector3.right * offsets[collisionLoopIndex]);
                    Vector3 runPoint = step + (Vector3.right * offsets[collisionLoopIndex]);

                    if (Physics.Raycast(xFormPoint, Vector3.Normalize(runPoint - xFormPoint), out hit, runDistance, 1 << LayerMask.NameToLayer("skaterCollision"))) {
                        eMovementCollision movementCollision = getCollisionTypeForTag(hit.collider.gameObject);

                        // Landing on ground or grind from vert turns the skater around, unless it
                        // arrived by transfer.
                        if (movementCollision == eMovementCollision.GROUND || 
                                (movementCollision == eMovementCollision.GRIND_COLLISION)) {

                            setOrientation(Quaternion.LookRotation(Vector3.forward, hit.normal), true);
                            groundNormal = hit.normal;
                            didHit = true;

                            step = new Vector3(hit.point.x, hit.point.y, skaterZ);

                            if (SkaterState == eSkaterState.SKATER_VERT) {
                                if (PreviousSkaterState == eSkaterState.SKATER_TRANSFER) {
                                    cameraManager.SetState(CCameraManager.eCameraState.CAM_EXITVERT, -1f);
                                } else {
                                    changeDirection();
                                }

                                CUseLimitCollision useLimitCollision = hit.collider.transform.gameObject.GetComponent<CUseLimitCollision>();
                                if (useLimitCollision != null) {
                                    useLimitCollision.Use();
                                }
                            }
                        } else if ((movementCollision == eMovementCollision.WALL) ||
                                    ((movementCollision == eMovementCollision.VERT) &&
                                    ((Time.time - airStartTime) > wallSlop * 3f))) {

                            bool setWallHit = true;
                            if (movementCollision == eMovementCollision.WALL) {
                                setWallHit = false;

                                RaycastHit hitWallCheck;
                                Vector3 wallCheckStart = hit.point + (Vector3.up * (float)wallSlop) - ((Vector3.right * horizontalDirection) * 0.2f);
                                Vector3 wallCheckEnd = hit.point + (Vector3.up * (float)wallSlop) + ((Vector3.right * horizontalDirection) * 0.1f);
                                if (Physics.Raycast(wallCheckStart, Vector3.Normalize(wallCheckEnd - wallCheckStart), out hitWallCheck, 0.3f, 1 << LayerMask.NameToLayer("skaterCollision")) &&
                                    hitWallCheck.collider.gameObject.CompareTag("wall")) {

                                    setWallHit = true;
                                }
                            }

                            if (setWallHit) {
                                setOrientation(Quaternion.identity, false);
                                didHitWall = true;
                                step = new Vector3(hit.point.x + 0.1f * -HorizontalDirection, hit.point.y, skaterZ);

                                CUseLimitCollision useLimitCollision = hit.collider.transform.gameObject.GetComponent<CUseLimitCollision>();
                                if (useLimitCollision != null) {
                                    useLimitCollision.Use();
                                }
                            }
                        } else if ((movementCollision == eMovementCollision.VERT) &&
                                    ((Time.time - airStartTime) < wallSlop * 3f)) {

                            setOrientation(Quaternion.LookRotation(Vector3.forward, hit.normal), false);
                            didHitVert = true;
                            step = new Vector3(hit.point.x + 0.1f * -HorizontalDirection, hit.point.y, skaterZ);
                        } else if ((movementCollision == eMovementCollision.LAYER) && (transitionTrigger2 == null)) {
                            transitionTrigger2 = hit.collider.gameObject.GetComponent<CTriggerLayerTransition>();
                        }
                    }

                    collisionLoopIndex += 1;

                    if (SkaterState == eSkaterState.SKATER_VERT) {
                        break;
                    }
                }

                // A falling wall drop with nothing hit can re-plant on a wall within 0.2 ahead.
                if ((SkaterState == eSkaterState.SKATER_WALLDROP) && !didHit && !didHitWall && !didHitVert) {
                    RaycastHit hitWallCheck;
                    Vector3 wallCheckStart = xForm.position;
                    Vector3 wallCheckDir = Vector3.right * horizontalDirection;
                    if (Physics.Raycast(wallCheckStart, wallCheckDir, out hitWallCheck, 0.2f, 1 << LayerMask.NameToLayer("skaterCollision"))) {
                        eMovementCollision movementCollision = getCollisionTypeForTag(hitWallCheck.collider.gameObject);
                        if (movementCollision == eMovementCollision.WALL && ((hitWallCheck.point - wallCheckStart).sqrMagnitude <= 0.2f * 0.2f)) {
                            setOrientation(Quaternion.identity, false);
                            didHitWall = true;
                            step = new Vector3(hitWallCheck.point.x + 0.1f * -HorizontalDirection, hitWallCheck.point.y, skaterZ);

                            CUseLimitCollision useLimitCollision = hitWallCheck.collider.transform.gameObject.GetComponent<CUseLimitCollision>();
                            if (useLimitCollision != null) {
                                useLimitCollision.Use();
                            }
                        }
                    }
                }

                if (verticalSpeed >= 0f) {
                    if (Mathf.Abs(xForm.position.y - airStartHeight) > Apex) {
                        Apex = Mathf.Abs(xForm.position.y - airStartHeight);
                    }
                }

                if (prevJumpVertSpeed >= 0f && verticalSpeed < 0f) {
                    game.GoalManager.OnApex(Apex);

                    if (SkaterState == eSkaterState.SKATER_VERT) {
                        apexTime = Time.time;
                    }

                    // Apex voice lines: above 14 and above 8 always play, above 4 plays half the
                    // time.
                    if (Apex > 14f) {
                        game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.EMOTE_HIGH03);
                    } else if (Apex > 8f) {
                        game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.EMOTE_HIGH02);
                    } else if (Apex > 4f && UnityEngine.Random.value > 0.5f) {
                        game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.EMOTE_HIGH01);
                    }
                }

                game.ScoreManager.UpdateDistance(step.x);
                Velocity = new Vector3(step.x - xForm.position.x, step.y - xForm.position.y, 0.0f);
                xForm.position = step;

                if (transitionTrigger2 != null) {
                    game.EndlessManager.SwitchLayer(transitionTrigger2);
                }

                if (didHit) {
                    Airtime = Time.time - airStartTime;
                    airDistance = Mathf.Abs(xForm.position.x - airStartDistance);

                    game.GoalManager.OnEndJump(airDistance);

                    // Landing from vert or a transfer doubles the ground probe for 2 s, and vert
                    // landings also record vertLandTime for the finish check.
                    if ((SkaterState == eSkaterState.SKATER_VERT) ||
                            (SkaterState == eSkaterState.SKATER_TRANSFER)) {
                        vertLandDuration = Time.time + 2f;
                    }

                    if (SkaterState == eSkaterState.SKATER_VERT) {
                        vertLandTime = Time.time;
                    }

                    SetState(eSkaterState.SKATER_ROLLING);
                } else if (didHitWall) {
                    Airtime = Time.time - airStartTime;
                    airDistance = Mathf.Abs(xForm.position.x - airStartDistance);

                    game.GoalManager.OnEndJump(airDistance);

                    SetState(eSkaterState.SKATER_WALLPLANT);
                } else if (didHitVert) {
                    Airtime = Time.time - airStartTime;
                    SetState(eSkaterState.SKATER_VERT);
                } else {
                    // A wall drop always, and air or vert only before lateJumpCutoff, treat a
                    // crouch release as a late jump. A wall drop goes into SKATER_AIR and
                    // continues falling. The break leaves the switch and skips the glide and boost
                    // checks.
                    if ((SkaterState == eSkaterState.SKATER_WALLDROP) ||
                            (((SkaterState == eSkaterState.SKATER_AIR) || (SkaterState == eSkaterState.SKATER_VERT)) &&
                            (Time.time < lateJumpCutoff))) {

                        if (crouchReleased) {
                            if (SkaterState == eSkaterState.SKATER_WALLDROP) {
                                SetState(eSkaterState.SKATER_AIR);
                            } else {
                                SetState(eSkaterState.SKATER_OLLIE);
                            }

                            break;
                        }
                    }

                    if ((SkaterState == eSkaterState.SKATER_AIR) ||
                            (SkaterState == eSkaterState.SKATER_BOOST) ||
                            (SkaterState == eSkaterState.SKATER_WALLDROP)) {
                        // Begins easing to the slope of "ground" up to 12 units below once falling
                        // past the late-jump window, and a pending boost restarts boost flight.
                        RaycastHit nextground;
                        if (Physics.Raycast(xForm.position, Vector3.down, out nextground, 12f, 1 << LayerMask.NameToLayer("skaterCollision")) &&
                            nextground.collider.gameObject.tag.Equals("ground") &&
                            verticalSpeed < 0f &&
                            Time.time > lateJumpCutoff &&
                            (nextground.point - xForm.position).sqrMagnitude > 0.15f * 0.15f) {

                            setOrientation(Quaternion.LookRotation(Vector3.forward, nextground.normal), false);
                        }

                        if (boostAmount > 0f) {
                            SetState(eSkaterState.SKATER_BOOST);
                        }
                    }
                }

                break;
            }
        }

        updateOrientation();

        cameraManager.UpdatePlatform(xForm.position);

        // Falling in air, a transfer or a drop snaps straight onto the rail's offset so the
        // landing lines up. Run start eases 5% per step. Everything else moves half the remaining
        // way each step (0, 0.2, 0.3, 0.35 toward 0.4).
        if (((SkaterState == eSkaterState.SKATER_AIR) ||
                (SkaterState == eSkaterState.SKATER_TRANSFER) ||
                (SkaterState == eSkaterState.SKATER_WALLDROP)) &&
                (VerticalDirection < 0)) {

            skaterZ = grindZ;
        } else if (SkaterState == eSkaterState.SKATER_RUNSTART) {
            skaterZ = Mathf.Lerp(xForm.position.z, grindZ, 0.05f * Time.timeScale);
        } else {
            skaterZ = Mathf.Lerp(xForm.position.z, grindZ, 0.5f * Time.timeScale);
        }

        // Clears the step's input and trigger flags. Presses arriving before the next step are
        // kept.
        crouchPressed = false;
        crouchReleased = false;
        hitBailTrigger = false;
        HitFailsafeTrigger = false;

        // The transfer button and blob shadow follow the state. Airborne with a transfer possible,
        // the transfer button is offered and the shadow hidden. On the ground the button shows in
        // its other mode, and the blob shadow shows unless real shadows are on or the skater is on
        // a rail. Everything else hides both.
        if (!transferedThisAir) {
            if (((SkaterState == eSkaterState.SKATER_VERT) && inVertTransferWindow()) ||
                (((SkaterState == eSkaterState.SKATER_AIR) || (SkaterState == eSkaterState.SKATER_BOOST)) && transferTriggerAvailable())) {

                game.MenuManager.menuHud.ToggleTransfer(true, true, false);
                if (CasModel.BlobShadow.gameObject.activeSelf) {
                    CasModel.BlobShadow.gameObject.SetActive(false);
                }
            } else if ((SkaterState == eSkaterState.SKATER_ROLLING) || (SkaterState == eSkaterState.SKATER_CROUCHED)) {
                game.MenuManager.menuHud.ToggleTransfer(true, false, true);
                if (game.CameraManager.ShadowsOn() || skaterActionManager.IsSliding() || skaterActionManager.IsGrinding()) {
                    if (CasModel.BlobShadow.gameObject.activeSelf) {
                        CasModel.BlobShadow.gameObject.SetActive(false);
                    }
                } else {
                    if (!CasModel.BlobShadow.gameObject.activeSelf) {
                        CasModel.BlobShadow.gameObject.SetActive(true);
                    }
                }
            } else {
                game.MenuManager.menuHud.ToggleTransfer(false, false, false);
                if (CasModel.BlobShadow.gameObject.activeSelf) {
                    CasModel.BlobShadow.gameObject.SetActive(false);
                }
            }
        } else {
            if ((SkaterState == eSkaterState.SKATER_ROLLING) || (SkaterState == eSkaterState.SKATER_CROUCHED)) {
                game.MenuManager.menuHud.ToggleTransfer(true, false, true);
                if (game.CameraManager.ShadowsOn() || skaterActionManager.IsSliding() || skaterActionManager.IsGrinding()) {
                    if (CasModel.BlobShadow.gameObject.activeSelf) {
                        CasModel.BlobShadow.gameObject.SetActive(false);
                    }
                } else {
                    if (!CasModel.BlobShadow.gameObject.activeSelf) {
                        CasModel.BlobShadow.gameObject.SetActive(true);
                    }
                }
            } else {
                game.MenuManager.menuHud.ToggleTransfer(false, false, false);
                if (CasModel.BlobShadow.gameObject.activeSelf) {
                    CasModel.BlobShadow.gameObject.SetActive(false);
                }
            }
        }

        // Ticks the turnaround cooldown and the HUD while it is above 0.
        if ((float)turnAroundCooldownTime > 0f) {
            turnAroundCooldownTime = (float)turnAroundCooldownTime - Time.fixedDeltaTime;
            game.MenuManager.menuHud.UpdateTurnAround((float)turnAroundCooldownTime);
        }
    }

    /// <summary>
    /// The first matching tag wins, in the order ground, grindCollision, vert, wall, layer.
    /// </summary>
    eMovementCollision getCollisionTypeForTag(GameObject obj) {
        if (obj.CompareTag("ground")) {
            return eMovementCollision.GROUND;
        }

        if (obj.CompareTag("grindCollision")) {
            return eMovementCollision.GRIND_COLLISION;
        }

        if (obj.CompareTag("vert")) {
            return eMovementCollision.VERT;
        }

        if (obj.CompareTag("wall")) {
            return eMovementCollision.WALL;
        }

        if (obj.CompareTag("layer")) {
            return eMovementCollision.LAYER;
        }

        return eMovementCollision.NONE;
    }

    /// <summary>
    /// Shows the ollie charge as the bar's x scale while a crouch is carried and the state is
    /// crouched, airborne, planted or starting. The charge is elapsed / runBigOllieTime capped at
    /// 1, so 0.6 s of 1.5 shows 0.4. GotMaxOllie fires on the step the bar first reaches full.
    /// </summary>
    public void updateOllieUi() {
        float ollieValue;

        if ((SkaterState == eSkaterState.SKATER_CROUCHED) ||
            (SkaterState == eSkaterState.SKATER_WALLPLANT) ||
            (SkaterState == eSkaterState.SKATER_AIR) ||
            (SkaterState == eSkaterState.SKATER_BOOST) ||
            (SkaterState == eSkaterState.SKATER_TRANSFER) ||
            (SkaterState == eSkaterState.SKATER_WALLDROP) ||
            (SkaterState == eSkaterState.SKATER_VERT) ||
            (SkaterState == eSkaterState.SKATER_RUNSTART) ||
            (SkaterState == eSkaterState.SKATER_CONTINUE)) {

            if (crouchOnLand) {
                if (Time.time >= (crouchTime + runBigOllieTime)) {
                    ollieValue = 1f;
                    if (maxOllieTouchXform.localScale.x < 1f) {
                        game.MenuManager.menuHud.GotMaxOllie();
                    }
                } else {
                    ollieValue = (Time.time - crouchTime) * 1f / ((crouchTime + runBigOllieTime) - crouchTime);
                }

                Vector2 touchPos = game.TouchController.GetBalancePos();
                balanceCurrentTouchXform.position = touchPos;

                if (!balanceCurrentTouchXform.gameObject.activeSelf) {
                    balanceCurrentTouchXform.gameObject.SetActive(true);
                }

                maxOllieTouchXform.localScale = new Vector3(ollieValue, 1f, 1f);

                if (!maxOllieTouchXform.gameObject.activeSelf) {
                    maxOllieTouchXform.gameObject.SetActive(true);
                }

                return;
            }

            if (balanceCurrentTouchXform.gameObject.activeSelf) {
                balanceCurrentTouchXform.gameObject.SetActive(false);
            }

            if (maxOllieTouchXform.gameObject.activeSelf) {
                maxOllieTouchXform.gameObject.SetActive(false);
            }
        } else {
            if (balanceCurrentTouchXform.gameObject.activeSelf) {
                balanceCurrentTouchXform.gameObject.SetActive(false);
            }

            if (maxOllieTouchXform.gameObject.activeSelf) {
                maxOllieTouchXform.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Anchors the balance on the current touch x. The first manual or grind of a combo resets its
    /// timer, blend rate and peg. Each later one raises the blend rate by lerpIncrement, so the peg
    /// reacts faster. The meter is reset to white and normal size and shown.
    /// </summary>
    void beginBalance() {
        Vector2 touchPos = game.TouchController.GetBalancePos();
        balanceInitialTouchXform.position = touchPos;
        balanceStartPos = touchPos.x / Screen.width;

        if (skaterActionManager.IsInManual()) {
            if (game.ScoreManager.NumManuals == 1) {
                manualTime = 0f;
                lerpTimeCurrent = lerpTimeInitial;
                balancePegXform.rotation = Quaternion.identity;
            } else {
                lerpTimeCurrent += lerpIncrement;
            }
        } else if (skaterActionManager.IsGrinding() || skaterActionManager.IsSliding()) {
            if (game.ScoreManager.NumGrinds == 1) {
                grindTime = 0f;
                lerpTimeCurrent = lerpTimeInitial;
                balancePegXform.rotation = Quaternion.identity;
            } else {
                lerpTimeCurrent += lerpIncrement;
            }
        }

        playedLostBalanceVo = false;

        balanceMeterLeftImage.color = Color.white;
        balanceMeterRightImage.color = Color.white;
        balanceMeterLeftTransform.localScale = Vector3.one;
        balanceMeterRightTransform.localScale = Vector3.one;

        balanceMeterObj.SetActive(true);

        game.RewardManager.OnBeginBalance();
        game.GoalManager.OnBeginBalance();
    }

    /// <summary>
    /// Moves the balance peg toward a target angle set by how far the touch has moved from the
    /// anchor and how far the peg already leans. Difficulty grows with time balanced. Past 18.5
    /// degrees the skater either leaves the manual (leaning back toward the current manual's side)
    /// or bails.
    /// </summary>
    void updateBalance() {
        if (game.ScreenShotMode) {
            return;
        }

        Vector2 touchPos = game.TouchController.GetBalancePos();
        float xPos = touchPos.x / Screen.width;
        float diff = (float)balanceStartPos - xPos;
        float difficultyTime;

        if (skaterActionManager.IsInManual()) {
            manualTime += Time.fixedDeltaTime;
            difficultyTime = Mathf.Max(1f, Mathf.Min(balanceDifficultyCapTime, manualTime));
        } else {
            grindTime += Time.fixedDeltaTime;
            difficultyTime = Mathf.Max(1f, Mathf.Min(balanceDifficultyCapTime, grindTime));
        }

        // Both ends rise with difficulty. At difficultyTime 1 the range is 20 to 43.05, and at the
        // 20 s cap it is 39 to 120.
        float minSpeed = difficultyTime * (39f - balanceMinSpeed) / balanceDifficultyCapTime + balanceMinSpeed;
        float maxSpeed = difficultyTime * (balanceMaxSpeed - 39f) / balanceDifficultyCapTime + 39f;
        // A touch offset of 0.2 screen widths reaches the top of the range. For example, at
        // difficulty 1 an offset of 0.1 gives 0.1 * 23.05 / 0.2 + 20 = 31.525. Moving right of the
        // anchor makes it negative.
        float movestepAmount = Mathf.Abs(diff) * (maxSpeed - minSpeed) / 0.2f + minSpeed;

        if (xPos > balanceStartPos) {
            movestepAmount *= -1;
        }

        // Euler z is read as 0 to 360, and anything over 19 is mapped below zero, so the angle
        // lies in -19 to 19.
        float currentZ = balancePegXform.rotation.eulerAngles.z;

        if (currentZ > 19f) {
            currentZ -= 360;
        }

        float currentZ_Abs = Mathf.Abs(currentZ);

        // The meter on the side the peg leans toward grows from 1 at 0 degrees to 2 at 18.5
        // degrees.
        float rightScale = 1.0f;
        if (currentZ < 0f) {
            rightScale = currentZ_Abs * 1.0f / 18.5f + 1.0f;
        }

        float leftScale = 1.0f;
        if (currentZ >= 0f) {
            leftScale = currentZ_Abs * 1.0f / 18.5f + 1.0f;
        }

        balanceMeterLeftTransform.localScale = new Vector3(leftScale, leftScale, leftScale);
        balanceMeterRightTransform.localScale = new Vector3(rightScale, rightScale, rightScale);

        // Leaning toward the side matching the active manual (negative for manual, positive for
        // nose manual) past 18.5 only ends the balance and lands. Leaning the other way past 18.5
        // bails, and past 15 it plays the warning voice once.
        if (currentZ_Abs > 15f) {
            bool manualCheck;
            if (currentZ < 0f) {
                manualCheck = skaterActionManager.currentSkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_MANUAL;
            } else {
                manualCheck = skaterActionManager.currentSkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_NOSEMANUAL;
            }

            if (manualCheck) {
                if (currentZ_Abs > 18.5f) {
                    endBalance();
                    skaterActionManager.DoAction(CSkaterActionManager.eSkaterAction.ACTION_LAND);
                    return;
                } 
            } else {
                if (currentZ_Abs > 18.5f) {
                    game.Bail(CGame.eBailReason.BAIL_BALANCE, getGroundNormal());
                    return;
                } else if (!playedLostBalanceVo) {
                    playedLostBalanceVo = true;
                    game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.LOSEBALANCE);
                }
            }
        } else if (currentZ_Abs < 14.5f) {
            playedLostBalanceVo = false;
        }

        // Calculate base weight offset of board
        float baseWeightOffset = difficultyTime * (balanceMaxWeight - balanceMinWeight) / balanceDifficultyCapTime + balanceMinWeight;

        // Calculate counter-acting weight offset of board
        float counterWeightOffset = (currentZ_Abs * baseWeightOffset) / balanceMinSpeed;

        if (xPos > balanceStartPos) {
            counterWeightOffset *= -1;
        }

        movestepAmount += counterWeightOffset;

        // Moves the peg a fraction of the way to the target each step. At a rate of 0.001, a
        // target of 31.5 moves it 0.0315 degrees, and the result is clamped to 19 degrees either
        // way.
        float znew = Mathf.Lerp(currentZ, movestepAmount, lerpTimeCurrent * Time.timeScale);

        if (znew < -19f) {
            znew = -19f;
        } else if (znew > 19f) {
            znew = 19f;
        }

        balancePegXform.rotation = Quaternion.Euler(0f, 0f, znew);

        // Under 6 degrees both sides are white. Up to 14 degrees the leaning side is yellow, then
        // red beyond, but green when it matches the active manual.
        if (currentZ_Abs < 6f) {
            balanceMeterLeftImage.color = Color.white;
            balanceMeterRightImage.color = Color.white;
        } else if (currentZ_Abs < 14f) {
            if (currentZ < 0f) {
                balanceMeterLeftImage.color = Color.white;

                if (skaterActionManager.currentSkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_MANUAL) {
                    balanceMeterRightImage.color = Color.green;
                } else  {
                    balanceMeterRightImage.color = Color.yellow;
                }
            } else {
                if (skaterActionManager.currentSkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_NOSEMANUAL) {
                    balanceMeterLeftImage.color = Color.green;
                }else {
                    balanceMeterLeftImage.color = Color.yellow;
                }

                balanceMeterRightImage.color = Color.white;
            }
        } else {
            if (currentZ < 0f) {
                balanceMeterLeftImage.color = Color.white;

                if (skaterActionManager.currentSkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_MANUAL) {
                    balanceMeterRightImage.color = Color.green;
                } else {
                    balanceMeterRightImage.color = Color.red;
                }
            } else {
                if (skaterActionManager.currentSkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_NOSEMANUAL) {
                    balanceMeterLeftImage.color = Color.green;
                } else {
                    balanceMeterLeftImage.color = Color.red;
                }

                balanceMeterRightImage.color = Color.white;
            }
        }

        game.RewardManager.OnUpdateBalance();
        game.GoalManager.OnUpdateBalance();
    }

    void endBalance() {
        balanceMeterObj.SetActive(false);
    }

    /// <summary>
    /// Reverses travel and re-mirrors the model. The camera uses the vert exit view in vert or
    /// right after a wall drop, otherwise it re-applies the current camera state.
    /// </summary>
    void changeDirection() {
        horizontalDirection *= -1;

        if ((SkaterState == eSkaterState.SKATER_VERT) || (PreviousSkaterState == eSkaterState.SKATER_WALLDROP)) {
            cameraManager.SetState(CCameraManager.eCameraState.CAM_EXITVERT, -1f);
        } else {
            cameraManager.SetState(game.CameraManager.CameraState, -1f);
        }

        UpdateScaleX();
    }

    /// <summary>
    /// Applies the trigger's tier only when the skater travels in the trigger's direction.
    /// </summary>
    public void TriggeredSpeedChange(CTriggerSpeedTransition speedTransition) {
        if (horizontalDirection == (int)speedTransition.Direction) {
            ChangeSpeed((int)speedTransition.Speed, false);
        }
    }

    /// <summary>
    /// Stores the clamped tier, plays a speed-up or slow-down effect only when it changes, and
    /// moves the camera to the tier. instant gives a 0 blend time.
    /// </summary>
    public void ChangeSpeed(int _speedIndex, bool instant) {
        int oldSpeed = speedIndex;

        speedIndex = Mathf.Min(2, Mathf.Max(0, _speedIndex));

        if (oldSpeed < speedIndex) {
            game.FxManager.DoSkaterEffect(CFxManager.eSkaterEffect.SPEED_UP);
        } else if (oldSpeed > speedIndex) {
            game.FxManager.DoSkaterEffect(CFxManager.eSkaterEffect.SLOW_DOWN);
        }

        if (speedIndex == 0) {
            game.CameraManager.SetState(CCameraManager.eCameraState.CAM_TIER1, instant ? 0f : -1f);
        } else if (speedIndex == 1) {
            game.CameraManager.SetState(CCameraManager.eCameraState.CAM_TIER2, instant ? 0f : -1f);
        } else {
            game.CameraManager.SetState(CCameraManager.eCameraState.CAM_TIER3, instant ? 0f : -1f);
        }
    }

    /// <summary>
    /// Either sets the rotation now or starts a blend from the current rotation. The blend length
    /// is chosen from SkaterState at the time of the call: transfer time, air time (0.2 s) or
    /// ground time (0.07 s).
    /// </summary>
    void setOrientation(Quaternion rotation, bool instant) {
        if (instant) {
            atRotation = true;
            xForm.rotation = rotation;
        } else {
            atRotation = false;
            startRotation = xForm.rotation;
            endRotation = rotation;
            currentRotationLerpTime = 0.0f;

            if (SkaterState == eSkaterState.SKATER_TRANSFER) {
                rotationTime = transferRotationTime;
            } else if ((SkaterState == eSkaterState.SKATER_AIR) || (SkaterState == eSkaterState.SKATER_BOOST) || (SkaterState == eSkaterState.SKATER_WALLDROP)) {
                rotationTime = airRotationTime;
            } else {
                rotationTime = groundRotationTime;
            }
        }
    }

    /// <summary>
    /// Advances the blend by frame time each physics step and snaps to the target once the time
    /// passes rotationTime.
    /// </summary>
    void updateOrientation() {
        if (!atRotation) {
            currentRotationLerpTime = (float)currentRotationLerpTime + Time.deltaTime;
            if (currentRotationLerpTime > rotationTime) {
                atRotation = true;
                xForm.rotation = endRotation;
            } else {
                xForm.rotation = Quaternion.Lerp(startRotation, endRotation, currentRotationLerpTime / rotationTime);
            }
        }
    }

    /// <summary>
    /// Ignored at run start. A jump-only boost needs the skater rising in ollie or air. The target
    /// for the travel direction, if any, sets a flight direction from the current position. The
    /// state change happens in the next rolling or air update, which sees boostAmount above 0.
    /// </summary>
    public void Boost(CTriggerBoost boost) {
        boostTarget = null;

        if (SkaterState != eSkaterState.SKATER_RUNSTART) {
            bool boostBoost = false;

            if (boost.JumpOnly) {
                if ((SkaterState == eSkaterState.SKATER_OLLIE) || (SkaterState == eSkaterState.SKATER_AIR)) {
                    if (VerticalDirection > 0) {
                        boostBoost = true;
                    }
                }
            } else {
                boostBoost = true;
            }

            if (boostBoost) {
                if (horizontalDirection > 0) {
                    boostTarget = boost.MovingRightTarget;
                } else if (horizontalDirection < 0) {
                    boostTarget = boost.MovingLeftTarget;
                }

                if (boostTarget == null) {
                    boostAmount = boost.BoostAmount;
                } else {
                    boostVector = (boostTarget.position - xForm.position).normalized;
                    boostAmount = boost.BoostAmount;
                }

                boostTargetPostBoostFactor = boost.PostTargetBoostFactor;

                if (boost.IsLayerBoost) {
                    soundManager.DoSoundTrigger(CSoundManager.eSoundTrigger.BOOSTLAYER);
                } else {
                    soundManager.DoSoundTrigger(CSoundManager.eSoundTrigger.BOOST);
                }

                if (boost.BoostEffect != null && game.FxManager.effectsEnabled) {
                    boost.BoostEffect.Play();
                }
            }
        }
    }

    /// <summary>
    /// A rail offset is taken only while airborne or planted. Otherwise it is reset, so rails
    /// reached while rolling don't move the skater sideways.
    /// </summary>
    public void EnterGrind(float zOffset) {
        if ((SkaterState == eSkaterState.SKATER_AIR) ||
                (SkaterState == eSkaterState.SKATER_TRANSFER) ||
                (SkaterState == eSkaterState.SKATER_WALLDROP) ||
                (SkaterState == eSkaterState.SKATER_WALLPLANT)) {

            grindZ = zOffset;
        } else {
            grindZ = 0.0f;
        }
    }

    public void ExitGrind() {
        grindZ = 0.0f;
    }

    /// <summary>
    /// Frontside depends on rail side, stance and yaw: regular stance at yaw 0, or goofy at 180, on
    /// a negative offset. The reverse pairs apply on a zero or positive offset. Yaw must match
    /// exactly.
    /// </summary>
    public bool IsFrontside() {
        if (grindZ < 0) {
            if (Stance == eStance.REGULAR) {
                if ((float)currentYaw == 0f) {
                    return true;
                }
            } else {
                if ((float)currentYaw == 180f) {
                    return true;
                }
            }
        } else {
            if (Stance == eStance.REGULAR) {
                if ((float)currentYaw == 180f) {
                    return true;
                }
            } else {
                if ((float)currentYaw == 0f) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when the rail offset's sign matches the travel direction.
    /// </summary>
    public bool IsLipslide() {
        return (horizontalDirection > 0 && grindZ > 0f) || (horizontalDirection < 0 && grindZ < 0f);
    }

    /// <summary>
    /// Only acts when a spin is still in progress on landing from an airborne state. yaw mod 360
    /// within spinSlop of 0, 180 or 360 snaps straight, and rounding up to the next half turn
    /// credits 180 more. Anything else snaps to the lower base and reports sideways. For example,
    /// 160 snaps to 180 while 270 is sideways at 180. Spin counters and the HUD always reset.
    /// </summary>
    bool landedSideways() {
        bool returned = false;

        if (targetSpin > currentYaw) {
            if ((PreviousSkaterState == eSkaterState.SKATER_AIR) ||
                    (PreviousSkaterState == eSkaterState.SKATER_TRANSFER) ||
                    (PreviousSkaterState == eSkaterState.SKATER_WALLDROP) ||
                    (PreviousSkaterState == eSkaterState.SKATER_VERT)) {

                landingAngle = (int)((float)currentYaw % 360);

                if (landingAngle < spinSlop) {
                    targetSpin = 0;
                } else {
                    if (landingAngle < 180) {
                        if (landingAngle > (180 - spinSlop)) {
                            targetSpin = 180;
                            totalSpin += 180;
                        } else {
                            returned = true;
                            targetSpin = 0;
                        }
                    } else {
                        if (landingAngle < (180 + spinSlop)) {
                            targetSpin = 180;
                        } else {
                            if (landingAngle > (360 - spinSlop)) {
                                targetSpin = 0;
                                totalSpin += 180;
                            } else {
                                returned = true;
                                targetSpin = 180;
                            }
                        }
                    }
                }

                currentYaw = (int)targetSpin;
                yaw.localRotation = Quaternion.Euler(0f, currentYaw, 0f);
            }
        }

        totalSpin = 0;
        spin180 = 0f;
        game.MenuManager.menuHud.UpdateSpin(0);

        return returned;
    }

    /// <summary>
    /// Checks only the head flip, then the head roll if the flip passed. The angle's distance to
    /// upright is min(p, 360 - p) for a back direction and min(-p, 360 + p) for a front one. More
    /// than flipSlop reports upside down. Otherwise that flip or roll is scored and removed. For
    /// example, a backflip at 340 is 20 away and scores.
    /// </summary>
    bool landedUpsidedown() {
        bool returned = false;

        if ((PreviousSkaterState == eSkaterState.SKATER_AIR) ||
                (PreviousSkaterState == eSkaterState.SKATER_TRANSFER) ||
                (PreviousSkaterState == eSkaterState.SKATER_WALLDROP) ||
                (PreviousSkaterState == eSkaterState.SKATER_VERT)) {

            if (targetFlips.Count > 0) {
                int startingAngle = (int)((float)currentPitch % 360);
                int startingDistance;
                int endingDistance;
                CSkaterActionManager.eSkaterAction flipAction = CSkaterActionManager.eSkaterAction.ACTION_NONE;
                if (targetFlips.Peek() > 0) {
                    endingDistance = 360 - startingAngle;
                    startingDistance = (startingAngle < endingDistance) ? startingAngle : endingDistance;
                    flipAction = CSkaterActionManager.eSkaterAction.ACTION_BACKFLIP;
                } else {
                    endingDistance = 360 + startingAngle;
                    startingDistance = (-startingAngle < endingDistance) ? -startingAngle : endingDistance;
                    flipAction = CSkaterActionManager.eSkaterAction.ACTION_FRONTFLIP;
                }

                if (startingDistance > flipSlop) {
                    returned = true;
                } else {
                    currentPitch = 0f;
                    targetFlips.Dequeue();
                    pitch.localRotation = Quaternion.Euler(0f, 0f, currentPitch);

                    game.ScoreManager.AddTrick(skaterActionManager.GetAction(flipAction));
                }
            }

            if (returned == false) {
                if (targetRolls.Count > 0) {

                    int startingAngle = (int)((float)currentRoll % 360);
                    int startingDistance;
                    int endingDistance;
                    CSkaterActionManager.eSkaterAction rollAction = CSkaterActionManager.eSkaterAction.ACTION_NONE;
                    if (targetRolls.Peek() > 0) {
                        endingDistance = 360 - startingAngle;
                        startingDistance = (startingAngle < endingDistance) ? startingAngle : endingDistance;
                        rollAction = CSkaterActionManager.eSkaterAction.ACTION_BACKROLL;
                    } else {
                        endingDistance = 360 + startingAngle;
                        startingDistance = (-startingAngle < endingDistance) ? -startingAngle : endingDistance;
                        rollAction = CSkaterActionManager.eSkaterAction.ACTION_FRONTROLL;
                    }

                    if (startingDistance > flipSlop) {
                        returned = true;
                    } else {
                        currentRoll = 0f;
                        targetRolls.Dequeue();
                        roll.localRotation = Quaternion.Euler(currentRoll, 0f, 0f);

                        game.ScoreManager.AddTrick(skaterActionManager.GetAction(rollAction));
                    }
                }
            }

        }

        return returned;
    }

    /// <summary>
    /// True while the current air trick's animation time hasn't run out.
    /// </summary>
    bool landedMidTrick() {
        return Time.time < airTrickEndTime;
    }

    /////// Event Functions ///////

    public void OnEnterTeleportTrigger(CTriggerTeleport _teleportTrigger) {
        // Stored only during active play. FixedUpdate performs the teleport on its next step.
        if (SkaterState != eSkaterState.SKATER_BAIL &&
            SkaterState != eSkaterState.SKATER_MENU &&
            SkaterState != eSkaterState.SKATER_START &&
            SkaterState != eSkaterState.SKATER_RUNSTART) {

            teleportTrigger = _teleportTrigger;
        }
    }

    /// <summary>
    /// On Android the back button closes the topmost open menu panel, checked in the order shown.
    /// If none closes, the app is sent to the background through the current activity's
    /// moveTaskToBack, which is also what happens during gameplay. Other platforms open the pause
    /// menu.
    /// </summary>
    public void OnPauseButtonDown(InputActionEventData data) {
        if (Application.platform == RuntimePlatform.Android) {
            bool closedMenu = false;

            if (game.GameState == CGame.eGameState.GAME_MENU) {
                if (game.MenuManager.menuIapDetail.gameObject.activeInHierarchy) {
                    closedMenu = true;
                    game.MenuManager.menuIapDetail.btnHide();
                } else if ((game.MenuManager.menuAd.AdState == CMenuAd.eAdState.AD_OPEN) && (game.MenuManager.menuAd.SpecialOfferPanel.activeInHierarchy)) {
                    closedMenu = true;
                    game.MenuManager.menuAd.btnCloseSpecialOffer();
                } else if (game.MenuManager.menuControls.ControlsState == CMenuControls.eControlsState.CONTROLS_OPEN) {
                    closedMenu = true;
                    game.MenuManager.menuControls.btnCloseControls();
                } else if (game.MenuManager.menuSettings.SettingsState == CMenuSettings.eSettingsState.SETTINGS_OPEN) {
                    closedMenu = true;
                    if (game.MenuManager.menuSettings.SponsorsCreditsPanel.activeSelf) {
                        game.MenuManager.menuSettings.btnCloseSponsorsCredits();
                    } else {
                        game.MenuManager.menuSettings.Back();
                    }
                } else if (game.MenuManager.menuCrate.State == CMenuCrate.eState.REWARDS) {
                    closedMenu = true;
                    game.MenuManager.menuCrate.menuCrateRewards.Back();
                } else if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND) {
                    if ((game.MenuManager.menuFrontEnd.FrontEndState == CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN) && (game.MenuManager.menuFrontEnd.menuMain.MotdPanel.activeInHierarchy)) {
                        closedMenu = true;
                        game.MenuManager.menuFrontEnd.menuMain.btnCloseMotd();
                    } else if ((game.MenuManager.menuFrontEnd.FrontEndState == CMenuFrontEnd.eFrontEndState.FRONTEND_CRATES) && (game.MenuManager.menuCrate.State == CMenuCrate.eState.MAIN)) {
                        closedMenu = true;
                        game.MenuManager.menuCrate.menuCrateMain.Back();
                    } else if (game.MenuManager.menuFrontEnd.FrontEndState == CMenuFrontEnd.eFrontEndState.FRONTEND_DAILY) {
                        closedMenu = true;
                        game.MenuManager.menuDailyChallenge.Back();
                    } else if (game.MenuManager.menuFrontEnd.FrontEndState == CMenuFrontEnd.eFrontEndState.FRONTEND_RECORDS) {
                        closedMenu = true;
                        game.MenuManager.menuFrontEnd.menuRecords.Back();
                    } else if (game.MenuManager.menuFrontEnd.FrontEndState == CMenuFrontEnd.eFrontEndState.FRONTEND_SHOP) {
                        closedMenu = true;
                        game.MenuManager.menuFrontEnd.menuShop.BackFrontEnd();
                    }
                } else if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY) {
                    if (game.MenuManager.menuEntry.EntryState == CMenuEntry.eEntryState.ENTRY_SPOT) {
                        closedMenu = true;
                        game.MenuManager.menuEntry.menuEntrySpot.Back();
                    } else if (game.MenuManager.menuEntry.EntryState == CMenuEntry.eEntryState.ENTRY_RUNSTATS) {
                        closedMenu = true;
                        game.MenuManager.menuRunStats.Back();
                    }
                } else if ((game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE) && (game.MenuManager.menuPause.PauseState == CMenuPause.ePauseState.PAUSE_RUNSTATS)) {
                    closedMenu = true;
                    game.MenuManager.menuRunStats.Back();
                }
            }

            if (!closedMenu) {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jo.Call<bool>("moveTaskToBack", true);
            }
        } else {
            game.MenuManager.menuHud.Pause();
        }
    }

    /// <summary>
    /// Press and release flags exclude each other. A press and release within one physics step
    /// leaves only the release.
    /// </summary>
    public void OnOllieButtonDown(InputActionEventData data) {
        crouchReleased = false;
        crouchPressed = true;
    }

    public void OnOllieButtonUp(InputActionEventData data) {
        crouchPressed = false;
        crouchReleased = true;
    }

    public void OnSpinButtonDown(InputActionEventData data) {
        game.MenuManager.menuHud.PopSpinButton();
        Spin();  
    }

    /// <summary>
    /// Each call adds a half turn to the target during play, with a sound when off the ground. Yaw
    /// only advances in the airborne and finish updates, so a press while rolling takes effect
    /// after the next takeoff.
    /// </summary>
    public void Spin() {
        if ((SkaterState != eSkaterState.SKATER_MENU) && (SkaterState != eSkaterState.SKATER_START) && (SkaterState != eSkaterState.SKATER_RUNSTART) && (SkaterState != eSkaterState.SKATER_CONTINUE)) {
            if ((SkaterState != eSkaterState.SKATER_ROLLING) &&
                (SkaterState != eSkaterState.SKATER_CROUCHED) &&
                (SkaterState != eSkaterState.SKATER_WALLPLANT)) {

                game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.SPIN);
            }

            targetSpin += 180;
        }
    }

    public void OnGrabButtonDown(InputActionEventData data) {
        game.MenuManager.menuHud.PopGrabButton();
        Grab(true);
    }

    public void OnGrabButtonUp(InputActionEventData data) {
        Grab(false);
    }

    /// <summary>
    /// Only records the button. The airborne update reacts to it when the current trick ends.
    /// </summary>
    public void Grab(bool isGrabbing) {
        grabHeld = isGrabbing;
    }

    /// <summary>
    /// Open while rising and for vertDescentTransferWindow seconds after the apex.
    /// </summary>
    bool inVertTransferWindow() {
        return (verticalSpeed > 0) || ((Time.time - apexTime) < vertDescentTransferWindow);
    }

    /// <summary>
    /// True when the trigger has a landing and a landing type other than NONE for the current
    /// travel direction.
    /// </summary>
    bool transferTriggerAvailable() {
        bool retVal = false;

        if (TransferTrigger != null) {
            if (horizontalDirection > 0 && TransferTrigger.RightLanding != null && TransferTrigger.RightLandingType != CTriggerTransfer.eLandingType.NONE) {
                retVal = true;
            } else if (horizontalDirection < 0 && TransferTrigger.LeftLanding != null && TransferTrigger.LeftLandingType != CTriggerTransfer.eLandingType.NONE) {
                retVal = true;
            }
        }

        return retVal;
    }

    public void OnTransferButtonDown(InputActionEventData data) {
        game.MenuManager.menuHud.PopTransferButton();
        Transfer();
    }

    /// <summary>
    /// Records a transfer request for the next physics step. That step turns it into a transfer in
    /// the air or a turnaround on the ground. During a balance trick it bumps the timer by 50 s,
    /// which puts difficulty straight to its cap.
    /// </summary>
    public void Transfer() {
        if (!transferedThisAir) {
            if (((SkaterState == eSkaterState.SKATER_VERT) && inVertTransferWindow()) ||
                (((SkaterState == eSkaterState.SKATER_AIR) || (SkaterState == eSkaterState.SKATER_BOOST)) && transferTriggerAvailable()) ||
                ((SkaterState == eSkaterState.SKATER_ROLLING) || (SkaterState == eSkaterState.SKATER_CROUCHED))) {

                if (skaterActionManager.IsInManual()) {
                    manualTime = manualTime + balanceTrickDirectionChangeTimeBump;
                } else if (skaterActionManager.IsGrinding() || skaterActionManager.IsSliding()) {
                    grindTime = grindTime + balanceTrickDirectionChangeTimeBump;
                }

                transferPressed = true;
            }
        }
    }

    public void OnFrontFlipButtonDown(InputActionEventData data) {
        OnFrontFlip();
    }

    /// <summary>
    /// Needs the flip purchased and an airborne state. The speed is loaded only when this flip
    /// becomes the queue head, and later flips get theirs when the previous one completes.
    /// </summary>
    public void OnFrontFlip() {
        if (!game.SkaterActionManager.skaterActions[(int)(CSkaterActionManager.eSkaterAction.ACTION_FRONTFLIP)].Purchased) return;

        if ((SkaterState == eSkaterState.SKATER_AIR) ||
                (SkaterState == eSkaterState.SKATER_BOOST) ||
                (SkaterState == eSkaterState.SKATER_TRANSFER) ||
                (SkaterState == eSkaterState.SKATER_WALLDROP) ||
                (SkaterState == eSkaterState.SKATER_VERT)) {

            game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.SPIN);

            targetFlips.Enqueue(-360);

            if (targetFlips.Count == 1) {
                currentFlipSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_FRONTFLIP).FlipRollSpeed;
            }
        }
    }

    public void OnBackFlipButtonDown(InputActionEventData data) {
        OnBackFlip();
    }

    public void OnBackFlip() {
        if (!game.SkaterActionManager.skaterActions[(int)(CSkaterActionManager.eSkaterAction.ACTION_BACKFLIP)].Purchased) return;

        if ((SkaterState == eSkaterState.SKATER_AIR) ||
                (SkaterState == eSkaterState.SKATER_BOOST) ||
                (SkaterState == eSkaterState.SKATER_TRANSFER) ||
                (SkaterState == eSkaterState.SKATER_WALLDROP) ||
                (SkaterState == eSkaterState.SKATER_VERT)) {

            game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.SPIN);

            targetFlips.Enqueue(360);

            if (targetFlips.Count == 1) {
                currentFlipSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_BACKFLIP).FlipRollSpeed;
            }
        }
    }

    public void OnFrontRollButtonDown(InputActionEventData data) {
        OnFrontRoll();
    }

    public void OnFrontRoll() {
        if (!game.SkaterActionManager.skaterActions[(int)(CSkaterActionManager.eSkaterAction.ACTION_FRONTROLL)].Purchased) return;

        if ((SkaterState == eSkaterState.SKATER_AIR) ||
                (SkaterState == eSkaterState.SKATER_BOOST) ||
                (SkaterState == eSkaterState.SKATER_TRANSFER) ||
                (SkaterState == eSkaterState.SKATER_WALLDROP) ||
                (SkaterState == eSkaterState.SKATER_VERT)) {

            game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.SPIN);

            targetRolls.Enqueue(-360);

            if (targetRolls.Count == 1) {
                currentRollSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_FRONTROLL).FlipRollSpeed;
            }
        }
    }

    public void OnBackRollButtonDown(InputActionEventData data) {
        OnBackRoll();
    }

    public void OnBackRoll() {
        if (!game.SkaterActionManager.skaterActions[(int)(CSkaterActionManager.eSkaterAction.ACTION_BACKROLL)].Purchased) return;

        if ((SkaterState == eSkaterState.SKATER_AIR) ||
                (SkaterState == eSkaterState.SKATER_BOOST) ||
                (SkaterState == eSkaterState.SKATER_TRANSFER) ||
                (SkaterState == eSkaterState.SKATER_WALLDROP) ||
                (SkaterState == eSkaterState.SKATER_VERT)) {

            game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.SPIN);

            targetRolls.Enqueue(360);

            if (targetRolls.Count == 1) {
                currentRollSpeed = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_BACKROLL).FlipRollSpeed;
            }
        }
    }

    /// <summary>
    /// With grab held it queues the assigned grab trick, or INDY. Otherwise it queues a flip trick:
    /// in the air past the late-jump window, the air variant (the enum value right after the
    /// assigned one) or POPSHOVEIT_AIR; before that, the ground variant or POPSHOVEIT, marked as a
    /// trick from the ground. index runs 0 to 7 clockwise from north.
    /// </summary>
    void queueAirTrick(int index) {
        CSkaterActionManager.eSkaterAction trickAction = CSkaterActionManager.eSkaterAction.ACTION_NONE;
        if (grabHeld) {
            if (game.SkaterActionManager.skaterActions[(int)skaterActionManager.AssignedGrabTricks[index]].Purchased) {
                trickAction = skaterActionManager.AssignedGrabTricks[index];
            } else {
                trickAction = CSkaterActionManager.eSkaterAction.ACTION_INDY;
            }

            if (((SkaterState == eSkaterState.SKATER_AIR) ||
                    (SkaterState == eSkaterState.SKATER_BOOST) ||
                    (SkaterState == eSkaterState.SKATER_TRANSFER) ||
                    (SkaterState == eSkaterState.SKATER_WALLDROP) ||
                    (SkaterState == eSkaterState.SKATER_VERT)) && (Time.time > lateJumpCutoff)) {

                trickFromGround = false;
            } else {
                trickFromGround = true;
            }
        } else {
            if (((SkaterState == eSkaterState.SKATER_AIR) ||
                    (SkaterState == eSkaterState.SKATER_BOOST) ||
                    (SkaterState == eSkaterState.SKATER_TRANSFER) ||
                    (SkaterState == eSkaterState.SKATER_WALLDROP) ||
                    (SkaterState == eSkaterState.SKATER_VERT)) && (Time.time > lateJumpCutoff)) {

                trickFromGround = false;

                if (game.SkaterActionManager.skaterActions[(int)skaterActionManager.AssignedFlipTricks[index]].Purchased) {
                    trickAction = skaterActionManager.AssignedFlipTricks[index] + 1;
                } else {
                    trickAction = CSkaterActionManager.eSkaterAction.ACTION_POPSHOVEIT_AIR;
                }
            } else {
                trickFromGround = true;

                if (game.SkaterActionManager.skaterActions[(int)skaterActionManager.AssignedFlipTricks[index]].Purchased) {
                    trickAction = skaterActionManager.AssignedFlipTricks[index];
                } else {
                    trickAction = CSkaterActionManager.eSkaterAction.ACTION_POPSHOVEIT;
                }
            }
        }

        airTrickQueue.Enqueue(trickAction);
        game.MenuManager.menuHud.SetSwipe(index * -45f);
    }

    /// <summary>
    /// The eight trick directions pass 0 (north) to 7 (north-west) to queueAirTrick.
    /// </summary>
    public void OnTrickNorthButtonUp(InputActionEventData data) {
        queueAirTrick(0);
    }

    public void OnTrickNorthEastButtonUp(InputActionEventData data) {
        queueAirTrick(1);
    }

    public void OnTrickEastButtonUp(InputActionEventData data) {
        queueAirTrick(2);
    }

    public void OnTrickSouthEastButtonUp(InputActionEventData data) {
        queueAirTrick(3);
    }

    public void OnTrickSouthButtonUp(InputActionEventData data) {
        queueAirTrick(4);
    }

    public void OnTrickSouthWestButtonUp(InputActionEventData data) {
        queueAirTrick(5);
    }

    public void OnTrickWestButtonUp(InputActionEventData data) {
        queueAirTrick(6);
    }

    public void OnTrickNorthWestButtonUp(InputActionEventData data) {
        queueAirTrick(7);
    }

    public ObscuredBool TimeSlowed {
        get {
            return timeSlowed;
        }
    }

    public void SlowTime() {
        toggleSlowTime(true);
    }

    public void RestoreTime() {
        toggleSlowTime(false);
    }

    /// <summary>
    /// Speeds are distances per step, so they are scaled with timeScale (0.2, then back by 5).
    /// fixedDeltaTime follows timeScale so the number of physics steps per real second stays the
    /// same. Nothing happens when the state is unchanged.
    /// </summary>
    void toggleSlowTime(bool slow) {
        if (timeSlowed != slow) {
            timeSlowed = slow;
            if (slow) { // Slowing down
                Time.timeScale = 0.2f;
                horizontalSpeed *= 0.2f;
                verticalSpeed *= 0.2f;
            } else { // Returning
                Time.timeScale = 1.0f;
                horizontalSpeed *= 5.0f;
                verticalSpeed *= 5.0f;
            }

            Time.fixedDeltaTime = 0.02f * Time.timeScale;
        }
    }

    /// <summary>
    /// Keeps the exact pre-pause speeds and restores them, instead of multiplying back.
    /// </summary>
    void togglePauseTime(bool pause) {
        timePaused = pause;
        if (pause) { // Pausing
            Time.timeScale = 0.00001f;

            prePauseTimeHorizontalSpeed = horizontalSpeed;
            horizontalSpeed *= 0.00001f;

            prePauseTimeVerticalSpeed = verticalSpeed;
            verticalSpeed *= 0.00001f;
        } else { // Returning
            Time.timeScale = 1.0f;

            horizontalSpeed = prePauseTimeHorizontalSpeed;
            verticalSpeed = prePauseTimeVerticalSpeed;
        }

        Time.fixedDeltaTime = 0.02f * Time.timeScale;
    }

    /// <summary>
    /// Tier loading hooks: plays the release sound before loading while grabbing. loadPause halts
    /// FixedUpdate during loading.
    /// </summary>
    public void TierLoadingBeginning() {
        if (skaterActionManager.IsGrabbing()) {
            soundManager.SoundEvent(CSoundManager.eSoundEvent.RELEASEGRAB);
        }
    }

    public void TierLoadingTogglePause(bool pause) {
        loadPause = pause;
    }

    /// <summary>
    /// After loading, the grab sound plays again if the button is still held. Otherwise the grab is
    /// released.
    /// </summary>
    public void TierLoadingEnding() {
        if (player.GetButton("Grab")) {
            if (skaterActionManager.IsGrabbing()) {
                soundManager.SoundEvent(CSoundManager.eSoundEvent.STARTGRAB);
            }
        } else {
            Grab(false);
        }
    }
}
