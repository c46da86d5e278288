/*
 * Coordinates the pause overlay across six child menus: run stats, settings, ad, unlock, daily
 * challenge and crate. Each SetState call records the previous state, switches every other child
 * off and then opens the chosen one, so a switch works without knowing which child was showing
 * before. The off state switches all six off and opens none. Initialize must receive all six
 * children, because it ends with a switch to off that calls SetState on each of them. Other menus,
 * such as the pause main page, move between children by calling SetState here.
 */
using UnityEngine;

public class CMenuPause : MonoBehaviour
{
    public enum ePauseState
    {
        PAUSE_RUNSTATS,
        PAUSE_SETTINGS,
        PAUSE_AD,
        PAUSE_UNLOCK,
        PAUSE_DAILYCHALLENGE,
        PAUSE_CRATE,
        PAUSE_OFF
    }

    /// <summary>
    /// Starting at off means the first switch after Initialize also records off as the previous
    /// state.
    /// </summary>
    private ePauseState pauseState = ePauseState.PAUSE_OFF;
    private ePauseState pauseStatePrevious;
    public ePauseState PauseState
    {
        get { return pauseState; }
    }
    public ePauseState PauseStatePrevious
    {
        get { return pauseStatePrevious; }
    }

    /// <summary>
    /// HideInInspector keeps these public fields out of the inspector; their values come from
    /// Initialize.
    /// </summary>
    [HideInInspector]
    public CMenuRunStats menuRunStats;
    [HideInInspector]
    public CMenuSettings menuSettings;
    private CMenuAd menuAd;
    [HideInInspector]
    public CMenuEndUnlock menuEndUnlock;
    [HideInInspector]
    public CMenuDailyChallenge menuDailyChallenge;
    [HideInInspector]
    public CMenuCrate menuCrate;

    private CGame game;

    public void Initialize(CGame _game, CMenuSettings _menuSettings, CMenuRunStats _menuRunStats, CMenuAd _menuAd,
        CMenuEndUnlock _menuEndUnlock, CMenuDailyChallenge _menuDailyChallenge, CMenuCrate _menuCrate)
    {
        game = _game;

        this.menuSettings = _menuSettings;
        this.menuRunStats = _menuRunStats;
        this.menuAd = _menuAd;
        this.menuEndUnlock = _menuEndUnlock;
        this.menuDailyChallenge = _menuDailyChallenge;
        this.menuCrate = _menuCrate;

        // Init state
        this.SetState(ePauseState.PAUSE_OFF);
    }

    public void SetState(ePauseState state)
    {
        // The previous state is captured before the switch so that cases such as run stats can
        // compare it with the state that was showing.
        pauseStatePrevious = pauseState;
        pauseState = state;

        switch (pauseState)
        {
            // Each case first forces the five other children off and only then opens its own, so
            // its last call is the one that opens the target.
            case ePauseState.PAUSE_RUNSTATS:
                {
                    menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
                    menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                    menuCrate.SetState(CMenuCrate.eState.OFF);
                    menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
                    menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);

                    // Example: a switch from OFF to RUNSTATS plays the pause sound. A switch from
                    // SETTINGS back to RUNSTATS records SETTINGS as previous, so no sound plays.
                    if (PauseStatePrevious == ePauseState.PAUSE_OFF)
                        game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.PAUSE);

                    menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OPENING);
                }
                break;
            // Reached when the pause main page closes with PAUSE_SETTINGS as its stored target.
            case ePauseState.PAUSE_SETTINGS:
                {
                    menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                    menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                    menuCrate.SetState(CMenuCrate.eState.OFF);
                    menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
                    menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);

                    menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OPENING);
                }
                break;
            // The ad child is also in every other case's shut-off list, so leaving the ad state
            // closes it like any other child.
            case ePauseState.PAUSE_AD:
                {
                    menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                    menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
                    menuCrate.SetState(CMenuCrate.eState.OFF);
                    menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
                    menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);

                    menuAd.SetState(CMenuAd.eAdState.AD_OPENING);
                }
                break;
            case ePauseState.PAUSE_CRATE:
                {
                    menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                    menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
                    menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                    menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
                    menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);

                    // Unlike the other children, the crate is switched straight to its MAIN state
                    // instead of an opening state.
                    menuCrate.SetState(CMenuCrate.eState.MAIN);
                }
                break;
            case ePauseState.PAUSE_DAILYCHALLENGE:
                {
                    menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                    menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
                    menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                    menuCrate.SetState(CMenuCrate.eState.OFF);
                    menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);

                    menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OPENING);
                }
                break;
            case ePauseState.PAUSE_UNLOCK:
                {
                    menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                    menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
                    menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                    menuCrate.SetState(CMenuCrate.eState.OFF);
                    menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);

                    menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OPENING);
                }
                break;
            // Off leaves every child off and opens nothing; Initialize also ends in this state.
            case ePauseState.PAUSE_OFF:
                {
                    menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                    menuSettings.SetState(CMenuSettings.eSettingsState.SETTINGS_OFF);
                    menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                    menuCrate.SetState(CMenuCrate.eState.OFF);
                    menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
                    menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);
                }
                break;
        }
    }
}
