/*
 * Coordinates a set of entry sub-menus so that at most one of them is opening at a time: spot
 * selection, run stats, upsell, ad, career cameras and loading. Initialize stores the shared game,
 * header, backdrop, ad and run-stats references. It then builds the spot, upsell, loading and
 * career-camera menus from prefabs through the menu manager and initializes each one. Finally it
 * switches everything off. SetState remembers the previous state and then sets every sub-menu to
 * off, except the one chosen, which is set to its opening state. ENTRY_OFF leaves all six off.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CMenuEntry : MonoBehaviour
{
    public enum eEntryState
    {
        ENTRY_SPOT,
        ENTRY_RUNSTATS,
        ENTRY_UPSELL,
        ENTRY_AD,
        ENTRY_CAREERCAMERAS,
        ENTRY_LOADING,
        ENTRY_OFF
    }

    /// <summary>
    /// Starts at ENTRY_OFF, so the SetState(ENTRY_OFF) call at the end of Initialize records
    /// ENTRY_OFF as the previous state too.
    /// </summary>
    private CMenuEntry.eEntryState entryState = CMenuEntry.eEntryState.ENTRY_OFF;
    public CMenuEntry.eEntryState EntryState
    {
        get
        {
            return entryState;
        }
    }

    /// <summary>
    /// Holds the value entryState had just before the latest SetState call. Before the first call
    /// it is ENTRY_SPOT, the enum's default. SetState reads it in the ENTRY_UPSELL case to decide
    /// whether to stop the music.
    /// </summary>
    private CMenuEntry.eEntryState entryStatePrevious;
    public CMenuEntry.eEntryState EntryStatePrevious
    {
        get
        {
            return entryStatePrevious;
        }
    }

    public GameObject CanvasSpot;

    /// <summary>
    /// Each xForm/pfb pair goes to menuManager.CreateMenu in Initialize. The returned object must
    /// carry the matching sub-menu component, or GetComponent returns null and the Initialize call
    /// that follows throws.
    /// </summary>
    public RectTransform xFormSelectSpot;
    public GameObject pfbSelectSpot;

    public RectTransform xFormPerksUpsell;
    public GameObject pfbPerksUpsell;

    public RectTransform xFormLoading;
    public GameObject pfbLoading;

    public RectTransform xFormCareerCameras;
    public GameObject pfbCareerCameras;

    private CGame game;
    private CMenuManager menuManager;
    private CMenuHeader menuHeader;

    private GameObject backdrop;
    private CMenuAd menuAd;

    /// <summary>
    /// These are set by Initialize rather than in the Inspector. Spot, upsell and loading are
    /// created there, while run stats is passed in ready-made.
    /// </summary>
    [HideInInspector]
    public CMenuEntrySpot menuEntrySpot;
    [HideInInspector]
    public CMenuRunStats menuRunStats;
    [HideInInspector]
    public CMenuEntryUpsell menuEntryUpsell;
    [HideInInspector]
    public CMenuEntryLoading menuEntryLoading;
    private CMenuEntryCareerCameras menuCareerCameras;
    
    /// <summary>
    /// Must run before any SetState call, because every branch of SetState calls into all six
    /// sub-menu references. menuFooter is only forwarded to the upsell menu and is not stored here.
    /// </summary>
    public void Initialize(CGame _game, CMenuManager _menuManager, CMenuHeader _menuHeader, CMenuFooter menuFooter, GameObject _backdrop, CMenuAd _menuAd, CMenuRunStats _menuRunStats)
    {
        game = _game;
        menuManager = _menuManager;
        menuHeader = _menuHeader;
        backdrop = _backdrop;
        menuAd = _menuAd;
        menuRunStats = _menuRunStats;

        GameObject kGameObject = menuManager.CreateMenu(pfbSelectSpot, xFormSelectSpot);
        menuEntrySpot = kGameObject.GetComponent<CMenuEntrySpot>();
        menuEntrySpot.Initialize(game, this, menuHeader, backdrop);

        kGameObject = menuManager.CreateMenu(pfbPerksUpsell, xFormPerksUpsell);
        menuEntryUpsell = kGameObject.GetComponent<CMenuEntryUpsell>();
        menuEntryUpsell.Initialize(game, this, menuHeader, menuFooter, backdrop);

        kGameObject = menuManager.CreateMenu(pfbLoading, xFormLoading);
        menuEntryLoading = kGameObject.GetComponent<CMenuEntryLoading>();
        menuEntryLoading.Initialize(game, this, backdrop);

        kGameObject = menuManager.CreateMenu(pfbCareerCameras, xFormCareerCameras);
        menuCareerCameras = kGameObject.GetComponent<CMenuEntryCareerCameras>();
        menuCareerCameras.Initialize(game, backdrop);

        // Leaves every sub-menu off after creation and sets both entryState and entryStatePrevious
        // to ENTRY_OFF.
        SetState(eEntryState.ENTRY_OFF);
    }

    public void SetState(CMenuEntry.eEntryState state)
    {
        // The previous state is captured before the switch, so the branches below can compare
        // against it. Setting the same state twice makes previous equal to current.
        entryStatePrevious = entryState;
        entryState = state;

        // In each case the target sub-menu is switched to its opening state last, after the others
        // are turned off. The loading menu's LOADING_OFF hides the shared backdrop, so turning it
        // off after another menu had opened could undo that menu's backdrop setting.
        switch (entryState)
        {
            case CMenuEntry.eEntryState.ENTRY_SPOT:
                menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                menuEntryUpsell.SetState(CMenuEntryUpsell.eUpsellState.UPSELL_OFF);
                menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                menuEntryLoading.SetState(CMenuEntryLoading.eLoadingState.LOADING_OFF);
                menuCareerCameras.SetState(CMenuEntryCareerCameras.eCareerCamerasState.CAREERCAMERAS_OFF);
                menuEntrySpot.SetState(CMenuEntrySpot.eSpotState.SPOT_OPENING);
                break;


            case CMenuEntry.eEntryState.ENTRY_RUNSTATS:
                menuEntrySpot.SetState(CMenuEntrySpot.eSpotState.SPOT_OFF);
                menuEntryUpsell.SetState(CMenuEntryUpsell.eUpsellState.UPSELL_OFF);
                menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                menuEntryLoading.SetState(CMenuEntryLoading.eLoadingState.LOADING_OFF);
                menuCareerCameras.SetState(CMenuEntryCareerCameras.eCareerCamerasState.CAREERCAMERAS_OFF);
                menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OPENING);
                break;


            case CMenuEntry.eEntryState.ENTRY_UPSELL:
                menuEntrySpot.SetState(CMenuEntrySpot.eSpotState.SPOT_OFF);
                menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                menuEntryLoading.SetState(CMenuEntryLoading.eLoadingState.LOADING_OFF);
                menuCareerCameras.SetState(CMenuEntryCareerCameras.eCareerCamerasState.CAREERCAMERAS_OFF);
                // Music is stopped only on a direct move from run stats to upsell. Example:
                // RUNSTATS then UPSELL stops it. Calling SetState(ENTRY_UPSELL) again right after
                // sees UPSELL as the previous state and leaves the music alone.
                if (entryStatePrevious == CMenuEntry.eEntryState.ENTRY_RUNSTATS)
                {
                    game.MusicManager.Stop();
                }
                menuEntryUpsell.SetState(CMenuEntryUpsell.eUpsellState.UPSELL_OPENING);
                break;


            case CMenuEntry.eEntryState.ENTRY_AD:
                menuEntrySpot.SetState(CMenuEntrySpot.eSpotState.SPOT_OFF);
                menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                menuEntryUpsell.SetState(CMenuEntryUpsell.eUpsellState.UPSELL_OFF);
                menuEntryLoading.SetState(CMenuEntryLoading.eLoadingState.LOADING_OFF);
                menuCareerCameras.SetState(CMenuEntryCareerCameras.eCareerCamerasState.CAREERCAMERAS_OFF);
                menuAd.SetState(CMenuAd.eAdState.AD_OPENING);
                break;


            case CMenuEntry.eEntryState.ENTRY_CAREERCAMERAS:
                menuEntrySpot.SetState(CMenuEntrySpot.eSpotState.SPOT_OFF);
                menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                menuEntryUpsell.SetState(CMenuEntryUpsell.eUpsellState.UPSELL_OFF);
                menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                menuEntryLoading.SetState(CMenuEntryLoading.eLoadingState.LOADING_OFF);
                menuCareerCameras.SetState(CMenuEntryCareerCameras.eCareerCamerasState.CAREERCAMERAS_OPENING);
                break;


            case CMenuEntry.eEntryState.ENTRY_LOADING:
                menuEntrySpot.SetState(CMenuEntrySpot.eSpotState.SPOT_OFF);
                menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                menuEntryUpsell.SetState(CMenuEntryUpsell.eUpsellState.UPSELL_OFF);
                menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                menuCareerCameras.SetState(CMenuEntryCareerCameras.eCareerCamerasState.CAREERCAMERAS_OFF);
                menuEntryLoading.SetState(CMenuEntryLoading.eLoadingState.LOADING_OPENING);
                break;


            // Turns all six sub-menus off and opens none.
            case CMenuEntry.eEntryState.ENTRY_OFF:
                menuEntrySpot.SetState(CMenuEntrySpot.eSpotState.SPOT_OFF);
                menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
                menuEntryUpsell.SetState(CMenuEntryUpsell.eUpsellState.UPSELL_OFF);
                menuAd.SetState(CMenuAd.eAdState.AD_OFF);
                menuEntryLoading.SetState(CMenuEntryLoading.eLoadingState.LOADING_OFF);
                menuCareerCameras.SetState(CMenuEntryCareerCameras.eCareerCamerasState.CAREERCAMERAS_OFF);
                break;
        }
    }
}
