using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

public class CMenuDailyChallenge : MonoBehaviour
{
	public enum eDailyChallengeState
	{
		DAILYCHALLENGE_OPENING,				// The daily challenge menu is opening
		DAILYCHALLENGE_OPEN,				// The daily challenge is open
		DAILYCHALLENGE_CLOSING,				// The daily challenge is closing
		DAILYCHALLENGE_CLOSED,				// The last state change before closed
		DAILYCHALLENGE_OFF					// The daily challenge is off
	}

	//-----
	// Public Members
	//-----

	// state info
	public eDailyChallengeState DailyChallengeState {get{return dailyChallengeState;}}
	public eDailyChallengeState DailyChallengeStatePrevious {get{return dailyChallengeStatePrevious;}}

	private eDailyChallengeState dailyChallengeStatePrevious;
	private eDailyChallengeState dailyChallengeState					= eDailyChallengeState.DAILYCHALLENGE_OFF;

	//-----
	// Private Members
	//-----

	// pass through for the next menu state to move to
	private CMenuFrontEnd.eFrontEndState nextFrontEndState;

	private CMenuEnd.eEndState nextEndState;
	private CMenuPause.ePauseState nextPauseState;

	// should we include a backdrop
	public bool IncludeBackdrop;

	// the menu title
	public string menuTitle;

	// complete panel
	public GameObject ChallengeCompletePanel;

	// timer panel
	public GameObject TimerPanel;
	public GameObject TimerHeaderWait;
	public GameObject TimerHeaderCollect;
	public TextMeshProUGUI TimerTimePrefix;
	public TextMeshProUGUI TimerTimeAmount;

	// day challenge panels
	public RectTransform[] DayPanels;
	public TextMeshProUGUI[] DayPanelTitles;
	public TextMeshProUGUI[] DayPanelAmounts;
	public GameObject[] DayPanelBgs;
	public GameObject[] DayPanelBgTodays;
	public GameObject[] DayPanelCompletedBanners;
	public ParticleSystem[] DayPanelTakeFx;

	// daily challenge
	public RectTransform DailyChallengeNode;
	public GameObject DailyChallengeProgressPrefab;
	[HideInInspector] public List<TextMeshProUGUI> DailyChallengeLetters;

	// labs
	public TextMeshProUGUI[] LocalizedTexts;

	// our main game reference
	private CGame game;

	// our menu manager
	private CMenuManager menuManager;

	// our menu header
	private CMenuHeader menuHeader;

	// our reward manager
	private CRewardManager rewardManager;

	// pulse components
	private UIPulse[] pulseComponents;

	// timer messages
	private int tHours														= -1;
	private int tMinutes													= -1;
	private int tSeconds													= -1;

	// when the currency can be redeemed
	private System.DateTime waitingDate;

	// open time
	private float openTime;

	// transition info
	private float transitionTime;

	// our back drop (if used)
	private GameObject backdrop;

	private bool tookReward;

	//-----
	// Public Methods
	//-----
	public void Initialize(CGame _game, 
						   CMenuManager _menuManager, 
						   CMenuHeader _menuHeader,
						   GameObject _backdrop)
	{
		// save the game
		game = _game;

		// save the menu manager
		menuManager = _menuManager;

		// save the menu header
		menuHeader = _menuHeader;

		// save the backdrop
		backdrop = _backdrop;

		// save the reward manager
		rewardManager = game.RewardManager;

		// create the daily challenge progress
		GameObject progressObj = Instantiate(DailyChallengeProgressPrefab, DailyChallengeNode.position, DailyChallengeNode.rotation) as GameObject;
		progressObj.transform.SetParent(DailyChallengeNode, false);

		// get all of the letter texts
		TextMeshProUGUI[] letterTexts = progressObj.transform.GetComponentsInChildren<TextMeshProUGUI>();
		DailyChallengeLetters = new List<TextMeshProUGUI>();
		for(int l = 0; l < letterTexts.Length; l++)
		{
			DailyChallengeLetters.Add(letterTexts[l]);
		}

		// init the pulse components!
		pulseComponents = new UIPulse[DayPanels.Length];
		for(int dp = 0; dp < DayPanels.Length; dp++)
		{
			pulseComponents[dp] = DayPanels[dp].gameObject.GetComponent<UIPulse>();
		}

		// setup all of the rewards
		for(int r = 0; r < DayPanels.Length; r++)
		{
			// Days before TodayIndex always count as taken; today counts as taken only once every
			// letter pickup has been collected, so Acquired here means the day's letters are
			// complete, not that the reward was claimed.
			rewardManager.DailyChallengeRewards[r].Acquired = (r < (int)rewardManager.TodayIndex ? true : false) || ((r == (int)rewardManager.TodayIndex && rewardManager.GotAllLetterPickups() ? true : false));
		}

		// setup all of the rewards amounts
		for(int a = 0; a < rewardManager.DailyChallengeRewards.Length; a++)
		{
			// set the quantity
			StringBuilder sb = new StringBuilder();
			sb.Append("X");
			// The value is truncated to an int for display, so a reward of 2.7 shows as "X2".
			// DayPanelAmounts must have at least as many entries as DailyChallengeRewards.
			sb.Append((int)rewardManager.DailyChallengeRewards[a].Value);
			DayPanelAmounts[a].text = sb.ToString();
		}

		// setup our labs
		game.LanguageManager.AddLocTexts(LocalizedTexts);

		// setup the initial state
		SetState(eDailyChallengeState.DAILYCHALLENGE_OFF);
	}

	// updates the challenge rewards UI
	void updateChallengeRewards()
	{
		// update the challenge UI
		rewardManager.UpdateDailyChallengeProgressUI(DailyChallengeLetters);

		// check to see if we got the rewards already
		bool gotReward = (menuManager.MenuState == CMenuManager.eMenuState.MENU_END ||
			(menuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE && game.ContinueContext == CGame.eContinueContext.GETREWARDS)
			? true : false);

		// get the front end info
		if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND)
		{
			// With every letter collected, the player waits for the next day to unlock. Otherwise
			// the countdown shows when today's letters expire.
			if(rewardManager.GotAllLetterPickups())
			{
				TimerHeaderWait.SetActive(true);
				TimerHeaderCollect.SetActive(false);
				TimerTimePrefix.text = "Unlocks:";
				waitingDate = game.SaveManager.Save.DailyUnlock;
			}
			else
			{
				TimerHeaderWait.SetActive(false);
				TimerHeaderCollect.SetActive(true);
				TimerTimePrefix.text = "Expires:";
				waitingDate = game.SaveManager.Save.DailyExpire;
			}
		}

		// loop through all of the challenge panels
		for(int p = 0; p < DayPanels.Length; p++)
		{
			// stop the pulsation
			pulseComponents[p].StopPulse();

			// the take button is off by default
			DayPanels[p].gameObject.GetComponent<Button>().interactable = false;

			// is this the current
			if(p == (int)rewardManager.TodayIndex)
			{
				// the title text
				if(p == (int)CRewardManager.eDailyChallengeDay.DAY_FIFTH)
				{
					// the fifth day is locked
					if((bool)(rewardManager.DailyChallengeRewards[p].Acquired))
					{
						DayPanelTitles[p].text = "Challenge 5+";
					}
					else
					{
						DayPanelTitles[p].text = "Current:";
					}

				}
				else
				{
					DayPanelTitles[p].text = "Current";
				}

				// swap the backing
				DayPanelBgs[p].SetActive(false);
				DayPanelBgTodays[p].SetActive(true);

				// the is where we check for unlocking
				if(rewardManager.GotAllLetterPickups())
				{
					if(rewardManager.DailyChallengeRewards[p].Acquired)
					{
						// got the reward already
						DayPanelCompletedBanners[p].SetActive(true);

					}
					else
					{
						// not got the reward yet
						DayPanelCompletedBanners[p].SetActive(false);

						// do we want a rewards callback
						if(gotReward)
						{
							// make the take button interactable
							DayPanels[p].gameObject.GetComponent<Button>().interactable = true;

							// set the text
							DayPanelTitles[p].text = "Take";

							pulseComponents[p].Pulse();
						}
					}
				}
				else
				{
					DayPanelCompletedBanners[p].SetActive(false);
				}

			}
			else
			{
				// set the number title
				StringBuilder sb = new StringBuilder();
				sb.Append("Challenge ");
				sb.Append(p + 1);
				if(p == (int)CRewardManager.eDailyChallengeDay.DAY_FIFTH)
				{
					sb.Append("+");
				}
				DayPanelTitles[p].text = sb.ToString();

				// swap the backing
				DayPanelBgs[p].SetActive(true);
				DayPanelBgTodays[p].SetActive(false);

				// whats requested by the reward
				DayPanelCompletedBanners[p].SetActive((p < (int)rewardManager.TodayIndex ? true : false));
			}
		}
	}

	//-----
	// CMonobehaviour class Methods
	//-----
	void Update()
	{
		if(dailyChallengeState == eDailyChallengeState.DAILYCHALLENGE_OPEN)
		{
			// After a take, the panel stays open for the 0.6 second delay set in btnToday so the
			// effect and sound can play, then it closes itself.
			if(tookReward && Time.time > transitionTime)
			{
				// move onto the next state
				SetState(eDailyChallengeState.DAILYCHALLENGE_CLOSING);
			}
			else
			{
				// we can update the waiting state
				if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND)
				{
					// get the time span
					System.TimeSpan ts = System.TimeSpan.FromSeconds(Time.time - openTime);

					// add to the global time
					System.DateTime gt = game.NewsManager.TodaysDate.Add(ts);

					// check to see if we have reached the waiting date
					if(gt > waitingDate)
					{
						// update the daily challenge
						game.RewardManager.UpdateDailyChallenge();
						// Refreshing here switches the timer between the unlock and expiry dates,
						// because updateChallengeRewards reassigns waitingDate while on the front
						// end.
						updateChallengeRewards();

						// reset our waiting time
						gt = game.NewsManager.TodaysDate;
						// The elapsed clock restarts from today's date so the countdown is
						// measured against the newly chosen waitingDate instead of carrying the
						// old offset forward.
						openTime = Time.time;
					}

					// our target time to display
					System.TimeSpan tt = waitingDate.Subtract(gt);

					// check to see if the seconds have changed
					if(tt.Minutes != tMinutes || tt.Seconds != tSeconds)
					{
						// set the time
						tHours = tt.Hours;
						tMinutes = tt.Minutes;
						tSeconds = tt.Seconds;

						// show the messagge
						StringBuilder sb = new StringBuilder(tHours.ToString("00"));
						sb.Append(":");
						sb.Append(tMinutes.ToString("00"));
						sb.Append(":");
						sb.Append(tSeconds.ToString("00"));
						TimerTimeAmount.text = sb.ToString();
					}
				}
			}
		}
	}

	//-----
	// Public Methods
	//-----

	//----- Menu State -----

	public void SetState(eDailyChallengeState state)
	{
		// set the state
		dailyChallengeStatePrevious = dailyChallengeState;
		dailyChallengeState = state;

		switch(dailyChallengeState)
		{
			case eDailyChallengeState.DAILYCHALLENGE_OPENING:
			{
				// the backdrop handling
				backdrop.SetActive(IncludeBackdrop);

				// get the front end info
				if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND)
				{
					// setup the header
					menuHeader.Setup(menuTitle, false, true);

					// make sure we are up to date
					game.RewardManager.UpdateDailyChallenge();

					// set the panels
					ChallengeCompletePanel.SetActive(false);
					TimerPanel.SetActive(true);
				}
				else
				{
					// setup the header
					menuHeader.Setup(menuTitle, false, false);

					// set the panels
					ChallengeCompletePanel.SetActive(true);
					TimerPanel.SetActive(false);

					// play the crate effects
					if(game.RewardManager.TodayIndex < CRewardManager.eDailyChallengeDay.DAY_THIRD)
					{
						game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_COMMONOPEN);
					}
					else if(game.RewardManager.TodayIndex < CRewardManager.eDailyChallengeDay.DAY_FIFTH)
					{
						game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_RAREOPEN);
					}
					else
					{
						game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_EPICOPEN);
					}
				}

				// setup the states
				tookReward = false;

				// save the open time
				openTime = Time.time;

				// set the challenge rewards
				updateChallengeRewards();

				// now open the menu
				menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);

				// move to the next state
				SetState(eDailyChallengeState.DAILYCHALLENGE_OPEN);
			}
			break;

			case eDailyChallengeState.DAILYCHALLENGE_OPEN:
			{
				// make sure we are active
				gameObject.SetActive(true);
			}
			break;

			case eDailyChallengeState.DAILYCHALLENGE_CLOSING:
			{
				// close the menu
				menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);

				// move onto the next state
				SetState(eDailyChallengeState.DAILYCHALLENGE_CLOSED);
			}
			break;

			case eDailyChallengeState.DAILYCHALLENGE_CLOSED:
			{
				// transition to the previous state
				if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND)
				{
					// Let the front end know that we are returning
					menuManager.menuFrontEnd.SetState(nextFrontEndState);
				}
				else if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE)
				{
					// Let the pause menu know that we are returning
					menuManager.menuPause.SetState(nextPauseState);
				}
				else
				{
					// Let the end menu know that we are returning
					menuManager.menuEnd.SetState(nextEndState);
				}
			}
			break;

			case eDailyChallengeState.DAILYCHALLENGE_OFF:
			{
				// make sure we are turned off
				backdrop.SetActive(false);
				gameObject.SetActive(false);
			}
			break;
		}
	}

	//-----
	// Button Presses
	//-----

	// called when the day challenge buttons are pressed
	public void btnToday(int dayIndex)
	{
		// check to see if we already got the rewards
		if(!(bool)(rewardManager.DailyChallengeRewards[dayIndex].Acquired))
		{
			// the take sound
			CSoundManager.eMenuSound menuSound = CSoundManager.eMenuSound.BTN_ACCEPT;

			// inturrupt the reward
			rewardManager.OpenDailyChallengeReward();

			// refresh our rewards
			updateChallengeRewards();

			// show and play the reward animation
			if(rewardManager.DailyChallengeRewards[dayIndex].Type == CRewardManager.eRewardType.REWARD_COMMONCRATE)
			{
				menuSound = CSoundManager.eMenuSound.CRATE_COMMONOPEN;

				// setup the crate info
				menuManager.menuCrate.CrateType = CRewardManager.eCrateType.CRATE_COMMON;
				nextEndState = CMenuEnd.eEndState.END_CRATE;
				nextPauseState = CMenuPause.ePauseState.PAUSE_CRATE;

				// turn the crate flag off so that we can receive another one
				game.RewardManager.TakeFirstDailyChallengeCrateReward();
			}
			else if(rewardManager.DailyChallengeRewards[dayIndex].Type == CRewardManager.eRewardType.REWARD_RARECRATE)
			{
				menuSound = CSoundManager.eMenuSound.CRATE_RAREOPEN;

				// setup the crate info
				menuManager.menuCrate.CrateType = CRewardManager.eCrateType.CRATE_RARE;
				nextEndState = CMenuEnd.eEndState.END_CRATE;
				nextPauseState = CMenuPause.ePauseState.PAUSE_CRATE;

				// turn the crate flag off so that we can receive another one
				game.RewardManager.TakeFirstDailyChallengeCrateReward();
			}
			else if(rewardManager.DailyChallengeRewards[dayIndex].Type == CRewardManager.eRewardType.REWARD_EPICCRATE)
			{
				menuSound = CSoundManager.eMenuSound.CRATE_EPICOPEN;

				// setup the crate info
				menuManager.menuCrate.CrateType = CRewardManager.eCrateType.CRATE_EPIC;
				nextEndState = CMenuEnd.eEndState.END_CRATE;
				nextPauseState = CMenuPause.ePauseState.PAUSE_CRATE;

				// turn the crate flag off so that we can receive another one
				game.RewardManager.TakeFirstDailyChallengeCrateReward();

				// update the achievement quite
				game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.CRATEMASTER);
			}
			else
			{
				// Anything that is not a crate is handled as coins and routes to the unlock state
				// instead of the crate screen.
				menuSound = CSoundManager.eMenuSound.TAKE_COINS;
				nextEndState = CMenuEnd.eEndState.END_UNLOCK;
				nextPauseState = CMenuPause.ePauseState.PAUSE_UNLOCK;
			}

			// play the effect
			DayPanelTakeFx[dayIndex].Play();

			// play the sound
			game.SoundManager.PlayMenuSound(menuSound);

			// set the transition delay
			tookReward = true;
			transitionTime = Time.time + 0.6f;

		}
		else
		{
			// die sound
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_DENY);
		}
	}

	// called when the shop button is pressed
	public void Shop()
	{
		// switch to the shop tab
		menuManager.menuFrontEnd.menuShop.ShopCategory = CMenuShop.eShopCategory.CAT_CONSUMABLES;
		nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_SHOP;
		SetState(eDailyChallengeState.DAILYCHALLENGE_CLOSING);
	}

	// called when the back button is pressed
	public void Back()
	{
		// go to the main menu
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN;
		SetState(eDailyChallengeState.DAILYCHALLENGE_CLOSING);
	}
}
