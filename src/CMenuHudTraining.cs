/*
 * Drives a step-by-step skating tutorial as a linear state machine. For each trick, an instruction
 * popup pauses skating, then a tracking state resumes it and counts successful attempts up to
 * three before moving to the next trick. SetState hides every widget and shows the ones for the
 * new state. btnOk advances one enum step, btnHelp returns to the current trick's instruction,
 * TrackAction counts reported tricks, and Update times the move to the next trick. currentCount
 * and targetCount are shared by a trick's instruction and tracking states, so returning to an
 * instruction through help keeps progress.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CMenuHudTraining : MonoBehaviour
{
    [Header("Popup")]
    public GameObject PopupPanel;
    public TextMeshProUGUI PopupHeaderText;
    public TextMeshProUGUI PopupHeaderSubText;
    public TextMeshProUGUI PopupFooterText;
    public TextMeshProUGUI PopupFooterSubText;
    public GameObject PopupOlliePanel;
    public GameObject PopupOllieMaxPanel;
    public GameObject PopupGrindPanel;
    public GameObject PopupBalancePanel;
    public GameObject PopupKickflipPanel;
    public GameObject PopupManualPanel;
    public GameObject PopupTransferPanel;

    [Header("Header")]
    public GameObject Header;
    public TextMeshProUGUI HeaderTitle;
    public TextMeshProUGUI HeaderText;

    [Header("Buttons")]
    public GameObject TransferButton;
    public GameObject SpinButton;
    public GameObject GrabButton;
    public GameObject ManualInstructionText;
    public GameObject ManualInfoText;

    [Header("Objective")]
    public GameObject GotObjectivePanel;
    public TextMeshProUGUI GotObjectiveText;
    public ParticleSystem GotObjectiveFx;

    [Header("Ollie Bar")]
    public RectTransform OllieBar;
    public ParticleSystem OllieBarFx;

    [Header("Balance Meter")]
    public GameObject BalanceMeterPanel;
    public Image BalanceMeterLeftImage;
    public Image BalanceMeterRightImage;
    public RectTransform BalanceMeterPegRoot;
    public RectTransform BalanceInitialTouch;
    public RectTransform BalanceCurrentTouch;

    [Header("Swipe Arrow")]
    public RectTransform SwipeArrowXform;

    private CGame game;
    private CMenuHud hud;
    [HideInInspector]
    public eState state;
    /// <summary>
    /// State before the last SetState. Instruction states use it to reset the count only when
    /// arriving from the previous trick, not when returning through help.
    /// </summary>
    private eState previousState;
    /// <summary>
    /// Number of attempts needed to finish the current trick. Each instruction state sets it to 3.
    /// </summary>
    private int targetCount;
    private int currentCount;

    /// <summary>
    /// Time after which a completed trick may move on. It is one second after the last counted
    /// attempt, or two seconds after the final manual.
    /// </summary>
    private float transitionTime;
    /// <summary>
    /// Makes OLLIE_INSTRUCTION show its popup and pause only once after SetState enters that state.
    /// </summary>
    private bool didPause;

    /// <summary>
    /// Time at which Update hides the objective progress panel.
    /// </summary>
    private float hideObjectiveTime;

    /// <summary>
    /// Order matters. btnOk moves to the next value and btnHelp subtracts 1 or 2, so each
    /// instruction must sit directly before its tracking state, and the balance popups between
    /// grind and manual instruction and tracking.
    /// </summary>
    public enum eState
    {
        DEFAULT,
        OLLIE_INSTRUCTION,
        OLLIE_TRACKING,
        MAXOLLIE_INSTRUCTION,
        MAXOLLIE_TRACKING,
        GRIND_INSTRUCTION,
        GRINDBALANCE_INSTRUCTION,
        GRIND_TRACKING,
        KICKFLIP_INSTRUCTION,
        KICKFLIP_TRACKING,
        MANUAL_INSTRUCTION,
        MANUALBALANCE_INSTRUCTION,
        MANUAL_TRACKING,
        TRANSFER_INSTRUCTION,
        TRANSFER_TRACKING,
        NUM_STATES
    }

    /// <summary>
    /// Setting state to DEFAULT before SetState makes previousState DEFAULT too. That lets the
    /// first OLLIE_INSTRUCTION reset the count and hide training rails and ramps. The object is
    /// then deactivated, so Update does not run until it is activated again.
    /// </summary>
    public void Initialize(CGame _game, CMenuHud _hud)
    {
        game = _game;
        hud = _hud;

        // start inactive
        state = eState.DEFAULT;
        SetState(eState.DEFAULT);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Every SetState starts from this baseline. All popups, header, buttons, meters and arrows are
    /// hidden, and the popup subheader is reset, so each state case only has to turn on what it
    /// shows.
    /// </summary>
    private void setDefaults()
    {
        PopupHeaderSubText.text = "How To:";
        PopupFooterSubText.text = string.Empty;
        PopupOlliePanel.SetActive(false);
        PopupOllieMaxPanel.SetActive(false);
        PopupGrindPanel.SetActive(false);
        PopupBalancePanel.SetActive(false);
        PopupKickflipPanel.SetActive(false);
        PopupManualPanel.SetActive(false);
        PopupTransferPanel.SetActive(false);
        PopupPanel.SetActive(false);
        Header.SetActive(false);
        TransferButton.SetActive(false);
        SpinButton.SetActive(false);
        GrabButton.SetActive(false);
        ManualInstructionText.SetActive(false);
        ManualInfoText.SetActive(false);
        GotObjectivePanel.SetActive(false);
        OllieBar.gameObject.SetActive(false);
        BalanceMeterPanel.SetActive(false);
        BalanceCurrentTouch.gameObject.SetActive(false);
        SwipeArrowXform.gameObject.SetActive(false);
    }

    public void OnBail()
    {
    }

    /// <summary>
    /// Freezes play behind an instruction popup. It gives the game a large remaining time, stops
    /// skate audio, pauses music and puts the skater in the menu state.
    /// </summary>
    private void pauseSkating()
    {
        game.SetTimeRemaining(999999);
        game.SoundManager.StopAllSkateAudio();
        game.MusicManager.PauseGameMusic(true);
        game.skater.SetState(CSkater.eSkaterState.SKATER_MENU);
        game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.PAUSE);
    }

    /// <summary>
    /// Counterpart of pauseSkating, used when a tracking state begins. It resumes music and sets
    /// the skater to continue.
    /// </summary>
    private void restoreSkating()
    {
        game.SetTimeRemaining(999999);
        game.MusicManager.PauseGameMusic(false);
        game.skater.SetState(CSkater.eSkaterState.SKATER_CONTINUE);
        game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.UNPAUSE);
    }

    /// <summary>
    /// Records the previous state before switching, so the cases below can test where the tutorial
    /// came from.
    /// </summary>
    public void SetState(eState _state)
    {
        previousState = state;
        state = _state;

        setDefaults();

        switch (state)
        {
            // Only DEFAULT resets the count unconditionally. Leaving the tutorial this way starts
            // the next run from zero.
            case eState.DEFAULT:
            {
                currentCount = 0;
                break;
            }
            // The ollie popup is not shown here. Clearing didPause lets Update show it once the
            // hud is open and a respawn point exists.
            case eState.OLLIE_INSTRUCTION:
            {
                didPause = false;
                break;
            }
            case eState.OLLIE_TRACKING:
            {
                HeaderTitle.text = "Ollies\n0/3";
                HeaderText.text = "Hold Screen to Crouch. Release to Ollie";
                Header.SetActive(true);
                // A count of zero means the trick is starting fresh. Rails and ramps are only
                // toggled then, not when returning from help partway through.
                if (currentCount == 0)
                {
                    game.CareerManager.currentCLevel.trainingRails.gameObject.SetActive(false);
                    game.CareerManager.currentCLevel.trainingRamps.gameObject.SetActive(false);
                }
                restoreSkating();
                break;
            }
            case eState.MAXOLLIE_INSTRUCTION:
            {
                PopupHeaderText.text = "Max Ollie";
                PopupFooterText.text = "Hold Screen Longer, Then Release";
                PopupFooterSubText.text = "Longer Crouch = Higher & Further";
                PopupOllieMaxPanel.SetActive(true);
                PopupPanel.SetActive(true);
                targetCount = 3;
                // Resets only when arriving from the previous trick's tracking. If help led here
                // from MAXOLLIE_TRACKING, the count already earned stays.
                if (previousState == eState.OLLIE_TRACKING)
                    currentCount = 0;
                pauseSkating();
                break;
            }
            case eState.MAXOLLIE_TRACKING:
            {
                HeaderTitle.text = "Max Ollies\n0/3";
                HeaderText.text = "Hold Until Bar is Full, then Release";
                Header.SetActive(true);
                if (currentCount == 0)
                {
                    game.CareerManager.currentCLevel.trainingRails.gameObject.SetActive(false);
                    game.CareerManager.currentCLevel.trainingRamps.gameObject.SetActive(false);
                }
                restoreSkating();
                break;
            }
            case eState.GRIND_INSTRUCTION:
            {
                PopupHeaderText.text = "Grind";
                PopupFooterText.text = "Ollie Next to a Rail";
                PopupFooterSubText.text = "Ledges and Wires Work Too!";
                PopupGrindPanel.SetActive(true);
                PopupPanel.SetActive(true);
                targetCount = 3;
                if (previousState == eState.MAXOLLIE_TRACKING)
                    currentCount = 0;
                pauseSkating();
                break;
            }
            // Second page of the grind popup, reached by btnOk from GRIND_INSTRUCTION. Skating is
            // already paused and targetCount already set, so neither is repeated.
            case eState.GRINDBALANCE_INSTRUCTION:
            {
                PopupHeaderText.text = "Grind";
                PopupFooterText.text = "Drag Left Right to Balance";
                PopupFooterSubText.text = "Lose your Balance and Bail!";
                PopupBalancePanel.SetActive(true);
                PopupPanel.SetActive(true);
                break;
            }
            case eState.GRIND_TRACKING:
            {
                HeaderTitle.text = "Grinds\n0/3";
                HeaderText.text = "Ollie Next to Rails to Grind";
                Header.SetActive(true);
                if (currentCount == 0)
                {
                    // Grinding is the only step that turns the training rails on.
                    game.CareerManager.currentCLevel.trainingRails.gameObject.SetActive(true);
                    game.CareerManager.currentCLevel.trainingRamps.gameObject.SetActive(false);
                }
                restoreSkating();
                break;
            }
            case eState.KICKFLIP_INSTRUCTION:
            {
                PopupHeaderText.text = "Kickflip";
                PopupFooterText.text = "Swipe Right While in the Air or Rolling";
                PopupFooterSubText.text = "Each Direction is a Trick";
                PopupKickflipPanel.SetActive(true);
                PopupPanel.SetActive(true);
                targetCount = 3;
                if (previousState == eState.GRIND_TRACKING)
                    currentCount = 0;
                pauseSkating();
                break;
            }
            case eState.KICKFLIP_TRACKING:
            {
                HeaderTitle.text = "Kickflips\n0/3";
                HeaderText.text = "Swipe Right to Kickflip, from Ground or Air";
                Header.SetActive(true);
                if (currentCount == 0)
                {
                    game.CareerManager.currentCLevel.trainingRails.gameObject.SetActive(false);
                    game.CareerManager.currentCLevel.trainingRamps.gameObject.SetActive(false);
                }
                restoreSkating();
                break;
            }
            case eState.MANUAL_INSTRUCTION:
            {
                PopupHeaderText.text = "Manual";
                PopupFooterText.text = "Swipe Left and Hold Before Landing";
                PopupManualPanel.SetActive(true);
                PopupPanel.SetActive(true);
                targetCount = 3;
                if (previousState == eState.KICKFLIP_TRACKING)
                    currentCount = 0;
                pauseSkating();
                break;
            }
            // Second page of the manual popup. Like the grind balance page, it relies on the pause
            // and count set by MANUAL_INSTRUCTION.
            case eState.MANUALBALANCE_INSTRUCTION:
            {
                PopupHeaderText.text = "Manual";
                PopupFooterText.text = "Drag Left Right to Balance";
                PopupFooterSubText.text = "Lose your Balance and Bail!";
                PopupBalancePanel.SetActive(true);
                PopupPanel.SetActive(true);
                break;
            }
            case eState.MANUAL_TRACKING:
            {
                HeaderTitle.text = "Manuals\n0/3";
                HeaderText.text = "Ollie, then Swipe Left and Hold Before Landing";
                Header.SetActive(true);
                if (currentCount == 0)
                {
                    game.CareerManager.currentCLevel.trainingRails.gameObject.SetActive(false);
                    game.CareerManager.currentCLevel.trainingRamps.gameObject.SetActive(false);
                }
                restoreSkating();
                break;
            }
            case eState.TRANSFER_INSTRUCTION:
            {
                PopupHeaderText.text = "Transfer";
                PopupFooterText.text = "Press Transfer to Level Out";
                PopupFooterSubText.text = "Gets You out of Vertical";
                PopupTransferPanel.SetActive(true);
                PopupPanel.SetActive(true);
                targetCount = 3;
                if (previousState == eState.MANUAL_TRACKING)
                    currentCount = 0;
                pauseSkating();
                break;
            }
            case eState.TRANSFER_TRACKING:
            {
                HeaderTitle.text = "Transfers\n0/3";
                HeaderText.text = "Press Transfer When Going Vertical to Level out";
                Header.SetActive(true);
                if (currentCount == 0)
                {
                    game.CareerManager.currentCLevel.trainingRails.gameObject.SetActive(false);
                    // Transfers need vertical ramp riding, so only this step turns the training
                    // ramps on.
                    game.CareerManager.currentCLevel.trainingRamps.gameObject.SetActive(true);
                }
                restoreSkating();
                break;
            }
        }
    }

    /// <summary>
    /// Called with the tracking state matching the trick just performed. Only a match with the
    /// current state counts. For example, a kickflip reported during GRIND_TRACKING does nothing.
    /// The count stops at targetCount, so extra attempts after three are ignored.
    /// </summary>
    public void TrackAction(eState action)
    {
        bool didTrack = false;
        string headerTitle = string.Empty;

        switch (state)
        {
            case eState.OLLIE_TRACKING:
            {
                if (action == eState.OLLIE_TRACKING)
                    didTrack = true;
                headerTitle = "Ollies";
                break;
            }
            case eState.MAXOLLIE_TRACKING:
            {
                if (action == eState.MAXOLLIE_TRACKING)
                    didTrack = true;
                headerTitle = "Max Ollies";
                break;
            }
            case eState.GRIND_TRACKING:
            {
                if (action == eState.GRIND_TRACKING)
                    didTrack = true;
                headerTitle = "Grinds";
                break;
            }
            case eState.KICKFLIP_TRACKING:
            {
                if (action == eState.KICKFLIP_TRACKING)
                    didTrack = true;
                headerTitle = "Kickflips";
                break;
            }
            case eState.MANUAL_TRACKING:
            {
                if (action == eState.MANUAL_TRACKING)
                    didTrack = true;
                headerTitle = "Manuals";
                break;
            }
            case eState.TRANSFER_TRACKING:
            {
                if (action == eState.TRANSFER_TRACKING)
                    didTrack = true;
                headerTitle = "Transfers";
                break;
            }
        }

        if (didTrack && currentCount < targetCount)
        {
            currentCount++;

            string progressText = currentCount + "/" + targetCount;
            GotObjectiveText.text = progressText;
            GotObjectivePanel.SetActive(true);
            GotObjectiveFx.Play();

            // Both timers start one second later. The progress panel hides then, and Update may
            // move to the next trick once the target is reached.
            hideObjectiveTime = Time.time + 1;

            transitionTime = Time.time + 1;

            HeaderTitle.text = headerTitle + "\n" + progressText;

            // Picks the sound event currentCount − 1 places after OBJECTIVE_FIRST. The first
            // success plays OBJECTIVE_FIRST, the second the next event, and so on.
            game.SoundManager.SoundEvent((CSoundManager.eSoundEvent)((int)(CSoundManager.eSoundEvent.OBJECTIVE_FIRST + (currentCount - 1))));

            // After the last manual, the wait doubles to two seconds and ManualInfoText is shown.
            // The next SetState hides it again.
            if (action == eState.MANUAL_TRACKING && currentCount == targetCount)
            {
                transitionTime = Time.time + 2;
                ManualInfoText.SetActive(true);
            }
        }
    }

    void Update()
    {
        // Runs in every state, so the progress panel hides one second after any counted attempt.
        if (GotObjectivePanel.activeInHierarchy && Time.time > hideObjectiveTime)
        {
            GotObjectivePanel.SetActive(false);
        }

        switch (state)
        {
            case eState.OLLIE_INSTRUCTION:
            {
                // Shows the ollie popup only once the hud is open and active and the game has a
                // respawn point, so the tutorial does not pause before play is ready.
                if (!didPause && hud.HudState == CMenuHud.eHudState.HUD_OPEN && hud.gameObject.activeSelf && game.RespawnPoint != null)
                {
                    didPause = true;

                    PopupHeaderText.text = "Ollie";
                    PopupFooterText.text = "Release to Ollie";
                    PopupOlliePanel.SetActive(true);
                    PopupPanel.SetActive(true);
                    targetCount = 3;
                    // Arriving from DEFAULT means a fresh run. Returning through help from
                    // OLLIE_TRACKING keeps the count.
                    if (previousState == eState.DEFAULT)
                    {
                        currentCount = 0;
                        game.CareerManager.currentCLevel.trainingRails.gameObject.SetActive(false);
                        game.CareerManager.currentCLevel.trainingRamps.gameObject.SetActive(false);
                    }
                    pauseSkating();
                }
                break;
            }
            case eState.OLLIE_TRACKING:
            {
                // Each tracking step moves on only after the target is reached and transitionTime
                // has passed, so the progress feedback stays visible first.
                if (currentCount >= targetCount && Time.time > transitionTime)
                {
                    SetState(eState.MAXOLLIE_INSTRUCTION);
                }
                break;
            }
            case eState.MAXOLLIE_INSTRUCTION:
            {
                break;
            }
            case eState.MAXOLLIE_TRACKING:
            {
                if (currentCount >= targetCount && Time.time > transitionTime)
                {
                    SetState(eState.GRIND_INSTRUCTION);
                }
                break;
            }
            case eState.GRIND_INSTRUCTION:
            {
                break;
            }
            case eState.GRINDBALANCE_INSTRUCTION:
            {
                break;
            }
            case eState.GRIND_TRACKING:
            {
                if (currentCount >= targetCount && Time.time > transitionTime)
                {
                    SetState(eState.KICKFLIP_INSTRUCTION);
                }
                break;
            }
            case eState.KICKFLIP_INSTRUCTION:
            {
                break;
            }
            case eState.KICKFLIP_TRACKING:
            {
                if (currentCount >= targetCount && Time.time > transitionTime)
                {
                    SetState(eState.MANUAL_INSTRUCTION);
                }
                break;
            }
            case eState.MANUAL_INSTRUCTION:
            {
                break;
            }
            case eState.MANUAL_TRACKING:
            {
                // While manuals remain and GetCompassDirectionIndex returns -1, slow time and show
                // the hint whenever the skater is in an ollie or in the air. That gives the player
                // time to swipe before landing.
                if (currentCount < targetCount && game.TouchController.GetCompassDirectionIndex() == -1)
                {
                    if (game.skater.SkaterState == CSkater.eSkaterState.SKATER_OLLIE || game.skater.SkaterState == CSkater.eSkaterState.SKATER_AIR)
                    {
                        ManualInstructionText.SetActive(true);
                        game.skater.SlowTime();
                    }
                    else
                    {
                        ManualInstructionText.SetActive(false);
                        game.skater.RestoreTime();
                    }
                }
                else
                {
                    // Any other case, including after the target is met, hides the hint and
                    // restores normal time.
                    ManualInstructionText.SetActive(false);
                    game.skater.RestoreTime();
                }
                if (currentCount >= targetCount && Time.time > transitionTime)
                {
                    SetState(eState.TRANSFER_INSTRUCTION);
                }
                break;
            }
            case eState.TRANSFER_INSTRUCTION:
            {
                break;
            }
            case eState.TRANSFER_TRACKING:
            {
                // Time is slowed while the skater rises on vertical or is transferring. The
                // transfer button shows only while rising, before the transfer starts.
                if ((game.skater.SkaterState == CSkater.eSkaterState.SKATER_VERT && game.skater.VerticalDirection > 0) || game.skater.SkaterState == CSkater.eSkaterState.SKATER_TRANSFER)
                {
                    if (game.skater.SkaterState == CSkater.eSkaterState.SKATER_TRANSFER)
                    {
                        TransferButton.SetActive(false);
                    }
                    else
                    {
                        TransferButton.SetActive(true);
                    }
                    game.skater.SlowTime();
                }
                else
                {
                    TransferButton.SetActive(false);
                    game.skater.RestoreTime();
                }
                // Ends the tutorial after the third transfer. Active goals are force-completed,
                // and the object deactivates, which stops Update.
                if (currentCount >= targetCount && Time.time > transitionTime)
                {
                    // force complete any goal in progress
                    for (int i = 0; i < game.GoalManager.activeGoals.Count; i++)
                    {
                        game.GoalManager.forceCompleteGoal(game.GoalManager.activeGoals[i], i);
                    }

                    // state is set directly instead of through SetState, so no widgets are reset
                    // here. Setting the remaining time to 0 while time is left brings the timer to
                    // zero.
                    if (game.TimeRemaining > 0)
                    {
                        // restart training so this is displayed next time
                        state = eState.DEFAULT;
                        game.SetTimeRemaining(0);
                    }
                    gameObject.SetActive(false);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Advances exactly one enum step. From an instruction this reaches its tracking state. From
    /// GRIND_INSTRUCTION or MANUAL_INSTRUCTION it reaches the balance page first.
    /// </summary>
    public void btnOk()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        SetState((eState)((int)state + 1));
    }

    /// <summary>
    /// Returns to the current trick's first instruction. Grind and manual subtract 2 to skip their
    /// balance page, for example GRIND_TRACKING (7) − 2 = GRIND_INSTRUCTION (5). The others
    /// subtract 1. Non-tracking states are ignored.
    /// </summary>
    public void btnHelp()
    {
        switch (state)
        {
            case eState.OLLIE_TRACKING:
            {
                SetState((eState)((int)state - 1));
                break;
            }
            case eState.MAXOLLIE_TRACKING:
            {
                SetState((eState)((int)state - 1));
                break;
            }
            case eState.GRIND_TRACKING:
            {
                SetState((eState)((int)state - 2));
                break;
            }
            case eState.KICKFLIP_TRACKING:
            {
                SetState((eState)((int)state - 1));
                break;
            }
            case eState.MANUAL_TRACKING:
            {
                SetState((eState)((int)state - 2));
                break;
            }
            case eState.TRANSFER_TRACKING:
            {
                SetState((eState)((int)state - 1));
                break;
            }
        }
    }

    /// <summary>
    /// Hands the pause button to the menu header's own pause handler.
    /// </summary>
    public void btnPause()
    {
        game.MenuManager.menuHeader.btnPause();
    }
};
