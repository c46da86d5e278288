/*
 * Drives the ad screen shown between runs. When SetState enters AD_OPENING it picks what to show,
 * AD_OPEN shows it, and AD_CLOSED hands control back to the front end, entry, end or pause menu.
 * The choice starts as an IronSource interstitial or rewarded video, based on menu state and
 * continue context, and may be swapped for an in-house tip, review prompt, sponsor popup or paid
 * special offer. If IronSource has no ad ready or fails to show one, adType falls back to the
 * in-house interstitial or reward and showOurAd presents it. IronSource callbacks and the close
 * buttons finish by moving to AD_CLOSING, and interstitials pass through the remove-ads offer
 * first. Initialize must run before SetState or the handlers, since they read game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CMenuAd : MonoBehaviour {
  /// <summary>
  /// Outcome of the last ad. Finished is the value this class sets, and AD_CLOSED grants the
  /// reward-ad credit only when it is Finished.
  /// </summary>
  public enum eAdResult {
    Failed,
    Skipped,
    Finished
  }

  /// <summary>
  /// Lifecycle of the ad screen. AD_OPENING and AD_CLOSING are transient: inside SetState they move
  /// straight on to AD_OPEN or AD_CLOSED.
  /// </summary>
  public enum eAdState {
    AD_OPENING,
    AD_OPEN,
    AD_CLOSING,
    AD_CLOSED,
    AD_OFF
  }

  /// <summary>
  /// What is being shown. UNITY_ values go to IronSource, OUR_ values are in-house panels, and NONE
  /// skips straight to AD_CLOSED.
  /// </summary>
  public enum eAdType {
    NONE,
    UNITY_INTERSTITIAL,
    UNITY_REWARD,
    OUR_TIP,
    OUR_POPUP,
    OUR_SPECIALOFFER,
    OUR_INTERSITIAL,
    OUR_REWARD,
    OUR_REVIEW
  }

  /// <summary>
  /// Values match the index stored in recievedContinueRewardIndex and the order of
  /// PreAdContinuAdRewardIcons; NONE is -1, the value meaning no reward is pending.
  /// </summary>
  private enum eBailContinueAdReward {
    NONE = -1,
    COINS_SMALL = 0,
    COINS_MEDIUM,
    COINS_LARGE,
    COINS_XLARGE,
    COINS_XXLARGE,
    COINS_XXXLARGE,
    DRINK_SINGLE,
    DRINKS_SMALL,
    DRINKS_MEDIUM,
    CRATE_COMMON,
    CRATE_RARE,
    CRATE_EPIC
  }

  public GameObject PreAdPanel;

  public GameObject PreAdBootText;
  public GameObject PreAdContinueText;
  public GameObject PreAdRewardsText;
  public GameObject PreAdContinueRewardPanel;
  /// <summary>
  /// Indexed by the continue reward index; only the icon whose position equals that index is
  /// enabled.
  /// </summary>
  public GameObject[] PreAdContinuAdRewardIcons;

  public GameObject TipsPanel;
  public TextMeshProUGUI TipText;

  public GameObject OurAdPanel;
  public GameObject OurAdSponsorAd;
  public Button OurAdSponsorAdSkipButton;
  public Button OurAdSkipButton;
  public TextMeshProUGUI OurAdSkipText;

  public GameObject OurAdNoCloudSavePanel;

  public GameObject ReviewPanel;

  public GameObject RemoveAdsPanel;

  public GameObject SpecialOfferPanel;
  public TextMeshProUGUI SpecialOfferHeader;
  public TextMeshProUGUI SpecialOfferUpsell;
  public TextMeshProUGUI SpecialOfferName;
  public TextMeshProUGUI SpecialOfferDescription;
  public TextMeshProUGUI SpecialOfferCost;
  public GameObject SpecialOfferCoins;
  public GameObject SpecialOfferDrinks;
  public GameObject SpecialOfferGems;
  public GameObject SpecialOfferCoinItem;
  public GameObject SpecialOfferDrinkItem;
  public GameObject SpecialOfferGemItem;
  public GameObject SpecialOfferPurchased;
  public GameObject SpecialOfferUnavailable;

  /// <summary>
  /// Starts at AD_OFF, and Initialize sets AD_OFF again, so after setup adStatePrevious is AD_OFF
  /// too.
  /// </summary>
  private eAdState adState = eAdState.AD_OFF;
  /// <summary>
  /// Because SetState recurses, this reads AD_OPENING after an ad opens and AD_CLOSING after it
  /// closes.
  /// </summary>
  private eAdState adStatePrevious;
  private eAdType adType;
  /// <summary>
  /// Set to Finished by the rewarded callback and by closing an in-house panel; read in AD_CLOSED
  /// to decide the reward-ad credit.
  /// </summary>
  private eAdResult adResultPrevious;
  private CGame game;
  /// <summary>
  /// Item offered by the special offer or remove-ads panel. The buy button purchases its Id, so it
  /// must be set before either panel shows.
  /// </summary>
  private CConsumableItem specialOfferItem;
  private string[] specialOfferUpsell = {"Amazing", "Awesome", "Insane", "So Crazy", "Wow!", "Look!"};
  private InternetReachabilityVerifier netVerification;
  /// <summary>
  /// Index of a pending continue reward, or -1 when there is none; it is cast through int before
  /// being matched against eBailContinueAdReward.
  /// </summary>
  private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt recievedContinueRewardIndex = -1;

  public eAdState AdState {
    get { return adState; }
  }

  public eAdState AdStatePrevious {
    get { return adStatePrevious; }
  }

  public eAdResult AdResultPrevious {
    get { return adResultPrevious; }
  }

  /// <summary>
  /// Stores the reward to grant when a rewarded video finishes. The value is an
  /// eBailContinueAdReward index, and -1 clears it.
  /// </summary>
  public void SetRecievedContinueRewardIndex(int index) {
    recievedContinueRewardIndex = index;
  }

  /// <summary>
  /// Must run before SetState. Caches game and the reachability checker, subscribes the four
  /// IronSource callbacks, then hides the screen via AD_OFF.
  /// </summary>
  public void Initialize(CGame _game) {
    game = _game;
    netVerification = InternetReachabilityVerifier.Instance;
    IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
    IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
    IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
    IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
    SetState(eAdState.AD_OFF);
  }

  /// <summary>
  /// Records the old state, then acts on the new one. The AD_OPENING and AD_CLOSING cases call
  /// SetState again, so one call can pass through several states and leave adStatePrevious at the
  /// last intermediate state.
  /// </summary>
  public void SetState(eAdState state) {
    adStatePrevious = adState;
    adState = state;

    switch(adState) {
      // Hides every sub-panel except the pre-ad panel, so the panel for the chosen ad is the only
      // one shown later.
      case eAdState.AD_OPENING:
        PreAdPanel.SetActive(true);
        PreAdContinueRewardPanel.SetActive(false);
        TipsPanel.SetActive(false);
        ReviewPanel.SetActive(false);
        OurAdPanel.SetActive(false);
        RemoveAdsPanel.SetActive(false);
        SpecialOfferPanel.SetActive(false);

        // UNITY TESTING
        if(game.CareerManager.IsTesting()) {
          // In career testing mode no ad is chosen, so the flow goes straight to AD_CLOSED.
          adType = eAdType.NONE;
        } else {
          // Defaults to a rewarded video. The front end, pause with GETREWARDS, and end-of-run
          // contexts other than AD or DRINK turn it into an interstitial. Example: MENU_END with
          // DRINK gives NONE; MENU_END with AD stays UNITY_REWARD.
          adType = eAdType.UNITY_REWARD;
          if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND) {
            adType = eAdType.UNITY_INTERSTITIAL;
          } else if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE) {
            if(game.ContinueContext == CGame.eContinueContext.GETREWARDS) {
              adType = eAdType.UNITY_INTERSTITIAL;
            }
          } else if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END) {
            if(game.ContinueContext == CGame.eContinueContext.DRINK) {
              adType = eAdType.NONE;
            } else if(game.ContinueContext != CGame.eContinueContext.AD) {
              adType = eAdType.UNITY_INTERSTITIAL;
            }
          }
        }

        // OUR ADS GO HERE
        if(adType == eAdType.UNITY_INTERSTITIAL) {
          // Only interstitials can be swapped for in-house content. Outside the front end, a run
          // that ends below the ad threshold gets a tip. Players who removed ads get a review
          // prompt, a special offer or nothing. Otherwise, on the end screen a sponsor popup or
          // review may replace the interstitial.
          if(game.MenuManager.MenuState != CMenuManager.eMenuState.MENU_FRONTEND && !game.IsPlayerOverAdThreshold()) { // player has died within first couple seconds of run
            adType = eAdType.OUR_TIP;
          } else if(game.SaveManager.Save.RemovedAds) {
            if(trySetReview()) {
              adType = eAdType.OUR_REVIEW;
            } else if(trySetSpecialOffer()) {
              adType = eAdType.OUR_SPECIALOFFER;
            } else {
              adType = eAdType.NONE;
            }
          } else if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END) {
            if(game.ShouldSwapEndInterstitialWithOurAd()) {
              adType = eAdType.OUR_POPUP;
            } else if(trySetReview()) {
              adType = eAdType.OUR_REVIEW;
            }
          }
        }

        // IF WE HAVE AN AD ON DECK, SET THE STATE AND SHOW IT
        if(adType != eAdType.NONE) {
          // Shows the chosen ad through a nested SetState call; with NONE the flow goes straight
          // to the return-to-menu logic in AD_CLOSED.
          SetState(eAdState.AD_OPEN);
        } else {
          SetState(eAdState.AD_CLOSED);
        }
      break;
      case eAdState.AD_OPEN:
        gameObject.SetActive(true);
        PreAdBootText.SetActive(false);
        PreAdContinueText.SetActive(false);
        PreAdRewardsText.SetActive(false);

        // LAUNCH THE AD
        if(adType == eAdType.OUR_SPECIALOFFER) {
          showSpecialOffer(specialOfferItem);
        } else {
          if(adType == eAdType.UNITY_INTERSTITIAL || adType == eAdType.UNITY_REWARD) {
            bool unityAdShown = false;
            // IronSource is used only when the reachability checker reports NetVerified and the
            // SDK has an ad ready; otherwise unityAdShown stays false.
            if(adType == eAdType.UNITY_INTERSTITIAL && netVerification.status == InternetReachabilityVerifier.Status.NetVerified && IronSource.Agent.isInterstitialReady()) {
              unityAdShown = true;
              IronSource.Agent.showInterstitial();
            } else if(adType == eAdType.UNITY_REWARD && netVerification.status == InternetReachabilityVerifier.Status.NetVerified && IronSource.Agent.isRewardedVideoAvailable()) {
              unityAdShown = true;
              IronSource.Agent.showRewardedVideo();
              // When a continue reward is pending, the pre-ad panel shows its icon while the
              // rewarded video plays.
              if(recievedContinueRewardIndex != -1) {
                for(int i=0; i<PreAdContinuAdRewardIcons.Length; i++) {
                  PreAdContinuAdRewardIcons[i].SetActive(i == recievedContinueRewardIndex);
                }
                PreAdContinueRewardPanel.SetActive(true);
              }
            }

            // OVERRIDE AD TO SPONSORED IF UNITY AD FAILED, ELSE SHOW RELEVANT PREAD TEXT ON SUCCESS
            if(!unityAdShown) {
              // The fallback keeps the interstitial/reward distinction, so an in-house reward
              // still earns the reward-ad credit on close.
              if(adType == eAdType.UNITY_INTERSTITIAL) {
                adType = eAdType.OUR_INTERSITIAL;
              } else if(adType == eAdType.UNITY_REWARD) {
                adType = eAdType.OUR_REWARD;
              }
            }
            // Picks one of three pre-ad texts: boot text on the front end, rewards text when
            // rewards are pending or being collected, and continue text otherwise. Rewarded videos
            // always use the continue text.
            if(adType == eAdType.UNITY_INTERSTITIAL || adType == eAdType.OUR_INTERSITIAL) {
              if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND) {
                PreAdBootText.SetActive(true);
              } else if(game.ContinueContext == CGame.eContinueContext.GETREWARDS || hasWaitingReward()) {
                PreAdRewardsText.SetActive(true);
              } else {
                PreAdContinueText.SetActive(true);
              }
            } else {
              PreAdContinueText.SetActive(true);
            }
          }
          // OTHERWISE PRESENT THE OUR AD
          if(adType != eAdType.UNITY_INTERSTITIAL && adType != eAdType.UNITY_REWARD) {
            // Reached for every OUR_ type, including the fallbacks set just above.
            showOurAd();
          }
        }
      break;
      case eAdState.AD_CLOSING:
        // Closing has no work of its own and passes straight to AD_CLOSED.
        SetState(eAdState.AD_CLOSED);
      break;
      case eAdState.AD_CLOSED:
        // give rewards when applicable
        if(adType == eAdType.UNITY_REWARD || adType == eAdType.OUR_REWARD) {
          // Reward ads grant the watched credit only when the last result is Finished.
          if(adResultPrevious == eAdResult.Finished) {
            game.SetWatchedRewardAd();
          }
        }

        // move to relevant screen and end ad state
        if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_FRONTEND) {
          // Returns to the menu that opened the ad. On the end screen, and on pause with
          // GETREWARDS, the run is finalized with OnEndRun before the unlock state. The object
          // stays active here; only AD_OFF deactivates it.
          game.MenuManager.menuFrontEnd.SetState(CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN);
        } else if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY && game.MenuManager.menuEntry.EntryStatePrevious == CMenuEntry.eEntryState.ENTRY_UPSELL) {
          game.MenuManager.menuEntry.SetState(CMenuEntry.eEntryState.ENTRY_UPSELL);
        } else if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY && game.MenuManager.menuEntry.EntryStatePrevious == CMenuEntry.eEntryState.ENTRY_RUNSTATS) {
          game.MenuManager.menuEntry.SetState(CMenuEntry.eEntryState.ENTRY_RUNSTATS);
        } else if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END) {
          game.OnEndRun();
          game.MenuManager.menuEnd.SetState(CMenuEnd.eEndState.END_UNLOCK);
        } else if(game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_PAUSE && game.ContinueContext == CGame.eContinueContext.GETREWARDS) {
          game.OnEndRun();
          game.MenuManager.menuPause.SetState(CMenuPause.ePauseState.PAUSE_UNLOCK);
        }
      break;
      case eAdState.AD_OFF:
        gameObject.SetActive(false);
      break;
    }
  }

  /******* ALL THINGS SET BELOW FOR OUR AD SPACE *******/

  private bool hasWaitingReward() {
    // Counts completed active goals and returns true if the run earned anything to collect: all
    // letters, run coins or drinks, crates, any completed goal, or enough endless checks for the
    // next epic crate.
    int goalsCompleted = 0;
    List<CGoal> goals = game.GoalManager.activeGoals;
    for(int i=0; i<goals.Count; i++) {
      if(goals[i].Completed)
        goalsCompleted++;
    }
    // Example: 2 completed goals plus 5 saved checks gives 7, which returns true when the next
    // epic crate needs 7 or fewer tokens.
    int endlessChecksToGive = goalsCompleted + game.SaveManager.Save.EndlessChecks;
    if(game.RewardManager.GotAllLettersThisRun || game.InventoryManager.RunCoins > 0 || game.InventoryManager.RunDrinks > 0 || game.RewardManager.CratesPickedUp > 0 || goalsCompleted > 0 || endlessChecksToGive >= game.RewardManager.TokensToNextEpicCrate) {
      return(true);
    }

    return(false);
  }

  private bool trySetReview() {
    // A review prompt needs a career run on the end screen that reached the finish line, passed
    // the ad threshold and did not already beat the current spot, with no review completed before.
    if(!game.SaveManager.Save.CompletedReview && game.GameMode == CGame.eGameMode.MODE_CAREER && game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END && game.CareerManager.HitFinishLine && game.IsPlayerOverAdThreshold() && !game.CareerManager.CurrentSpot.Beaten) {
      int goalsCompleted = 0;
      List<CGoal> goals = game.GoalManager.activeGoals;
      for(int i=0; i<goals.Count; i++) {
        if(goals[i].Completed)
          goalsCompleted++;
      }
      // Even with exactly three goals completed, Random.value must exceed 0.333, so about two in
      // three eligible runs see the prompt.
      if(goalsCompleted == 3) {
        if(Random.value > 0.333f) {
          return(true);
        }
      }
    }
    return(false);
  }

  private bool trySetSpecialOffer() {
    // Cleared first so that a failed roll leaves it null and the method returns false.
    specialOfferItem = null;
    // A first roll against ChanceOfPaidCustomerOffer gates any offer. A second roll splits it 40%
    // coins, 40% drinks and 20% gems.
    if(Random.value < game.ChanceOfPaidCustomerOffer) {

      float rand = Random.value;

      // coins
      if(rand < 0.4f) {
        CConsumableItem coinItem;
        int coins = game.RewardManager.GetTotalGoalProgress();

        // Lower goal progress selects a higher index into CoinSpecialItems. Example: progress 50
        // is over 40 and at most 60, so index 2.
        if(coins <= 20) {
          coinItem = game.ShopManager.CoinSpecialItems[4];
        } else if(coins <= 40) {
          coinItem = game.ShopManager.CoinSpecialItems[3];
        } else if(coins <= 60) {
          coinItem = game.ShopManager.CoinSpecialItems[2];
        } else if(coins <= 80) {
          coinItem = game.ShopManager.CoinSpecialItems[1];
        } else {
          coinItem = game.ShopManager.CoinSpecialItems[0];
        }

        rand = Random.value;
        // Offered only when the player's coins plus this run's coins are below the pack amount.
        // Example: 300 + 50 against a 500 pack offers it.
        if(game.InventoryManager.Coins + game.InventoryManager.RunCoins < coinItem.Amount) {
          specialOfferItem = coinItem;
        }
      // drinks
      } else if(rand < 0.8f) {
        CConsumableItem drinkItem;
        int coins = game.RewardManager.GetTotalGoalProgress();

        // Same idea in thirds: progress 20 picks DrinkSpecialItems[2], 50 picks [1], and 90 picks
        // [0].
        if(coins <= 33) {
          drinkItem = game.ShopManager.DrinkSpecialItems[2];
        } else if(coins <= 66) {
          drinkItem = game.ShopManager.DrinkSpecialItems[1];
        } else {
          drinkItem = game.ShopManager.DrinkSpecialItems[0];
        }

        rand = Random.value;
        if(game.InventoryManager.Drinks + game.InventoryManager.RunDrinks < drinkItem.Amount) {
          specialOfferItem = drinkItem;
        }
      // gems
      } else {
        rand = Random.value;
        // The gem offer appears only when the player's gems are below the cost of the crate pack
        // at index 2.
        if(game.InventoryManager.Gems < game.ShopManager.CratePackItems[2].Cost) {
          specialOfferItem = game.ShopManager.GemSpecialItem;
        }
      }
    }

    return(specialOfferItem != null);
  }

  /// <summary>
  /// Resets the skip button and the no-cloud-save panel first, then shows the tip panel, review
  /// panel or sponsor ad panel for the current adType.
  /// </summary>
  private void showOurAd() {
    PreAdPanel.SetActive(false);
    OurAdSkipText.text = "Skip";
    OurAdSkipButton.interactable = true;
    OurAdNoCloudSavePanel.SetActive(false);

    if(adType == eAdType.OUR_TIP) {
      TipText.text = game.NewsManager.GetLoadingTip();
      TipsPanel.SetActive(true);
    } else if(adType == eAdType.OUR_REVIEW) {
      ReviewPanel.SetActive(true);
    } else {
      OurAdSponsorAd.SetActive(true);
      // In-house interstitials and rewards lock both skip buttons and start a countdown taken from
      // game settings; the sponsor popup's skip button works at once.
      if(adType == eAdType.OUR_INTERSITIAL || adType == eAdType.OUR_REWARD) {
        int skipTime = game.SponsorAdInterstitialTime;
        if(adType == eAdType.OUR_REWARD) {
          skipTime = game.SponsorAdRewardTime;
        }

        OurAdNoCloudSavePanel.SetActive(true);
        OurAdSkipButton.interactable = false;
        OurAdSponsorAdSkipButton.interactable = false;
        StartCoroutine(ourAdTimer(skipTime));
      }
      OurAdPanel.SetActive(true);
    }
  }

  /// <summary>
  /// Counts down on the skip text once a second, then unlocks both skip buttons. Example: delay 3
  /// shows 3, 2, 1 over three seconds; a delay of 0 unlocks immediately.
  /// </summary>
  private IEnumerator ourAdTimer(int delay) {
    while(delay > 0) {
      OurAdSkipText.text = delay.ToString();
      yield return new WaitForSeconds(1f);
      delay--;
    }

    OurAdSkipText.text = "Skip";
    OurAdSkipButton.interactable = true;
    OurAdSponsorAdSkipButton.interactable = true;
  }

  /// <summary>
  /// Marks the review done as soon as the store page opens, without checking that a review was
  /// left.
  /// </summary>
  public void btnReviewUs() {
    Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app&hl=en");
    game.SaveManager.Save.CompletedReview = true;
  }

  /// <summary>
  /// Shared close handler for the tip, review and sponsor panels.
  /// </summary>
  public void btnCloseOurAdOrTip() {
    game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);

    TipsPanel.SetActive(false);
    OurAdPanel.SetActive(false);
    ReviewPanel.SetActive(false);

    // Closing an in-house interstitial opens the remove-ads offer instead of closing the ad; that
    // panel closes later through btnCloseSpecialOffer.
    if(adType == eAdType.OUR_INTERSITIAL) {
      showRemoveAds(game.ShopManager.GemSpecialItem);
    } else {
      // Only in the editor does closing grant the continue reward here; on device it comes from
      // RewardedVideoAdRewardedEvent.
      if(Application.isEditor) {
        giveAdContinueReward();
      }
      // Set to Finished whenever the panel is closed, so closing an OUR_REWARD earns the reward-ad
      // credit in AD_CLOSED.
      adResultPrevious = eAdResult.Finished;
      SetState(eAdState.AD_CLOSING);
    }
  }

  /// <summary>
  /// Sets the item the buy button will purchase, so the remove-ads panel reuses the special offer
  /// purchase path.
  /// </summary>
  private void showRemoveAds(CConsumableItem item) {
    specialOfferItem = item;
    
    RemoveAdsPanel.SetActive(true);
  }

  /// <summary>
  /// Hides all three category headers and item graphics, then shows the pair that matches the item
  /// type.
  /// </summary>
  private void showSpecialOffer(CConsumableItem item) {
    specialOfferItem = item;
    SpecialOfferCoins.SetActive(false);
    SpecialOfferDrinks.SetActive(false);
    SpecialOfferGems.SetActive(false);
    SpecialOfferCoinItem.SetActive(false);
    SpecialOfferDrinkItem.SetActive(false);
    SpecialOfferGemItem.SetActive(false);
    SpecialOfferPurchased.SetActive(false);

    StringBuilder sb = new StringBuilder();
    sb.Append("Looks like you could use some more ");
    sb.Append(item.DisplayType);
    sb.Append("!");
    SpecialOfferHeader.text = sb.ToString();
    // Random.Range with ints excludes the upper bound, so any of the six upsell lines can be
    // picked.
    SpecialOfferUpsell.text = specialOfferUpsell[Random.Range(0 , specialOfferUpsell.Length)];
    SpecialOfferName.text = item.DisplayName;
    if(item.Type == CShopManager.eConsumableItemType.SHOP_GEMSPECIAL_S) {
      SpecialOfferGems.SetActive(true);
      SpecialOfferGemItem.SetActive(true);
    } else if(item.Type >= CShopManager.eConsumableItemType.SHOP_COINSPECIAL_XXL && item.Type <= CShopManager.eConsumableItemType.SHOP_COINSPECIAL_S) {
      SpecialOfferCoins.SetActive(true);
      SpecialOfferCoinItem.SetActive(true);
    } else if(item.Type >= CShopManager.eConsumableItemType.SHOP_DRINKSPECIAL_L && item.Type <= CShopManager.eConsumableItemType.SHOP_DRINKSPECIAL_S) {
      SpecialOfferDrinks.SetActive(true);
      SpecialOfferDrinkItem.SetActive(true);
    }

    sb = new StringBuilder();
    sb.Append("Stock up an extra ");
    sb.Append(item.Amount);
    sb.Append(item.DisplayType);
    SpecialOfferDescription.text = sb.ToString();
    SpecialOfferCost.text = item.DisplayCost;

    // The unavailable cover shows when purchases are unavailable, except in the editor.
    SpecialOfferUnavailable.SetActive(!game.PurchasesAvailable && !Application.isEditor);
    SpecialOfferPanel.SetActive(true);
  }

  /// <summary>
  /// After a purchase, closes the ad if the remove-ads panel is open; otherwise it marks the
  /// special offer purchased and leaves the panel open for the player to close.
  /// </summary>
  public void BoughtSpecialOffer() {
    if(RemoveAdsPanel.activeSelf) {
      btnCloseSpecialOffer();
    } else if(SpecialOfferPanel.activeSelf) {
      SpecialOfferPurchased.SetActive(true);
    }
  }

  /// <summary>
  /// Purchases specialOfferItem, so showSpecialOffer or showRemoveAds must have set it first.
  /// </summary>
  public void btnBuySpecialOffer() {
    game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);

    game.ShopManager.IapManager.InitiatePurchase(specialOfferItem.Id);
  }

  /// <summary>
  /// Close handler for both the special offer and remove-ads panels; adResultPrevious is left
  /// unchanged.
  /// </summary>
  public void btnCloseSpecialOffer() {
    game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);

    SetState(eAdState.AD_CLOSING);
  }

  /// <summary>
  /// After an IronSource interstitial closes, the remove-ads offer follows, the same as on the
  /// in-house interstitial path.
  /// </summary>
  private void InterstitialAdClosedEvent() {
    PreAdPanel.SetActive(false);
    showRemoveAds(game.ShopManager.GemSpecialItem);
  }

  /// <summary>
  /// Switches to the in-house interstitial, which also makes btnCloseOurAdOrTip show the remove-ads
  /// offer afterward.
  /// </summary>
  private void InterstitialAdShowFailedEvent(IronSourceError error) {
    adType = eAdType.OUR_INTERSITIAL;
    showOurAd();
  }

  /// <summary>
  /// Grants the pending continue reward, then closes as Finished so AD_CLOSED also gives the
  /// watched credit.
  /// </summary>
  private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement) {
    giveAdContinueReward();
    adResultPrevious = eAdResult.Finished;
    SetState(eAdState.AD_CLOSING);
  }

  /// <summary>
  /// Maps the stored index to a coin, drink or crate grant, then resets it to -1 so the reward is
  /// given at most once.
  /// </summary>
  private void giveAdContinueReward() {
    if(recievedContinueRewardIndex != -1) {
      // Any index outside 0 to 11 matches no case and is cleared without a grant.
      switch((eBailContinueAdReward)(int)recievedContinueRewardIndex) {
        case eBailContinueAdReward.COINS_SMALL:
          game.InventoryManager.GetAdRewardCoins(CUnlock.eUnlockType.UNLOCK_ADCOINSMALL);
        break;
        case eBailContinueAdReward.COINS_MEDIUM:
          game.InventoryManager.GetAdRewardCoins(CUnlock.eUnlockType.UNLOCK_ADCOINMEDIUM);
        break;
        case eBailContinueAdReward.COINS_LARGE:
          game.InventoryManager.GetAdRewardCoins(CUnlock.eUnlockType.UNLOCK_ADCOINLARGE);
        break;
        case eBailContinueAdReward.COINS_XLARGE:
          game.InventoryManager.GetAdRewardCoins(CUnlock.eUnlockType.UNLOCK_ADCOINXLARGE);
        break;
        case eBailContinueAdReward.COINS_XXLARGE:
          game.InventoryManager.GetAdRewardCoins(CUnlock.eUnlockType.UNLOCK_ADCOINXXLARGE);
        break;
        case eBailContinueAdReward.COINS_XXXLARGE:
          game.InventoryManager.GetAdRewardCoins(CUnlock.eUnlockType.UNLOCK_ADCOINXXXLARGE);
        break;
        case eBailContinueAdReward.DRINK_SINGLE:
          game.InventoryManager.GetAdRewardDrinks(CUnlock.eUnlockType.UNLOCK_ADDRINKSINGLE);
        break;
        case eBailContinueAdReward.DRINKS_SMALL:
          game.InventoryManager.GetAdRewardDrinks(CUnlock.eUnlockType.UNLOCK_ADDRINKSMALL);
        break;
        case eBailContinueAdReward.DRINKS_MEDIUM:
          game.InventoryManager.GetAdRewardDrinks(CUnlock.eUnlockType.UNLOCK_ADDRINKMEDIUM);
        break;
        case eBailContinueAdReward.CRATE_COMMON:
          game.RewardManager.GetAdRewardCrate(CUnlock.eUnlockType.UNLOCK_ADCRATECOMMON);
        break;
        case eBailContinueAdReward.CRATE_RARE:
          game.RewardManager.GetAdRewardCrate(CUnlock.eUnlockType.UNLOCK_ADCRATERARE);
        break;
        case eBailContinueAdReward.CRATE_EPIC:
          game.RewardManager.GetAdRewardCrate(CUnlock.eUnlockType.UNLOCK_ADCRATEEPIC);
        break;
      }
      recievedContinueRewardIndex = -1;
    }
  }

  private void RewardedVideoAdShowFailedEvent(IronSourceError error) {
    if(!Application.isEditor) { // dont want to revoke for testing purposes
      recievedContinueRewardIndex = -1; // since ad failed, dont allow player to have reward
    }
    // Falls back to the in-house reward; closing it still counts as Finished.
    adType = eAdType.OUR_REWARD;
    showOurAd();
  }
}
