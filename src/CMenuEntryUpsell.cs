/*
 * Runs the perk screen shown before a run as a state machine (OPENING, OPEN, CLOSING, CLOSED, OFF)
 * driven by SetState, which calls itself to pass OPENING into OPEN and CLOSING into CLOSED. On a
 * fresh open it fills a pool of perk indices, spawns one item button per remaining slot, and
 * Update reveals the slots one at a time on a delay timer, giving random unused perks to slots not
 * yet revealed. Buy handlers charge the inventory and apply the perk at once. Ad handlers record
 * adContext and the chosen item, then close into the ad entry state; the reward is applied when
 * SetState reopens after a finished ad. Permanent start-speed and start-layer perks appear only in
 * endless mode, and once every slot and both permanent groups are used the screen continues to
 * loading by itself.
 */
using System.Collections.Generic;
using UnityEngine; 
using UnityEngine.Analytics;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

public class CMenuEntryUpsell : MonoBehaviour
{
	/// <summary>
	/// Records which reward is pending while the ad entry state runs, so the OPEN case of SetState
	/// can apply it on return.
	/// </summary>
	private enum eAdContext
	{
		AD_FOR_PERK = 0,
		AD_FOR_PERMANENTPERK,
		AD_FOR_RESPIN
	}

	public enum eUpsellState
	{
		UPSELL_OPENING = 0,
		UPSELL_OPEN,
		UPSELL_CLOSING,
		UPSELL_CLOSED,
		UPSELL_OFF
	}
	public eUpsellState UpsellState {  get { return upsellState; } }
	public eUpsellState UpsellStatePrevious {  get { return upsellStatePrevious; } }

	public bool IncludeBackdrop;
	public string menuTitle;

	public GameObject PermanentPerksPanel;
	/// <summary>
	/// Parallel arrays indexed by permanent perk slot; usePermanentPerk treats slots 0 and 1 as the
	/// start-speed tiers and 2 and 3 as the start-layer choices. SetState walks
	/// PermanentPerkButtons.Length across the buy, ad and purchased arrays, so they must be at
	/// least that long.
	/// </summary>
	public GameObject[] PermanentPerkButtons;
	public ParticleSystem[] PermanentPerkFx;
	public UIPopScale[] PermanentPerkPops;
	public GameObject[] PermanentPerkPurchaseButtons;
	public Button[] PermanentPerkWatchAdButtons;
	public GameObject[] PermanentPerkWatchAdNoInternetPanels;
	public GameObject[] PermanentPerkPurchasedPanels;
	public TextMeshProUGUI[] PermanentPerkUseCosts;

    public RectTransform perksPanel;
    public GameObject perkPrefab;

	public TextMeshProUGUI[] LocalizedTexts;

	/// <summary>
	/// Starts at OFF; SetState copies it into upsellStatePrevious before each change.
	/// </summary>
	private eUpsellState upsellState = eUpsellState.UPSELL_OFF;
	private eUpsellState upsellStatePrevious;
	/// <summary>
	/// Entry state passed to menuEntry when this screen reaches CLOSED: ENTRY_AD for ad requests,
	/// ENTRY_LOADING from btnOk.
	/// </summary>
	private CMenuEntry.eEntryState nextEntryState;
	private CGame game;
	private CMenuEntry menuEntry;
	private CMenuHeader menuHeader;
	private CMenuFooter menuFooter;
	private GameObject backdrop;

	/// <summary>
	/// perks holds the buttons in the current slots; usedPerks keeps bought buttons across a respin
	/// so they stay on screen until btnOk destroys them.
	/// </summary>
	private List<CMenuEntryUpsellItemButton> perks;
    List<CMenuEntryUpsellItemButton> usedPerks;

	private eAdContext adContext;
	/// <summary>
	/// Permanent slot chosen by the last buy or watch-ad press; usePermanentPerk switches on it,
	/// and -1 matches no case.
	/// </summary>
	private int adPerkIndex;
	private CMenuEntryUpsellItemButton perkButton;
	/// <summary>
	/// Both must be true, together with zero remaining slots, for shouldAutoContinue; outside
	/// endless mode they start true so only the random slots matter.
	/// </summary>
	private bool usedTierPerk;
	private bool usedLayerPerk;

	/// <summary>
	/// Gates every buy and watch-ad handler; set when the last slot is revealed or when returning
	/// from an ad.
	/// </summary>
	private bool randomizingFinished;
	/// <summary>
	/// Set by any coin purchase so CLOSED saves the game; cleared on a fresh open.
	/// </summary>
	private bool saveOnExit;

	private InternetReachabilityVerifier netVerification;

    /// <summary>
    /// Random slots still to buy; starts at maxDisplayedPerks and drops by one per used perk, so a
    /// respin after one purchase spawns only two new buttons.
    /// </summary>
    private ObscuredInt remainingDisplayedPerks;
	private ObscuredInt displayedPerkIndex;
	/// <summary>
	/// One flag per slot; Update treats a slot as revealed when its flag is true and keeps
	/// re-randomizing the others.
	/// </summary>
	private ObscuredBool[] displayedPerks;
	private float displayPerkDelay = 0.3f;
	private float transitionTime;
    private List<int> availablePerkIndices;
    /// <summary>
    /// Slot count; the reveal sounds in Update and the purchase sounds in usePerk are keyed to
    /// positions 0 to 2 and counts 2 to 0, which matches three.
    /// </summary>
    private ObscuredInt maxDisplayedPerks = 3;

    private ObscuredBool maxPerksPurchased;

    /// <summary>
    /// Stores the shared menu objects and fills the permanent cost labels; every state in SetState
    /// uses menuHeader, menuFooter or backdrop, so this must run first.
    /// </summary>
    public void Initialize(CGame _game, CMenuEntry _menuEntry, CMenuHeader _menuHeader, CMenuFooter _menuFooter, GameObject _backdrop)
    {
        game = _game;
        menuEntry = _menuEntry;
        menuHeader = _menuHeader;
        menuFooter = _menuFooter;
        backdrop = _backdrop;

		// -1 means no permanent perk is pending.
		adPerkIndex = -1;

        netVerification = InternetReachabilityVerifier.Instance;

		// Set permanent perk costs
		for(int i = 0; i < PermanentPerkUseCosts.Length; ++i)
		{
			// Label i uses GetPermanentPerkUseCost(i), the same slot numbering btnBuyPermanentPerk
			// charges by.
			PermanentPerkUseCosts[i].text = game.PerksManager.GetPermanentPerkUseCost(i).ToString();
		}

        availablePerkIndices = new List<int>();
        perks = new List<CMenuEntryUpsellItemButton>();
        usedPerks = new List<CMenuEntryUpsellItemButton>();

		game.LanguageManager.AddLocTexts(LocalizedTexts);

        SetState(eUpsellState.UPSELL_OFF);
    }

    /// <summary>
    /// Refills the pool with every index of PerksManager.Perks, resets the slot count to
    /// maxDisplayedPerks and shows the respin cost; a perk removed by usePerk returns on the next
    /// fresh open.
    /// </summary>
    private void initPerkTypes()
    {
        availablePerkIndices.Clear();

        for (int i = 0; i < game.PerksManager.Perks.Count; ++i)
        {
            availablePerkIndices.Add(i);
        }

		// Set respin cost
		menuFooter.upsellRespinCost.text = game.PerksManager.GetRespinCost().ToString();
		remainingDisplayedPerks = maxDisplayedPerks;
    }

    /// <summary>
    /// Replaces the item buttons for a fresh open or a respin and restarts the reveal timer. On a
    /// respin, bought buttons (PurchasedPanel active) move to usedPerks instead of being destroyed,
    /// and only remainingDisplayedPerks new buttons are made: with one perk bought, two fresh
    /// buttons join it.
    /// </summary>
    private void resetPerks(bool isRespin)
    {
        randomizingFinished = false;

        // A fresh open also clears the HUD perk icons and forgets earlier bought buttons.
        if (!isRespin)
        {
            game.MenuManager.menuHud.ClearPerks();

            // clear used perks
            usedPerks.Clear();
        }

        // remove pre-existing perks
        if (perks != null)
        {
            // Walks backwards so RemoveAt does not shift an unvisited element into the current
            // index.
            for (int i = perks.Count - 1; i >= 0; --i)
            {
                if (perks[i] != null && perks[i].gameObject != null)
                {
                    if (perks[i].PurchasedPanel.activeSelf)
                    {
                        usedPerks.Add(perks[i]);
                    }
                    else
                    {
                        perks[i].gameObject.SetActive(false);
                        Destroy(perks[i].gameObject);
                        perks[i] = null;
                    }

                    perks.RemoveAt(i);
                }
            }
        }

        // reset displayed perks
        displayedPerks = new ObscuredBool[remainingDisplayedPerks];
        perks.Clear();
        for (int i = 0; i < remainingDisplayedPerks; ++i)
        {
            displayedPerks[i] = false;

            GameObject _object = game.MenuManager.CreateMenu(perkPrefab, perksPanel);
            perks.Add(_object.GetComponent<CMenuEntryUpsellItemButton>());
        }

        displayedPerkIndex = 0;
        // The first slot is revealed displayPerkDelay seconds after this point.
        transitionTime = Time.time + displayPerkDelay;
        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.PERKSPIN_START);
    }

	/// <summary>
	/// Records the previous state and runs the entry work for the new one; since OPENING and
	/// CLOSING call SetState again, one outside call lands in OPEN or CLOSED within the same frame.
	/// </summary>
	public void SetState(eUpsellState state)
	{
		upsellStatePrevious = upsellState;
		upsellState = state;
		switch(upsellState)
		{
		case eUpsellState.UPSELL_OPENING:
			// tutorial hack
			if(game.GameMode == CGame.eGameMode.MODE_ENDLESS)
			{
				// In these cases the screen is skipped: perks are cleared, the skater is returned
				// and btnOk closes toward loading without reaching OPEN.
				if(game.CareerManager.InTraining || game.CareerManager.InAdvancedTraining || game.BypassEntryMenus)
				{
					saveOnExit = false;

					game.MenuManager.menuHud.ClearPerks();

					game.ReturnToSkating(false);

					btnOk();

					break;
				}
			}

			backdrop.SetActive(IncludeBackdrop);
			menuHeader.Setup(menuTitle, false, false);
			menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);
			// Returning from the ad entry state keeps the existing buttons, pool and flags; only a
			// fresh open rebuilds them.
			if(menuEntry.EntryStatePrevious == CMenuEntry.eEntryState.ENTRY_AD)
			{
				menuFooter.Setup(false, true);
                // The respin panel stays hidden once every slot has been used.
                menuFooter.upsellPanel.SetActive(remainingDisplayedPerks > 0);
				menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_OPENING);

				// ad finished so enable perk purchase buttons
				randomizingFinished = true;
			}
			else
			{
				saveOnExit = false;

				menuFooter.Setup(false, false);
				menuFooter.upsellPanel.SetActive(false);
                for (int i = 0; i < PermanentPerkWatchAdNoInternetPanels.Length; ++i)
                {
                    PermanentPerkWatchAdNoInternetPanels[i].SetActive(false);
                }
				// Endless mode resets all permanent slots to buyable; other modes mark both
				// permanent groups as used so they never hold back auto-continue.
				if(game.GameMode == CGame.eGameMode.MODE_ENDLESS)
				{
					usedTierPerk = false;
					usedLayerPerk = false;

					for(int i = 0; i < PermanentPerkButtons.Length; ++i)
					{
						PermanentPerkButtons[i].SetActive(true);
						PermanentPerkPurchaseButtons[i].SetActive(true);
						PermanentPerkWatchAdButtons[i].gameObject.SetActive(true);
						PermanentPerkPurchasedPanels[i].SetActive(false);
					}
				}
				else
				{
					usedTierPerk = true;
					usedLayerPerk = true;
				}

				// initialize perk types
                initPerkTypes();
				resetPerks(false);
                transitionTime = Time.time + displayPerkDelay;
                game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.PERKSPIN_START);

                // show the game environment
                game.ReturnToSkating(false);
            }

            PermanentPerksPanel.SetActive(game.GameMode == CGame.eGameMode.MODE_ENDLESS);
            menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_OPENING);
			SetState(eUpsellState.UPSELL_OPEN);

            break;
		// Game object is shown here, not in OPENING, so a skipped open stays hidden.
		case eUpsellState.UPSELL_OPEN:
			gameObject.SetActive(true);

			if(menuEntry.EntryStatePrevious == CMenuEntry.eEntryState.ENTRY_AD)
			{
				updateAdButtonStates();

				// The reward is applied only for a Finished ad; cost -1 is what the permanent perk
				// and respin analytics events record for ad rewards.
				if(game.MenuManager.menuAd.AdResultPrevious == CMenuAd.eAdResult.Finished)
				{
					if(adContext == eAdContext.AD_FOR_PERMANENTPERK)
					{
						usePermanentPerk(-1);
					}
					else if(adContext == eAdContext.AD_FOR_PERK)
					{
						usePerk(-1);
					}
					else if(adContext == eAdContext.AD_FOR_RESPIN)
					{
						useRespin(-1);
					}
				}
			}

            // Covers reopening after an ad that used the last remaining slot.
            if(shouldAutoContinue())
            {
                btnOk();
            }

			break;
		case eUpsellState.UPSELL_CLOSING:
			menuFooter.upsellPanel.SetActive(false);
			menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
			menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_CLOSING);
			SetState(eUpsellState.UPSELL_CLOSED);
			break;
		case eUpsellState.UPSELL_CLOSED:
			menuFooter.upsellPanel.SetActive(false);
			// Saves only if a coin purchase happened during this visit.
			if(saveOnExit)
			{		
				game.SaveManager.SaveGame();
			}
			// Hands control back to the entry menu with the state chosen by the caller that
			// started closing.
			menuEntry.SetState(nextEntryState);
			break;
		case eUpsellState.UPSELL_OFF:
			// entry
			menuFooter.upsellPanel.SetActive(false);
			backdrop.SetActive(false);
			menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OFF);
			menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_OFF);
			gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// While OPEN, reveals slots one by one. Until the current slot is revealed, each frame
	/// collects pool indices not held by a revealed slot and draws a random distinct one for every
	/// slot from displayedPerkIndex on, so unrevealed slots keep changing. Example: with slot 0
	/// showing perk 4, slots 1 and 2 draw from the pool without 4, and each draw is removed so they
	/// differ. The pool left after revealed perks must hold at least as many entries as unrevealed
	/// slots.
	/// </summary>
	private void Update ()
	{
		if(upsellState == eUpsellState.UPSELL_OPEN)
		{
            // Stays false until the final slot is revealed, because displayedPerkIndex stops
            // advancing at the last slot.
            if (!displayedPerks[displayedPerkIndex])
            {
                // create list for random index
                List<int> tmpIndices = new List<int>();
                for (int i = 0; i < availablePerkIndices.Count; ++i)
                {
                    bool alreadyDisplayed = false;

                    for(int j = 0; j < displayedPerks.Length; ++j)
                    {
                        if(displayedPerks[j] && perks[j].perkIndex == availablePerkIndices[i])
                        {
                            alreadyDisplayed = true;
                        }
                    }

                    if(!alreadyDisplayed)
                    {
                        tmpIndices.Add(availablePerkIndices[i]);
                    }
                }

                // assign perk info to display object
                for (int i = 0; i < remainingDisplayedPerks; ++i)
                {
                    if (i >= displayedPerkIndex)
                    {
                        // Integer Random.Range excludes the upper bound, so randomIndex is a valid
                        // list position.
                        int randomIndex = Random.Range(0, tmpIndices.Count);
                        int index = tmpIndices[randomIndex];
                        tmpIndices.RemoveAt(randomIndex);

                        perks[i].Initialize(this, game.PerksManager.Perks[index], index);
                    }
                }

                if (Time.time > transitionTime)
                {
                    game.SoundManager.DoSoundTrigger(CSoundManager.eSoundTrigger.COIN);

                    // make sure the first perk doesn't pop out before the second
                    perks[displayedPerkIndex].ToggleButtons(true);

                    displayedPerks[displayedPerkIndex] = true;

                    // Advances to the next slot until the last one; the last reveal enables
                    // purchases, shows the respin footer and checks ad availability.
                    if (displayedPerkIndex < remainingDisplayedPerks - 1)
                    {
                        if (displayedPerkIndex == 0)
                        {
                            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.PERKSPIN_SHOW01);
                        }
                        else if (displayedPerkIndex == 1)
                        {
                            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.PERKSPIN_SHOW02);
                        }

                        ++displayedPerkIndex;
                        transitionTime = Time.time + displayPerkDelay;
                    }
                    else
                    {
                        randomizingFinished = true;
                        game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.PERKSPIN_SHOW03);

                        // display upsell footer
                        menuFooter.Setup(false, true);
                        menuFooter.upsellPanel.SetActive(true);

                        // check state of all watch ad buttons
                        updateAdButtonStates();
                    }
                }
            }
            else
            {
                // Each use pushes transitionTime 999 seconds ahead and pulls it back to 0.5
                // seconds only when auto-continue applies, so this fires half a second after the
                // final use.
                if(shouldAutoContinue() && Time.time > transitionTime)
                {
                    btnOk();
                }
            }
		}
	}

	/// <summary>
	/// Ads count as available in the editor, or when internet reachability is verified and
	/// IronSource reports a rewarded video ready. The one flag drives the permanent ad buttons, the
	/// item ad buttons still in the hierarchy (bought items have theirs hidden) and the respin
	/// button, each paired with its no-internet panel.
	/// </summary>
	private void updateAdButtonStates()
	{
		bool adAvailable = Application.isEditor || (netVerification.status == InternetReachabilityVerifier.Status.NetVerified && IronSource.Agent.isRewardedVideoAvailable());

		for(int i = 0; i < PermanentPerkWatchAdButtons.Length; ++i)
		{
            PermanentPerkWatchAdButtons[i].interactable = adAvailable;
            PermanentPerkWatchAdNoInternetPanels[i].SetActive(!adAvailable);
		}

        for(int i = 0; i < perks.Count; ++i)
        {
            if (perks[i].WatchAdButton.gameObject.activeInHierarchy)
            {
                perks[i].WatchAdButton.interactable = adAvailable;
                perks[i].NoInternetPanel.SetActive(!adAvailable);
            }
        }
        
        menuFooter.upsellRespinButton.interactable = adAvailable;
        menuFooter.upsellRespinNoInternet.SetActive(!adAvailable);
	}

    /// <summary>
    /// Remembers the pressed item and closes into the ad state; usePerk runs for it only after
    /// SetState sees a Finished ad on return.
    /// </summary>
    public void WatchAdPerk(CMenuEntryUpsellItemButton _perkButton)
    {
        if (randomizingFinished)
        {
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
            perkButton = _perkButton;

            adContext = eAdContext.AD_FOR_PERK;

            nextEntryState = CMenuEntry.eEntryState.ENTRY_AD;
            SetState(eUpsellState.UPSELL_CLOSING);
        }
        else
        {
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_DENY);
        }
    }

	/// <summary>
	/// Returns true only when the reveal has finished and the inventory accepted the perk's use
	/// cost; the item button marks itself purchased on true. A press before the reveal ends plays
	/// the deny sound, while a failed charge just returns false.
	/// </summary>
	public bool BuyPerk(CMenuEntryUpsellItemButton _perkButton)
	{
		if(randomizingFinished)
		{
			int cost = (int)game.PerksManager.Perks[_perkButton.perkIndex].UseCost;

			if(game.InventoryManager.TryBuy(cost))
			{
				saveOnExit = true;
				perkButton = _perkButton;

				usePerk(cost);

				return true;
			}

			return false;
		}
		else
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_DENY);
			return false;
		}
	}

	/// <summary>
	/// Applies the perk in perkButton: notifies the perk and goal managers, activates it, removes
	/// one matching pool entry, shows it on the HUD and decrements the slot count. transitionTime
	/// jumps 999 seconds ahead so Update cannot auto-continue until the last step sets a 0.5 second
	/// delay when everything is used.
	/// </summary>
	private void usePerk(int cost)
	{
		transitionTime = Time.time + 999;

        game.PerksManager.UsedPerk();

        game.GoalManager.OnUsePerk();

        game.PerksManager.ActivatePerk(perkButton.perkIndex);

        for (int i = 0; i < availablePerkIndices.Count; ++i)
        {
           // available perks can repeat, so must not compare perk.type to availablePerkIndices[i]
            if(availablePerkIndices[i] == perkButton.perkIndex)
            {
                availablePerkIndices.RemoveAt(i);
                break;
            }
        }

        game.MenuManager.menuHud.SetPerk(perkButton.perkIndex);

        perkButton.OnUsed();
        --remainingDisplayedPerks;

        // Purchase sounds step with the remaining count, from two down to none; at zero the respin
        // panel is hidden.
        if (remainingDisplayedPerks == 2)
        {
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_PERK1);
        }

        if (remainingDisplayedPerks == 1)
        {
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_PERK2);
        }

        if(remainingDisplayedPerks == 0)
        {
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_PERK3);
            menuFooter.upsellPanel.SetActive(false);
        }

        if(shouldAutoContinue())
        {
            transitionTime = Time.time + 0.5f;
        }
    }

	/// <summary>
	/// Stores the slot in adPerkIndex and closes into the ad state; usePermanentPerk runs with cost
	/// -1 on a finished ad.
	/// </summary>
	public void btnWatchAdPermanentPerk(int perkIndex)
	{
		if(randomizingFinished)
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);

			adPerkIndex = perkIndex;

			adContext = eAdContext.AD_FOR_PERMANENTPERK;

			nextEntryState = CMenuEntry.eEntryState.ENTRY_AD;
			SetState(eUpsellState.UPSELL_CLOSING);
		}
		else
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_DENY);
		}
	}
	
	/// <summary>
	/// Charges GetPermanentPerkUseCost for the slot and applies it at once; a failed charge changes
	/// nothing.
	/// </summary>
	public void btnBuyPermanentPerk(int perkIndex)
	{
		if(randomizingFinished)
		{
			int cost = game.PerksManager.GetPermanentPerkUseCost(perkIndex);

			if(game.InventoryManager.TryBuy(cost))
			{
				saveOnExit = true;

				adPerkIndex = perkIndex;

				usePermanentPerk(cost);
			}
		}
		else
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_DENY);
		}
	}

	/// <summary>
	/// Applies permanent slot adPerkIndex. Slots 0 and 1 set the skater's StartSpeedIndex to 1 or 2
	/// and mark the tier group used; slots 2 and 3 set the endless start layer to rooftops or
	/// subways and mark the layer group used. Each choice also hides the buy and ad buttons of its
	/// sibling, so one pick per pair is possible per visit.
	/// </summary>
	private void usePermanentPerk(int cost)
	{
		transitionTime = Time.time + 999;

		string name = string.Empty;

		switch(adPerkIndex)
		{
		case 0:
			PermanentPerkFx[0].Play();
			PermanentPerkPops[0].Pop();
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_HEADSTART);
			PermanentPerkPurchaseButtons[0].SetActive(false);
			PermanentPerkWatchAdButtons[0].gameObject.SetActive(false);
			PermanentPerkPurchasedPanels[0].SetActive(true);

			// tier 1 grants tier 2
			PermanentPerkPurchaseButtons[1].SetActive(false);
			PermanentPerkWatchAdButtons[1].gameObject.SetActive(false);
			game.skater.StartSpeedIndex = 1;
			usedTierPerk = true;

			// analytics
			name = "tier2";

			break;
		case 1:
			PermanentPerkPurchaseButtons[0].SetActive(false);
			PermanentPerkWatchAdButtons[0].gameObject.SetActive(false);
			PermanentPerkFx[1].Play();
			PermanentPerkPops[1].Pop();
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_DOUBLEHEADSTART);
			PermanentPerkPurchaseButtons[1].SetActive(false);
			PermanentPerkWatchAdButtons[1].gameObject.SetActive(false);
			PermanentPerkPurchasedPanels[1].SetActive(true);
			game.skater.StartSpeedIndex = 2;
			usedTierPerk = true;

			// analytics
			name = "tier3";

			break;
		case 2:
			PermanentPerkFx[2].Play();
			PermanentPerkPops[2].Pop();
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_ROOFTOPS);
			PermanentPerkPurchaseButtons[2].SetActive(false);
			PermanentPerkWatchAdButtons[2].gameObject.SetActive(false);
			PermanentPerkPurchasedPanels[2].SetActive(true);

			// layer 1 grants layer 2
			PermanentPerkPurchaseButtons[3].SetActive(false);
			PermanentPerkWatchAdButtons[3].gameObject.SetActive(false);
			game.EndlessManager.StartLayer = CEndlessManager.eLayer.ROOFTOPS;
			usedLayerPerk = true;

			// analytics
			name = "rooftops";

            break;
		case 3:
			PermanentPerkPurchaseButtons[2].SetActive(false);
			PermanentPerkWatchAdButtons[2].gameObject.SetActive(false);
			PermanentPerkFx[3].Play();
			PermanentPerkPops[3].Pop();
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_SUBWAYS);
			PermanentPerkPurchaseButtons[3].SetActive(false);
			PermanentPerkWatchAdButtons[3].gameObject.SetActive(false);
			PermanentPerkPurchasedPanels[3].SetActive(true);
			game.EndlessManager.StartLayer = CEndlessManager.eLayer.SUBWAYS;
			usedLayerPerk = true;

			// analytics
			name = "subways";

            break;
		}
		
		// analytics
		{
			// Cost is -1 when the perk came from an ad.
			string sEvent = "usedPermanentPerk";
			var sParameters = new Dictionary<string, object>();
			sParameters.Add("name", name);
			sParameters.Add("cost", cost);
			Analytics.CustomEvent(sEvent, sParameters);
		}
		
		game.PerksManager.UsedPerk();

		game.GoalManager.OnUsePerk();

        if (shouldAutoContinue())
        {
            transitionTime = Time.time + 0.5f;
        }
	}

    /// <summary>
    /// Closes into the ad state; useRespin(-1) runs on return only if the ad finished.
    /// </summary>
    public void WatchAdRespin()
    {
		if(randomizingFinished)
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);

			adContext = eAdContext.AD_FOR_RESPIN;

			nextEntryState = CMenuEntry.eEntryState.ENTRY_AD;
			SetState(eUpsellState.UPSELL_CLOSING);
		}
		else
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_DENY);
		}
    }

    /// <summary>
    /// Charges the respin cost and rebuilds the slots at once; a failed charge changes nothing.
    /// </summary>
    public void BuyRespin()
    {
		if(randomizingFinished)
		{
			int cost = game.PerksManager.GetRespinCost();

			if(game.InventoryManager.TryBuy(cost))
			{
				game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_WITHCOINS);
				saveOnExit = true;

				useRespin(cost);
			}
		}
		else
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_DENY);
		}
    }

	/// <summary>
	/// Hides the footer buttons and rebuilds the unbought slots; bought buttons stay, and
	/// randomizingFinished stays false until Update reveals the new set.
	/// </summary>
	private void useRespin(int cost)
	{
		// analytics
		{
			string sEvent = "respunPerks";
			var sParameters = new Dictionary<string, object>();
			sParameters.Add("cost", cost);
			Analytics.CustomEvent(sEvent, sParameters);
		}

		menuFooter.Setup(false, false);
		menuFooter.upsellPanel.SetActive(false);

		// reset perks
		displayedPerkIndex = 0;
		resetPerks(true);
	}

    /// <summary>
    /// True when no random slots remain and both permanent groups are used; outside endless mode
    /// the group flags start true, so only the slot count decides.
    /// </summary>
    private bool shouldAutoContinue()
    {
        if(remainingDisplayedPerks <= 0 && usedTierPerk && usedLayerPerk)
        {
            return true;
        }

        return false;
    }

	/// <summary>
	/// Destroys the kept bought buttons and the current buttons, then closes toward ENTRY_LOADING.
	/// The accept sound is skipped when entry menus are bypassed, as on the skip path in OPENING.
	/// </summary>
	public void btnOk()
	{
		if(!game.BypassEntryMenus)
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		}

        if (usedPerks != null)
        {
            // Backward walk so RemoveAt does not skip entries.
            for (int i = usedPerks.Count - 1; i >= 0; --i)
            {
                CMenuEntryUpsellItemButton perk = usedPerks[i];

                if (perk != null && perk.gameObject != null)
                {
                    perk.gameObject.SetActive(false);
                    Destroy(perk.gameObject);
                    perk = null;

                    usedPerks.RemoveAt(i);
                }
            }

            usedPerks.Clear();
        }

        // remove initial perks
        if (perks != null)
        {
            for (int i = perks.Count - 1; i >= 0; --i)
            {
                CMenuEntryUpsellItemButton perk = perks[i];

                if (perk != null && perk.gameObject != null)
                {
                    perk.gameObject.SetActive(false);
                    Destroy(perk.gameObject);
                    perk = null;

                    perks.RemoveAt(i);
                }
            }

            perks.Clear();
        }

        nextEntryState = CMenuEntry.eEntryState.ENTRY_LOADING;

        SetState(eUpsellState.UPSELL_CLOSING);
    }
}
