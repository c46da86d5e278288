/*
 * Holds one skater trick's animation state, base score, and its unlock, purchase and upgrade
 * progress, and mirrors that progress into a per-trick save record. The constructor either loads
 * that record, keyed by animation state name, or creates and registers a new one. It then derives
 * the air-trick duration or flip/roll speed from the purchased upgrade level. The setters update
 * both the in-memory value and the save record, and the purchase setters tell the skater action
 * manager so its counters advance. Upgrade indices run from -1 (none) to 9, and the score, cost
 * and tuning getters map that index through the manager's tables or a linear interpolation.
 */
using Rewired;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CSkaterAction
{
  // when a trick is performed, the animator playes this state
  public CSkaterActionManager.eSkaterAction SkaterActionEnum;
  /// <summary>
  /// Computed once from AnimStateName with Animator.StringToHash, so the animator can be addressed
  /// by hash instead of by string.
  /// </summary>
  public int AnimStateHash;              
  public string AnimStateName;

  public string DisplayName;

  /// <summary>
  /// Base score before any upgrade factor is applied; see Score.
  /// </summary>
  private ObscuredInt score;

  // unlock data
  private ObscuredBool unlocked;
  private ObscuredBool purchased;
  private ObscuredInt purchaseCost;
  
  
  // upgrade data
  private ObscuredInt upgradeUnlockedIndex;
  private ObscuredInt upgradePurchasedIndex;
  private ObscuredFloat flipRollSpeed;
  private ObscuredFloat airTrickDuration;

  // unlock type
  private ObscuredBool isUnlockable;

  private CProgressionManager.eUnlockGroup unlockGroup;

  private CGame game;
  /// <summary>
  /// Air-trick duration moves from durationMax at upgrade 0 to durationMin at upgrade 9, so
  /// upgrades shorten the trick.
  /// </summary>
  public ObscuredFloat durationMin;
  public ObscuredFloat durationMax;

  /// <summary>
  /// Stays null for non-unlockable actions, which is why the index setters check it before writing.
  /// </summary>
  public CSaveTrick saveTrick;

  public CSkaterAction(CGame _game, CSkaterActionManager.eSkaterAction skaterActionEnum, string animStateName, string displayName, int _score, bool isUniqueUnlockable, int _purchaseCost, CProgressionManager.eUnlockGroup _unlockGroup, float _durationMin, float _durationMax)
  {
    game = _game;

    SkaterActionEnum = skaterActionEnum;
    AnimStateName = animStateName;
    AnimStateHash = Animator.StringToHash(animStateName);
    DisplayName = displayName;

    score = _score;

    isUnlockable = isUniqueUnlockable;

    unlockGroup = _unlockGroup;

    purchaseCost = _purchaseCost;

    upgradeUnlockedIndex = -1;
    upgradePurchasedIndex = -1;

    durationMin = _durationMin;
    durationMax = _durationMax;

    // The save manager comes from the CGame singleton, not from the _game argument.
    CSaveManager saveManager = CGame.Instance.SaveManager;

    if (isUnlockable)
    {
      bool unlocked_save = false;
      bool purchased_save = false;
      if (saveManager.DataState == CSaveManager.eDataState.IN_SAVEFILE)
      {
        // The existing save record is looked up by animation state name, the same key used when it
        // is first added below.
        saveTrick = saveManager.Save.Tricks[animStateName];
        unlocked_save = saveTrick.Unlocked; 
        purchased_save = saveTrick.Purchased;
      }
      else
      {
        // With no save file yet, a fresh record is registered under the animation state name so
        // later saves include this trick.
        saveTrick = new CSaveTrick();
        saveManager.Save.Tricks.Add(animStateName, saveTrick);
      }

      // A trick counts as unlocked if its unlock group is EQUIPPED, PURCHASED or UNLOCKED, or if
      // the save already says so; the merged value is written back.
      unlocked = unlockGroup == CProgressionManager.eUnlockGroup.EQUIPPED || unlockGroup == CProgressionManager.eUnlockGroup.PURCHASED || unlockGroup == CProgressionManager.eUnlockGroup.UNLOCKED || unlocked_save;
      saveTrick.Unlocked = unlocked;
      
      purchased = unlockGroup == CProgressionManager.eUnlockGroup.EQUIPPED || unlockGroup == CProgressionManager.eUnlockGroup.PURCHASED || purchased_save;
      saveTrick.Purchased = purchased;

      upgradeUnlockedIndex = saveTrick.UpgradeUnlockedIndex;
      upgradePurchasedIndex = saveTrick.UpgradePurchasedIndex;

      // These defaults hold while no upgrade is purchased (index -1) and match the values at
      // upgrade 0.
      airTrickDuration = durationMax;

      flipRollSpeed = game.SkaterActionManager.FlipRollSpeedMin;

      if (upgradePurchasedIndex != -1)
      {
        if (game.SkaterActionManager.IsGrabTrick(SkaterActionEnum) || game.SkaterActionManager.IsFlipTrick(SkaterActionEnum))
        {
          // Example: with durationMax 2 and durationMin 1, index 4 gives (4-0)*(1-2)/9+2, about
          // 1.56.
          airTrickDuration = this.interpolate(upgradePurchasedIndex, 0, 9, durationMax, durationMin);
        }
        else if (game.SkaterActionManager.IsFlip(SkaterActionEnum) || game.SkaterActionManager.IsRoll(SkaterActionEnum))
        {
          flipRollSpeed = this.interpolate(upgradePurchasedIndex, 0, 9, game.SkaterActionManager.FlipRollSpeedMin, game.SkaterActionManager.FlipRollSpeedMax);
        }
      }
    }
    else
    {
      // Non-unlockable actions are always available and skip all save data.
      unlocked = true;
      purchased = true;
    }
  }
  
  public ObscuredInt Score
  {
    get
    {
      // A zero base score or no purchased upgrade returns the base unchanged; otherwise the scaled
      // product is cast to int, which drops any fraction.
      if (score != 0 && upgradePurchasedIndex != -1)
      {
        return (int)((int)score * game.SkaterActionManager.GetUpgradeScoreFactor(this.SkaterActionEnum, upgradePurchasedIndex));
      }
      else
      {
        return score;
      }
    }
  }

  public ObscuredInt NextScore
  {
    get
    {
      int index = upgradePurchasedIndex;

      // The index is capped at 9, so at the top level NextScore equals the current scaled score;
      // at -1 it previews level 0.
      if (upgradePurchasedIndex < 9)
      {
        index++;
      }

      return (int)((int)score * game.SkaterActionManager.GetUpgradeScoreFactor(this.SkaterActionEnum, index));
    }
  }

  public ObscuredBool Unlocked
  {
    get
    {
      return unlocked;
    }
  }

  public void SetUnlocked(bool _unlocked)
  {
    unlocked = _unlocked;
    saveTrick.Unlocked = true;
  }

  public ObscuredBool Purchased
  {
    get
    {
      return purchased;
    }
  }

  public void SetPurchased(bool _purchased)
  {
    purchased = _purchased;
    saveTrick.Purchased = true;
    
    if (isUnlockable)
    {
      // The manager's purchase counter only advances for unlockable actions.
      game.SkaterActionManager.IncrementPurchased();
    }
  }

  public ObscuredInt PurchaseCost
  {
    get
    {      
      return purchaseCost;
    }
  }

  public ObscuredInt TotalUpgradesUnlocked
  {
    get
    {
      // Index -1 gives a total of 0.
      return upgradeUnlockedIndex + 1;
    }
  }

  public ObscuredInt UpgradeUnlockedIndex
  {
    get
    {
      return upgradeUnlockedIndex;
    }
  }

  public void SetUpgradeUnlockedIndex(int index)
  {
    upgradeUnlockedIndex = index;

    if (saveTrick != null)
    {
      saveTrick.UpgradeUnlockedIndex = upgradeUnlockedIndex;
    }
  }

  public ObscuredInt TotalUpgradesPurchased
  {
    get
    {
      return upgradePurchasedIndex + 1;
    }
  }

  public ObscuredInt UpgradePurchasedIndex
  {
    get
    {
      return upgradePurchasedIndex;
    }
  }

  public void SetUpgradePurchasedIndex(int index)
  {
    upgradePurchasedIndex = index;

    if (saveTrick != null)
    {
      saveTrick.UpgradePurchasedIndex = upgradePurchasedIndex;
    }

    // Grab and flip tricks get a shorter duration, flips and rolls get a faster speed; other
    // actions keep their current values.
    if (game.SkaterActionManager.IsGrabTrick(this.SkaterActionEnum) || game.SkaterActionManager.IsFlipTrick(this.SkaterActionEnum))
    {
      airTrickDuration = this.interpolate(upgradePurchasedIndex, 0, 9, durationMax, durationMin);
    }
    else if (game.SkaterActionManager.IsFlip(this.SkaterActionEnum) || game.SkaterActionManager.IsRoll(this.SkaterActionEnum))
    {
      flipRollSpeed = this.interpolate(upgradePurchasedIndex, 0, 9, game.SkaterActionManager.FlipRollSpeedMin, game.SkaterActionManager.FlipRollSpeedMax);
    }
    
    if (isUnlockable)
    {
      // The manager counter advances on every call, including repeated calls with the same index.
      game.SkaterActionManager.IncrementUpgradesPurchased();
    }
  }

  public ObscuredInt UpgradePurchaseCost
  {
    get
    {   
      // At the top level, the cost of level 9 is returned again instead of looking past the end of
      // the table.
      if (upgradePurchasedIndex == 9)
      {
        return game.SkaterActionManager.GetUpgradeCost(upgradePurchasedIndex);
      }
      else
      {
        return game.SkaterActionManager.GetUpgradeCost(upgradePurchasedIndex + 1);
      }
    }
  }

  public ObscuredFloat NextFlipRollSpeed
  {
    get
    {
      // Previews the speed at the next upgrade index; the value is not clamped there.
      return this.interpolate(upgradePurchasedIndex + 1, 0, 9, game.SkaterActionManager.FlipRollSpeedMin, game.SkaterActionManager.FlipRollSpeedMax);
    }
  }

  public ObscuredFloat FlipRollSpeed
  {
    get
    {
      return flipRollSpeed;
    }
  }

  public ObscuredFloat NextAirTrickDuration
  {
    get
    {
      return this.interpolate(upgradePurchasedIndex + 1, 0, 9, durationMax, durationMin);
    }
  }

  public ObscuredFloat AirTrickDuration
  {
    get
    {
      return airTrickDuration;
    }
  }

  public ObscuredBool IsUnlockable
  {
    get
    {
      return isUnlockable;
    }
  }

  public CProgressionManager.eUnlockGroup UnlockGroup
  {
    get
    {
      return unlockGroup;
    }
  }

  private float interpolate(float x, float x1, float x2, float y1, float y2)
  {
    // Linear map of x from the range [x1, x2] onto [y1, y2]; x outside that range extrapolates,
    // and x1 equal to x2 would divide by zero.
    return  (x - x1) * (y2 - y1) / (x2 - x1) + y1;
  }
}
