/*
 * On Awake, destroys its GameObject only in endless mode and only when the current tier's integer
 * value is greater than that of Tier; equal or lower tiers keep it. Other modes and a missing
 * CGame instance never delete. Example: with Tier at TIER_01, any current tier whose value exceeds
 * TIER_01's destroys the object.
 */
using UnityEngine;

public class CDeleteIfTierGreaterThan : MonoBehaviour 
{
	// =============================================================================================================================================
	// Public Variables ============================================================================================================================
	// =============================================================================================================================================

	public CEndlessManager.ePieceTier Tier = CEndlessManager.ePieceTier.TIER_01;

	// =============================================================================================================================================
	// Private Methods =============================================================================================================================
	// =============================================================================================================================================

    private void Awake()
    {
        CGame game = CGame.Instance;
		if (game != null)
        {
			if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)
			{
				if ((int)game.EndlessManager.CurrentTier > (int)Tier)
				{
					Destroy(gameObject);
				}
			}
        }
	}
}
