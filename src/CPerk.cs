/*
 * Holds one perk's tier tables and its upgrade progress, with values kept in the anti-cheat
 * library's obscured types. The constructor links the perk to a save record keyed by Name. It
 * reads the unlocked and purchased indexes from that record when the save file holds data, or adds
 * a fresh record otherwise. Getters index the cost, buff and price tables by the purchased index,
 * and the setters write each change through to the save record.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CPerk
{
    #region Data & Initialization

    public CPerksManager.ePerkType Type;
    public string Name;
    public string Description;

    ObscuredInt[] useCost;
    ObscuredFloat[] buff;
    ObscuredInt upgradeUnlockedIndex;
    ObscuredInt upgradePurchasedIndex;
    ObscuredInt[] upgradePurchaseCosts;
    CProgressionManager.eUnlockGroup[] upgradeUnlockGroups;
    public ObscuredFloat Weight;
    CSaveManager saveManager;
    CGame game;

    CSavePerk savePerk;

    public CPerk(CGame _game, CPerksManager.ePerkType type, string name, string description, float weight, ObscuredInt[] _useCost, ObscuredFloat[] _buff, ObscuredInt[] _upgradePurchaseCosts, CProgressionManager.eUnlockGroup[] _upgradeUnlockGroups)
    {
        game = _game;
        saveManager = _game.SaveManager;

        Type = type;
        Name = name;
        Description = description;
        Weight = weight;
        useCost = _useCost;
        buff = _buff;
        upgradePurchaseCosts = _upgradePurchaseCosts;
        upgradeUnlockGroups = _upgradeUnlockGroups;

        if(saveManager.DataState == CSaveManager.eDataState.IN_SAVEFILE)
        {
            // Requires a save entry under this exact Name.
            savePerk = saveManager.Save.Perks[Name];

            upgradeUnlockedIndex = savePerk.UpgradeUnlockedIndex;
            upgradePurchasedIndex = savePerk.UpgradePurchasedIndex;
        }
        else
        {
            savePerk = new CSavePerk();

            saveManager.Save.Perks.Add(Name, savePerk);
        }
    }

    #endregion
    #region Getters

    public ObscuredInt UseCost { get { return useCost[upgradePurchasedIndex]; } }
    public ObscuredFloat Buff { get { return buff[upgradePurchasedIndex]; } }
    /// <summary>
    /// Returns -1 once the purchased index is 9 or higher; below that it reads the next tier's
    /// buff.
    /// </summary>
    public ObscuredFloat NextBuff { get { return (upgradePurchasedIndex < 9) ? buff[upgradePurchasedIndex + 1] : (ObscuredFloat)(-1f); } }
    public ObscuredInt TotalUpgradesUnlocked { get { return upgradeUnlockedIndex; } }

    public ObscuredInt UpgradeUnlockedIndex { get { return upgradeUnlockedIndex; } }

    public void SetUpgradeUnlockedIndex( int index )
    {
        upgradeUnlockedIndex = index;
        savePerk.UpgradeUnlockedIndex = upgradeUnlockedIndex;
    }

    public ObscuredInt TotalUpgradesPurchased { get { return upgradePurchasedIndex; } }

    public ObscuredInt UpgradePurchasedIndex { get { return upgradePurchasedIndex; } }

    public void SetUpgradePurchasedIndex( int index )
    {
        upgradePurchasedIndex = index;
        savePerk.UpgradePurchasedIndex = upgradePurchasedIndex;
        // Counts every call, even if the index does not change.
        game.PerksManager.IncrementUpgradesPurchased();
    }

    public ObscuredInt UpgradePurchaseCost
    {
        get
        {
            // Gives the price of the next tier, or the current tier's price at the last tier; e.g.
            // with 5 costs, index 2 gives costs[3] and index 4 gives costs[4].
            return (upgradePurchasedIndex == upgradePurchaseCosts.Length - 1) ? upgradePurchaseCosts[upgradePurchasedIndex] : upgradePurchaseCosts[upgradePurchasedIndex + 1];
        }
    }

    public CProgressionManager.eUnlockGroup GetUpgradeUnlockGroup(int upgradeIndex)
    {
        return upgradeUnlockGroups[upgradeIndex];
    }

    #endregion
}
