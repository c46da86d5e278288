/*
 * On Awake, destroys its GameObject unless the current tier appears in the Tier array. In career
 * mode the tier is the current spot's GoalTier cast through int into the endless tier enum, so
 * both enums must share numeric values. In other modes it is the endless manager's CurrentTier. An
 * empty Tier array or a missing CGame instance keeps the object. Example: Tier = {TIER_01} with a
 * current tier of TIER_02 destroys it.
 */
using UnityEngine;

public class CDeleteIfNotTier : MonoBehaviour 
{
	// =============================================================================================================================================
	// Public Variables ============================================================================================================================
	// =============================================================================================================================================

	public CEndlessManager.ePieceTier[] Tier = new CEndlessManager.ePieceTier[1];

	// =============================================================================================================================================
	// Private Methods =============================================================================================================================
	// =============================================================================================================================================

    private void Awake()
    {
        CGame game = CGame.Instance;
		if (game != null)
        {
            CEndlessManager.ePieceTier tier;

			if (game.GameMode == CGame.eGameMode.MODE_CAREER)
			{
                tier = (CEndlessManager.ePieceTier)(int)game.CareerManager.CurrentSpot.GoalTier;
            }
            else
			{
				tier = game.EndlessManager.CurrentTier;
			}

			bool found = false;
			for (int i = 0; i < Tier.Length; ++i)
			{
				if (tier == Tier[i])
				{
					found = true;
					break;
				}
			}

			if (found == false && Tier.Length > 0)
			{
				Destroy(gameObject);
			}
        }
	}
}
