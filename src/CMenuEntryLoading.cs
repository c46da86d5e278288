/*
 * A loading screen shown while a level is loaded or generated, which then passes control to the
 * next step. Opening fills in the location, tip and session texts for career or endless mode,
 * refreshes the record values and goes OPEN. OPEN resets three step flags and starts a spinner
 * coroutine. While the menu manager is in MENU_ENTRY, Update carries out one step per frame, each
 * at least a second after the one before: load the level, unload unused assets, collect garbage,
 * then close. CLOSED sends career mode on to the career cameras. Other modes go to the HUD from
 * the entry menu, and otherwise this screen just turns off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CMenuEntryLoading : MonoBehaviour
{
    public enum eLoadingState
    {
        LOADING_OPENING,
        LOADING_OPEN,
        LOADING_CLOSING,
        LOADING_CLOSED,
        LOADING_OFF
    }

    private CMenuEntryLoading.eLoadingState loadingState = CMenuEntryLoading.eLoadingState.LOADING_OFF;
    public CMenuEntryLoading.eLoadingState LoadingState
    {
        get
        {
            return loadingState;
        }
    }

    private CMenuEntryLoading.eLoadingState loadingStatePrevious;
    public CMenuEntryLoading.eLoadingState LoadingStatePrevious
    {
        get
        {
            return loadingStatePrevious;
        }
    }

    /// <summary>
    /// Decides whether the shared backdrop is shown while loading; LOADING_OFF hides it either way.
    /// </summary>
    public bool IncludeBackdrop;
    public Transform LoadingImage;
    public TextMeshProUGUI LoadingText;
    public GameObject SessionPanel;
    public TextMeshProUGUI LocationText;
    public TextMeshProUGUI TipText;
    public TextMeshProUGUI SessionTipText;
    [Header("Records")]
    public TextMeshProUGUI HighScore;
    public TextMeshProUGUI HighCombo;
    public GameObject RecordsDistancePanel;
    public TextMeshProUGUI HighDistance;

    public TextMeshProUGUI[] LocalizedTexts;

    private CGame game;
    private CMenuEntry menuEntry;
    private GameObject backdrop;

    /// <summary>
    /// The game time after which Update may run the next step. OPEN pushes it 999 s ahead, and each
    /// step sets it to one second after that step ran.
    /// </summary>
    private float transitionTime;
    /// <summary>
    /// Step flags reset in OPEN. They are set in order (loaded, unloaded, collected), and Update
    /// checks them so that each step runs only once.
    /// </summary>
    private bool hasLoaded;
    private bool hasUnloadedUnused;
    private bool hasCollected;

    /// <summary>
    /// Kept so a running spinner can be stopped before a new one starts or when closing.
    /// </summary>
    private IEnumerator spinRoutine;
    
    /// <summary>
    /// Tier and layer indices used for the location text when the loading screen is not opened
    /// through the entry menu's ENTRY_LOADING state. A value of -1 in either one hides the location
    /// text.
    /// </summary>
    public int NextEndlessTier = -1;
    public int NextEndlessLayer = -1;

    public void Initialize(CGame _game, CMenuEntry _menuEntry, GameObject _backdrop)
    {
        game = _game;
        menuEntry = _menuEntry;
        backdrop = _backdrop;
        spinRoutine = null;

        game.LanguageManager.AddLocTexts(LocalizedTexts);

        SetState(CMenuEntryLoading.eLoadingState.LOADING_OFF);
    }

    /// <summary>
    /// Shows the spot's best score and combo in career mode. Other modes show the score manager's
    /// record score, combo and distance, and only they show the distance panel.
    /// </summary>
    private void updateRecords()
    {
        if (game.GameMode == CGame.eGameMode.MODE_CAREER)
        {
            // The "0,0" format groups digits but also pads to at least two digits: 5 would show as
            // "05", so values of 9 or less use plain ToString. Example: 12345 shows as "12,345",
            // with the culture's group separator.
            if (game.CareerManager.CurrentSpot.HighScore > 9)
            {
                HighScore.text = string.Format("{0:0,0}", game.CareerManager.CurrentSpot.HighScore);
            }
            else
            {
                HighScore.text = game.CareerManager.CurrentSpot.HighScore.ToString();
            }

            if (game.CareerManager.CurrentSpot.HighCombo > 9)
            {
                HighCombo.text = string.Format("{0:0,0}", game.CareerManager.CurrentSpot.HighCombo);
            }
            else
            {
                HighCombo.text = game.CareerManager.CurrentSpot.HighCombo.ToString();
            }

            RecordsDistancePanel.SetActive(false);
        }
        else
        {
            if (game.ScoreManager.RecordScore > 9)
            {
                HighScore.text = string.Format("{0:0,0}", game.ScoreManager.RecordScore);
            }
            else
            {
                HighScore.text = game.ScoreManager.RecordScore.ToString();
            }

            if (game.ScoreManager.RecordCombo > 9)
            {
                HighCombo.text = string.Format("{0:0,0}", game.ScoreManager.RecordCombo);
            }
            else
            {
                HighCombo.text = game.ScoreManager.RecordCombo.ToString();
            }

            // The same two-digit rule as the score applies, with a metre suffix added: 7 shows as
            // "7 m" and 1500 as "1,500 m".
            if (game.ScoreManager.RecordDistance > 9)
            {
                HighDistance.text = string.Format("{0:0,0} m", game.ScoreManager.RecordDistance);
            }
            else
            {
                HighDistance.text = string.Format("{0} m", game.ScoreManager.RecordDistance);
            }

            RecordsDistancePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Turns the image 80 degrees per second of frame time about its forward axis, with a negative
    /// sign. It runs until StopCoroutine is called, since the loop never ends.
    /// </summary>
    private IEnumerator spinLoadingImage()
    {
        while (true)
        {
            LoadingImage.Rotate(Vector3.forward, Time.deltaTime * -80);
            yield return null;
        }
    }

    public void SetState(CMenuEntryLoading.eLoadingState state)
    {
        loadingStatePrevious = loadingState;
        loadingState = state;

        switch (loadingState)
        {
            case CMenuEntryLoading.eLoadingState.LOADING_OPENING:
                backdrop.SetActive(IncludeBackdrop);
                game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.MENU_STARTLOADING);

                // Game music is paused only when the loading screen opens outside the entry menu;
                // CLOSED resumes it under the same check.
                if (game.MenuManager.MenuState != CMenuManager.eMenuState.MENU_ENTRY)
                {
                    game.MusicManager.PauseGameMusic(true);
                }

                if (game.GameMode == CGame.eGameMode.MODE_CAREER)
                {
                    LoadingText.text = "Loading...";
                    LocationText.text = game.CareerManager.Cities[game.CareerManager.CurrentCityIndex].DisplayName + ": " + game.CareerManager.CurrentSpot.DisplayName;
                    LocationText.gameObject.SetActive(true);

                    // A career session that is not training shows the session panel and session
                    // tip. Training or any other level type shows a single tip text instead.
                    if (game.CareerManager.CurrentSpot.LevelType == CCareerManager.eLevelType.SESSION && !game.CareerManager.InTraining)
                    {
                        SessionPanel.SetActive(true);
                        SessionTipText.gameObject.SetActive(true);
                        TipText.gameObject.SetActive(false);
                    }
                    else
                    {
                        SessionPanel.SetActive(false);
                        SessionTipText.gameObject.SetActive(false);

                        if (game.CareerManager.InTraining)
                        {
                            TipText.text = "Follow the Instructions to Learn the Game";
                        }
                        else
                        {
                            TipText.text = game.NewsManager.GetLoadingTip();
                        }

                        TipText.gameObject.SetActive(true);
                    }
                }
                else
                {
                    int tierIndex;
                    int layerIndex;
                    // When the entry menu itself is in ENTRY_LOADING, tier and layer come from the
                    // skater's start speed and the endless start layer; any other caller must set
                    // NextEndlessTier and NextEndlessLayer first. Both values are used as indices
                    // into the name arrays, so anything other than -1 must be in range.
                    if (menuEntry.EntryState == CMenuEntry.eEntryState.ENTRY_LOADING)
                    {
                        tierIndex = game.skater.StartSpeedIndex;
                        layerIndex = (int)game.EndlessManager.StartLayer;
                    }
                    else
                    {
                        tierIndex = NextEndlessTier;
                        layerIndex = NextEndlessLayer;
                    }

                    if (tierIndex == -1 || layerIndex == -1)
                    {
                        LocationText.gameObject.SetActive(false);
                    }
                    else
                    {
                        LocationText.text = game.EndlessManager.LayerNames[layerIndex] + ": Tier " + game.EndlessManager.TierNames[tierIndex];
                        LocationText.gameObject.SetActive(true);
                    }

                    LoadingText.text = "Generating...";
                    SessionPanel.SetActive(false);
                    SessionTipText.gameObject.SetActive(false);
                    TipText.text = game.NewsManager.GetLoadingTip();
                    TipText.gameObject.SetActive(true);
                }

                // Records are refreshed on every open, then the screen moves straight on to OPEN
                // in the same call.
                updateRecords();
                SetState(CMenuEntryLoading.eLoadingState.LOADING_OPEN);
                break;


            case CMenuEntryLoading.eLoadingState.LOADING_OPEN:
                // Clearing the flags makes Update run the full load, unload and collect sequence
                // again on each open.
                hasLoaded = false;
                hasUnloadedUnused = false;
                hasCollected = false;

                transitionTime = Time.time + 999f;  //Just some far away time so the loading menu immediately comes up

                gameObject.SetActive(true);

                // Stopping any earlier spinner first prevents two coroutines from rotating the
                // image at once, which would double its speed.
                if (spinRoutine != null)
                {
                    StopCoroutine(spinRoutine);
                }

                spinRoutine = spinLoadingImage();
                StartCoroutine(spinRoutine);
                break;


            // Only the spinner is stopped here; the screen object stays active until LOADING_OFF
            // or another menu hides it.
            case CMenuEntryLoading.eLoadingState.LOADING_CLOSING:
                if (spinRoutine != null)
                {
                    StopCoroutine(spinRoutine);
                }

                SetState(CMenuEntryLoading.eLoadingState.LOADING_CLOSED);
                break;


            case CMenuEntryLoading.eLoadingState.LOADING_CLOSED:
                game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.MENU_STOPLOADING);

                if (game.MenuManager.MenuState != CMenuManager.eMenuState.MENU_ENTRY)
                {
                    game.MusicManager.PauseGameMusic(false);
                }

                // Career mode hands over to the entry menu's career-camera state, which turns this
                // loading screen off along with the other sub-menus.
                if (game.GameMode == CGame.eGameMode.MODE_CAREER)
                {
                    menuEntry.SetState(CMenuEntry.eEntryState.ENTRY_CAREERCAMERAS);
                }
                else
                {
                    // Outside career mode the HUD is set from the entry menu. When the screen was
                    // opened under any other menu state, it simply turns itself off.
                    if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY)
                    {
                        game.MenuManager.SetState(CMenuManager.eMenuState.MENU_HUD);
                    }
                    else
                    {
                        SetState(CMenuEntryLoading.eLoadingState.LOADING_OFF);
                    }
                }
                break;


            case CMenuEntryLoading.eLoadingState.LOADING_OFF:
                backdrop.SetActive(false);
                gameObject.SetActive(false);
                break;
        }
    }

    private void Update()
    {
        // Steps run only while the menu manager is in MENU_ENTRY. A loading screen opened under
        // another menu state stays OPEN and does not close itself from here.
        if (game.MenuManager.MenuState != CMenuManager.eMenuState.MENU_ENTRY)
        {
            return;
        }

        switch(loadingState)
        {
            case CMenuEntryLoading.eLoadingState.LOADING_OPEN:
                // First OPEN frame: the level load runs in this frame, then a one-second pause
                // begins. Example: a load finishing with transitionTime 11 means unloading waits
                // for the first frame with Time.time above 11.
                if (!hasLoaded)
                {
                    hasLoaded = true;
                    transitionTime = Time.time + 999f;  //Set the time really far away while we're loading
                    game.LoadLevel();

                    transitionTime = Time.time + 1f;  //Set a second long pause at the end of loading
                }
                else if (hasLoaded && !hasUnloadedUnused && !hasCollected && Time.time > transitionTime)
                {
                    hasUnloadedUnused = true;
                    transitionTime = Time.time + 999f;  //Set the time really far away while we're unloading
                    Resources.UnloadUnusedAssets();

                    transitionTime = Time.time + 1f;  //Set a second long pause at the end of unloading
                }
                else if (hasLoaded && hasUnloadedUnused && !hasCollected && Time.time > transitionTime)
                {
                    hasCollected = true;
                    transitionTime = Time.time + 999f;  //Set the time really far away while we're collecting
                    game.DoGarbageCollect(true);

                    transitionTime = Time.time + 1f;  //Set a second long pause at the end of collecting
                }
                else if (hasLoaded && hasUnloadedUnused && hasCollected && Time.time > transitionTime)
                {
                    SetState(CMenuEntryLoading.eLoadingState.LOADING_CLOSING);
                }
                break;
        }
    }
}
