/*
 * Runs the crate-opening screen from start to finish. Entering OPENING picks the panel, 3D crate
 * object and reward slots for the current crate type, has the reward manager roll the rewards, and
 * shows the header and footer. Update waits out the open tween, then, once the take button has
 * been pressed, reveals one slot at a time every 0.3 seconds until the reward manager reports the
 * final one. next() then either saves and returns the crate menu to MAIN in the front end, or
 * queues another daily-challenge crate or the unlock screen and closes through CLOSING to CLOSED,
 * where the end or pause menu takes over.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class CMenuCrateReveal : MonoBehaviour
{
    /// <summary>
    /// CLOSING never lasts: its entry code switches straight to CLOSED within the same SetState
    /// call.
    /// </summary>
    public enum eState
    {
        OPENING,
        OPEN,
        CLOSING,
        CLOSED,
        OFF
    }

    /// <summary>
    /// Seconds between entering OPENING and Update switching to OPEN.
    /// </summary>
    public float OpenTweenDuration;

    public GameObject CrateTypePanel;
    public GameObject[] CrateTypeIcons;
    public TextMeshProUGUI[] CrateTypeAmountTexts;

    public GameObject CrateRewardPrefab;

    public TextMeshProUGUI CrateTypeText;

    public GameObject CommonCratePanel;
    public GameObject RareCratePanel;
    public GameObject EpicCratePanel;

    public RectTransform CommonRewardNode01;

    public RectTransform RareRewardNode01;
    public RectTransform RareRewardNode02;

    public RectTransform EpicRewardNode01;
    public RectTransform EpicRewardNode02;
    public RectTransform EpicRewardNode03;

    public TextMeshProUGUI[] LocalizedTexts;

    private eState state = eState.OFF;
    public eState State
    {
        get { return state; }
    }

    /// <summary>
    /// Written on every SetState call, so after CLOSING it reads CLOSING while State reads CLOSED.
    /// </summary>
    private eState statePrevious = eState.OFF;
    public eState StatePrevious
    {
        get { return statePrevious; }
    }

    /// <summary>
    /// Both are chosen in next() and read in CLOSED, which uses the one that matches the current
    /// menu state.
    /// </summary>
    CMenuEnd.eEndState nextEndState;
    CMenuPause.ePauseState nextPauseState;

    CGame game;
    CMenuCrate menuCrate;
    CMenuEnd menuEnd;
    CMenuHeader menuHeader;
    CMenuFooter menuFooter;
    GameObject backdrop;

    /// <summary>
    /// Built once by createRewards with one, two and three slots; the three crate packs reuse the
    /// epic list.
    /// </summary>
    List<CMenuCrateReward> crateRewardsCommon;
    List<CMenuCrateReward> crateRewardsRare;
    List<CMenuCrateReward> crateRewardsEpic;

    /// <summary>
    /// Points at one of the three lists; every index used with it must stay below that list's
    /// count.
    /// </summary>
    List<CMenuCrateReward> currentCrateRewards;

    /// <summary>
    /// Index of the next slot to reveal; it is not advanced past the final reward.
    /// </summary>
    int crateRewardIndex;
    /// <summary>
    /// Set by the button and only cleared when OPENING starts again, so one press reveals every
    /// reward in turn.
    /// </summary>
    bool tookReward;
    bool tookFinal;

    /// <summary>
    /// Time.time deadline that Update compares against in OPENING and OPEN.
    /// </summary>
    float transitionTime;
    CMenuCrateObject currentCrateObject;

    bool hasMoreDailyChallengeCrates;

    /// <summary>
    /// Must run before any other SetState call, since the closing call to OFF already uses
    /// menuCrate, backdrop, header and footer.
    /// </summary>
    public void Initialize(CGame _game, CMenuCrate _menuCrate, CMenuFrontEnd _menuFrontEnd, CMenuEnd _menuEnd, CMenuHeader _menuHeader, CMenuFooter _menuFooter, GameObject _backdrop)
    {
        this.game = _game;
        this.menuCrate = _menuCrate;
        this.menuEnd = _menuEnd;
        this.menuHeader = _menuHeader;
        this.menuFooter = _menuFooter;
        this.backdrop = _backdrop;

        createRewards();

        game.LanguageManager.AddLocTexts(LocalizedTexts);

        SetState(eState.OFF);
    }

    /// <summary>
    /// Each slot is parented to its node without keeping world position and moved onto the node.
    /// List order matches node number, which is the reward index later given to Initialize and
    /// TakeReward.
    /// </summary>
    void createRewards()
    {
        crateRewardsCommon = new List<CMenuCrateReward>();
        GameObject g = GameObject.Instantiate(CrateRewardPrefab) as GameObject;
        g.transform.SetParent(CommonRewardNode01, false);
        g.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        crateRewardsCommon.Add(g.GetComponent<CMenuCrateReward>());

        crateRewardsRare = new List<CMenuCrateReward>();
        g = GameObject.Instantiate(CrateRewardPrefab) as GameObject;
        g.transform.SetParent(RareRewardNode01, false);
        g.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        crateRewardsRare.Add(g.GetComponent<CMenuCrateReward>());

        g = GameObject.Instantiate(CrateRewardPrefab) as GameObject;
        g.transform.SetParent(RareRewardNode02, false);
        g.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        crateRewardsRare.Add(g.GetComponent<CMenuCrateReward>());

        crateRewardsEpic = new List<CMenuCrateReward>();
        g = GameObject.Instantiate(CrateRewardPrefab) as GameObject;
        g.transform.SetParent(EpicRewardNode01, false);
        g.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        crateRewardsEpic.Add(g.GetComponent<CMenuCrateReward>());

        g = GameObject.Instantiate(CrateRewardPrefab) as GameObject;
        g.transform.SetParent(EpicRewardNode02, false);
        g.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        crateRewardsEpic.Add(g.GetComponent<CMenuCrateReward>());

        g = GameObject.Instantiate(CrateRewardPrefab) as GameObject;
        g.transform.SetParent(EpicRewardNode03, false);
        g.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        crateRewardsEpic.Add(g.GetComponent<CMenuCrateReward>());
    }

    /// <summary>
    /// Polls the state each frame; only OPENING and OPEN have timed work, and both wait for
    /// transitionTime to pass.
    /// </summary>
    void Update()
    {
        if (state == eState.OPENING)
        {
            if (Time.time > transitionTime)
                SetState(eState.OPEN);

        }
        else if (state == eState.OPEN)
        {
            if (Time.time > transitionTime)
            {
                // Pushing the deadline 999 seconds ahead keeps next() from running again on later
                // frames, for example in the front-end path where next() leaves this state at
                // OPEN.
                if (tookFinal == true)
                {
                    transitionTime = Time.time + 999;
                    next();
                }
                else if (tookReward == true)
                {
                    // Reveal reward
                    currentCrateRewards[crateRewardIndex].TakeReward();

                    // Play crate take animation
                    currentCrateObject.SetState(CMenuCrateObject.eState.TAKE);

                    // With a rare crate, index 0 returns false and the index becomes 1; 0.3 s
                    // later index 1 returns true and tookFinal is set; 0.3 s after that next()
                    // runs.
                    if (game.RewardManager.OpenCrateReward(crateRewardIndex) == true)
                    {
                        // Got last one!
                        this.tookFinal = true;
                    }
                    else
                    {
                        crateRewardIndex++;
                    }

                    transitionTime = Time.time + 0.3f; // wait for take animation
                }
            }
        }
    }

    /// <summary>
    /// Saves the old state, then runs the entry actions for the new one; nothing checks that the
    /// transition is allowed.
    /// </summary>
    public void SetState(eState _state)
    {
        statePrevious = state;
        state = _state;

        switch (state)
        {
            case eState.OPENING:

                backdrop.SetActive(false);
                CrateTypePanel.SetActive(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND); // show crate counts icon *only* in MENU_FRONTEND state
                tookReward = false;
                tookFinal = false;

                // Enable correct crate reward views
                int rewardAmount = 0;
                CommonCratePanel.SetActive(false);
                RareCratePanel.SetActive(false);
                EpicCratePanel.SetActive(false);
                string rewardName = string.Empty;
                if (menuCrate.CrateType == CRewardManager.eCrateType.CRATE_COMMON)
                {
                    rewardAmount = 1;
                    rewardName = game.RewardManager.CommonCrateName;
                    CommonCratePanel.SetActive(true);
                    // CrateMenuObjects is indexed in reverse: pack epic 0, pack rare 1, pack
                    // common 2, epic 3, rare 4, common 5.
                    currentCrateObject = game.CrateMenuObjects[5];
                    currentCrateRewards = crateRewardsCommon;
                }
                else if (menuCrate.CrateType == CRewardManager.eCrateType.CRATE_RARE)
                {
                    rewardAmount = 2;
                    rewardName = game.RewardManager.RareCrateName;
                    RareCratePanel.SetActive(true);
                    currentCrateObject = game.CrateMenuObjects[4];
                    currentCrateRewards = crateRewardsRare;
                }
                else if (menuCrate.CrateType == CRewardManager.eCrateType.CRATE_EPIC)
                {
                    rewardAmount = 3;
                    rewardName = game.RewardManager.EpicCrateName;
                    EpicCratePanel.SetActive(true);
                    currentCrateObject = game.CrateMenuObjects[3];
                    currentCrateRewards = crateRewardsEpic;
                }
                else if (menuCrate.CrateType == CRewardManager.eCrateType.CRATEPACK_COMMON)
                {
                    rewardAmount = 3;
                    rewardName = game.ShopManager.GetCratePackItem(menuCrate.CrateType).DisplayName;
                    EpicCratePanel.SetActive(true);
                    currentCrateObject = game.CrateMenuObjects[2];
                    currentCrateRewards = crateRewardsEpic;
                }
                else if (menuCrate.CrateType == CRewardManager.eCrateType.CRATEPACK_RARE)
                {
                    rewardAmount = 3;
                    rewardName = game.ShopManager.GetCratePackItem(menuCrate.CrateType).DisplayName;
                    EpicCratePanel.SetActive(true);
                    currentCrateObject = game.CrateMenuObjects[1];
                    currentCrateRewards = crateRewardsEpic;
                }
                else if (menuCrate.CrateType == CRewardManager.eCrateType.CRATEPACK_EPIC)
                {
                    rewardAmount = 3;
                    rewardName = game.ShopManager.GetCratePackItem(menuCrate.CrateType).DisplayName;
                    EpicCratePanel.SetActive(true);
                    currentCrateObject = game.CrateMenuObjects[0];
                    currentCrateRewards = crateRewardsEpic;
                }

                // SetCrateRewards must run before the loop, which reads the CrateRewards it fills;
                // rewardAmount must not exceed the slot count of the chosen list.
                crateRewardIndex = 0;
                game.RewardManager.SetCrateRewards(rewardAmount, menuCrate.CrateType);

                for (int i = 0; i < rewardAmount; ++i)
                {
                    currentCrateRewards[i].Initialize(game.RewardManager.CrateRewards[i], i);
                }

                CrateTypeText.text = rewardName;
                menuHeader.Setup(rewardName, false, false);
                menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);
                menuFooter.Setup(false, false);
                menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_OPENING);
                gameObject.SetActive(true);
                menuCrate.CanvasCrate.SetActive(true);

                currentCrateObject.SetState(CMenuCrateObject.eState.OPENING);

                // OPEN follows once OpenTweenDuration seconds have passed.
                transitionTime = Time.time + OpenTweenDuration;

                break;

            // The crate only switches to its idle animation here; Update does nothing further
            // until tookReward is set.
            case eState.OPEN:
                currentCrateObject.SetState(CMenuCrateObject.eState.OPEN);
                break;

            case eState.CLOSING:
                menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
                menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_CLOSING);

                // Recursing makes CLOSED the resting state once the header and footer have started
                // closing.
                SetState(eState.CLOSED);

                break;

            case eState.CLOSED:
                // Outside MENU_END and MENU_PAUSE, this state only hides the crates and hands
                // control to nobody.
                game.CratesParent.SetActive(false);

                if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END)
                {
                    menuEnd.SetState(nextEndState);
                }
                else if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE)
                {
                    // The camera returns only when no further daily-challenge crate is queued,
                    // since another crate reopens this screen.
                    if (game.ContinueContext == CGame.eContinueContext.GETREWARDS && !hasMoreDailyChallengeCrates)
                    {
                        game.CameraManager.OnReturnFromCrate();
                    }
                    game.MenuManager.menuPause.SetState(nextPauseState);
                }

                break;

            case eState.OFF:

                // Only this use of CratesParent is null-checked; CLOSED calls it directly.
                if (game.CratesParent != null)
                    game.CratesParent.SetActive(false);

                backdrop.SetActive(false);
                menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OFF);
                menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_OFF);
                gameObject.SetActive(false);
                menuCrate.CanvasCrate.SetActive(false);

                break;
        }
    }

    /// <summary>
    /// Only raises the flag; presses during OPENING are remembered and acted on once the state is
    /// OPEN.
    /// </summary>
    public void btnTakeRewards()
    {
        tookReward = true;
    }

    /// <summary>
    /// Reached once, from Update, after the final reward has been taken.
    /// </summary>
    void next()
    {
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATES_CLOSE);

        hasMoreDailyChallengeCrates = false;
        // The front end saves locally and to the cloud, then returns the crate menu to MAIN
        // without changing this component's state.
        if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND)
        {
            game.SaveManager.SaveGame();
            game.SaveManager.DoCloudAction(CSaveManager.eCloudAction.SAVE);
            menuCrate.SetState(CMenuCrate.eState.MAIN);
        }
        else
        {
            CRewardManager.eRewardType crateRewardType = CRewardManager.eRewardType.REWARD_NONE;

            // check for Daily Challenge Crate rewards (only if player got all letters that run)
            if (game.RewardManager.GotAllLettersThisRun == true)
            {
                // A found crate reward is mapped to a crate type so the next OPENING opens that
                // crate. Any other reward type leaves CrateType as it was but still queues another
                // crate screen.
                crateRewardType = game.RewardManager.GetNextDailyChallengeCrateReward();

                if (crateRewardType != CRewardManager.eRewardType.REWARD_NONE) // found a Crate to reward to
                {
                    if (crateRewardType == CRewardManager.eRewardType.REWARD_COMMONCRATE)
                        menuCrate.CrateType = CRewardManager.eCrateType.CRATE_COMMON;
                    else if (crateRewardType == CRewardManager.eRewardType.REWARD_RARECRATE)
                        menuCrate.CrateType = CRewardManager.eCrateType.CRATE_RARE;
                    else if (crateRewardType == CRewardManager.eRewardType.REWARD_EPICCRATE)
                        menuCrate.CrateType = CRewardManager.eCrateType.CRATE_EPIC;

                    hasMoreDailyChallengeCrates = true;
                    nextEndState = CMenuEnd.eEndState.END_CRATE;
                    nextPauseState = CMenuPause.ePauseState.PAUSE_CRATE;
                }
            }

            // With no further crate, the end or pause menu moves on to its unlock screen.
            if (!hasMoreDailyChallengeCrates)
            {
                nextEndState = CMenuEnd.eEndState.END_UNLOCK;
                nextPauseState = CMenuPause.ePauseState.PAUSE_UNLOCK;
            }
            // Called before closing, so CLOSED then sees the menu state it has produced.
            game.ReturnToSkating(true);

            SetState(eState.CLOSING);
        }
    }
}
