using UnityEngine;

/// <summary>
/// Sits on the skater's pickup collider. A pickup it meets counts once (CTriggerPickup.Pickup),
/// the reward manager counts it for the run, then its type decides who is told: coins and drinks
/// go to the run's inventory, letters, crates and career stokens to the HUD, with the type's
/// pickup sound.
/// </summary>
public class CSkaterColliderPickups : MonoBehaviour {

	private CGame game;

	public void Initialize( CSkater _skater )
	{
		game = _skater.game;
	}

	private void OnTriggerEnter( Collider other )
	{
		CTriggerPickup pickup = other.gameObject.GetComponent<CTriggerPickup>();
		if( pickup == null || pickup.Pickup() == false )
			return;

		game.RewardManager.OnPickup( pickup.Type );
		switch( pickup.Type )
		{
		case CTriggerPickup.ePickupType.COIN:
			game.InventoryManager.GetRunCoin( CInventoryManager.eCoinType.NORMAL );
			game.GoalManager.OnCollectCoin();
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.COIN );
			break;

		case CTriggerPickup.ePickupType.LARGECOIN:
			game.InventoryManager.GetRunCoin( CInventoryManager.eCoinType.EPIC );
			game.GoalManager.OnCollectCoin();
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.LARGECOIN );
			break;

		case CTriggerPickup.ePickupType.DRINK:
			game.InventoryManager.GetRunDrink();
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.DRINK );
			break;

		case CTriggerPickup.ePickupType.LETTER_S:
		case CTriggerPickup.ePickupType.LETTER_K:
		case CTriggerPickup.ePickupType.LETTER_A:
		case CTriggerPickup.ePickupType.LETTER_T:
		case CTriggerPickup.ePickupType.LETTER_E:
			// OnPickup counted the letter (LetterIndex), and GotLetter shows it.
			game.MenuManager.menuHud.GotLetter();
			game.SoundManager.DoSoundTrigger( game.RewardManager.GotAllLetterPickups() ? CSoundManager.eSoundTrigger.LASTLETTER : CSoundManager.eSoundTrigger.LETTER );
			break;

		case CTriggerPickup.ePickupType.CRATE_COMMON:
			game.MenuManager.menuHud.GotCrate( CRewardManager.eRewardType.REWARD_COMMONCRATE );
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.COMMONCRATE );
			break;

		case CTriggerPickup.ePickupType.CRATE_RARE:
			game.MenuManager.menuHud.GotCrate( CRewardManager.eRewardType.REWARD_RARECRATE );
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.RARECRATE );
			break;

		case CTriggerPickup.ePickupType.CRATE_EPIC:
			game.MenuManager.menuHud.GotCrate( CRewardManager.eRewardType.REWARD_EPICCRATE );
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.EPICCRATE );
			break;

		case CTriggerPickup.ePickupType.CAREER:
			game.MenuManager.menuHud.GotStoken( pickup );
			game.GoalManager.OnCollectCareerPickup( pickup );
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.CAREERPICKUP );
			break;
		}
	}
}
