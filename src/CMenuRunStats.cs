/*
 * Drives a run-stats panel that shows the current run's score, combo, coins, drinks, crates, goals
 * and records in three menu contexts: before a run (entry), while paused, and after a run ends.
 * SetState is a state machine in which OPENING fills in the title, buttons and panels according to
 * the menu state, EndContext and game mode, then either goes to OPEN or immediately invokes a
 * button handler. Button handlers act only in OPEN (with the noted exceptions), store a target in
 * nextMenuState, nextEntryState, nextPauseState or nextEndState, and switch to CLOSING. CLOSING
 * passes straight to CLOSED, which may save and then hands control to the entry, pause or end
 * menu, or to the menu manager. Initialize must run before anything else, because every other
 * member dereferences game.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CMenuRunStats : MonoBehaviour
{

	public float OpenTweenDuration;
	/// <summary>
	/// When true, OPENING shows the shared backdrop. OFF hides the backdrop whatever this value is.
	/// </summary>
	public bool IncludeBackdrop;
	[Header("Header")]
	public TextMeshProUGUI Title;
	public TextMeshProUGUI PreScore;
	public TextMeshProUGUI Score;
	public TextMeshProUGUI PostScore;

	[Header("Goals")]
	public GameObject GoalTierPanel;
	public TextMeshProUGUI GoalTierText;
	/// <summary>
	/// UpdateGoalItems initializes indices 0 to 2, so this array needs at least three entries.
	/// </summary>
	public CMenuGoalsItem[] goalItems;
	public GameObject GoalsCompletePanel;
	public ParticleSystem[] BuyGoalItemsFx;
	/// <summary>
	/// Each system is played after a paid goal regeneration in btnBuyRegenEndlessGoals.
	/// </summary>
	public ParticleSystem[] NewGoalItemFx;

	[Header("Right Panel")]   
	public GameObject DailyChallengePanel;
	/// <summary>
	/// Handed to RewardManager to show daily challenge progress; used only in endless mode.
	/// </summary>
	public List<TextMeshProUGUI> DailyChallengeLetters;

	public GameObject TimeRemainingPanel;
	public TextMeshProUGUI TimeRemaining;
	public Image LevelType;
	/// <summary>
	/// Default level-type icon. It is replaced by LevelTypeSession when the career spot's level
	/// type is SESSION.
	/// </summary>
	public Sprite LevelTypeFinishLine;
	public Sprite LevelTypeSession;
	public TextMeshProUGUI CoinsFound;

	public GameObject DrinkOff;
	public GameObject DrinkOn;
	public TextMeshProUGUI DrinksAmount;

	public GameObject CrateOff;
	public GameObject CrateCommon;
	public GameObject CrateRare;
	public GameObject CrateEpic;
	public TextMeshProUGUI CratesAmount;

	[Header("Records")]
	public GameObject RecordsPanel;
	public TextMeshProUGUI HighScore;
	public TextMeshProUGUI CurrentScore;
	public TextMeshProUGUI HighCombo;
	public TextMeshProUGUI CurrentCombo;
	public GameObject RecordsDistancePanel;
	public TextMeshProUGUI HighDistance;
	public TextMeshProUGUI CurrentDistance;

	[Header("Tokens to Crate")]
	public GameObject TokensToNextEpicCratePanel;
	public TextMeshProUGUI TokensToNextEpicCrateText;

	[Header("Bottom")]
	public GameObject ButtonsEntry;
	public GameObject ButtonsPause;
	public GameObject ConfirmQuit;
	public GameObject ConfirmQuitCashInText;
	public GameObject ButtonsBail;
	public GameObject ButtonBailTrainingDrink;
	public GameObject ButtonBailDrink;
	/// <summary>
	/// Shown only in career mode, next to the drink continue button.
	/// </summary>
	public GameObject ButtonBailDrinkCareerPlusTime;
	/// <summary>
	/// Shown when the run's drink cost is zero or less.
	/// </summary>
	public GameObject ButtonBailDrinkSparkles;
	public Button ButtonBailAd;
	public GameObject ButtonBailAdNoInternet;
	/// <summary>
	/// Shown only in career mode, next to the ad continue button.
	/// </summary>
	public GameObject ButtonBailAdCareerPlusTime;
	public TextMeshProUGUI BailContinueCost;
	public GameObject ButtonsFinish;
	public GameObject ButtonsFinishReward;
	public GameObject ButtonsFinishTraining;

	public GameObject RegenGoalsPanel;
	public TextMeshProUGUI RegenGoalsCostText;
	public Button RegenGoalsButton;
	public GameObject RegenGoalsNoInternet;

	[Header("Dev")]
	public GameObject SetCareerTierButtons;

	/// <summary>
	/// Registered with the LanguageManager once, in Initialize.
	/// </summary>
	public TextMeshProUGUI[] LocalizedTexts;

	/// <summary>
	/// Changed only through SetState, which first copies the old value into runStatsStatePrevious.
	/// </summary>
	eRunStatsState runStatsState = eRunStatsState.RUNSTATS_OFF;
	eRunStatsState runStatsStatePrevious;
	/// <summary>
	/// These targets are written by button handlers before closing and read in CLOSED. A submenu
	/// target equal to its OFF value means the menu manager switches to nextMenuState instead. They
	/// are not reset on opening, so a value keeps applying until another handler overwrites it.
	/// </summary>
	CMenuManager.eMenuState nextMenuState;
	CMenuEntry.eEntryState nextEntryState = CMenuEntry.eEntryState.ENTRY_OFF;
	CMenuPause.ePauseState nextPauseState = CMenuPause.ePauseState.PAUSE_OFF;
	CMenuEnd.eEndState nextEndState = CMenuEnd.eEndState.END_OFF;

	/// <summary>
	/// Set by other code before the end menu opens; btnConfirmEndRun sets QUIT. OPENING picks the
	/// bail or time-out layout for BAILED and TIMEENDED and the finished layout for the others.
	/// QUIT makes OPENING call btnNext at once.
	/// </summary>
	[HideInInspector] public eEndContext EndContext = eEndContext.BAILED;   // Context in which we entered End Menu
	/// <summary>
	/// When EndContext is BAILED, DRINK or AD makes OPEN press the continue or watch-ad button by
	/// itself. NONE also selects the voice-over bail sound.
	/// </summary>
	[HideInInspector] public eBailSkipContext BailSkipContext = eBailSkipContext.NONE;  // Context to use when processing btnNext in Bail End Menu

	/// <summary>
	/// Set by btnWatchAdRegenEndlessGoals. It is read and cleared on the next entry opening, and
	/// goals are regenerated only if the ad result was Finished.
	/// </summary>
	bool returningFromWatchAdToRegenEndlessGoals;

	InternetReachabilityVerifier netVerification;
	CGame game;
	CMenuEntry menuEntry;
	CMenuPause menuPause;
	CMenuEnd menuEnd;
	CMenuHeader menuHeader;
	GameObject backdrop;
	/// <summary>
	/// Cleared on every OPENING and set by purchases, drink use or SetSaveOnExit. When true, CLOSED
	/// saves the game once.
	/// </summary>
	bool saveOnExit;

	public eRunStatsState RunStatsState { get { return runStatsState; } }
	public eRunStatsState RunStatsStatePrevious { get { return runStatsStatePrevious; } }

	/// <summary>
	/// OPENING and CLOSING are passed through within the same SetState call: OPENING ends in OPEN
	/// or a button handler, and CLOSING ends in CLOSED.
	/// </summary>
	public enum eRunStatsState
	{
		RUNSTATS_OPENING,
		RUNSTATS_OPEN,
		RUNSTATS_CLOSING,
		RUNSTATS_CLOSED,
		RUNSTATS_OFF
	}

	public enum eEndContext
	{
		BAILED,
		FINISHED,
		TIMEENDED,
		QUIT
	}

	public enum eBailSkipContext
	{
		NONE,
		DRINK,
		AD
	}

	/// <summary>
	/// OPENING clears the flag, so this takes effect only if it is called after the panel has
	/// opened.
	/// </summary>
	public void SetSaveOnExit()
	{
		saveOnExit = true;
	}

	/// <summary>
	/// Stores the collaborators that every other member depends on and finishes in OFF, which hides
	/// both this object and the backdrop.
	/// </summary>
	public void Initialize( CGame _game, CMenuEntry _menuEntry, CMenuPause _menuPause, CMenuEnd _menuEnd,
							CMenuHeader _menuHeader, GameObject _backdrop )
	{	
		game = _game;
		menuEntry = _menuEntry;
		menuPause = _menuPause;
		menuEnd = _menuEnd;
		menuHeader = _menuHeader;
		backdrop = _backdrop;
		netVerification = InternetReachabilityVerifier.Instance;

		game.LanguageManager.AddLocTexts(LocalizedTexts);

		SetState( eRunStatsState.RUNSTATS_OFF );
	}

	/// <summary>
	/// Runs the entry actions of the new state. Several cases call SetState again or call a button
	/// handler, so one call can pass through several states, for example CLOSING then CLOSED.
	/// </summary>
	public void SetState( eRunStatsState state )
	{
		// After nested transitions this holds the transient state just left. For example, after
		// opening normally it reads OPENING.
		runStatsStatePrevious = runStatsState;
		runStatsState = state;

	    switch ( runStatsState )
	    {
	        case eRunStatsState.RUNSTATS_OPENING:
				// Cleared so that a save on close reflects only actions taken during this opening.
				saveOnExit = false;
				ConfirmQuit.SetActive(false);

				backdrop.SetActive(IncludeBackdrop);

				// Common setup ---------------------
				ButtonsEntry.SetActive(false);
				// Every button group is hidden first, so the branch below leaves only the group it
				// turns on visible, whatever the previous opening showed.
				ButtonsPause.SetActive(false);
				ButtonsBail.SetActive(false);
				ButtonsFinish.SetActive(false);
				ButtonsFinishReward.SetActive(false);
				ButtonsFinishTraining.SetActive(false);
				RegenGoalsPanel.SetActive(false);
				SetCareerTierButtons.SetActive(false); // Debug only

		// Shown only in career mode, and only when the current spot has been beaten.
		GoalsCompletePanel.SetActive((game.GameMode == CGame.eGameMode.MODE_CAREER) && game.CareerManager.CurrentSpot.Beaten);

				if ( game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY )
	            {
                    string tempHeader = string.Empty;

					if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)
						{
						tempHeader = "Endless";

						Title.text = "Get Ready!";
					
						// Update the Goals Panel
						RegenGoalsCostText.text = string.Format("{0:0,0}", game.GoalManager.GetRegenCost());

						// In the editor this is always true. Otherwise regenerating goals by ad
						// needs a verified internet connection and an available rewarded video,
						// and when either is missing the button is disabled and the no-internet
						// marker is shown.
						bool validState = Application.isEditor || (netVerification.status == InternetReachabilityVerifier.Status.NetVerified && IronSource.Agent.isRewardedVideoAvailable());
						RegenGoalsButton.interactable = validState;
						RegenGoalsNoInternet.SetActive(!validState);
						RegenGoalsPanel.SetActive(true);
					}
					else if (game.GameMode == CGame.eGameMode.MODE_CAREER)
					{
						tempHeader = "Career";

						StringBuilder sb = new StringBuilder();
						// Builds a title such as "City : Spot - Get Ready!" from the city at
						// CurrentCityIndex and the current spot.
						sb.Append(game.CareerManager.Cities[game.CareerManager.CurrentCityIndex].DisplayName);
						sb.Append(" : ");
						sb.Append(game.CareerManager.CurrentSpot.DisplayName);
						sb.Append(" - Get Ready!");
						Title.text = sb.ToString();

						SetCareerTierButtons.SetActive(Application.isEditor);
					}

					// Entry specific setup -------------
					ButtonsEntry.SetActive(true);
					PreScore.text = string.Empty;
					PostScore.text = "Points";

					// Goals are regenerated only when returning from the regeneration ad and only
					// if it finished. The call passes -1, where the coin purchase path passes the
					// coin cost.
					if ( returningFromWatchAdToRegenEndlessGoals && game.MenuManager.menuAd.AdResultPrevious == CMenuAd.eAdResult.Finished )
					{
						game.GoalManager.SetEndlessGoals(-1);
					}
					// Cleared unconditionally, so a later entry opening never regenerates goals
					// again.
					returningFromWatchAdToRegenEndlessGoals = false;

					game.OnBeginRun();
                    menuHeader.Setup( tempHeader, false, true );
					// With the career bypass, btnOk runs while the state is still OPENING, and the
					// return skips all text updates and the move to OPEN. For this reason btnOk
					// also accepts BypassEntryMenus.
					if ( (game.GameMode == CGame.eGameMode.MODE_CAREER) && game.BypassEntryMenus )
                    {
                        btnOk();
                        return;
                    }
	            }
	            else if ( game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE )
	            {
					game.SetMinimumTimeForAdEnd();

					if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)
					{
						Title.text = "Paused!";
					}
					else if (game.GameMode == CGame.eGameMode.MODE_CAREER)
					{
						StringBuilder sb = new StringBuilder();
						sb.Append(game.CareerManager.Cities[game.CareerManager.CurrentCityIndex].DisplayName);
						sb.Append(" : ");
						sb.Append(game.CareerManager.CurrentSpot.DisplayName);
						sb.Append(" - Paused!");
						Title.text = sb.ToString();
					}

					// Pause Specific Setup --------------
					ButtonsPause.SetActive( true );
					PreScore.text = "Score:";
					PostScore.text = "Points";

					// Clears any continue context left from the run, so closing from pause starts
					// from NONE.
					game.SetContinueContext( CGame.eContinueContext.NONE );
                    menuHeader.Setup(string.Empty, false, true);
				}
	            else if ( game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END )
	            {
					if ( EndContext == eEndContext.BAILED || EndContext == eEndContext.TIMEENDED )
					{
						if (EndContext == eEndContext.BAILED)
						{
							// Uses the integer value of BailReason as an index, so BailReasonText
							// needs an entry for every reason value.
							Title.text = game.BailReasonText[(int)game.BailReason];
						}
						else
						{
							// This time-out title always reads career city and spot data, whatever
							// the game mode.
							game.SetMinimumTimeForAdEnd();

							StringBuilder sb = new StringBuilder();
							sb.Append(game.CareerManager.Cities[game.CareerManager.CurrentCityIndex].DisplayName);
							sb.Append(" : ");
							sb.Append(game.CareerManager.CurrentSpot.DisplayName);
							sb.Append(" - Out of Time!");
							Title.text = sb.ToString();
						}

						// Career training offers only the training drink button, with no ad
						// option. Other runs get the drink button and an ad button whose
						// availability follows the same rule as the regeneration ad.
						if ( (game.GameMode == CGame.eGameMode.MODE_CAREER) && game.CareerManager.InTraining )
						{
							ButtonBailTrainingDrink.SetActive(true);
							ButtonBailDrink.SetActive(false);
							ButtonBailAd.gameObject.SetActive(false);
						}
						else
						{
							ButtonBailTrainingDrink.SetActive(false);
							ButtonBailDrink.SetActive(true);
							ButtonBailDrinkCareerPlusTime.SetActive(game.GameMode == CGame.eGameMode.MODE_CAREER);
							ButtonBailDrinkSparkles.SetActive(game.InventoryManager.RunDrinkCost <= 0);

							bool validState = Application.isEditor || (netVerification.status == InternetReachabilityVerifier.Status.NetVerified && IronSource.Agent.isRewardedVideoAvailable());
							ButtonBailAdNoInternet.SetActive(!validState);
							ButtonBailAd.interactable = validState;
							ButtonBailAd.gameObject.SetActive(true);
							ButtonBailAdCareerPlusTime.SetActive(game.GameMode == CGame.eGameMode.MODE_CAREER);
						}

						ButtonsBail.SetActive(true);
						PreScore.text = "Continue with";
						PostScore.text = "Points?";
						// Shows the drink cost even when the training drink button is the one
						// visible.
						BailContinueCost.text = game.InventoryManager.RunDrinkCost.ToString();

						// Bail Specific Setup --------------
						game.SetContinueContext( CGame.eContinueContext.NONE );
						// The bail sound plays when the player bailed, or when time ran out on a
						// finish-line level before reaching the line. With no skip context the
						// voice-over version plays; otherwise the plain one does.
						if ((EndContext == eEndContext.BAILED) || 
							(!game.CareerManager.HitFinishLine && (game.CareerManager.CurrentSpot.LevelType == CCareerManager.eLevelType.FINISHLINE)))
						{
							if (BailSkipContext == eBailSkipContext.NONE)
							{
								game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.POSTBAILVO);
							}
							else
							{
								game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.POSTBAIL);
							}
						}
					}
					else
					{
						// FINISHED and QUIT both reach this branch. In endless mode they share the
						// same "Ended!" layout.
						game.SetMinimumTimeForAdEnd();

						if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)
						{ 
							Title.text = "Ended!";

							setFinishedButtons();
						}
						else if (game.GameMode == CGame.eGameMode.MODE_CAREER)
						{
							StringBuilder sb = new StringBuilder();
							sb.Append(game.CareerManager.Cities[game.CareerManager.CurrentCityIndex].DisplayName);
							sb.Append(" : ");
							sb.Append(game.CareerManager.CurrentSpot.DisplayName);
							
							if (EndContext == eEndContext.FINISHED)
							{
								sb.Append(" - Finished!");
							}
							else
							{
								sb.Append(" - Ended!");
							}

							Title.text = sb.ToString();

							// Training runs with every active goal complete get the training
							// finish buttons. An empty goal list counts as complete, because
							// goalsComplete starts true.
							if (game.CareerManager.InTraining)
							{
								// See if goals are done
								bool goalsComplete = true;
								for (int i = 0; i < game.GoalManager.activeGoals.Count; i++)
								{
									if (!game.GoalManager.activeGoals[i].Completed)
									{
										goalsComplete = false;
									}
								}

								if (goalsComplete)
								{
									ButtonsFinishTraining.SetActive(true);
								}
								else
								{
									setFinishedButtons();
								}
							}
							else
							{
								setFinishedButtons();
							}
						}

                        // Level Success --------------------
                        PreScore.text = "Scored";
				        PostScore.text = "Points!";
					}

					// Cleared again for every end context, after the bail branch has also cleared
					// it.
					game.SetContinueContext( CGame.eContinueContext.NONE );
                    menuHeader.Setup( string.Empty, false, false );
				}

                // Started only after the branches above have configured the header through Setup.
                menuHeader.SetState( CMenuHeader.eHeaderState.HEADER_OPENING );

                // Update Text
                if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY)
				{
					Score.text = "0";
					CurrentScore.text = "0";
					CurrentCombo.text = "0";
					CurrentDistance.text = "0 m";
				}
				else
				{
					// Each part is cast to int before combining. For example, Score 1200 plus
					// BaseScore 150 times Multiplier 3 gives 1650, shown as "1,650". Values below
					// 10 skip the "0,0" format, which would pad 7 to "07".
					int calculatedScore = (int)game.ScoreManager.Score + ((int)game.ScoreManager.BaseScore * (int)game.ScoreManager.Multiplier);
					if (calculatedScore < 10)
					{
						Score.text = calculatedScore.ToString();
					}
					else
					{
						Score.text = string.Format("{0:0,0}", calculatedScore);
					}

					// The header, the panel score and the records current score all show the same
					// string.
					menuHeader.Score.text = Score.text;
					CurrentScore.text = Score.text;

					int combo = (int)game.ScoreManager.HighRunCombo;
					if (combo < 10)
					{
						CurrentCombo.text = combo.ToString();
					}
					else
					{
						CurrentCombo.text = string.Format("{0:0,0}", combo);
					}

					// The distance is copied from the header in endless mode only. Career hides
					// the distance records row instead.
					if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)
					{
						CurrentDistance.text = menuHeader.Distance.text;
					}
				}

				if (game.GameMode == CGame.eGameMode.MODE_CAREER)
				{
					updateTimeRemaining();

					DailyChallengePanel.SetActive(false);

					LevelType.sprite = LevelTypeFinishLine;
					if (game.CareerManager.CurrentSpot.LevelType == CCareerManager.eLevelType.SESSION)
					{
						LevelType.sprite = LevelTypeSession;
					}

					TimeRemainingPanel.SetActive(true);

					TokensToNextEpicCratePanel.SetActive(false);
				} 
				else // ENDLESS
				{
					// Update Letters Panel
					game.RewardManager.UpdateDailyChallengeProgressUI(DailyChallengeLetters);

					DailyChallengePanel.SetActive(true);

					// Update Time Remaining Panel for Endless not used
					TimeRemainingPanel.SetActive(false);

					TokensToNextEpicCratePanel.SetActive(true);
				}

				// Coins
				CoinsFound.text = game.InventoryManager.RunCoins.ToString();

				// Drink (on or off), and RunStat amounts
				UpdateDrinkItems();

				// Crate (on or off), and RunStat amounts
				updateCrateItems();

				// Goals
				UpdateGoalItems();

				// High Scores
				updateRecords();
				
                // Retry on entry and QUIT on end skip OPEN and press a button while the state is
                // OPENING. Both btnOk and btnNext accept that case, and because OPEN is skipped,
                // this object is not activated by this path.
                if ( game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY && game.ContinueContext == CGame.eContinueContext.RETRY )
                {
                    btnOk();
                }
				else if ( (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END) && (EndContext == CMenuRunStats.eEndContext.QUIT) )
				{
					btnNext();
				}
				else
				{
					SetState( eRunStatsState.RUNSTATS_OPEN );
				}
					
                break;

			case eRunStatsState.RUNSTATS_OPEN:
                // The panel is activated only here, not during OPENING.
                gameObject.SetActive( true );

				// Check for handling the Bail Skip contexts
				if (((game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END) && (EndContext == eEndContext.BAILED)))
				{
					// A stored skip context makes the chosen continue path run as soon as the bail
					// screen opens. BailSkipContext itself is not reset here.
					if (BailSkipContext == eBailSkipContext.DRINK)
					{
						btnContinue();	// No Debit
					}
					else if (BailSkipContext == eBailSkipContext.AD)
					{
						btnWatchAd();
					}
				}
				else if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE)
				{
					// Garbage collection runs on every pause opening. CLOSED runs it for the end
					// menu.
					game.DoGarbageCollect(true);
				}
				break;

	        case eRunStatsState.RUNSTATS_CLOSING:
				// No waiting happens between closing the header and entering CLOSED.
				menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
	            SetState( eRunStatsState.RUNSTATS_CLOSED );
	            break;

	        case eRunStatsState.RUNSTATS_CLOSED:
				// A purchase, drink use or SetSaveOnExit call made during this opening is saved
				// once, before control leaves.
				if (saveOnExit)
				{
					game.SaveManager.SaveGame();
				}

				// Each menu context routes the same way: a submenu target equal to its OFF value
				// sends the menu manager to nextMenuState; any other target is passed to that
				// submenu. For example, btnRetry sets END_OFF and nextMenuState END, so the menu
				// manager switches menus.
				if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY)
	            {
	                if ( nextEntryState == CMenuEntry.eEntryState.ENTRY_OFF )
	                {
	                    game.MenuManager.SetState( nextMenuState );
	                }
	                else
	                {
	                    menuEntry.SetState( nextEntryState );
	                }
	            }
	            else if ( game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE )
	            {
	                if ( nextPauseState == CMenuPause.ePauseState.PAUSE_OFF )
	                {
	                    game.MenuManager.SetState( nextMenuState );
	                }
	                else
	                {
	                    menuPause.SetState( nextPauseState ); 
	                }
	            }
	            else if ( game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END )
	            {
					game.DoGarbageCollect(true);

					if (nextEndState == CMenuEnd.eEndState.END_OFF)
					{
						game.MenuManager.SetState(nextMenuState);
					}
					else
					{
						menuEnd.SetState(nextEndState);
					}
	            }

	            break;

	        case eRunStatsState.RUNSTATS_OFF:
				backdrop.SetActive(false);
				gameObject.SetActive(false);
	            break;
	    }
	}

    /// <summary>
    /// While this panel is open on the end menu, each frame puts the skater into its menu state
    /// until it reports that state.
    /// </summary>
    void Update()
    {
        if ( ( runStatsState == eRunStatsState.RUNSTATS_OPEN )
          && ( game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END )
          && ( game.skater.SkaterState != CSkater.eSkaterState.SKATER_MENU ) )

        {
            game.skater.SetState( CSkater.eSkaterState.SKATER_MENU );
        }
    }

    /// <summary>
    /// True when the run produced anything: coins, drinks, all daily letters, any crate, or a
    /// completed goal.
    /// </summary>
    bool hasRewards()
    {   // Only non-zero runstats
        return (game.InventoryManager.RunCoins        > 0) ||
               (game.InventoryManager.RunDrinks       > 0) ||
               (game.RewardManager.GotAllLettersThisRun   ) ||
               (game.RewardManager.BestCratePickup != CRewardManager.eRewardType.REWARD_NONE) ||
               (game.GoalManager.GoalsCompletedThisRun > 0);
    }

    /// <summary>
    /// Runs that produced rewards get the reward finish buttons; all others get the plain finish
    /// buttons.
    /// </summary>
    void setFinishedButtons()
    {
        if ( hasRewards() )
        {
            ButtonsFinishReward.SetActive(true);
        }
        else
        {
            ButtonsFinish.SetActive(true);
        }
    }

	/// <summary>
	/// Before a run, endless mode shows "0/1" and career mode hides the count. After a run the
	/// count reads held/available. For example, 1 drink gives "1/1"; 0 drinks after collecting one
	/// this run gives "0/0"; 0 drinks in career with 2 spawned and none collected gives "0/2".
	/// </summary>
	public void UpdateDrinkItems()
	{
		int drinks = game.InventoryManager.RunDrinks;
		DrinkOff.SetActive(drinks == 0);
		DrinkOn.SetActive(drinks != 0);

		// Update Text
		if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY)
		{
			if (game.GameMode == CGame.eGameMode.MODE_CAREER)
			{
				DrinksAmount.gameObject.SetActive(false);
			}
			else
			{
				DrinksAmount.text = "0/1";
				DrinksAmount.gameObject.SetActive(true);
			}
		}
		else
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(drinks);
			if (drinks > 0)
			{
				sb.Append("/1");
			}
			else
			{
				if (game.RewardManager.GotDrinkThisRun)
				{
					sb.Append("/0");
				}
				else if (game.GameMode == CGame.eGameMode.MODE_CAREER)
				{
					sb.Append("/");
					sb.Append((int)game.RewardManager.NumDrinksSpawned);
				}
				else
				{
					sb.Append("/1");
				}
			}

			DrinksAmount.text = sb.ToString();
			DrinksAmount.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Turns on the icon that matches BestCratePickup. After a run the text reads picked
	/// up/remaining. For example, in career with 3 spawned, 1 opened and 1 picked up, it shows
	/// "1/2". Endless mode uses the run's maximum in place of the spawn count.
	/// </summary>
	void updateCrateItems()
	{
		CrateOff.SetActive(game.RewardManager.BestCratePickup == CRewardManager.eRewardType.REWARD_NONE);
		CrateCommon.SetActive(game.RewardManager.BestCratePickup == CRewardManager.eRewardType.REWARD_COMMONCRATE);
		CrateRare.SetActive(game.RewardManager.BestCratePickup == CRewardManager.eRewardType.REWARD_RARECRATE);
		CrateEpic.SetActive(game.RewardManager.BestCratePickup == CRewardManager.eRewardType.REWARD_EPICCRATE);

		// Update Text
		if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY)
		{
			CratesAmount.gameObject.SetActive(false);
		}
		else
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(game.RewardManager.CratesPickedUp);
			sb.Append("/");
			if (game.GameMode == CGame.eGameMode.MODE_CAREER)
			{
				sb.Append((int)game.RewardManager.NumCratesSpawned - game.RewardManager.CratePickupsOpenedThisRun);
			}
			else // implied "else if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)"
			{
				sb.Append((int)game.RewardManager.MaxCratePickupsThisRun - game.RewardManager.CratePickupsOpenedThisRun);
			}
			CratesAmount.text = sb.ToString();
			CratesAmount.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Tiers are stored zero-based, so tier 0 is shown as "Goal Tier: 1". The three goal items are
	/// then rebuilt from the goal manager.
	/// </summary>
	public void UpdateGoalItems()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("Goal Tier: ");
		if (game.GameMode == CGame.eGameMode.MODE_CAREER)
		{
			sb.Append((int)game.CareerManager.CurrentSpot.GoalTier + 1); // Move to one based
		}
		else // ENDLESS
		{
			sb.Append((int)game.GoalManager.EndlessGoalTier + 1); // Move to one based
		}

		GoalTierText.text = sb.ToString();

		for (int i = 0; i < 3; i++)
		{
			goalItems[i].Initialize(game, game.GoalManager, i);
		}
	}

	/// <summary>
	/// Only the minutes and seconds components are shown, so 75.4 seconds reads "01:15" and any
	/// hours are dropped. The text is red once time has ended, yellow under 5 seconds, and white
	/// otherwise.
	/// </summary>
	void updateTimeRemaining()
	{
		System.TimeSpan t = System.TimeSpan.FromSeconds((float)game.TimeRemaining);

		StringBuilder sb = new StringBuilder();
		sb.Append(t.Minutes.ToString("00"));
		sb.Append(":");
		sb.Append(t.Seconds.ToString("00"));
		TimeRemaining.text = sb.ToString();

        if ( (bool)game.TimeEnded )
        {
            TimeRemaining.color = Color.red;
        }
        else if ( (float)game.TimeRemaining < 5.0f )
        {
            TimeRemaining.color = Color.yellow;
        }
        else
        {
            TimeRemaining.color = Color.white;
        }
	}

	/// <summary>
	/// Career mode shows the spot's records without distance; endless mode shows the score
	/// manager's records with distance. The threshold above 9 keeps single digits from being padded
	/// by the "0,0" format.
	/// </summary>
	void updateRecords()
	{
		if (game.GameMode == CGame.eGameMode.MODE_CAREER)
		{
			if ((int)game.CareerManager.CurrentSpot.HighScore > 9)
			{
				HighScore.text = string.Format("{0:0,0}", game.CareerManager.CurrentSpot.HighScore);
			}
			else
			{
				HighScore.text = game.CareerManager.CurrentSpot.HighScore.ToString();
			}

			if ((int)game.CareerManager.CurrentSpot.HighCombo > 9)
			{
				HighCombo.text = string.Format("{0:0,0}", game.CareerManager.CurrentSpot.HighCombo);
			}
			else
			{
				HighCombo.text = game.CareerManager.CurrentSpot.HighCombo.ToString();
			}

			RecordsDistancePanel.SetActive(false);
		}
		else // Endless
		{
			if ((int)game.ScoreManager.RecordScore > 9)
			{
				HighScore.text = string.Format("{0:0,0}", game.ScoreManager.RecordScore);
			}
			else
			{
				HighScore.text = game.ScoreManager.RecordScore.ToString();
			}

			if ((int)game.ScoreManager.RecordCombo > 9)
			{
				HighCombo.text = string.Format("{0:0,0}", game.ScoreManager.RecordCombo);
			}
			else
			{
				HighCombo.text = game.ScoreManager.RecordCombo.ToString();
			}

			if ((int)game.ScoreManager.RecordDistance > 9)
			{
				HighDistance.text = string.Format("{0:0,0} m", game.ScoreManager.RecordDistance);
			}
			else
			{
				HighDistance.text = string.Format("{0} m", game.ScoreManager.RecordDistance);
			}

			RecordsDistancePanel.SetActive(true);
		}

		RecordsPanel.SetActive(true);
	}
	
	/// <summary>
	/// Acts only when open and when TryBuy accepts the cost. It then marks the game for saving,
	/// regenerates goals with that cost, restarts goal tracking, redraws the goal items and plays
	/// each new-goal effect.
	/// </summary>
	public void btnBuyRegenEndlessGoals()
	{
		int cost = game.GoalManager.GetRegenCost();

		if ((runStatsState == eRunStatsState.RUNSTATS_OPEN) && 
			game.InventoryManager.TryBuy(cost))
		{
			saveOnExit = true;

			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_WITHCOINS);
			
			game.GoalManager.SetEndlessGoals(cost);
			game.GoalManager.OnBeginRun();
			UpdateGoalItems();

			for (int i = 0; i < NewGoalItemFx.Length; i++)
			{
				NewGoalItemFx[i].Play(true);
			}
		}
	}

	/// <summary>
	/// Leaves for the entry ad state with the return flag set, so the next entry opening can
	/// regenerate the goals if the ad finishes.
	/// </summary>
	public void btnWatchAdRegenEndlessGoals()
	{
		if (runStatsState == eRunStatsState.RUNSTATS_OPEN)
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);

			returningFromWatchAdToRegenEndlessGoals = true;
			nextEntryState = CMenuEntry.eEntryState.ENTRY_AD;
			SetState(eRunStatsState.RUNSTATS_CLOSING);
		}
	}

	/// <summary>
	/// Writes the tier to both the current spot and its save record, then restarts goal tracking so
	/// the goal items show the new tier.
	/// </summary>
	public void btnSetCareerTier(int tier)
	{
		if (runStatsState == eRunStatsState.RUNSTATS_OPEN)
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
			
			game.CareerManager.CurrentSpot.GoalTier = tier;
			game.CareerManager.CurrentSpot.SaveSpot.GoalTier = tier;
			game.GoalManager.OnBeginRun();

			UpdateGoalItems();
		}
	}

	/// <summary>
	/// Besides OPEN, this accepts retry and bypass calls made while still OPENING. Clearing RETRY
	/// stops the next entry opening from pressing this again. The bypass path plays no sound.
	/// </summary>
	public void btnOk()
	{
		if ( (runStatsState == eRunStatsState.RUNSTATS_OPEN) || 
		     (game.ContinueContext == CGame.eContinueContext.RETRY) || 
		     game.BypassEntryMenus )
		{
			if ( !game.BypassEntryMenus )
            {
                game.SoundManager.PlayMenuSound( CSoundManager.eMenuSound.BTN_ACCEPT );
            }

			if ( game.ContinueContext == CGame.eContinueContext.RETRY )
			{
				game.SetContinueContext( CGame.eContinueContext.NONE );
			}

            // Entry state will manage the state transition in game
			nextEntryState = CMenuEntry.eEntryState.ENTRY_UPSELL;
			SetState( eRunStatsState.RUNSTATS_CLOSING );
		}
	}

	/// <summary>
	/// Only shows the confirmation. The cash-in text appears when the run has any rewards.
	/// </summary>
	public void btnEndRun()
	{
		if ( runStatsState == eRunStatsState.RUNSTATS_OPEN )
		{
			game.SoundManager.PlayMenuSound( CSoundManager.eMenuSound.BTN_ENDRUN );

            ConfirmQuitCashInText.SetActive(hasRewards());
			ConfirmQuit.SetActive(true);
		}
	}

    public void btnCancelEndRun()
    {
        if ( runStatsState == eRunStatsState.RUNSTATS_OPEN )
        {
            game.SoundManager.PlayMenuSound( CSoundManager.eMenuSound.BTN_BACK );
            ConfirmQuit.SetActive( false );
        }
    }

    /// <summary>
    /// Sets QUIT and leaves pause through the menu manager to the end menu. There, OPENING sees
    /// QUIT and calls btnNext without waiting for input.
    /// </summary>
    public void btnConfirmEndRun()
    {
        if ( runStatsState == eRunStatsState.RUNSTATS_OPEN )
        {
            game.SoundManager.PlayMenuSound( CSoundManager.eMenuSound.BTN_ENDRUN );
            game.skater.RestoreTime();
            EndContext = eEndContext.QUIT;
            nextMenuState = CMenuManager.eMenuState.MENU_END;
			nextPauseState = CMenuPause.ePauseState.PAUSE_OFF;
            SetState( eRunStatsState.RUNSTATS_CLOSING );
        }
    }

    /// <summary>
    /// The pause menu opens its settings state once this panel has closed.
    /// </summary>
    public void btnSettings()
    {
        if ( runStatsState == eRunStatsState.RUNSTATS_OPEN )
        {
            game.SoundManager.PlayMenuSound( CSoundManager.eMenuSound.BTN_ACCEPT );
            nextPauseState = CMenuPause.ePauseState.PAUSE_SETTINGS;
            SetState( eRunStatsState.RUNSTATS_CLOSING );
        }
    }

    /// <summary>
    /// Opens the controls menu on top, without closing this panel.
    /// </summary>
    public void btnControls()
    {
        if ( runStatsState == eRunStatsState.RUNSTATS_OPEN )
        {
            game.SoundManager.PlayMenuSound( CSoundManager.eMenuSound.BTN_ACCEPT );
            game.MenuManager.menuControls.SetState( CMenuControls.eControlsState.CONTROLS_OPENING );
		}
	}

	/// <summary>
	/// Records AD as the continue context and sends the end menu to its ad state.
	/// </summary>
	public void btnWatchAd()
	{
		if (runStatsState == eRunStatsState.RUNSTATS_OPEN)
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);

			game.skater.RestoreTime();
		    game.SetContinueContext( CGame.eContinueContext.AD );

			nextEndState = CMenuEnd.eEndState.END_AD;

			SetState(eRunStatsState.RUNSTATS_CLOSING);
		}
	}

	/// <summary>
	/// A drink is needed unless career testing is on. If TryUseDrink fails, nothing happens and the
	/// panel stays open.
	/// </summary>
	public void btnContinue()
	{
		if ( runStatsState == eRunStatsState.RUNSTATS_OPEN )
		{
			if ( game.CareerManager.IsTesting() || game.InventoryManager.TryUseDrink() )
			{
				game.SoundManager.PlayMenuSound( CSoundManager.eMenuSound.BUY_WITHDRINKS );

				saveOnExit = true;

				game.skater.RestoreTime();
				game.SetContinueContext( CGame.eContinueContext.DRINK );

				nextEndState = CMenuEnd.eEndState.END_AD;

                SetState(eRunStatsState.RUNSTATS_CLOSING);
			}
		}
	}

	public void btnNext()
	{ 
        // This might be called during an eQUIT when the 'next' button is accessed before btnConfirmEndRun has exited the main menu
        if ( ( runStatsState == eRunStatsState.RUNSTATS_OPEN ) ||
             ( ( game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END ) && ( EndContext == eEndContext.QUIT ) ) )
        {
            // Sound plays only for a real press, not for the automatic QUIT call made during
            // OPENING.
            if ( runStatsState == eRunStatsState.RUNSTATS_OPEN )
            {
                game.SoundManager.PlayMenuSound( CSoundManager.eMenuSound.BTN_ACCEPT );
            }

            game.skater.RestoreTime();
            game.SetContinueContext( CGame.eContinueContext.NONE );

            // Watch ad, continue and next all send the end menu to END_AD. They differ only in the
            // continue context they record.
            nextEndState = CMenuEnd.eEndState.END_AD;

            SetState( eRunStatsState.RUNSTATS_CLOSING );
        }
    }

	/// <summary>
	/// The RETRY context makes the next entry opening call btnOk at once, so the new run starts
	/// without waiting on this panel.
	/// </summary>
	public void btnRetry()
	{
		if ( runStatsState == eRunStatsState.RUNSTATS_OPEN )
		{
			game.SoundManager.PlayMenuSound( CSoundManager.eMenuSound.BTN_ACCEPT );

			game.skater.RestoreTime();
            game.SetContinueContext( CGame.eContinueContext.RETRY ); // Retry

            nextMenuState = CMenuManager.eMenuState.MENU_END; // Load Menu will be End

            game.MenuManager.NextEndState = CMenuEnd.eEndState.END_AD; // The destination of the load state

			// Immediately close both Menu END and PAUSE
			nextEndState = CMenuEnd.eEndState.END_OFF; 
			nextPauseState = CMenuPause.ePauseState.PAUSE_OFF;

			SetState(eRunStatsState.RUNSTATS_CLOSING);
		}
	}

	/// <summary>
	/// Entry in career mode returns to spot selection through the entry menu, and endless entry
	/// goes to the front end. Pause resumes to the HUD. In the end menu neither branch runs, so
	/// closing uses the targets already stored.
	/// </summary>
	public void Back()
	{
		if ( runStatsState == eRunStatsState.RUNSTATS_OPEN )
		{
			if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY)
			{
				game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);

				if (game.GameMode == CGame.eGameMode.MODE_CAREER)
				{
					nextEntryState = CMenuEntry.eEntryState.ENTRY_SPOT;
				}
                else
                {
                    nextMenuState = CMenuManager.eMenuState.MENU_FRONTEND;
                    nextEntryState = CMenuEntry.eEntryState.ENTRY_OFF;
                }
            }
			else if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE)
			{
				game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_RESUME);

				// Transition to HUD
				nextMenuState = CMenuManager.eMenuState.MENU_HUD;

				// Immediately close both PAUSE and RUNSTATS
				nextPauseState = CMenuPause.ePauseState.PAUSE_OFF;
			}

			SetState(eRunStatsState.RUNSTATS_CLOSING);
		}
	}
}
