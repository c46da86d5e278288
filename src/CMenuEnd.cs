using UnityEngine;

public class CMenuEnd : MonoBehaviour
{
	/// <summary>
	/// END_OFF is last, so it is not the default value; endState is set to it explicitly.
	/// </summary>
	public enum eEndState { END_RUNSTATS, END_AD, END_UNLOCK, END_DAILYCHALLENGE, END_CRATE, END_OFF };
	
	/// <summary>
	/// This holds the default value of the enum until the first SetState; after Initialize it is
	/// END_OFF.
	/// </summary>
	private eEndState endStatePrevious;
	public eEndState EndStatePrevious { get { return endStatePrevious; } }
	
	private eEndState endState = eEndState.END_OFF;
	public eEndState EndState { get { return endState; } }
	
	public RectTransform xFormUnlock = null;
	public GameObject pfbUnlock = null;
	
	[HideInInspector] public CMenuRunStats menuRunStats = null;
	private CMenuAd menuAd = null;
	[HideInInspector] public CMenuEndUnlock menuEndUnlock = null;
	[HideInInspector] public CMenuDailyChallenge menuDailyChallenge = null;
	[HideInInspector] public CMenuCrate menuCrate = null;
	
	private CGame game;
	private CMenuManager menuManager;
	private CMenuHeader menuHeader;
	private GameObject backdrop;
	
// Initialization
// - Initialize

	public void Initialize(CGame _game, CMenuManager _menuManager, CMenuHeader _menuHeader, CMenuFooter menuFooter, GameObject _backdrop, CMenuCrate _menuCrate, CMenuDailyChallenge _menuDailyChallenge, CMenuAd _menuAd, CMenuRunStats _menuRunStats)
	{
		game = _game;
	
		menuManager = _menuManager;
		
		menuCrate = _menuCrate;
		
		menuDailyChallenge = _menuDailyChallenge;
		
		menuAd = _menuAd;
		
		menuRunStats = _menuRunStats;
		
// init unlock menu
		GameObject menu = menuManager.CreateMenu(pfbUnlock, xFormUnlock);
		menuEndUnlock = menu.GetComponent<CMenuEndUnlock>();
		menuEndUnlock.Initialize(game, this, _menuHeader, menuFooter, _backdrop);
		
		// bg
		menuHeader = _menuHeader;
		backdrop = _backdrop;
	
// init menu animation state
		SetState(eEndState.END_OFF);
	}
	
// Public Functions
// - Set Menu State

	public void SetState(eEndState state)
	{
		// Previous is recorded even when the same state is set again.
		endStatePrevious = endState;
		
		endState = state;
		
		// Each case closes every other end menu before opening its own, so at most one is open at
		// a time.
		switch(endState)
		{
		//runstats is being opened; ad is finished animating out
			case eEndState.END_RUNSTATS:
			//close ad
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
			
			//close crate
				menuCrate.SetState(CMenuCrate.eState.OFF);
				
			//close daily challenge
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				
			//close unlocks
				menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);
				
			//stop skate audio
				game.SoundManager.StopAllSkateAudio();
				
			// run stats
				menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OPENING);
				break;
			
		//ad is being opened; runstats is finished animating out
			case eEndState.END_AD:
			//close runstats
				menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
				
			//close crate
				menuCrate.SetState(CMenuCrate.eState.OFF);
				
			//close daily challenge
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				
			//close unlocks
				menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);
				
			//open ad
				menuAd.SetState(CMenuAd.eAdState.AD_OPENING);
				break;
				
			case eEndState.END_CRATE:
			//close runstats
				menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
				
			//close ad
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
				
			//close daily challenge
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				
			//close unlocks
				menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);
				
			//open crate
				menuCrate.SetState(CMenuCrate.eState.MAIN);
				break;
				
			case eEndState.END_DAILYCHALLENGE:
			//close runstats
				menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
				
			//close ad
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
				
			//close crate
				menuCrate.SetState(CMenuCrate.eState.OFF);
				
			//close unlocks
				menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);
				
			//open daily challenge
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OPENING);
				break;
				
			case eEndState.END_UNLOCK:
			//close runstats
				menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
				
			//close ad
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
				
			//close crate
				menuCrate.SetState(CMenuCrate.eState.OFF);
				
			//close daily challenge
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				
			//open unlock
				menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OPENING);
			
				break;
			
			case eEndState.END_OFF:
			//close runstats
				menuRunStats.SetState(CMenuRunStats.eRunStatsState.RUNSTATS_OFF);
				
			//close ad
				menuAd.SetState(CMenuAd.eAdState.AD_OFF);
				
			//close crate
				menuCrate.SetState(CMenuCrate.eState.OFF);
				
			//close daily challenge
				menuDailyChallenge.SetState(CMenuDailyChallenge.eDailyChallengeState.DAILYCHALLENGE_OFF);
				
			//close unlock
				menuEndUnlock.SetState(CMenuEndUnlock.eUnlockState.UNLOCK_OFF);
				
				break;
		}
	}
}
