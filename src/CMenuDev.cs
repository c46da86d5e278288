/*
 * Developer cheat menu that rewrites save data directly. It adds or clears coins, drinks and
 * endless tokens, flips unlock and purchase flags on customization items, tricks, trick upgrades
 * and perk upgrades, and forces career cities, spots and goals to a chosen state. Handlers play a
 * menu sound and change live objects through the game's managers. Handlers that change progression
 * then call updateCareerAndEndlessProgression before SaveGame, so derived progress and the main
 * menu buttons match the new flags. The "All" handlers pass updateProgression false to the
 * per-category handlers, so the refresh and save happen once at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class CMenuDev : MonoBehaviour
{
	/// <summary>
	/// The numeric order matters: setCareerProgression treats ordinals above 0 and below RESET
	/// (PURCHASE, BEATGOALS, RESETGOALS) as purchased, so reordering or inserting values changes
	/// which settings purchase spots.
	/// </summary>
	enum eProgressionSetting { UNLOCK, PURCHASE, BEATGOALS, RESETGOALS, RESET, };

	/// <summary>
	/// Set only by Initialize, and every handler dereferences it, so Initialize must run before any
	/// button can be pressed.
	/// </summary>
	private CGame game;
	private CMenuManager menuManager;
	
// Initialization
// - Initialize

	public void Initialize(CGame _game, CMenuManager _menuManager)
	{
		game = _game;

		menuManager = _menuManager;
	
		// The menu starts hidden after setup; btnBack hides it again the same way.
		gameObject.SetActive(false);
	}
	
// Public Functions
// - Button Callbacks

	public void btnDevAddCoins()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		game.InventoryManager.AddCoins(10000);
		game.SaveManager.SaveGame();
	}
	
	public void btnDevClearCoins()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		// Clears by adding the negative of the current balance, so the result is zero whatever the
		// amount; e.g. 2500 coins gives AddCoins(-2500).
		game.InventoryManager.AddCoins(-(int)game.InventoryManager.Coins);
		game.SaveManager.SaveGame();
	}
	
	public void btnDevAddDrinks()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
        game.InventoryManager.AddDrinks(10000);
        game.SaveManager.SaveGame();
	}
	
	public void btnDevClearDrinks()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
        // Same approach as coins: subtracting the current drink count brings it to zero.
        game.InventoryManager.AddDrinks(-(int)game.InventoryManager.Drinks);
        game.SaveManager.SaveGame();
	}
	
	public void btnDevAddTokens()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		// Tokens are held in the save as EndlessChecks rather than in the inventory, so the header
		// label is written directly here instead of being refreshed from the stored value.
		game.SaveManager.Save.EndlessChecks = 1000;
		game.MenuManager.menuHeader.txtTokens.text = "10000";
		game.SaveManager.SaveGame();
	}
	
	public void btnDevClearTokens()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		game.SaveManager.Save.EndlessChecks = 0;
		game.MenuManager.menuHeader.txtTokens.text = "0";
		game.SaveManager.SaveGame();
	}
		
	public void btnDevDisplay(bool on)
	{
		menuManager.menuHud.DevDisplay = on;
		
		if(on == true)
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		else
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
	}
	
	public void btnDevResetPlayerPrefs()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		game.SaveManager.DeleteGame();
	}
	
	public void btnToggleDebugMemoryDisplay()
	{
		// The panel is flipped first, so the activeSelf check below reads the new state: accept
		// sound when it was just shown, back sound when it was just hidden.
		game.MenuManager.DebugPanel.SetActive(!game.MenuManager.DebugPanel.activeSelf);
		
		if(game.MenuManager.DebugPanel.activeSelf)
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		else
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
	}
	
	public void btnEndlessUnlockAll()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		// Each sub-handler gets false so it skips its own refresh and save, though each still
		// plays its own accept sound. Trick upgrades must come after tricks, because setTricks
		// ends by resetting every unlockable trick's upgrades to locked.
		btnEndlessUnlockCas(false);
		btnEndlessUnlockTricks(false);
		btnEndlessUnlockTrickUpgrades(false);
		btnEndlessUnlockPerkUpgrades(false);
		updateCareerAndEndlessProgression();
		game.SaveManager.SaveGame();
	}
	
	public void btnEndlessPurchaseAll()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		// Same ordering as btnEndlessUnlockAll: purchasing tricks wipes trick upgrades, so the
		// upgrade purchase has to follow it.
		btnEndlessPurchaseCas(false);
		btnEndlessPurchaseTricks(false);
		btnEndlessPurchaseTrickUpgrades(false);
		btnEndlessPurchasePerkUpgrades(false);
		updateCareerAndEndlessProgression();
		game.SaveManager.SaveGame();
	}
	
	public void btnEndlessResetAll()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		// Resetting tricks already resets trick upgrades, so the separate upgrade reset leaves
		// them in the same locked state.
		btnEndlessResetCas(false);
		btnEndlessResetTricks(false);
		btnEndlessResetTrickUpgrades(false);
		btnEndlessResetPerkUpgrades(false);
		updateCareerAndEndlessProgression();
		game.SaveManager.SaveGame();
	}
	
	public void btnSetEndlessProgression(float percent)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		// The fraction is applied to the endless goal count and truncated by the int cast; e.g. 50
		// goals at 0.33 gives 16.5, stored as 16. Only the total is written here.
		game.SaveManager.Save.TotalEndlessChecks = (int)(game.EndlessManager.GetNumEndlessGoals()*percent);
		updateCareerAndEndlessProgression();
		game.SaveManager.SaveGame();
	}
	
	public void btnEndlessUnlockCas(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		// Unlock without purchase: every item in all twelve lists gets unlocked true and purchased
		// false, which also clears any earlier purchase.
		setCasItemList(game.CasManager.Face, true, false);
		setCasItemList(game.CasManager.Hat, true, false);
		setCasItemList(game.CasManager.Hair, true, false);
		setCasItemList(game.CasManager.FacialHair, true, false);
		setCasItemList(game.CasManager.FacialAccessory, true, false);
		setCasItemList(game.CasManager.Torso, true, false);
		setCasItemList(game.CasManager.Pants, true, false);
		setCasItemList(game.CasManager.Shoes, true, false);
		setCasItemList(game.CasManager.Board, true, false);
		setCasItemList(game.CasManager.Grip, true, false);
		setCasItemList(game.CasManager.Trucks, true, false);
		setCasItemList(game.CasManager.Wheels, true, false);
		
		// The "All" handlers pass false here and do the refresh and save themselves.
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	public void btnEndlessPurchaseCas(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		// Purchase sets both flags true on every item in the same twelve lists.
		setCasItemList(game.CasManager.Face, true, true);
		setCasItemList(game.CasManager.Hat, true, true);
		setCasItemList(game.CasManager.Hair, true, true);
		setCasItemList(game.CasManager.FacialHair, true, true);
		setCasItemList(game.CasManager.FacialAccessory, true, true);
		setCasItemList(game.CasManager.Torso, true, true);
		setCasItemList(game.CasManager.Pants, true, true);
		setCasItemList(game.CasManager.Shoes, true, true);
		setCasItemList(game.CasManager.Board, true, true);
		setCasItemList(game.CasManager.Grip, true, true);
		setCasItemList(game.CasManager.Trucks, true, true);
		setCasItemList(game.CasManager.Wheels, true, true);
		
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	public void btnEndlessResetCas(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		// Reset clears both flags on every listed item, with no filter, unlike setTricks, which
		// skips actions that are not IsUnlockable.
		setCasItemList(game.CasManager.Face, false, false);
		setCasItemList(game.CasManager.Hat, false, false);
		setCasItemList(game.CasManager.Hair, false, false);
		setCasItemList(game.CasManager.FacialHair, false, false);
		setCasItemList(game.CasManager.FacialAccessory, false, false);
		setCasItemList(game.CasManager.Torso, false, false);
		setCasItemList(game.CasManager.Pants, false, false);
		setCasItemList(game.CasManager.Shoes, false, false);
		setCasItemList(game.CasManager.Board, false, false);
		setCasItemList(game.CasManager.Grip, false, false);
		setCasItemList(game.CasManager.Trucks, false, false);
		setCasItemList(game.CasManager.Wheels, false, false);
		
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	// set cas item list with unlock/purchase settings
	void setCasItemList(List<CCasItem> items, bool unlock, bool purchase)
	{
		// An empty list changes nothing but is still saved. Because of the save after each list, a
		// full CAS unlock writes the save twelve times here, plus the caller's own save.
		for(int i = 0; i < items.Count; ++i)
		{
			items[i].SetUnlocked(unlock);
			items[i].SetPurchased(purchase);
		}

		game.SaveManager.SaveGame();
	}
	
	public void btnEndlessUnlockTricks(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setTricks(true, false);
		
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	public void btnEndlessPurchaseTricks(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setTricks(true, true);
		
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	public void btnEndlessResetTricks(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		setTricks(false, false);
		
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	/// <summary>
	/// Changes only actions flagged IsUnlockable, then resets those actions' upgrades to unlocked
	/// and purchased index -1 whatever the arguments, so any caller that wants upgrades set must
	/// call setTrickUpgrades afterwards.
	/// </summary>
	void setTricks(bool unlock, bool purchase)
	{
		List<CSkaterAction> skaterActions = game.SkaterActionManager.skaterActions;
		for(int i = 0; i < skaterActions.Count; ++i)
		{
			CSkaterAction action = skaterActions[i];
			
			if(action.IsUnlockable) // only non-beginning tricks
			{
				action.SetUnlocked(unlock);
				action.SetPurchased(purchase);
			}
		}
		
		// reset trick upgrades
		setTrickUpgrades(false, false);
	}
	
	public void btnEndlessUnlockTrickUpgrades(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setTrickUpgrades(true, false);
		
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	public void btnEndlessPurchaseTrickUpgrades(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setTrickUpgrades(true, true);
		
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	public void btnEndlessResetTrickUpgrades(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		setTrickUpgrades(false, false);
		
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	void setTrickUpgrades(bool unlock, bool purchase)
	{
		List<CSkaterAction> skaterActions = game.SkaterActionManager.skaterActions;
		for(int i = 0; i < skaterActions.Count; ++i)
		{
			CSkaterAction action = skaterActions[i];
			
			if(action.IsUnlockable) // only non-beginning tricks
			{
				// Unlock and purchase are written separately, so (true, false) leaves the unlocked
				// index at 9 and the purchased index at -1.
				action.SetUpgradeUnlockedIndex((unlock)? 9 : -1);
				action.SetUpgradePurchasedIndex((purchase)? 9 : -1);
				
				// sync variant upgrades to reflect change
				game.SkaterActionManager.SyncActionVariantUpgrades(action);
			}
		}
	}
	
	public void btnEndlessUnlockPerkUpgrades(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setPerkUpgrades(true, false);
		
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	public void btnEndlessPurchasePerkUpgrades(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setPerkUpgrades(true, true);
		
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	public void btnEndlessResetPerkUpgrades(bool updateProgression)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		setPerkUpgrades(false, false);
		
		if(updateProgression)
		{
			updateCareerAndEndlessProgression();
			game.SaveManager.SaveGame();
		}
	}
	
	void setPerkUpgrades(bool unlock, bool purchase)
	{
		for(int i = 0; i < game.PerksManager.Perks.Count; ++i)
		{
			CPerk perk = game.PerksManager.Perks[i];
			
			// Perks use 0 as the reset value where trick upgrades use -1, and every perk is
			// changed, with no IsUnlockable filter.
			perk.SetUpgradeUnlockedIndex((unlock)? 9 : 0);
			perk.SetUpgradePurchasedIndex((purchase)? 9 : 0);
		}
	}
	
	public void btnCareerUnlock()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setCareerProgression(eProgressionSetting.UNLOCK);
	}
	
	public void btnCareerPurchase()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setCareerProgression(eProgressionSetting.PURCHASE);
	}
	
	public void btnCareerBeatGoals()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setCareerProgression(eProgressionSetting.BEATGOALS);
	}
	
	public void btnCareerResetGoals()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setCareerProgression(eProgressionSetting.RESETGOALS);
	}
	
	public void btnCareerReset()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		setCareerProgression(eProgressionSetting.RESET);
	}
	
	public void btnSetCareerProgression(float percent)
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		
		// how many goals are there?
		int numCareerGoals = game.GoalManager.GetNumCareerGoals();
		
		// how many goals should we beat
		int numDesiredCompleted = (int)(numCareerGoals*percent);
		
		// tick through goals
		int completedCount = 0;
		// Walks cities, spots and goals in list order, completing goals until completedCount
		// reaches the target, so earlier cities and spots fill first. A city is unlocked only if
		// the target is still unmet when the walk reaches it. Cities[c], Spots[s] and
		// SaveSpot.Goals[g] use the goal lists' indices, so they must line up one to one with
		// CareerGoals, SpotGoals and Goals.
		for(int c = 0; c < game.GoalManager.CareerGoals.Count; ++c)
		{
			// unlock the cities
			game.CareerManager.Cities[c].Unlocked = completedCount < numDesiredCompleted;
		
			// Example: 3 spots of 4 goals at percent 0.5 gives a target of 6. Spot 1 completes all
			// 4 goals. Spot 2 is unlocked and purchased and completes 2. Spot 3 stays locked
			// because 6 < 6 is false.
			for(int s = 0; s < game.GoalManager.CareerGoals[c].SpotGoals.Count; ++s)
			{
				// unlock the spots
				game.CareerManager.Cities[c].Spots[s].Unlocked = completedCount < numDesiredCompleted;
				
				// purchase the spots
				game.CareerManager.Cities[c].Spots[s].SaveSpot.Unlocked = completedCount < numDesiredCompleted;
				game.CareerManager.Cities[c].Spots[s].Purchased = completedCount < numDesiredCompleted;
				game.CareerManager.Cities[c].Spots[s].SaveSpot.Purchased = completedCount < numDesiredCompleted;
				
				// curNumBeaten counts this spot's completed goals. The spot is marked beaten only
				// when that equals its goal count, so in the example spot 2 ends unlocked but not
				// beaten. A spot with no goals counts as beaten, since 0 equals 0.
				int curNumBeaten = 0;
				for(int g = 0; g < game.GoalManager.CareerGoals[c].SpotGoals[s].Goals.Count; ++g)
				{
					// complete the goals
					game.GoalManager.CareerGoals[c].SpotGoals[s].Goals[g].Completed = completedCount < numDesiredCompleted;
					game.CareerManager.Cities[c].Spots[s].SaveSpot.Goals[g] = completedCount < numDesiredCompleted;
					
					if(completedCount < numDesiredCompleted)
					{
						curNumBeaten++;
						completedCount++;
					}
				}
				
				// set spot beaten
				game.CareerManager.Cities[c].Spots[s].Beaten = curNumBeaten == game.GoalManager.CareerGoals[c].SpotGoals[s].Goals.Count;
				game.CareerManager.Cities[c].Spots[s].SaveSpot.Beaten = curNumBeaten == game.GoalManager.CareerGoals[c].SpotGoals[s].Goals.Count;
			}
		}
		
		// Stores the requested count rather than completedCount; the two match unless the target
		// exceeds the number of goals the loops visit.
		game.SaveManager.Save.TotalCareerChecks = numDesiredCompleted;
		
		updateCareerAndEndlessProgression();
		game.SaveManager.SaveGame();
	}
	
	/// <summary>
	/// Cities, spots and Beaten are true for every setting but RESET. Purchased and RewardPurchased
	/// are true for PURCHASE, BEATGOALS and RESETGOALS. Goals are completed only for BEATGOALS and
	/// cleared otherwise. So UNLOCK leaves spots beaten but unpurchased with no goals done, and
	/// RESETGOALS keeps purchases while clearing goals.
	/// </summary>
	void setCareerProgression(eProgressionSetting progressionSetting)
	{
		int numCompletable = 0;
		
		for(int c = 0; c < game.GoalManager.CareerGoals.Count; ++c)
		{
			// unlock the cities
			game.CareerManager.Cities[c].Unlocked = (!(progressionSetting == eProgressionSetting.RESET));
		
			for(int s = 0; s < game.GoalManager.CareerGoals[c].SpotGoals.Count; ++s)
			{
				// unlock the spots
				game.CareerManager.Cities[c].Spots[s].Unlocked = (!(progressionSetting == eProgressionSetting.RESET));
				game.CareerManager.Cities[c].Spots[s].SaveSpot.Unlocked = (!(progressionSetting == eProgressionSetting.RESET));
				
				// purchase the spots
				game.CareerManager.Cities[c].Spots[s].Purchased = ((int)progressionSetting > 0 && (int)progressionSetting < (int)eProgressionSetting.RESET);
				game.CareerManager.Cities[c].Spots[s].SaveSpot.Purchased = ((int)progressionSetting > 0 && (int)progressionSetting < (int)eProgressionSetting.RESET);
				
				// beat the spots
				game.CareerManager.Cities[c].Spots[s].Beaten = (!(progressionSetting == eProgressionSetting.RESET));
				game.CareerManager.Cities[c].Spots[s].SaveSpot.Beaten = (!(progressionSetting == eProgressionSetting.RESET));
				
				// reward crates
				game.CareerManager.Cities[c].Spots[s].RewardPurchased = ((int)progressionSetting > 0 && (int)progressionSetting < (int)eProgressionSetting.RESET);
				game.CareerManager.Cities[c].Spots[s].SaveSpot.RewardPurchased = ((int)progressionSetting > 0 && (int)progressionSetting < (int)eProgressionSetting.RESET);
				
				for(int g = 0; g < game.GoalManager.CareerGoals[c].SpotGoals[s].Goals.Count; ++g)
				{
					// complete the goals
					game.GoalManager.CareerGoals[c].SpotGoals[s].Goals[g].Completed = (progressionSetting == eProgressionSetting.BEATGOALS);
					game.CareerManager.Cities[c].Spots[s].SaveSpot.Goals[g] = (progressionSetting == eProgressionSetting.BEATGOALS);
					
					// numCompletable ends as the total goal count under BEATGOALS and 0 otherwise,
					// and it becomes TotalCareerChecks below.
					if(progressionSetting == eProgressionSetting.BEATGOALS)
					{
						numCompletable++;
					}
				}
			}
		}
		
		game.SaveManager.Save.TotalCareerChecks = numCompletable;
		
		updateCareerAndEndlessProgression();
		game.SaveManager.SaveGame();
	}
	
	// form callbacks
	public void btnBack()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		// Only hides the menu; handlers that change progress have already saved for themselves.
		gameObject.SetActive(false);
	}
	
	// Callback Handlers
	// - Update Career and Endless Progresion
	void updateCareerAndEndlessProgression()
	{
		// Recomputes derived state after flags change: career progression, then global
		// progression, then main menu button states. Callers run it before SaveGame.
		game.CareerManager.UpdateProgression(false);
		game.RewardManager.UpdateGlobalProgression();
		game.MenuManager.menuFrontEnd.menuMain.UpdateButtonStates();
	}
}
