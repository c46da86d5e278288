/*
 * Walks the player through the rewards unlocked in a run, one claim per pass, then routes to the
 * next menu. Initialize stores the shared menu objects, and SetState runs a small state machine.
 * UNLOCK_OPENING pulls the next unlock from the career or endless manager, shows the matching
 * child panel and moves straight to UNLOCK_OPEN. btnOk grants the reward, picks the follow-up end
 * or pause state and starts a short timer. Update watches that timer through CLOSING into CLOSED,
 * where control passes to the end or pause menu. When nothing is left to claim, OPENING saves the
 * game, chooses a final destination and lets Update make that menu switch after a one-second
 * pause.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Initialize must run before any other SetState call, because every state dereferences the game,
/// header, footer or backdrop references it stores.
/// </summary>
public class CMenuEndUnlock : MonoBehaviour
{
	/// <summary>
	/// Only honoured while an unlock is shown; the all-done path turns the backdrop on regardless
	/// of this flag.
	/// </summary>
	public bool IncludeBackdrop;
	/// <summary>
	/// Passed to the header each time an unlock opens.
	/// </summary>
	public string menuTitle;

	public TextMeshProUGUI UnlockTypeName;
	public TextMeshProUGUI UnlockItemName;
	/// <summary>
	/// Stopped about 0.2 seconds before a claimed unlock closes, together with hiding UnlockPanel.
	/// </summary>
	public UIPopScale UnlockPop;
	public ParticleSystem UnlockFx;
	public GameObject UnlockPanel;
	public Button UnlockButton;

	// Child objects for specific unlock types.
	public GameObject highScoreButton;
	public GameObject highComboButton;
	public GameObject highDistanceButton;
	public GameObject coinsButton;
	public GameObject doubledCoinsPanel;
	public GameObject adCoinsMediumButton;
	public GameObject adCoinsLargeButton;
	public GameObject adCoinsXLargeButton;
	public GameObject adCoinsXXLargeButton;
	public GameObject adCoinsXXXLargeButton;
	public GameObject drinksButton;
	public GameObject adDrinksSmallButton;
	public GameObject adDrinksMediumButton;
	public GameObject commonCrateButton;
	public GameObject rareCrateButton;
	public GameObject dailyChallengeButton;
	public GameObject beatCareerGoalsButton;
	public GameObject beatCareerGoalTierButton;
	public GameObject unlockedBonusGoalsButton;
	public GameObject unlockedCareerSpotButton;
	public GameObject unlockedEndlessTierButton;
	public GameObject unlockedEndlessLayerButton;
	public GameObject unlockedEndlessPieceButton;
	public GameObject beatEndlessGoalsButton;
	/// <summary>
	/// Filled only for the completed-endless-goals unlock, from the reward manager's preformatted
	/// string.
	/// </summary>
	public TextMeshProUGUI TokensToNextEpicCrateText;
	public GameObject earnedEpicCrateButton;
	public GameObject gotNewGoalsButton;
	/// <summary>
	/// The three goal markers are switched by TierNumber in the new-goals branch: tier 1 shows only
	/// newGoal02, tier 2 adds newGoal01, and tier 3 shows all three.
	/// </summary>
	public GameObject newGoal01;
	public GameObject newGoal02;
	public GameObject newGoal03;
	public GameObject unlocksDoneContinuingPanel;

	/// <summary>
	/// Registered with the language manager in Initialize.
	/// </summary>
	public TextMeshProUGUI[] LocalizedTexts;


	/// <summary>
	/// Chosen in the no-unlocks branch of OPENING and read by Update once the final delay expires.
	/// The RETRY path never sets it because it switches menus itself.
	/// </summary>
	private CMenuEndUnlock.eAllUnlocksDoneAction allUnlocksDoneAction;
	public enum eUnlockState
	{
		UNLOCK_OPENING,
		UNLOCK_OPEN,
		UNLOCK_CLOSING,
		UNLOCK_CLOSED,
		UNLOCK_OFF,
	}

	/// <summary>
	/// Reports the state after any chained transition, so after an open it reads UNLOCK_OPEN, never
	/// UNLOCK_OPENING.
	/// </summary>
	public CMenuEndUnlock.eUnlockState UnlockState { get { return unlockState; } }
	/// <summary>
	/// Because OPENING and CLOSING call SetState on themselves, this holds UNLOCK_OPENING right
	/// after an open and UNLOCK_CLOSING right after a close.
	/// </summary>
	public CMenuEndUnlock.eUnlockState UnlockStatePrevious { get { return unlockStatePrevious; } }

	/// <summary>
	/// Starts hidden until Initialize and a later OPENING call.
	/// </summary>
	private CMenuEndUnlock.eUnlockState unlockState = CMenuEndUnlock.eUnlockState.UNLOCK_OFF;
	private CMenuEndUnlock.eUnlockState unlockStatePrevious;

	/// <summary>
	/// Both follow-up states are chosen in btnOk and only one is used in CLOSED, depending on
	/// whether the game continued from GETREWARDS.
	/// </summary>
	private CMenuEnd.eEndState nextEndState;
	private CMenuPause.ePauseState nextPauseState;
	private CGame game;
	private CMenuEnd menuEnd;
	private CMenuHeader menuHeader;
	private CMenuFooter menuFooter;
	private GameObject backdrop;
	private CUnlock unlock;
	/// <summary>
	/// Set when no unlocks remain. It makes Update do the final menu routing instead of the
	/// per-claim close, and it makes btnOk ignore taps.
	/// </summary>
	private bool finishedUnlocksDoAutoClose;
	/// <summary>
	/// Set by btnOk to start the per-claim close timer, and cleared once that timer fires.
	/// </summary>
	private bool doClose;
	/// <summary>
	/// Keeps the early hide in Update to a single run per claim.
	/// </summary>
	private bool hidAll;
	/// <summary>
	/// Shared by both timers in Update: the 0.4-second claim delay and the 1-second all-done delay.
	/// </summary>
	private float closeTime;

	/// <summary>
	/// Reset to BTN_ACCEPT on each open. Unlock types whose branch sets no sound, such as the daily
	/// challenge or new goals, therefore play the accept sound when claimed.
	/// </summary>
	private CSoundManager.eMenuSound unlockSound = CSoundManager.eMenuSound.BTN_ACCEPT;



	// Check what the current unlock is.
	
	[HideInInspector] public CUnlock CurrentUnlock { get { return unlock; } }



	/// <summary>
	/// Stores the collaborators, registers the localized labels and leaves the menu hidden in
	/// UNLOCK_OFF.
	/// </summary>
	public void Initialize(CGame _game, CMenuEnd _menuEnd, CMenuHeader _menuHeader, CMenuFooter _menuFooter, GameObject _backdrop)
	{
		game = _game;
		menuEnd = _menuEnd;
		menuHeader = _menuHeader;
		menuFooter = _menuFooter;
		backdrop = _backdrop;

		game.LanguageManager.AddLocTexts(LocalizedTexts);

		SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);
	}


	/// <summary>
	/// Does nothing outside UNLOCK_OPEN, and runs only while the object is active, which OPEN
	/// ensures.
	/// </summary>
	private void Update()
	{
		// Check to close once it's completed with delays.
		if (unlockState == CMenuEndUnlock.eUnlockState.UNLOCK_OPEN)
		{
			// All-done branch: the wait set in OPEN must pass before the menu manager is told
			// where to go.
			if (finishedUnlocksDoAutoClose)
			{
				if (Time.time > closeTime)
				{
					switch (allUnlocksDoneAction)
					{
						case CMenuEndUnlock.eAllUnlocksDoneAction.CONTINUE:
							// Continuing from the pause menu returns straight to the HUD.
							game.MenuManager.SetState(CMenuManager.eMenuState.MENU_HUD);
							break;

						case CMenuEndUnlock.eAllUnlocksDoneAction.MAIN:
							// Exited and the unlocks are all done, can close everything and go back to main screen.
							game.MenuManager.NextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN;
							game.MenuManager.SetState(CMenuManager.eMenuState.MENU_FRONTEND);
							break;

						case CMenuEndUnlock.eAllUnlocksDoneAction.SPOT:
							// Career, goto spot page.
							game.MenuManager.NextEntryState = CMenuEntry.eEntryState.ENTRY_SPOT;
							game.MenuManager.SetState(CMenuManager.eMenuState.MENU_ENTRY);
							break;

						case CMenuEndUnlock.eAllUnlocksDoneAction.SHOP:
							// Endless, go back to shop.
							game.MenuManager.NextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_SHOP;
							game.MenuManager.SetState(CMenuManager.eMenuState.MENU_FRONTEND);
							break;
					}
				}
			}
			else if (doClose)
			{
				// Per-claim branch, as a worked case: a claim at 10.0 sets closeTime to 10.4.
				// After 10.2 the animated parts hide, and after 10.4 the menu closes.
				if (Time.time > closeTime)
				{
					// Cleared before the transition so the close is triggered only once.
					doClose = false;
					SetState(CMenuEndUnlock.eUnlockState.UNLOCK_CLOSING);
				}
				else if (!hidAll && closeTime - Time.time < 0.2f)
				{
					hidAll = true;
					UnlockPop.Stop();

					// Lose the animated parts a little early.
					UnlockPanel.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Records the previous state, then runs the entry work for the new one. OPENING chains to OPEN
	/// and CLOSING chains to CLOSED within the same call.
	/// </summary>
	public void SetState(CMenuEndUnlock.eUnlockState state)
	{
		unlockStatePrevious = unlockState;
		unlockState = state;

		switch (unlockState)
		{
			case CMenuEndUnlock.eUnlockState.UNLOCK_OPENING:
			{
				// Clears leftovers from the last claim so a stale timer cannot close the newly
				// opened unlock.
				finishedUnlocksDoAutoClose = false;
				doClose = false;
				hidAll = false;

				// Plop up the unlocks panel and item if there is one.
				if ((game.GameMode == CGame.eGameMode.MODE_CAREER && game.CareerManager.HasUnlocksUnlockedThisRun()) ||
					(game.GameMode == CGame.eGameMode.MODE_ENDLESS && game.EndlessManager.HasUnlocksUnlockedThisRun()))
				{
					backdrop.SetActive(IncludeBackdrop);
					menuHeader.Setup(menuTitle, false, false);
					menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);

					// Turn off the unlock type specific parts.
					highScoreButton.SetActive(false);
					highComboButton.SetActive(false);
					highDistanceButton.SetActive(false);
					coinsButton.SetActive(false);
					doubledCoinsPanel.SetActive(false);
					adCoinsMediumButton.SetActive(false);
					adCoinsLargeButton.SetActive(false);
					adCoinsXLargeButton.SetActive(false);
					adCoinsXXLargeButton.SetActive(false);
					adCoinsXXXLargeButton.SetActive(false);
					drinksButton.SetActive(false);
					adDrinksSmallButton.SetActive(false);
					adDrinksMediumButton.SetActive(false);
					commonCrateButton.SetActive(false);
					rareCrateButton.SetActive(false);
					dailyChallengeButton.SetActive(false);
					beatCareerGoalsButton.SetActive(false);
					beatCareerGoalTierButton.SetActive(false);
					unlockedBonusGoalsButton.SetActive(false);
					unlockedCareerSpotButton.SetActive(false);
					unlockedEndlessTierButton.SetActive(false);
					unlockedEndlessLayerButton.SetActive(false);
					unlockedEndlessPieceButton.SetActive(false);
					beatEndlessGoalsButton.SetActive(false);
					earnedEpicCrateButton.SetActive(false);
					gotNewGoalsButton.SetActive(false);
					unlocksDoneContinuingPanel.SetActive(false);

					// Find the unlock awaiting to be claimed.
					if (game.GameMode == CGame.eGameMode.MODE_CAREER)
					{
						// Used below without a null check, so this relies on the manager returning
						// an unlock whenever HasUnlocksUnlockedThisRun just reported true.
						unlock = game.CareerManager.GetNextUnlockUnlockedThisRun();
					}
					else
					{
						unlock = game.EndlessManager.GetNextUnlockUnlockedThisRun();
					}

					game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.SHOW_UNLOCK);

					// Assign sound effects that'll be played when claiming the unlock.
					unlockSound = CSoundManager.eMenuSound.BTN_ACCEPT;

					// Assign right text and values activation based on unlock type.
					UnlockTypeName.gameObject.SetActive(true);
					UnlockItemName.gameObject.SetActive(true);
					// Each branch sets the heading text, enables the one matching child panel and,
					// for most types, the claim sound.
					if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_HIGHSCORE)
					{
						UnlockTypeName.text = "New High Score";
						highScoreButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_HIGHSCORE;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_HIGHCOMBO)
					{
						UnlockTypeName.text = "New High Combo";
						highComboButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_HIGHCOMBO;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_HIGHDISTANCE)
					{
						UnlockTypeName.text = "New Furthest Distance";
						highDistanceButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_ENDLESSDISTANCE;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_AD)
					{
						UnlockTypeName.text = "Ad Reward!";
						// The generic ad reward reuses the plain coins panel.
						coinsButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_COINS;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADCOINMEDIUM)
					{
						UnlockTypeName.text = "Ad Reward!";
						adCoinsMediumButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_COINS;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADCOINLARGE)
					{
						UnlockTypeName.text = "Ad Reward!";
						adCoinsLargeButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_COINS;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADCOINXLARGE)
					{
						UnlockTypeName.text = "Ad Reward!";
						adCoinsXLargeButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_COINS;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADCOINXXLARGE)
					{
						UnlockTypeName.text = "Ad Reward!";
						adCoinsXXLargeButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_COINS;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADCOINXXXLARGE)
					{
						UnlockTypeName.text = "Ad Reward!";
						adCoinsXXXLargeButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_COINS;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADDRINKSINGLE)
					{
						UnlockTypeName.text = "Ad Reward!";
						drinksButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_DRINKS;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADDRINKSMALL)
					{
						UnlockTypeName.text = "Ad Reward!";
						adDrinksSmallButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_DRINKS;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADDRINKMEDIUM)
					{
						UnlockTypeName.text = "Ad Reward!";
						adDrinksMediumButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_DRINKS;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADCRATECOMMON)
					{
						UnlockTypeName.text = "Ad Reward!";
						commonCrateButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.CRATE_COMMONOPEN;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADCRATERARE)
					{
						UnlockTypeName.text = "Ad Reward!";
						rareCrateButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.CRATE_RAREOPEN;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADCRATEEPIC)
					{
						UnlockTypeName.text = "Ad Reward!";
						earnedEpicCrateButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.CRATE_EPICOPEN;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_COIN)
					{
						UnlockTypeName.text = "Found Coins";
						coinsButton.SetActive(true);
						if (game.SaveManager.Save.DoubledCoins)
						{
							// Shown on top of the coins panel when the save has doubled coins.
							doubledCoinsPanel.SetActive(true);
						}
						unlockSound = CSoundManager.eMenuSound.TAKE_COINS;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_DRINK)
					{
						UnlockTypeName.text = "Found Drinks";
						drinksButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_DRINKS;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_FOUNDCOMMONCRATE)
					{
						UnlockTypeName.text = "Found Crate";
						commonCrateButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.CRATE_COMMONOPEN;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_FOUNDRARECRATE)
					{
						UnlockTypeName.text = "Found Crate";
						rareCrateButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.CRATE_RAREOPEN;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_FOUNDEPICCRATE)
					{
						UnlockTypeName.text = "Found Crate";
						earnedEpicCrateButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.CRATE_EPICOPEN;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_BEATDAILYCHALLENGE)
					{
						UnlockTypeName.text = "Beat Daily Challenge";
						dailyChallengeButton.SetActive(true);
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_BEATCAREERGOALS)
					{
						UnlockTypeName.text = "Completed Goals";
						beatCareerGoalsButton.SetActive(true);
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_BEATCAREERGOALTIER)
					{
						UnlockTypeName.text = "Beat Goal Tier";
						beatCareerGoalTierButton.SetActive(true);
						// Uses the epic crate sound because btnOk grants an epic crate for this
						// unlock.
						unlockSound = CSoundManager.eMenuSound.CRATE_EPICOPEN;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_CAREERSPOT)
					{
						UnlockTypeName.text = "Unlocked New Career Level";
						unlockedCareerSpotButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_SPOT;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ENDLESSTIERREACHED)
					{
						UnlockTypeName.text = "Reached New Endless Tier";
						unlockedEndlessTierButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_ENDLESSTIER;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ENDLESSLAYER)
					{
						UnlockTypeName.text = "Unlocked New Area";
						unlockedEndlessLayerButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.TAKE_CITY;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ENDLESSPIECE)
					{
						UnlockTypeName.text = "New Endless Skate Spot";
						unlockedEndlessPieceButton.SetActive(true);
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_BEATENDLESSGOALS)
					{
						// Magic strings, baby!
						System.Text.StringBuilder builder = new System.Text.StringBuilder();
						// The tier is shown one-based: an EndlessGoalTier casting to 0 reads
						// "Completed Tier 1 Goals".
						builder.Append("Completed Tier ");
						builder.Append((int)game.GoalManager.EndlessGoalTier + 1);
						builder.Append(" Goals");
						UnlockTypeName.text = builder.ToString();

						// Copied from the reward manager so the panel shows the current token
						// progress.
						TokensToNextEpicCrateText.text = game.RewardManager.TokensToNExtEpicCrateString;

						beatEndlessGoalsButton.SetActive(true);
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_EARNEDEPICCRATE)
					{
						UnlockTypeName.text = "Earned Crate";
						earnedEpicCrateButton.SetActive(true);
						unlockSound = CSoundManager.eMenuSound.CRATE_EPICOPEN;
					}
					else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_GOTNEWGOALS)
					{
						// Magic strings, baby!
						System.Text.StringBuilder builder = new System.Text.StringBuilder();
						builder.Append("New Tier ");
						// Same one-based tier as above: an EndlessGoalTier casting to 2 reads "New
						// Tier 3 Goals".
						builder.Append((int)game.GoalManager.EndlessGoalTier + 1);
						builder.Append(" Goals");
						UnlockTypeName.text = builder.ToString();

						// TierNumber decides how many goal markers appear. Casting to 2 shows
						// markers 01 and 02, while 3 shows all three.
						newGoal01.SetActive((int)unlock.TierNumber >= 2);
						newGoal02.SetActive(true);
						newGoal03.SetActive((int)unlock.TierNumber == 3);
						gotNewGoalsButton.SetActive(true);
					}

					// Assign text.
					UnlockItemName.text = unlock.Text;

					// Footer off.
					menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_OFF);

					// OPENING never lasts past this call; the visible state is always OPEN.
					SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OPEN);
				}
				else
				{
					// Marks the run's unlocks as finished. The far-off closeTime keeps Update from
					// routing until OPEN replaces it with a one-second delay.
					finishedUnlocksDoAutoClose = true;
					closeTime = Time.time + 9999.0f;

					// Check for rewards achievements that may have been done within this new game.
					game.RewardManager.UpdateAchievements();

					// Retry: the game is wrapped up and saved, and the menu switches straight to
					// run stats. The auto-close flag is cleared so the dark continuing panel is
					// skipped.
					if (game.ContinueContext == CGame.eContinueContext.RETRY)
					{
						// Auto continue retried game, so do stuff that's needed for continuing!
						game.OnEndUnlocks();
						game.SaveManager.SaveGame();
						game.SaveManager.DoCloudAction(CSaveManager.eCloudAction.SAVE);
						finishedUnlocksDoAutoClose = false;

						// Go to run stats end screen.
						game.MenuManager.NextEntryState = CMenuEntry.eEntryState.ENTRY_RUNSTATS;
						game.MenuManager.SetState(CMenuManager.eMenuState.MENU_ENTRY);
					}
					else if (game.ContinueContext == CGame.eContinueContext.GETREWARDS || game.ContinueContext == CGame.eContinueContext.DRINK || game.ContinueContext == CGame.eContinueContext.AD)
					{
						// Continued from a pause menu, so not really restarting the game and no ambiguity, just continue!
						game.OnContinue();
						game.SaveManager.SaveGame();
						game.SaveManager.DoCloudAction(CSaveManager.eCloudAction.SAVE);

						// Main difference is where you go after from here, the rest is the same.
						allUnlocksDoneAction = CMenuEndUnlock.eAllUnlocksDoneAction.CONTINUE;
					}
					else
					{
						// No unlocks, cut to ending trigger scene method and pop up next menu!
						game.OnEndUnlocks();

						// Check for first basic run.
						if (game.GameMode == CGame.eGameMode.MODE_CAREER && !game.SaveManager.Save.FirstBasicDone)
						{
							if (game.CareerManager.HitFinishLine)
							{
								game.SaveManager.Save.FirstBasicDone = true;
							}
							game.SaveManager.SaveGame();
							game.SaveManager.DoCloudAction(CSaveManager.eCloudAction.SAVE);

							game.ReturnToSkateshop(false);

							allUnlocksDoneAction = CMenuEndUnlock.eAllUnlocksDoneAction.MAIN;
						}
						else
						{
							game.SaveManager.SaveGame();
							game.SaveManager.DoCloudAction(CSaveManager.eCloudAction.SAVE);

							game.ReturnToSkateshop(false);

							// Career, goto spot page.
							if (game.GameMode == CGame.eGameMode.MODE_CAREER && game.MenuManager.menuShop.ShopCategory == CMenuShop.eShopCategory.CAREER)
							{
								allUnlocksDoneAction = CMenuEndUnlock.eAllUnlocksDoneAction.SPOT;
							}
							// Endless, go back to shop.
							else
							{
								allUnlocksDoneAction = CMenuEndUnlock.eAllUnlocksDoneAction.SHOP;
							}
						}
					}

					// True for every path except RETRY, which already switched menus.
					if (finishedUnlocksDoAutoClose)
					{
						// Lose the unlocks parts so it just goes dark now.
						UnlockPanel.SetActive(false);
						UnlockTypeName.gameObject.SetActive(false);
						UnlockItemName.gameObject.SetActive(false);
						menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OFF);
						// Forces the backdrop on so the screen goes dark behind the continuing
						// panel.
						backdrop.SetActive(true);
						unlocksDoneContinuingPanel.SetActive(true);

						// Open so a tiny bit of time is spent with the continuing panel showing (to make it clearer things are continuing).
						SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OPEN);
					}
				}
			}
			break;

			// OPEN makes the claim button usable for a real unlock, or starts the final delay when
			// all unlocks are done.
			case CMenuEndUnlock.eUnlockState.UNLOCK_OPEN:
			{
				// Don't show the unlock panel when auto closing.
				if(!finishedUnlocksDoAutoClose)
				{
					UnlockPanel.SetActive(true);
					UnlockButton.interactable = true;
				}
				// Needed because OFF deactivates the object, and Update would not run otherwise.
				gameObject.SetActive(true);
				
				if (finishedUnlocksDoAutoClose)
				{
					// Collected here while the continuing panel is on screen, before the next menu
					// loads.
					game.DoGarbageCollect(true);
					
					// Give it a sec before closing, also allows data saving etc to finish.
					closeTime = Time.time + 1.0f;
				}
						
				break;
			}
		
			// Starts the header's closing animation, then moves straight on to CLOSED.
			case CMenuEndUnlock.eUnlockState.UNLOCK_CLOSING:
			{
				// Transition into next menu.
				menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);

				SetState(CMenuEndUnlock.eUnlockState.UNLOCK_CLOSED);
				break;
			}

			case CMenuEndUnlock.eUnlockState.UNLOCK_CLOSED:
			{
				// Only GETREWARDS returns to the pause menu; all other contexts hand the state
				// chosen in btnOk to the end menu.
				if (game.ContinueContext == CGame.eContinueContext.GETREWARDS)
				{
					// Continued from a pause menu, so go back to that state again.
					game.MenuManager.menuPause.SetState(nextPauseState);
				}
				else
				{
					// Final ending screen.
					menuEnd.SetState(nextEndState);
				}
				break;
			}

			// Hides the backdrop, header and this object; Initialize uses it as the starting
			// state.
			case CMenuEndUnlock.eUnlockState.UNLOCK_OFF:
			{
				// Close and gone.
				backdrop.SetActive(false);
				menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OFF);
				gameObject.SetActive(false);
				break;
			}
		}
	}


	/// <summary>
	/// Claims the shown unlock. It applies its reward or achievement, picks the follow-up menu
	/// state, then starts the 0.4-second close timer.
	/// </summary>
	public void btnOk()
	{
		// Ignores taps unless an unlock is open and not yet claimed, so repeated taps before the
		// close cannot grant a reward twice.
		if (unlockState != CMenuEndUnlock.eUnlockState.UNLOCK_OPEN || finishedUnlocksDoAutoClose || doClose)
		{
			return;
		}

		game.SoundManager.PlayMenuSound(unlockSound);

		if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_FOUNDCOMMONCRATE || unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADCRATECOMMON)
		{
			// Crate rewards add one crate to the save and set the crate menu's type, so the
			// follow-up screen opens that crate.
			game.SaveManager.Save.CratesCommon++;
			menuEnd.menuCrate.CrateType = CRewardManager.eCrateType.CRATE_COMMON;
			nextEndState = CMenuEnd.eEndState.END_CRATE;
			nextPauseState = CMenuPause.ePauseState.PAUSE_CRATE;
			game.RewardManager.IncrementCratePickupsOpenedThisRun();

			// Trigger achievement.
			game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.COMMONER);
		}
		else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_FOUNDRARECRATE || unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADCRATERARE)
		{
			game.SaveManager.Save.CratesRare++;
			menuEnd.menuCrate.CrateType = CRewardManager.eCrateType.CRATE_RARE;
			nextEndState = CMenuEnd.eEndState.END_CRATE;
			nextPauseState = CMenuPause.ePauseState.PAUSE_CRATE;
			game.RewardManager.IncrementCratePickupsOpenedThisRun();

			// Trigger achievement.
			game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.RAREFINDS);
		}
		else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_FOUNDEPICCRATE || unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ADCRATEEPIC)
		{
			// Epic crate pickups count toward crates opened this run but trigger no social
			// achievement.
			game.SaveManager.Save.CratesEpic++;
			menuEnd.menuCrate.CrateType = CRewardManager.eCrateType.CRATE_EPIC;
			nextEndState = CMenuEnd.eEndState.END_CRATE;
			nextPauseState = CMenuPause.ePauseState.PAUSE_CRATE;
			game.RewardManager.IncrementCratePickupsOpenedThisRun();
		}
		else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_BEATDAILYCHALLENGE)
		{
			nextEndState = CMenuEnd.eEndState.END_DAILYCHALLENGE;
			nextPauseState = CMenuPause.ePauseState.PAUSE_DAILYCHALLENGE;

			// Daily challenge beaten achievement!
			game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.DAILYSKATER);
		}
		else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_BEATCAREERGOALTIER)
		{
			// Beating a career goal tier also grants an epic crate, but does not count as a crate
			// pickup.
			game.SaveManager.Save.CratesEpic++;
			menuEnd.menuCrate.CrateType = CRewardManager.eCrateType.CRATE_EPIC;
			nextEndState = CMenuEnd.eEndState.END_CRATE;
			nextPauseState = CMenuPause.ePauseState.PAUSE_CRATE;

			game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.CRATEMASTER);
		}
		else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_EARNEDEPICCRATE)
		{
			// Take away the token count here, since that's what you really "unlock".
			int tokenCount = game.SaveManager.Save.EndlessChecks;
			if (tokenCount >= game.RewardManager.TokensToNextEpicCrate)
			{
				tokenCount -= game.RewardManager.TokensToNextEpicCrate;
				game.SaveManager.Save.EndlessChecks = tokenCount;

				// Recalculate for display.
				game.RewardManager.UpdateTokensToNextEpicCrate(tokenCount);
			}

			game.SaveManager.Save.CratesEpic++;
			menuEnd.menuCrate.CrateType = CRewardManager.eCrateType.CRATE_EPIC;
			nextEndState = CMenuEnd.eEndState.END_CRATE;
			nextPauseState = CMenuPause.ePauseState.PAUSE_CRATE;

			game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.CRATEMASTER);
		}
		else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ENDLESSTIERREACHED)
		{
			// Trigger endless tier achievement.
			game.SaveManager.Save.RecordTier = unlock.TierNumber;
			nextEndState = CMenuEnd.eEndState.END_UNLOCK;
			nextPauseState = CMenuPause.ePauseState.PAUSE_UNLOCK;

			// Only tiers 2 through 5 have an achievement; any other tier number triggers none.
			if (unlock.TierNumber == 2)
			{
				game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.ENDLESSTIER2);
			}
			else if (unlock.TierNumber == 3)
			{
				game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.ENDLESSTIER3);
			}
			else if (unlock.TierNumber == 4)
			{
				game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.ENDLESSTIER4);
			}
			else if (unlock.TierNumber == 5)
			{
				game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.ENDLESSTIER5);
			}
		}
		else if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_ENDLESSLAYER)
		{
			// Trigger endless area achievment
			nextEndState = CMenuEnd.eEndState.END_UNLOCK;
			nextPauseState = CMenuPause.ePauseState.PAUSE_UNLOCK;

			// Layer achievements depend on TierIndex, not TierNumber; only indices 2 and 3 have
			// one.
			if (unlock.TierIndex == 2)
			{
				game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.CAREERSUBWAYS);
			}
			else if (unlock.TierIndex == 3)
			{
				game.RewardManager.UpdateSocialAchievement(CRewardManager.eSocialAchievement.CAREERROOFTOPS);
			}
		}
		else
		{
			// All other unlocks lead to the plain unlock follow-up screens.
			nextEndState = CMenuEnd.eEndState.END_UNLOCK;
			nextPauseState = CMenuPause.ePauseState.PAUSE_UNLOCK;
		}

		UnlockFx.Play(true);
		// Disabling the button and setting doClose hands the rest of the close to Update.
		UnlockButton.interactable = false;
		doClose = true;
		closeTime = Time.time + 0.4f;
	}

	/// <summary>
	/// Final destinations once every unlock is claimed; Update maps each one to a menu manager
	/// state.
	/// </summary>
	private enum eAllUnlocksDoneAction
	{
		CONTINUE,
		MAIN,
		SPOT,
		SHOP,
	}
}
