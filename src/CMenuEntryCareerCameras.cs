/*
 * Plays a scripted series of camera shots for the current career spot before play starts, then
 * hands control to the HUD. Opening picks the shot list for the spot's goal tier. It jumps
 * straight to CLOSED when entry menus are bypassed, there are no shots, or career training is
 * active. Otherwise it pauses game music, hides the backdrop, detaches the game camera from its
 * parent and goes OPEN. While OPEN, Update runs a per-shot cycle: set up, then either an eased
 * move or an instant cut, then a hold. After the last shot it goes CLOSING, which reparents the
 * camera, then CLOSED, which resumes music and sets the menu manager to the HUD. The skip and next
 * buttons cut the series short or jump to the next shot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;

public class CMenuEntryCareerCameras : MonoBehaviour
{
    public enum eCareerCamerasState
    {
        CAREERCAMERAS_OPENING,
        CAREERCAMERAS_OPEN,
        CAREERCAMERAS_CLOSING,
        CAREERCAMERAS_CLOSED,
        CAREERCAMERAS_OFF
    }

    /// <summary>
    /// Per-shot cycle used only while OPEN: UNINITIALIZED sets up shots[shotIndex], TRANSITIONING
    /// eases the camera toward it, and DELAYING holds it before moving to the next shot.
    /// </summary>
    private enum eShotState
    {
        UNINITIALIZED,
        TRANSITIONING,
        DELAYING
    }

    private eCareerCamerasState careerCamerasState = eCareerCamerasState.CAREERCAMERAS_OFF;
    public eCareerCamerasState CareerCamerasState
    {
        get
        {
            return careerCamerasState;
        }
    }

    private eCareerCamerasState careerCamerasStatePrevious;
    public eCareerCamerasState CareerCamerasStatePrevious
    {
        get
        {
            return careerCamerasStatePrevious;
        }
    }

    public GameObject SessionPanel;
    public GameObject ShotPanel;
    public TextMeshProUGUI ShotText;
    public GameObject SkipPanel;
    public GameObject NextButton;

    public TextMeshProUGUI[] LocalizedTexts;

    private CGame game;
    private GameObject backdrop;
    /// <summary>
    /// The list comes straight from the current spot's TierCameras for its goal tier and is read,
    /// not changed, here.
    /// </summary>
    private List<CCareerCamera> shots;
    private int shotIndex;
    private eShotState shotState;
    /// <summary>
    /// The camera's parent before the shots began; CLOSING puts the camera back under it.
    /// </summary>
    private Transform cameraPreShotsParent;
    private Transform camXform;
    private float currentMoveLerpTime;
    private Vector3 startPosition;
    private Vector3 endPosition;
    private float currentRotationLerpTime;
    private Quaternion startRotation;
    private Quaternion endRotation;
    private float delayTime;
    /// <summary>
    /// Each flag turns true once its half of the transition reaches the target. TRANSITIONING only
    /// moves on to DELAYING when both are true.
    /// </summary>
    private bool atPosition = true;
    private bool atRotation = true;
    /// <summary>
    /// Set only by the skip or next button. It makes CLOSING re-apply the camera manager's state.
    /// shotSkipped instead makes the next shot cut in instantly and is cleared once that shot is
    /// set up.
    /// </summary>
    private bool introSkipped;
    private bool shotSkipped;

    public void Initialize(CGame _game, GameObject _backdrop)
    {
        game = _game;
        backdrop = _backdrop;
        game.LanguageManager.AddLocTexts(LocalizedTexts);

        SetState(eCareerCamerasState.CAREERCAMERAS_OFF);
    }

    public void SetState(eCareerCamerasState state)
    {
        careerCamerasStatePrevious = careerCamerasState;
        careerCamerasState = state;

        switch (careerCamerasState)
        {
            case eCareerCamerasState.CAREERCAMERAS_OPENING:
                game.skater.SetState(CSkater.eSkaterState.SKATER_START);

                // GoalTier is cast to an int and used as an index into TierCameras, so each tier
                // needs an entry there. A null entry is handled just below.
                shots = game.CareerManager.CurrentSpot.TierCameras[(int)game.CareerManager.CurrentSpot.GoalTier];
                // Any of these conditions skips the whole sequence. The skater start state set
                // above still applies.
                if (game.BypassEntryMenus || shots == null || shots.Count == 0 || (game.GameMode == CGame.eGameMode.MODE_CAREER && game.CareerManager.InTraining))
                {
                    SetState(eCareerCamerasState.CAREERCAMERAS_CLOSED);
                }
                else
                {
                    game.MusicManager.PauseGameMusic(true);
                    SessionPanel.SetActive(game.CareerManager.CurrentSpot.LevelType == CCareerManager.eLevelType.SESSION);

                    backdrop.SetActive(false);

                    // The camera is unparented for the duration of the shots. With no parent,
                    // localPosition and position mean the same thing, so Update can set one in
                    // some places and the other elsewhere without conflict.
                    shotIndex = 0;
                    shotState = eShotState.UNINITIALIZED;
                    camXform = game.CameraManager.CameraTransform;
                    cameraPreShotsParent = camXform.parent;
                    camXform.SetParent(null);

                    introSkipped = false;
                    shotSkipped = false;

                    SetState(eCareerCamerasState.CAREERCAMERAS_OPEN);
                }
                break;


            case eCareerCamerasState.CAREERCAMERAS_OPEN:
                gameObject.SetActive(true);
                break;


            case eCareerCamerasState.CAREERCAMERAS_CLOSING:
                // This local endPosition hides the field of the same name and holds the camera's
                // current world position. The camera goes back under its old parent at that
                // point's offset from the parent's position.
                Vector3 endPosition = camXform.position;
                camXform.SetParent(cameraPreShotsParent);
                camXform.localPosition = endPosition - cameraPreShotsParent.position;

                // Only runs when the user cut the series short, through skip or through next on
                // the last shot. It re-applies the camera manager's current state with arguments 0
                // and false. A series that finishes by itself leaves the camera manager untouched.
                if (introSkipped)
                {
                    game.CameraManager.SetState(game.CameraManager.CameraState, 0, false);
                }

                SetState(eCareerCamerasState.CAREERCAMERAS_CLOSED);
                break;


            // Also reached directly from the bypass in OPENING. In that case game music is
            // unpaused and the HUD is set even though no shots ran.
            case eCareerCamerasState.CAREERCAMERAS_CLOSED:
                game.MusicManager.PauseGameMusic(false);
                game.MenuManager.SetState(CMenuManager.eMenuState.MENU_HUD);
                break;


            case eCareerCamerasState.CAREERCAMERAS_OFF:
                gameObject.SetActive(false);
                break;
        }
    }

    private void Update()
    {
        // All shot playback is driven from here and only in OPEN; other states return at once.
        if (careerCamerasState != eCareerCamerasState.CAREERCAMERAS_OPEN)
        {
            return;
        }

        switch (shotState)
        {
            case eShotState.UNINITIALIZED:
                // Next is offered only while a later shot exists. Example: with 3 shots it shows
                // on indices 0 and 1 and hides on index 2.
                NextButton.SetActive(shots.Count > 1 && shotIndex < shots.Count - 1);

                CCareerCamera shot = shots[shotIndex];
                // Cuts instantly when the shot was skipped into or has no transition time. This
                // also keeps a TransitionTime of 0 out of the divisions in TRANSITIONING.
                if (shotSkipped || shot.TransitionTime == 0)
                {
                    camXform.position = shot.Position;
                    camXform.rotation = shot.Rotation;

                    if (String.Equals(shot.Text, String.Empty))
                    {
                        ShotPanel.SetActive(false);
                    }
                    else
                    {
                        ShotText.text = shot.Text;
                        ShotPanel.SetActive(true);
                    }

                    // The hold is measured from now. Example: Time.time 10 and DelayTime 2.5 give
                    // delayTime 12.5.
                    delayTime = Time.time + shot.DelayTime;
                    shotState = eShotState.DELAYING;
                }
                else
                {
                    // Both halves of the move start again from the camera's current pose, with
                    // timers at zero. The caption is updated at the start of the move, not at its
                    // end.
                    atPosition = false;
                    atRotation = false;

                    startPosition = camXform.position;
                    endPosition = shot.Position;
                    currentMoveLerpTime = 0;

                    startRotation = camXform.rotation;
                    endRotation = shot.Rotation;
                    currentRotationLerpTime = 0;

                    if (String.Equals(shot.Text, String.Empty))
                    {
                        ShotPanel.SetActive(false);
                    }
                    else
                    {
                        ShotText.text = shot.Text;
                        ShotPanel.SetActive(true);
                    }

                    shotState = eShotState.TRANSITIONING;
                }

                // Cleared here so that only the one shot reached through Next cuts in instantly.
                shotSkipped = false;
                break;


            // Position and rotation advance by the same deltaTime against the same TransitionTime,
            // so they finish on the same frame. Once a timer passes TransitionTime, that value
            // snaps to the exact target.
            case eShotState.TRANSITIONING:
                if (!atPosition)
                {
                    currentMoveLerpTime += Time.deltaTime;
                    if (currentMoveLerpTime > shots[shotIndex].TransitionTime)
                    {
                        atPosition = true;
                        camXform.localPosition = endPosition;
                    }
                    else
                    {
                        // Example: TransitionTime 2 and 1 s elapsed give percent 0.5. Linear gives
                        // 0.5, EASEIN about 0.293, SMOOTHSTEP 0.5.
                        float modifiedPercent = getModifiedPercent(currentMoveLerpTime / shots[shotIndex].TransitionTime, shots[shotIndex].Function);
                        camXform.localPosition = Vector3.Lerp(startPosition, endPosition, modifiedPercent);
                    }
                }

                if (!atRotation)
                {
                    currentRotationLerpTime += Time.deltaTime;
                    if (currentRotationLerpTime > shots[shotIndex].TransitionTime)
                    {
                        atRotation = true;
                        camXform.localRotation = shots[shotIndex].Rotation;
                    }
                    else
                    {
                        float modifiedPercent = getModifiedPercent(currentRotationLerpTime / shots[shotIndex].TransitionTime, shots[shotIndex].Function);
                        camXform.localRotation = Quaternion.Lerp(startRotation, endRotation, modifiedPercent);
                    }
                }

                // The hold timer starts only after both the position and the rotation have
                // arrived.
                if (atPosition && atRotation)
                {
                    delayTime = Time.time + shots[shotIndex].DelayTime;
                    shotState = eShotState.DELAYING;
                }
                break;


            case eShotState.DELAYING:
                // Once the hold has passed, it moves on to the next shot, or closes after the last
                // one.
                if (Time.time > delayTime)
                {
                    shotIndex++;
                    if (shotIndex >= shots.Count)
                    {
                        SetState(eCareerCamerasState.CAREERCAMERAS_CLOSING);
                    }
                    else
                    {
                        shotState = eShotState.UNINITIALIZED;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Maps transition progress from 0 to 1 onto an eased 0 to 1 curve. Every listed curve returns
    /// 0 at 0 and 1 at 1; for example, SMOOTHERSTEP at 1 gives 1*(1*(6-15)+10) = 1. An unlisted
    /// function falls back to linear.
    /// </summary>
    private float getModifiedPercent(float percent, CCameraManager.efunction function)
    {
        switch (function)
        {
            case CCameraManager.efunction.F_LINEAR:
                return percent;

            case CCameraManager.efunction.F_EASEIN:
                return 1 - Mathf.Cos(percent * Mathf.PI / 2);

            case CCameraManager.efunction.F_EASEOUT:
                return Mathf.Sin(percent * Mathf.PI / 2);

            case CCameraManager.efunction.F_EXPONENTIAL:
                return percent * percent;

            case CCameraManager.efunction.F_SMOOTHSTEP:
                return percent * percent * (3 - 2 * percent);

            case CCameraManager.efunction.F_SMOOTHERSTEP:
                return percent * percent * percent * (percent * (6 * percent - 15) + 10);
        }

        return percent;
    }

    /// <summary>
    /// Ends the sequence at once from any shot and marks it as skipped, so CLOSING re-applies the
    /// camera manager's state.
    /// </summary>
    public void btnSkip()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);

        introSkipped = true;
        SetState(eCareerCamerasState.CAREERCAMERAS_CLOSING);
    }

    public void btnNext()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);

        // Advancing here also changes the state Update is in: the next shot is set up on the next
        // frame and cuts in without a transition. Past the last shot it closes just as Skip does.
        shotIndex++;
        shotSkipped = true;
        if (shotIndex >= shots.Count)
        {
            introSkipped = true;
            SetState(eCareerCamerasState.CAREERCAMERAS_CLOSING);
        }
        else
        {
            shotState = eShotState.UNINITIALIZED;
        }
    }
}
