/*
 * Builds, at startup, pools of things a crate can still unlock (locked clothing items, locked
 * tricks, trick upgrades and perk upgrades) and draws one at random per crate opening. Initialize
 * copies the four epic type chances from RewardManager and then runs loadProgression, which reads
 * the CAS, skater action and perk managers, so those must already be loaded. GetCrateUnlock may
 * promote a crate's class by a roll, picks an epic type by cumulative chance bands within the
 * first epic pool that still has something to grant, falls back to the rare and then common pools,
 * and removes the drawn entry so it cannot be drawn again.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One drawable unlock; Type says which reference is set: Item for CAS, Action for TRICK and
/// TRICKUPGRADE, Perk for PERKUPGRADE, with the others left null.
/// </summary>
public class CCrateUnlock
{
    public enum eType { CAS, PERKUPGRADE, TRICK, TRICKUPGRADE };

    public eType Type;
    public CCasItem Item;
    public CSkaterAction Action;
    public CPerk Perk;
}

public class CProgressionManager : MonoBehaviour
{
    public enum eEpicItemPool { EARLY, MASS };
    public enum eEpicItemType { CLOTHING, TRICKS, TRICKUPGRADES, PERKUPGRADES }; // these MUST be in the same order as CGame.UnlockGroupTypeChances
    /// <summary>
    /// EARLY and MASS choose the epic pool an entry goes to; EQUIPPED marks a perk's base level.
    /// </summary>
    public enum eUnlockGroup { NONE, EQUIPPED, PURCHASED, UNLOCKED, EARLY, MASS };

    private CGame game;

    /// <summary>
    /// Indexed [pool][type]: the outer list holds the EARLY then MASS pools, each with four lists
    /// in eEpicItemType order, matching the enum casts used to index it.
    /// </summary>
    private List<List<List<CCrateUnlock>>> EpicCrateUnlocks;
    private List<CCrateUnlock> RareCrateUnlocks;
    private List<CCrateUnlock> CommonCrateUnlocks;

    /// <summary>
    /// Percent chances for each eEpicItemType, read once in Initialize.
    /// </summary>
    private ObscuredFloat[] epicCrateUnlockTypesChances;

    public void Initialize(CGame _game)
    {
        game = _game;

        epicCrateUnlockTypesChances = new ObscuredFloat[4];
        epicCrateUnlockTypesChances[(int)eEpicItemType.CLOTHING] = game.RewardManager.ChanceOfSpecialClothing;
        epicCrateUnlockTypesChances[(int)eEpicItemType.TRICKS] = game.RewardManager.ChanceOfSpecialTricks;
        epicCrateUnlockTypesChances[(int)eEpicItemType.TRICKUPGRADES] = game.RewardManager.ChanceOfSpecialTrickUpgrades;
        epicCrateUnlockTypesChances[(int)eEpicItemType.PERKUPGRADES] = game.RewardManager.ChanceOfSpecialPerkUpgrades;

        loadProgression();
    }

    public CCrateUnlock GetCrateUnlock(CCasManager.eCasClass casClass)
    {
        List<CCrateUnlock> unlockItemList = null;

        if (casClass == CCasManager.eCasClass.CAS_RARE)
		{
			// Rolls 0 to 100 against a percent chance; success upgrades the rare crate to an epic
			// draw.
			if (Random.value * 100 < game.RewardManager.ChanceOfEpicSpecialFromRareCrate) { casClass = CCasManager.eCasClass.CAS_EPIC; }
        }
        else if (casClass == CCasManager.eCasClass.CAS_COMMON)
        {
        	// One roll serves both checks, so the rare chance acts as a cumulative threshold: with
        	// epic 2 and rare 10, a roll of 1.5 is epic, 5 is rare and 50 stays common.
        	float rando = Random.value * 100;
			if (rando < game.RewardManager.ChanceOfEpicSpecialFromCommonCrate) { casClass = CCasManager.eCasClass.CAS_EPIC; }
        	else if (rando < game.RewardManager.ChanceOfRareSpecialFromCommonCrate) { casClass = CCasManager.eCasClass.CAS_RARE; }
        }

        int currentEpicUnlockTierIndex = -1;
        // -1 means every epic pool is exhausted, and the epic branch below is skipped so the draw
        // falls to the rare pool.
        if (casClass == CCasManager.eCasClass.CAS_EPIC) { currentEpicUnlockTierIndex = getUnlockTierIndex(); }

        bool isEpic = false;
        if (casClass == CCasManager.eCasClass.CAS_EPIC && currentEpicUnlockTierIndex != -1)
        {
            float current = 0;
            float rando = Random.value * 100;

            // E.g. chances 40, 30, 20, 10 and a roll of 65: clothing covers 0 to 40 and tricks 40
            // to 70, so tricks is picked if it has a drawable entry; a roll beyond the sum of all
            // chances picks nothing.
            for (int i = 0; i < epicCrateUnlockTypesChances.Length; i++)
            {
                // Walks cumulative chance bands. A type list with nothing to draw (empty, or only
                // upgrades of locked tricks) is skipped while its band is still added, so a roll
                // landing there falls to later types or to the rare pool.
                if (rando < (float)epicCrateUnlockTypesChances[i] + current && EpicCrateUnlocks[currentEpicUnlockTierIndex][i].Exists(u => u.Type != CCrateUnlock.eType.TRICKUPGRADE || u.Action.Unlocked))
                {
                    unlockItemList = EpicCrateUnlocks[currentEpicUnlockTierIndex][i];
                    // Marks the draw as epic so the picking loop below applies the trick-upgrade
                    // check.
                    isEpic = true;
                    break;
                }

                current += (float)epicCrateUnlockTypesChances[i];
            }
        }

        if (unlockItemList == null && RareCrateUnlocks.Count > 0)
        {
            // Serves rare crates and epic draws that found nothing; a crate still classed common
            // after the rolls never reaches it.
            if (casClass == CCasManager.eCasClass.CAS_RARE || casClass == CCasManager.eCasClass.CAS_EPIC)
            {
                unlockItemList = RareCrateUnlocks;
            }
        }

        if (unlockItemList == null && CommonCrateUnlocks.Count > 0)
        { 
            // Last resort for any class, including a rare or epic draw when the rare pool is
            // empty.
            unlockItemList = CommonCrateUnlocks;
        }

        if (unlockItemList != null)
        {
            int randomOne = -1;

            // For epic trick upgrades, redraws until the chosen trick is already unlocked; the band
            // check above chose a list holding such an entry.
            while (randomOne == -1)
            {
                randomOne = Random.Range(0, unlockItemList.Count);

                //trick upgrades, refinement epic rank
                if (isEpic)
                {
                    CCrateUnlock unlock = unlockItemList[randomOne];
                    if (unlock.Type == CCrateUnlock.eType.TRICKUPGRADE)
                    {
                        if (!unlock.Action.Unlocked)
                        {
                            randomOne = -1;
                        }
                    }
                }
            }

            CCrateUnlock unlockGeneric = unlockItemList[randomOne];
            // Removing the entry keeps it from being drawn again; the pools are only rebuilt when
            // Initialize runs loadProgression again.
            unlockItemList.RemoveAt(randomOne);
            return unlockGeneric;
        }

        // Null when the chosen class has nothing left in any pool it may fall back to.
        return null;
    }

    /// <summary>
    /// Returns the first pool, EARLY before MASS, holding any entry that can still grant something,
    /// so MASS entries only become reachable once EARLY has none; -1 when none remain.
    /// </summary>
    private int getUnlockTierIndex()
    {
        for (int i = 0; i < EpicCrateUnlocks.Count; i++)
        {
            List<List<CCrateUnlock>> currentLevelUnlockList = EpicCrateUnlocks[i];

            for (int j = 0; j < currentLevelUnlockList.Count; j++)
            {
                List<CCrateUnlock> tier = currentLevelUnlockList[j];
                for (int k = 0; k < tier.Count; k++)
                {
                    CCrateUnlock unlock = tier[k];
                    //casclothing
                    if (unlock.Type == CCrateUnlock.eType.CAS)
                    {
                        if (!unlock.Item.Unlocked)
                        {
                            return i;
                        }
                    }
                    //unlock new perk upgrade
                    else if (unlock.Type == CCrateUnlock.eType.PERKUPGRADE)
                    {
                        // Perk upgrade levels run to MAX - 1 = 9, so a perk at level 9 has nothing
                        // left.
                        if (unlock.Perk.UpgradeUnlockedIndex < (int)CPerksManager.eMaxUpgrades.MAX - 1)
                        {
                            return i;
                        }
                    }
                    //unlock trick
                    else if (unlock.Type == CCrateUnlock.eType.TRICK)
                    {
                        if (!unlock.Action.Unlocked)
                        {
                            return i;
                        }
                    }
                    //unlock trick upgrade
                    else if (unlock.Type == CCrateUnlock.eType.TRICKUPGRADE)
                    {
                        // A trick upgrade counts only once its trick is unlocked and its level is
                        // below 9.
                        if (unlock.Action.Unlocked && unlock.Action.UpgradeUnlockedIndex < 9)
                        {
                            return i;
                        }
                    }
                }
            }
        }

        return -1;
    }

    private void loadProgression()
    {
        // Rebuilt from scratch from the current unlock state of each item, trick and perk.
        EpicCrateUnlocks = new List<List<List<CCrateUnlock>>>();

        /////UNLOCK TIER 1 EARLY GAME EPIC 
        List<List<CCrateUnlock>> tier1EarlyUnlockTypes = new List<List<CCrateUnlock>>();
        //casualty specials
        List<CCrateUnlock> tier1ClothingUnlocks = new List<CCrateUnlock>();
        // Lists are added in eEpicItemType order so the enum casts below land on the right list;
        // the MASS pool repeats this order.
        tier1EarlyUnlockTypes.Add(tier1ClothingUnlocks);
        //tricks
        List<CCrateUnlock> tier1TrickUnlocks = new List<CCrateUnlock>();
        tier1EarlyUnlockTypes.Add(tier1TrickUnlocks);
        //trick upgrades
        List<CCrateUnlock> tier1TrickUpgradeUnlocks = new List<CCrateUnlock>();
        tier1EarlyUnlockTypes.Add(tier1TrickUpgradeUnlocks);
        //perk upgrades
        List<CCrateUnlock> tier1PerkUpgradeUnlocks = new List<CCrateUnlock>();
        tier1EarlyUnlockTypes.Add(tier1PerkUpgradeUnlocks);

        EpicCrateUnlocks.Add(tier1EarlyUnlockTypes);

        /////UNLOCK TIER 2 MASS ROLL EPIC
        List<List<CCrateUnlock>> tier2MassUnlockTypes = new List<List<CCrateUnlock>>();
        //casualty specials
        List<CCrateUnlock> tier2ClothingUnlocks = new List<CCrateUnlock>();
        tier2MassUnlockTypes.Add(tier2ClothingUnlocks);
        //tricks
        List<CCrateUnlock> tier2TrickUnlocks = new List<CCrateUnlock>();
        tier2MassUnlockTypes.Add(tier2TrickUnlocks);
        //trick upgrades
        List<CCrateUnlock> tier2TrickUpgradeUnlocks = new List<CCrateUnlock>();
        tier2MassUnlockTypes.Add(tier2TrickUpgradeUnlocks);
        //perk upgrades
        List<CCrateUnlock> tier2PerkUpgradeUnlocks = new List<CCrateUnlock>();
        tier2MassUnlockTypes.Add(tier2PerkUpgradeUnlocks);

        // Added second so index 1 matches eEpicItemPool.MASS.
        EpicCrateUnlocks.Add(tier2MassUnlockTypes);

        /////RARES
        RareCrateUnlocks = new List<CCrateUnlock>();

        /////COMMONS
        CommonCrateUnlocks = new List<CCrateUnlock>();

        /////GENERIC CAS

        parseCasList(game.CasManager.Face);
        // Locked items from every clothing and board category are sorted into pools by class.
        parseCasList(game.CasManager.Hat);
        parseCasList(game.CasManager.Hair);
        parseCasList(game.CasManager.FacialHair);
        parseCasList(game.CasManager.FacialAccessory);

        parseCasList(game.CasManager.Torso);
        parseCasList(game.CasManager.Pants);
        parseCasList(game.CasManager.Shoes);

        parseCasList(game.CasManager.Board);
        parseCasList(game.CasManager.Grip);
        parseCasList(game.CasManager.Trucks);
        parseCasList(game.CasManager.Wheels);

        ////TRICKS AND TRICK UPGRADES
        for (int i = 0; i < game.SkaterActionManager.skaterActions.Count; i++)
        {
            CSkaterAction skaterAction = game.SkaterActionManager.skaterActions[i];
            // Only unlockable actions enter any pool, and the range test below keeps those actions
            // out of both the trick and trick-upgrade lists.
            if (skaterAction.IsUnlockable)
            {
                if ((int)skaterAction.SkaterActionEnum >= 103 && (int)skaterAction.SkaterActionEnum <= 108) // ignore complex tricks (assuming grabs)
                {

                }
                else
                {
                    // Locked tricks go to the pool named by their UnlockGroup; anything other than
                    // EARLY goes to MASS.
                    if (!skaterAction.Unlocked)
                    {
                        CCrateUnlock trickCrateUnlock = new CCrateUnlock();
                        trickCrateUnlock.Type = CCrateUnlock.eType.TRICK;
                        trickCrateUnlock.Action = skaterAction;
                        if (skaterAction.UnlockGroup == CProgressionManager.eUnlockGroup.EARLY)
                        {
                            EpicCrateUnlocks[(int)eEpicItemPool.EARLY][(int)eEpicItemType.TRICKS].Add(trickCrateUnlock);
                        }
                        else
                        {
                            EpicCrateUnlocks[(int)eEpicItemPool.MASS][(int)eEpicItemType.TRICKS].Add(trickCrateUnlock);
                        }

                    }

                    // Upgrade entries are added even while the trick itself is locked, and
                    // GetCrateUnlock filters those at draw time; one entry per level above the
                    // current one, e.g. UpgradeUnlockedIndex 6 adds entries for 7, 8 and 9.
                    for (int j = 0; j < 10; j++)
                    {
                        if ((int)skaterAction.UpgradeUnlockedIndex < j)
                        {
                            CCrateUnlock trickUpgradeCrateUnlock = new CCrateUnlock();
                            trickUpgradeCrateUnlock.Type = CCrateUnlock.eType.TRICKUPGRADE;
                            trickUpgradeCrateUnlock.Action = skaterAction;
                            // Level 0 only appears when UpgradeUnlockedIndex is below zero, and
                            // that entry goes to EARLY; all higher levels go to MASS.
                            if (j == 0) {
                                EpicCrateUnlocks[(int)eEpicItemPool.EARLY][(int)eEpicItemType.TRICKUPGRADES].Add(trickUpgradeCrateUnlock);
                            }
                            else
                            {
                                EpicCrateUnlocks[(int)eEpicItemPool.MASS][(int)eEpicItemType.TRICKUPGRADES].Add(trickUpgradeCrateUnlock);
                            }
                        }
                    }
                }
            }
        }

        for (int i = 0; i < game.PerksManager.Perks.Count; i++)
        {
            CPerk perk = game.PerksManager.Perks[i];
            // One entry per level above UpgradeUnlockedIndex, each pooled by that level's unlock
            // group, e.g. index 3 yields six entries for levels 4 to 9, each a separate object
            // pointing at the same perk.
            for (int j = 0; j < 10; j++)
            {
                if ((int)perk.UpgradeUnlockedIndex < j)
                {                       
                    CCrateUnlock perkUpgradeCrateUnlock = new CCrateUnlock();
                    perkUpgradeCrateUnlock.Type = CCrateUnlock.eType.PERKUPGRADE;
                    perkUpgradeCrateUnlock.Perk = perk;

                    // loadPerks marks a level EARLY only for upgrade elements whose unlockGroup is
                    // "early", so every other level goes to MASS.
                    if ((int)perk.GetUpgradeUnlockGroup(j) == (int)eUnlockGroup.EARLY)
                    {
                        EpicCrateUnlocks[(int)eEpicItemPool.EARLY][(int)eEpicItemType.PERKUPGRADES].Add(perkUpgradeCrateUnlock);
                    }
                    else
                    {
                        EpicCrateUnlocks[(int)eEpicItemPool.MASS][(int)eEpicItemType.PERKUPGRADES].Add(perkUpgradeCrateUnlock);
                    }
                }
            }
        }
    }

    private void parseCasList(List<CCasItem> partList)
    {
        for (int i = 0; i < partList.Count; i++)
        {
            CCasItem item = partList[i];
            // Already unlocked items are skipped; the rest go to the pool matching their class.
            if (!item.Unlocked)
            {
                CCrateUnlock itemCrateUnlock = new CCrateUnlock();
                itemCrateUnlock.Type = CCrateUnlock.eType.CAS;
                itemCrateUnlock.Item = item;
                if (item.Class == CCasManager.eCasClass.CAS_EPIC)
                {
                    // Epic items whose unlockGroup is neither EARLY nor MASS are not added to any
                    // pool.
                    if (item.unlockGroup == CProgressionManager.eUnlockGroup.EARLY)
                    {
                        EpicCrateUnlocks[(int)eEpicItemPool.EARLY][(int)eEpicItemType.CLOTHING].Add(itemCrateUnlock);
                    }
                    else if (item.unlockGroup == CProgressionManager.eUnlockGroup.MASS)
                    {
                        EpicCrateUnlocks[(int)eEpicItemPool.MASS][(int)eEpicItemType.CLOTHING].Add(itemCrateUnlock);
                    }
                }
                else if (item.Class == CCasManager.eCasClass.CAS_RARE)
                {
                    RareCrateUnlocks.Add(itemCrateUnlock);
                }
                else if (item.Class == CCasManager.eCasClass.CAS_COMMON)
                {
                    CommonCrateUnlocks.Add(itemCrateUnlock);
                }
            }
        }
    }
}
