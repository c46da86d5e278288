/*
 * Shows and drives one career spot on the spot-selection screen. Initialize writes the text that
 * does not change, while UpdateSpotItem redraws the locked, purchasable, in-progress or beaten
 * layout from the spot's flags, the save's check count and the goal manager. UpdateSpotItem is
 * called by the owning screen and after each purchase. The purchase handlers spend coins, mark
 * both the runtime spot and its save record, and ask the owning screen to save when it closes.
 * Selecting a spot records it in the career manager and in the screen's per-city memory, then
 * closes the screen toward run stats.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CMenuEntrySpotItemButton : MonoBehaviour {
    public ParticleSystem PurchaseSpotFx;
    public ParticleSystem PurchaseRewardFx;

    [Header("Global")]
    public GameObject SelectedPanel;

    public TextMeshProUGUI NameText;
    public Image LevelType;
    public GameObject SessionPanel;
    public GameObject SelectButton;

    [Header("Locked")]
    public GameObject LockedPanel;
    public GameObject ChecksRequiredPanel;
    public TextMeshProUGUI ChecksRequiredText;
    public GameObject PurchaseButton;
    public TextMeshProUGUI PurchaseCostText;

    [Header("Unlocked")]
    public GameObject SpotPanel;

    /// <summary>
    /// The ordinals index the GoalTier arrays, so each array needs at least six images in this
    /// order; NUM_LAYERS only counts them.
    /// </summary>
    enum eGoalTierLayers { HIGHLIGHT, LOCKED, UNLOCKED, FIRST, SECOND, COMPLETED, NUM_LAYERS }
    public Image[] GoalTier01;
    public Image[] GoalTier02;
    public Image[] GoalTier03;
    public GameObject PanelBonusGoalsLocked;

    public GameObject RewardPanel;
    public GameObject RewardLockedPanel;
    public TextMeshProUGUI RewardNameText;
    public Button RewardPurchaseButton;
    public TextMeshProUGUI RewardPurchaseCostText;

    [Header("Beaten")]
    public GameObject BeatenPanel;
    public TextMeshProUGUI RecordScoreText;
    public TextMeshProUGUI RecordComboText;

    CGame game;
    CMenuEntrySpot menuEntrySpot;
    CSpot spot;

    /// <summary>
    /// Must receive the owning screen before anything else, since the level-type sprites are read
    /// from it.
    /// </summary>
    public void Initialize(CGame _game, CMenuEntrySpot _menuEntrySpot, CSpot _spot) {
        this.game = _game;
        this.menuEntrySpot = _menuEntrySpot;
        this.spot = _spot;

        this.NameText.text = this.spot.DisplayName;
        this.ChecksRequiredText.text = this.spot.UnlockCost.ToString();
        // The custom format "0,0" groups thousands and keeps at least two digits: 1500 gives
        // "1,500" and 5 gives "05", with the separator taken from the current culture.
        this.PurchaseCostText.text = string.Format("{0:0,0}", (int)this.spot.PurchaseCost);

        if (this.spot.LevelType == CCareerManager.eLevelType.FINISHLINE) {
            this.LevelType.sprite = this.menuEntrySpot.FinishLineSprite;
            this.SessionPanel.SetActive(false);
        } else {
            this.LevelType.sprite = this.menuEntrySpot.SessionSprite;
            this.SessionPanel.SetActive(true);
        }

        this.RewardNameText.text = string.Empty;
        // Reward names are joined one per line, each followed by a newline, including the last.
        for (int unlockIndex = 0; unlockIndex < this.spot.Unlocks.Count; unlockIndex++) {
            this.RewardNameText.text += this.spot.Unlocks[unlockIndex].Text + "\n";
            this.RewardPurchaseCostText.text = string.Format("{0:0,0}", (int)this.spot.Unlocks[unlockIndex].Cost);
        }
    }

    /// <summary>
    /// Every panel is switched off first so that only one layout remains after the branches below:
    /// locked without a purchase button, locked with one, beaten with records, or in progress with
    /// goals and reward.
    /// </summary>
    public void UpdateSpotItem() {
        int currentCityIndex = (int)this.game.CareerManager.CurrentCityIndex;

        // The required-checks panel appears only on the next spot to unlock, and only while
        // viewing that spot's city; its text shows the checks still missing.
        ChecksRequiredPanel.SetActive(currentCityIndex == (int)this.game.CareerManager.NextSpotCityIndex && this.spot.Index == this.game.CareerManager.NextSpotIndex);
        if (ChecksRequiredPanel.activeSelf) {
            ChecksRequiredText.text = (this.spot.UnlockCost - this.game.SaveManager.Save.CareerChecks).ToString();
        }

        // Bonus goals show as locked while viewing the first city, until the second city is
        // unlocked.
        PanelBonusGoalsLocked.SetActive(currentCityIndex == 0 && !this.game.CareerManager.Cities[1].Unlocked);

        SelectedPanel.SetActive(false);

        LockedPanel.SetActive(false);
        SpotPanel.SetActive(false);
        RewardPanel.SetActive(false);
        BeatenPanel.SetActive(false);
        SelectButton.SetActive(false);

        if (!this.spot.Unlocked) {
            LockedPanel.SetActive(true);
            PurchaseButton.SetActive(false);
        } else {
            if (!this.spot.Purchased) {
                LockedPanel.SetActive(true);
                PurchaseButton.SetActive(true);
            } else {
                // Highlights this item if it is the spot last selected in the current city through
                // btnSelect.
                SelectedPanel.SetActive(this.menuEntrySpot.cityButtonIndexes[(int)this.game.CareerManager.CurrentCityIndex] == this.spot.Index);

                if (this.spot.Beaten && this.spot.RewardPurchased) {
                    BeatenPanel.SetActive(true);
                    SelectButton.SetActive(true);
                    RecordScoreText.text = string.Format("{0:0,0}", (int)this.spot.HighScore);
                    RecordComboText.text = string.Format("{0:0,0}", (int)this.spot.HighCombo);
                } else {
                    // The reward button is shown in both cases; it becomes clickable only once the
                    // spot is beaten, and the locked overlay covers it until then.
                    if (!this.spot.Beaten) {
                        this.RewardPurchaseButton.interactable = false;
                        this.RewardPurchaseButton.gameObject.SetActive(true);
                        this.RewardLockedPanel.SetActive(true);
                    } else if (!this.spot.RewardPurchased) {
                        this.RewardPurchaseButton.interactable = true;
                        this.RewardPurchaseButton.gameObject.SetActive(true);
                        this.RewardLockedPanel.SetActive(false);
                    }

                    SpotPanel.SetActive(true);
                    RewardPanel.SetActive(true);
                    SelectButton.SetActive(true);

                    // Counts completed goals across all of this spot's goals, not per tier; the
                    // tier branches below read fixed ranges of this total.
                    int unlockedGoals = 0;
                    List<CGoal> goals = this.game.GoalManager.CareerGoals[currentCityIndex].SpotGoals[this.spot.Index].Goals;
                    for (int goalIndex = 0; goalIndex < goals.Count; goalIndex++) {
                        if (goals[goalIndex].Completed) {
                            unlockedGoals++;
                        }
                    }

                    // The spot's tier picks which icon group is live. Earlier groups show
                    // COMPLETED and later ones LOCKED, while the live group shows HIGHLIGHT plus
                    // one progress layer chosen by the total. For example, a TIER_02 spot with 4
                    // completed goals shows GoalTier01 completed, GoalTier02 highlighted with
                    // FIRST, and GoalTier03 locked.
                    if (spot.GoalTier == (int)CSpot.eGoalTier.TIER_01) {
                        GoalTier01[(int)eGoalTierLayers.HIGHLIGHT].gameObject.SetActive(true);
                        GoalTier01[(int)eGoalTierLayers.LOCKED].gameObject.SetActive(false);
                        // TIER_01 covers totals 0 to 2; a total outside that range lights none of
                        // these three layers.
                        GoalTier01[(int)eGoalTierLayers.UNLOCKED].gameObject.SetActive(unlockedGoals == 0);
                        GoalTier01[(int)eGoalTierLayers.FIRST].gameObject.SetActive(unlockedGoals == 1);
                        GoalTier01[(int)eGoalTierLayers.SECOND].gameObject.SetActive(unlockedGoals == 2);
                        GoalTier01[(int)eGoalTierLayers.COMPLETED].gameObject.SetActive(false);

                        GoalTier02[(int)eGoalTierLayers.HIGHLIGHT].gameObject.SetActive(false);
                        GoalTier02[(int)eGoalTierLayers.LOCKED].gameObject.SetActive(true);
                        GoalTier02[(int)eGoalTierLayers.FIRST].gameObject.SetActive(false);
                        GoalTier02[(int)eGoalTierLayers.SECOND].gameObject.SetActive(false);
                        GoalTier02[(int)eGoalTierLayers.UNLOCKED].gameObject.SetActive(false);
                        GoalTier02[(int)eGoalTierLayers.COMPLETED].gameObject.SetActive(false);

                        GoalTier03[(int)eGoalTierLayers.HIGHLIGHT].gameObject.SetActive(false);
                        GoalTier03[(int)eGoalTierLayers.LOCKED].gameObject.SetActive(true);
                        GoalTier03[(int)eGoalTierLayers.FIRST].gameObject.SetActive(false);
                        GoalTier03[(int)eGoalTierLayers.SECOND].gameObject.SetActive(false);
                        GoalTier03[(int)eGoalTierLayers.UNLOCKED].gameObject.SetActive(false);
                        GoalTier03[(int)eGoalTierLayers.COMPLETED].gameObject.SetActive(false);
                    } else if (spot.GoalTier == (int)CSpot.eGoalTier.TIER_02) {
                        GoalTier01[(int)eGoalTierLayers.HIGHLIGHT].gameObject.SetActive(false);
                        GoalTier01[(int)eGoalTierLayers.LOCKED].gameObject.SetActive(false);
                        GoalTier01[(int)eGoalTierLayers.FIRST].gameObject.SetActive(false);
                        GoalTier01[(int)eGoalTierLayers.SECOND].gameObject.SetActive(false);
                        GoalTier01[(int)eGoalTierLayers.UNLOCKED].gameObject.SetActive(false);
                        GoalTier01[(int)eGoalTierLayers.COMPLETED].gameObject.SetActive(true);

                        GoalTier02[(int)eGoalTierLayers.HIGHLIGHT].gameObject.SetActive(true);
                        GoalTier02[(int)eGoalTierLayers.LOCKED].gameObject.SetActive(false);
                        // TIER_02 covers totals 3 to 5 on these three layers.
                        GoalTier02[(int)eGoalTierLayers.UNLOCKED].gameObject.SetActive(unlockedGoals == 3);
                        GoalTier02[(int)eGoalTierLayers.FIRST].gameObject.SetActive(unlockedGoals == 4);
                        GoalTier02[(int)eGoalTierLayers.SECOND].gameObject.SetActive(unlockedGoals == 5);
                        GoalTier02[(int)eGoalTierLayers.COMPLETED].gameObject.SetActive(false);

                        GoalTier03[(int)eGoalTierLayers.HIGHLIGHT].gameObject.SetActive(false);
                        GoalTier03[(int)eGoalTierLayers.LOCKED].gameObject.SetActive(true);
                        GoalTier03[(int)eGoalTierLayers.FIRST].gameObject.SetActive(false);
                        GoalTier03[(int)eGoalTierLayers.SECOND].gameObject.SetActive(false);
                        GoalTier03[(int)eGoalTierLayers.UNLOCKED].gameObject.SetActive(false);
                        GoalTier03[(int)eGoalTierLayers.COMPLETED].gameObject.SetActive(false);
                    } else if (spot.GoalTier == (int)CSpot.eGoalTier.TIER_03) {
                        GoalTier01[(int)eGoalTierLayers.HIGHLIGHT].gameObject.SetActive(false);
                        GoalTier01[(int)eGoalTierLayers.LOCKED].gameObject.SetActive(false);
                        GoalTier01[(int)eGoalTierLayers.FIRST].gameObject.SetActive(false);
                        GoalTier01[(int)eGoalTierLayers.SECOND].gameObject.SetActive(false);
                        GoalTier01[(int)eGoalTierLayers.UNLOCKED].gameObject.SetActive(false);
                        GoalTier01[(int)eGoalTierLayers.COMPLETED].gameObject.SetActive(true);

                        GoalTier02[(int)eGoalTierLayers.HIGHLIGHT].gameObject.SetActive(false);
                        GoalTier02[(int)eGoalTierLayers.LOCKED].gameObject.SetActive(false);
                        GoalTier02[(int)eGoalTierLayers.FIRST].gameObject.SetActive(false);
                        GoalTier02[(int)eGoalTierLayers.SECOND].gameObject.SetActive(false);
                        GoalTier02[(int)eGoalTierLayers.UNLOCKED].gameObject.SetActive(false);
                        GoalTier02[(int)eGoalTierLayers.COMPLETED].gameObject.SetActive(true);

                        GoalTier03[(int)eGoalTierLayers.HIGHLIGHT].gameObject.SetActive(true);
                        GoalTier03[(int)eGoalTierLayers.LOCKED].gameObject.SetActive(false);
                        // TIER_03 covers totals 6 to 8 on these three layers.
                        GoalTier03[(int)eGoalTierLayers.UNLOCKED].gameObject.SetActive(unlockedGoals == 6);
                        GoalTier03[(int)eGoalTierLayers.FIRST].gameObject.SetActive(unlockedGoals == 7);
                        GoalTier03[(int)eGoalTierLayers.SECOND].gameObject.SetActive(unlockedGoals == 8);
                        GoalTier03[(int)eGoalTierLayers.COMPLETED].gameObject.SetActive(unlockedGoals == 9); // NOTE: this must be turned on for the final goal because there are only 3 tier variations but 4 elements to turn on
                    }
                }
            }
        }
    }

    #region button delegates

    /// <summary>
    /// TryBuy gets the cost cast to int; when it returns false nothing changes and no sound plays.
    /// On success both the runtime spot and its save record are marked so later reads of either
    /// agree. The save is deferred to the screen's close, and the item redraws into its in-progress
    /// layout before the effect plays.
    /// </summary>
    public void btnPurchase() {
        if (this.game.InventoryManager.TryBuy((int)spot.PurchaseCost)) {
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_WITHCOINS);

            spot.Purchased = true;
            spot.SaveSpot.Purchased = true;
            this.menuEntrySpot.SetSaveOnExit();
            UpdateSpotItem();
            // Passing true also starts child particle systems.
            PurchaseSpotFx.Play(true);
        }
    }

    public void btnPurchaseReward() {
        // Only the first unlock is bought, so this handler needs the spot to have at least one
        // unlock.
        CUnlock unlock = spot.Unlocks[0];

        // The purchased check comes first, so the && skips TryBuy and no coins are spent on a
        // reward already owned.
        if (!spot.RewardPurchased && this.game.InventoryManager.TryBuy((int)unlock.Cost)) {
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_CAREERSPOTREWARD);

            spot.RewardPurchased = true;
            spot.SaveSpot.RewardPurchased = true;
            this.menuEntrySpot.SetSaveOnExit();

            // Makes the bought piece available: its id moves from the locked list of the layer
            // mapped from the current city and the unlock's tier into that tier's NORMAL piece
            // list. The Contains check keeps the id from being added twice.
            List<CEndlessManager.CPiecePrefabLayer> pieceLayers = CGame.Instance.EndlessManager.PiecePrefabLayers;
            int cityIndex = (int)this.game.CareerManager.CurrentCityIndex;
            int layerIndex = this.game.EndlessManager.LayerIndexForCityIndex(cityIndex);
            int tierIndex = (int)unlock.TierIndex;
            if (pieceLayers[layerIndex].Tiers[tierIndex].LockedPieces.Contains(unlock.Id)) {
                pieceLayers[layerIndex].Tiers[tierIndex].LockedPieces.Remove(unlock.Id);
                pieceLayers[layerIndex].Tiers[tierIndex].Types[(int)CEndlessManager.ePieceType.NORMAL].Add(unlock.Id);
            }

            UpdateSpotItem();
            PurchaseRewardFx.Play(true);
        }
    }

    /// <summary>
    /// Remembers the chosen spot both as the career's current spot and as this city's selection,
    /// then calls Next, which closes the screen toward run stats.
    /// </summary>
    public void btnSelect() {
        this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);

        this.game.BypassEntryMenus = false;
        this.game.CareerManager.CurrentSpotIndex = this.spot.Index;
        this.menuEntrySpot.cityButtonIndexes[(int)this.game.CareerManager.CurrentCityIndex] = this.spot.Index;
        this.menuEntrySpot.Next();
    }

    #endregion
}
