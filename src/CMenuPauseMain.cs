/*
 * Drives the main pause page. It shows daily-challenge progress letters, three goal items and, in
 * career mode, a coloured countdown, and it lets the player return to the HUD, open settings or
 * end the run. Initialize builds the progress widget and the goal items. Each opening refreshes
 * them along with the header and timer, then chains straight to open. Buttons store a pause target
 * and a top-level menu target, then close. On closed, a PAUSE_OFF target sends the menu manager to
 * the stored menu, and any other target is passed to CMenuPause, which opens the matching child.
 */
using UnityEngine;
using System;

public class CMenuPauseMain : MonoBehaviour
{
    public enum ePauseMainState
    {
        PAUSE_OPENING,
        PAUSE_OPEN,
        PAUSE_CLOSING,
        PAUSE_CLOSED,
        PAUSE_OFF
    }

    private ePauseMainState pauseState = ePauseMainState.PAUSE_OFF;
    private ePauseMainState pauseStatePrevious;
    public ePauseMainState PauseState
    {
        get { return pauseState; }
    }
    public ePauseMainState PauseStatePrevious
    {
        get { return pauseStatePrevious; }
    }

    public string menuTitle;

    /// <summary>
    /// Confirmation panel for ending the run; it is hidden on every opening and toggled by the
    /// end-run buttons.
    /// </summary>
    public GameObject confirmation;

    public RectTransform DailyChallengeNode;
    public GameObject DailyChallengeProgressPrefab;

    public RectTransform[] goalPanels;
    public GameObject goalPrefab;

    public TMPro.TextMeshProUGUI TimeRemaining;

    public TMPro.TextMeshProUGUI[] LocalizedTexts;

    /// <summary>
    /// Text components found under the spawned progress widget; filled in Initialize and passed to
    /// the reward manager on each opening.
    /// </summary>
    [HideInInspector]
    public System.Collections.Generic.List<TMPro.TextMeshProUGUI> DailyChallengeLetters;

    private CMenuPause.ePauseState nextPauseState;
    private CMenuManager.eMenuState nextMenuState;

    private CGame game;
    private CMenuPause menuPause;
    private CMenuHeader menuHeader;
    private GameObject backdrop;

    private CMenuGoalsItem[] goalItems;

    public void Initialize(CGame _game, CMenuPause _menuPause, CMenuHeader _menuHeader, GameObject _backdrop)
    {
        game = _game;
        menuPause = _menuPause;
        menuHeader = _menuHeader;
        backdrop = _backdrop;

        // DC progress
        GameObject progress = Instantiate(DailyChallengeProgressPrefab, DailyChallengeNode.position, DailyChallengeNode.rotation);
        progress.transform.SetParent(DailyChallengeNode, false);
        progress.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        // Called without the includeInactive flag, this returns only active text components, so
        // inactive letters are not collected.
        TMPro.TextMeshProUGUI[] allLetters = progress.transform.GetComponentsInChildren<TMPro.TextMeshProUGUI>();
        this.DailyChallengeLetters = new System.Collections.Generic.List<TMPro.TextMeshProUGUI>();
        for (int i = 0; i < allLetters.Length; i++)
        {
            this.DailyChallengeLetters.Add(allLetters[i]);
        }

        this.initGoals();

        game.LanguageManager.AddLocTexts(LocalizedTexts);

        // Init state
        this.SetState(CMenuPauseMain.ePauseMainState.PAUSE_OFF);
    }

    void initGoals()
    {
        // Earlier items are destroyed so a repeated call replaces the three goals instead of
        // adding more. SetActive(false) hides them at once, while Unity finishes Destroy at the
        // end of the frame.
        if (goalItems != null)
        {
            for (int i = 0; i < 3; i++)
            {
                if (goalItems[i] != null && goalItems[i].gameObject != null)
                {
                    goalItems[i].gameObject.SetActive(false);
                    Destroy(goalItems[i].gameObject);
                    goalItems[i] = null;
                }
            }
        }

        // Needs at least three entries in goalPanels; the menu manager creates each item under its
        // own panel.
        goalItems = new CMenuGoalsItem[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject goal = game.MenuManager.CreateMenu(goalPrefab, goalPanels[i]);
            goalItems[i] = goal.GetComponent<CMenuGoalsItem>();
        }
    }

    public void UpdateGoalItems()
    {
        for (int i = 0; i < 3; i++)
        {
            // Initializing with index i binds each item to goal slot i of the game's goal manager;
            // opening calls this so the page shows the current goals.
            goalItems[i].Initialize(game, game.GoalManager, i);
        }
    }

    private void updateTimeRemaining()
    {
        // Example: 75.456 seconds gives minutes 1, seconds 15 and milliseconds 456, shown as
        // 01:15:45, where the last pair is hundredths. Only the Minutes component is printed, so
        // hours are not shown.
        TimeSpan timeSpan = TimeSpan.FromSeconds(game.TimeRemaining);
        TimeRemaining.text = timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00") + ":" + (timeSpan.Milliseconds / 10).ToString("00");

        // Exactly zero turns the text red, anything below five seconds (for example 4.2) turns it
        // yellow, and everything else is white.
        if (game.TimeRemaining == 0)
        {
            TimeRemaining.color = Color.red;
        }
        else if (game.TimeRemaining < 5f)
        {
            TimeRemaining.color = Color.yellow;
        }
        else
        {
            TimeRemaining.color = Color.white;
        }
    }

    public void SetState(ePauseMainState state)
    {
        pauseStatePrevious = pauseState;
        pauseState = state;

        switch (pauseState)
        {
            case ePauseMainState.PAUSE_OPENING:
                {
                    // The end-run confirmation is reset so it does not carry over from an earlier
                    // visit; the backdrop stays off on this page.
                    confirmation.SetActive(false);
                    backdrop.SetActive(false);

                    // daily challenge progress UI
                    game.RewardManager.UpdateDailyChallengeProgressUI(this.DailyChallengeLetters);

                    menuHeader.Setup(menuTitle, false, true);
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);

                    // time remaining
                    if (game.GameMode == CGame.eGameMode.MODE_CAREER)
                    {
                        this.updateTimeRemaining();
                        TimeRemaining.gameObject.SetActive(true);
                    }
                    else
                    {
                        TimeRemaining.gameObject.SetActive(false);
                    }

                    this.UpdateGoalItems();

                    this.SetState(ePauseMainState.PAUSE_OPEN);
                }
                break;
            case ePauseMainState.PAUSE_OPEN:
                {
                    this.gameObject.SetActive(true);
                }
                break;
            case ePauseMainState.PAUSE_CLOSING:
                {
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);

                    this.SetState(ePauseMainState.PAUSE_CLOSED);
                }
                break;
            case ePauseMainState.PAUSE_CLOSED:
                {
                    // Example: Back stores PAUSE_OFF and MENU_HUD, so the manager returns to the
                    // HUD. btnSettings stores PAUSE_SETTINGS, so CMenuPause swaps in the settings
                    // child.
                    if (this.nextPauseState == CMenuPause.ePauseState.PAUSE_OFF)
                    {
                        game.MenuManager.SetState(this.nextMenuState);
                    }
                    else
                    {
                        menuPause.SetState(this.nextPauseState);
                    }
                }
                break;
            case ePauseMainState.PAUSE_OFF:
                {
                    backdrop.SetActive(false);
                    this.gameObject.SetActive(false);
                }
                break;
        }
    }

    void Update()
    {
    }

    public void btnEndRun()
    {
        confirmation.SetActive(true);
    }

    public void btnCancelEndRun()
    {
        confirmation.SetActive(false);
    }

    public void btnConfirmEndRun()
    {
        // The goal manager is told the run has ended before the menu moves on to MENU_END.
        game.GoalManager.OnEnd();
        this.nextMenuState = CMenuManager.eMenuState.MENU_END;
        this.nextPauseState = CMenuPause.ePauseState.PAUSE_OFF;
        this.SetState(CMenuPauseMain.ePauseMainState.PAUSE_CLOSING);
    }

    public void btnSettings()
    {
        // nextMenuState is not set here because closed reads it only when the pause target is
        // PAUSE_OFF.
        this.nextPauseState = CMenuPause.ePauseState.PAUSE_SETTINGS;
        this.SetState(CMenuPauseMain.ePauseMainState.PAUSE_CLOSING);
    }

    public void Back()
    {
        this.nextMenuState = CMenuManager.eMenuState.MENU_HUD;
        this.nextPauseState = CMenuPause.ePauseState.PAUSE_OFF;
        this.SetState(CMenuPauseMain.ePauseMainState.PAUSE_CLOSING);
    }
}
