/*
 * Fills one goal row from the active goal at a given index, showing its description, progress,
 * mode-specific checkmark and, when allowed, a buy button with its price. Rows past the end of the
 * active list hide themselves. btnBuy sends the stored index and cost to the goal manager.
 */
using System.Collections.Generic;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class CMenuGoalsItem : MonoBehaviour
{
  public GameObject CareerCheckMark;
  public GameObject EndlessCheckMark;
	public TMPro.TextMeshProUGUI Description;
	public TMPro.TextMeshProUGUI Progress;
	public TMPro.TextMeshProUGUI Cost;
	public GameObject BuyButton;

  private CGame game;
	private CGoalManager goalManager;
	private ObscuredInt goalIndex;
	private ObscuredInt cost;

	public void Initialize(CGame _game, CGoalManager _goalManager, int _goalIndex)
	{
		game = _game;
		goalManager = _goalManager;
		goalIndex = _goalIndex;

		// The list comes through game.GoalManager, while description, price and purchase go
		// through the goalManager argument.
		List<CGoal> activeGoals = game.GoalManager.activeGoals;

		if (activeGoals.Count > goalIndex)
		{
			// Description
			CGoal goal = activeGoals[goalIndex];

			Description.text = goalManager.GetGoalDescription(goal);

			// Progress
			if (goal.Times > 1)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(goal.CurrentTimes);
				sb.Append("/");
				sb.Append(goal.Times);
				Progress.text = sb.ToString();

				Progress.gameObject.SetActive(true);
			}
			else
			{
				Progress.text = string.Empty;
				Progress.gameObject.SetActive(false);
			}

			// Completed Checkmark
      CareerCheckMark.SetActive(game.GameMode == CGame.eGameMode.MODE_CAREER && goal.Completed == true);
      EndlessCheckMark.SetActive(game.GameMode == CGame.eGameMode.MODE_ENDLESS && goal.Completed == true);

      // Cost / Buy Button
      bool buyEnable = (goal.Completed == false && game.MenuManager.MenuState != CMenuManager.eMenuState.MENU_ENTRY);

      if (game.GameMode == CGame.eGameMode.MODE_CAREER)
      {
        if (game.CareerManager.InTraining || game.CareerManager.InAdvancedTraining)
        {
          buyEnable = false;
        }
      }

			if (buyEnable == true)
			{
				// The price is cached so btnBuy charges the same figure that was displayed.
				cost = goalManager.GetPurchaseCost();
				Cost.text = cost.ToString();

				BuyButton.SetActive(true);
			}
			else
			{
				BuyButton.SetActive(false);
			}

			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void btnBuy()
	{
		// Save-on-exit and the sound happen only when the purchase succeeds; a failed purchase
		// does nothing visible here.
		if (goalManager.TryBuyGoal(goalIndex, cost) == true)
		{
			game.MenuManager.menuRunStats.SetSaveOnExit();
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		}
	}
}
