/*
 * Loads perk definitions and global perk settings from the Perks XML into CPerk objects, then
 * applies a chosen perk's buff to the score, skater, inventory or reward systems during a run.
 * Initialize must run first, since it builds the Perks list and the three-slot ActivePerks array
 * that the run methods use. OnBeginRun resets those slots and the isPro flag for each run,
 * ActivatePerk fills one slot per call, and UsedPerk clears isPro. GetRespinCost scales the
 * configured respin cost with overall goal progress.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

public class CPerksManager : MonoBehaviour
{
    #region vars
    /// <summary>
    /// Filled in the XML's definition order; UnlockPerkUpgrade indexes it by the enum's numeric
    /// value, so position N must hold the perk of type N.
    /// </summary>
    [HideInInspector] public List<CPerk> Perks;
    /// <summary>
    /// Set true by OnBeginRun and cleared by UsedPerk; nothing else here writes it.
    /// </summary>
    ObscuredBool isPro;

	/// <summary>
	/// Five costs read from the settings element in the order of its attributes headstartUseCost
	/// through cloudsUseCost; GetPermanentPerkUseCost takes an index from 0 to 4.
	/// </summary>
	ObscuredInt[] permanentPerkUseCosts;

    /// <summary>
    /// Each perk's upgrade arrays hold MAX (10) entries: index 0 is the base level and 1 to 9 are
    /// upgrades.
    /// </summary>
    public enum eMaxUpgrades { MAX = 10 };
    public enum ePerkType { PERK_SCORE, PERK_MULTIPLIER, PERK_OLLIE, PERK_ROTATION, PERK_COIN, PERK_DRINK, PERK_CRATE, PERK_CONTINUE, PERK_MAX }; // this MUST be the order of any perk Definition groups in Perks.xml!

    ObscuredInt buffCrateChanceIncrement;

    ObscuredInt totalUpgradesPurchased;

    CGame game;

    /// <summary>
    /// Three slots holding the Perks index of each perk activated this run, or -1 when empty.
    /// </summary>
    [HideInInspector] public ObscuredInt[] ActivePerks;
    /// <summary>
    /// Next free slot in ActivePerks; reset to 0 by OnBeginRun and post-incremented by
    /// ActivatePerk.
    /// </summary>
    ObscuredInt usedPerkIndex;


    ObscuredInt respinPerksCost;
    ObscuredInt respinPerksCostMaxMultiplier;
    #endregion

    public void UsedPerk()
    {
        isPro = false;
    }

    public ObscuredBool IsPro { get { return isPro; } }

    public int GetPermanentPerkUseCost(int perkIndex) { return permanentPerkUseCosts[perkIndex]; }

    public ObscuredInt BuffCrateChanceIncrement { get { return buffCrateChanceIncrement; } }
    /// <summary>
    /// Each perk has nine purchasable upgrades beyond its base level, e.g. 8 perks give 8 * 9 = 72.
    /// </summary>
    public ObscuredInt TotalUpgradesPurchasable { get { return Perks.Count * ((int)eMaxUpgrades.MAX - 1); } }
    public ObscuredInt TotalUpgradesPurchased { get { return totalUpgradesPurchased; } }
    public void IncrementUpgradesPurchased() { totalUpgradesPurchased++; }

    public void Initialize(CGame _game)
    {
        game = _game;

        Perks = new List<CPerk>();
        ActivePerks = new ObscuredInt[3];

        // Needs game.XmlManager to be ready, since loadPerks reads the Perks file through it.
        loadPerks();
    }

    private int round(int i, int nearest)
    {
        if (nearest <= 0 || nearest % 10 != 0) throw new System.ArgumentOutOfRangeException("nearest","Must round to a positive multiple of 10");
        // Half-up rounding for non-negative i by adding half of nearest before integer division,
        // e.g. i = 1250, nearest = 100: (1250 + 50) / 100 * 100 = 1300, while 1249 gives 1200.
        return (i + 5 * nearest / 10) / nearest * nearest;
    }
    float interpolate(float x, float x1, float x2, float y1, float y2)
    {
        // Straight-line interpolation through (x1, y1) and (x2, y2); an x outside that range
        // extrapolates rather than clamps.
        return ((x - x1) * (y2 - y1) / (x2 - x1) + y1);
    }
    public int GetRespinCost()
    {
        int totalProgress = game.RewardManager.GetTotalGoalProgress();

        // Maps progress 0 onto the base cost and 100 onto base times multiplier, e.g. cost 500,
        // multiplier 4, progress 50: 500 + 50 * 1500 / 100 = 1250, then rounded below to 1300.
        int costInterpolated = (int)interpolate(totalProgress, 0, 100, (int)respinPerksCost, (int)respinPerksCost * (int)respinPerksCostMaxMultiplier);

        int costRounded = round(costInterpolated, 100);

        return costRounded;

    }

    public void OnBeginRun()
    {
        isPro = true;

        usedPerkIndex = 0;
        ActivePerks[0] = -1;
        ActivePerks[1] = -1;
        ActivePerks[2] = -1;
    }


    public void UnlockPerkUpgrade(ePerkType perkType, int upgradeIndex)
    {
    	CPerk perk = Perks[(int)perkType];
        perk.SetUpgradeUnlockedIndex(upgradeIndex);
    }

    public void ActivatePerk(int perkIndex)
    {
        // Claims the next of the three slots, so callers may make at most three calls between
        // OnBeginRun resets.
        ActivePerks[usedPerkIndex++] = perkIndex;

        CPerk perk = Perks[perkIndex];

        // Each perk type forwards its current Buff to the one system it affects; perkIndex is a
        // position in Perks, not an ePerkType value.
        switch (perk.Type)
        {
            case CPerksManager.ePerkType.PERK_SCORE:
                game.ScoreManager.SetScoreBuffMultiplier(perk.Buff);
                break;

            case CPerksManager.ePerkType.PERK_MULTIPLIER:
                // Buff is cast to float and then truncated to int, so 2.9 gives a start multiplier
                // of 2; the continue case truncates the same way.
                game.ScoreManager.SetStartMultiplierBuff((int)(float)perk.Buff);
                break;

            case CPerksManager.ePerkType.PERK_OLLIE: 
                game.skater.BuffBigOllieTime(perk.Buff);
                break;

            case CPerksManager.ePerkType.PERK_ROTATION:
                game.skater.BuffRotationSpeed(perk.Buff);
                break;

            case CPerksManager.ePerkType.PERK_COIN:
                game.InventoryManager.SetCoinBuffMultiplier(perk.Buff);
                break;

            case CPerksManager.ePerkType.PERK_DRINK:
                game.RewardManager.BuffChanceOfDrink(perk.Buff);
                break;

            case CPerksManager.ePerkType.PERK_CRATE:
                // Crate perks also pass the purchased upgrade level alongside the buff.
                game.RewardManager.BuffMaxCratesAndCrateCoins(perk.Buff, perk.UpgradePurchasedIndex);
                break;

            case CPerksManager.ePerkType.PERK_CONTINUE:
                game.InventoryManager.NerfRunDrinkCost((int)(float)perk.Buff);
                break;
        }
    }

    //parses Perk.type
    public ePerkType getPerkType(string perkValue)
    {
        // Expects lowercase input, which loadPerks supplies by lowercasing the XML type; any
        // unrecognised string falls back to PERK_SCORE.
        switch (perkValue)
        {
            case "buffscore": return ePerkType.PERK_SCORE;
            case "startmultiplier": return ePerkType.PERK_MULTIPLIER;
            case "buffollie": return ePerkType.PERK_OLLIE;
            case "buffrotation": return ePerkType.PERK_ROTATION;
            case "buffcoin": return ePerkType.PERK_COIN;
            case "buffdrink": return ePerkType.PERK_DRINK;
            case "buffcrate": return ePerkType.PERK_CRATE;
            case "continue": return ePerkType.PERK_CONTINUE;
            default: return ePerkType.PERK_SCORE;
        }
    }

    //parses Perks.xml for ALL the data!
    #region XML
    private void loadPerks()
    {
        // Clears earlier results so a repeat call rebuilds the list and recounts purchases instead
        // of appending.
        Perks.Clear();
        totalUpgradesPurchased = 0;

        XmlReader xml = game.XmlManager.GetXmlReader(CXmlManager.eFile.Perks);
        XDocument XDoc = XDocument.Load(xml);

        XElement perks = XDoc.Element("perks");
        XElement settings = perks.Element("settings");

        // XElement.Attribute returns null for a missing attribute, so a missing setting throws at
        // .Value, and non-numeric text makes Convert.ToInt32 throw a FormatException.
        buffCrateChanceIncrement = System.Convert.ToInt32(settings.Attribute("buffCrateChanceIncrement").Value);

        respinPerksCost = System.Convert.ToInt32(settings.Attribute("respinPerksCost").Value);

        respinPerksCostMaxMultiplier = System.Convert.ToInt32(settings.Attribute("respinPerksCostMaxMultiplier").Value);

        permanentPerkUseCosts = new ObscuredInt[5];
        permanentPerkUseCosts[0] = System.Convert.ToInt32(settings.Attribute("headstartUseCost").Value);
        permanentPerkUseCosts[1] = System.Convert.ToInt32(settings.Attribute("doublHeadstartUseCost").Value);
        permanentPerkUseCosts[2] = System.Convert.ToInt32(settings.Attribute("rooftopsUseCost").Value);
        permanentPerkUseCosts[3] = System.Convert.ToInt32(settings.Attribute("subwaysUseCost").Value);
        permanentPerkUseCosts[4] = System.Convert.ToInt32(settings.Attribute("cloudsUseCost").Value);

        //Perks
        XElement perksChild = perks.Element("perks");
        var perkDefinitions = perksChild.Elements();
        foreach (XElement perkDef in perkDefinitions)
        {
            // Index 0 is the base level from the perk element's own attributes; children fill 1
            // onward, so a definition can hold at most nine upgrade children.
            ObscuredInt[] useCosts = new ObscuredInt[(int)eMaxUpgrades.MAX];
            ObscuredFloat[] buffs = new ObscuredFloat[(int)eMaxUpgrades.MAX];
            ObscuredInt[] purchaseCosts = new ObscuredInt[(int)eMaxUpgrades.MAX];
            CProgressionManager.eUnlockGroup[] unlockGroups = new CProgressionManager.eUnlockGroup[(int)eMaxUpgrades.MAX];

            useCosts[0] = System.Convert.ToInt32(perkDef.Attribute("useCost").Value);
            // Floats parse with the invariant culture so a decimal point reads the same whatever
            // the device locale.
            buffs[0] = (float)System.Convert.ToDouble(perkDef.Attribute("buff").Value, System.Globalization.CultureInfo.InvariantCulture);
            // The base level is free and starts equipped.
            purchaseCosts[0] = 0;
            unlockGroups[0] = CProgressionManager.eUnlockGroup.EQUIPPED;

            int upgradeIndex = 1;
            // Every child element of the definition is treated as an upgrade, in document order.
            var upgradeDefinitions = perkDef.Elements();
            foreach (var upgradeDef in upgradeDefinitions)
            {
                useCosts[upgradeIndex] = System.Convert.ToInt32(upgradeDef.Attribute("useCost").Value);
                buffs[upgradeIndex] = (float)System.Convert.ToDouble(upgradeDef.Attribute("buff").Value, System.Globalization.CultureInfo.InvariantCulture);
                purchaseCosts[upgradeIndex] = System.Convert.ToInt32(upgradeDef.Attribute("purchaseCost").Value);
                // Any unlockGroup value other than exactly "early" leaves the upgrade in MASS.
                unlockGroups[upgradeIndex] = CProgressionManager.eUnlockGroup.MASS;
                string unlockGroupStr = upgradeDef.Attribute("unlockGroup").Value;
                if (unlockGroupStr == "early") { unlockGroups[upgradeIndex] = CProgressionManager.eUnlockGroup.EARLY; }

                upgradeIndex++;
            }

            // load Perk @ meta level (completed once at init)

            var newPerk = new CPerk(game,
                getPerkType(perkDef.Attribute("type").Value.ToLower()),
                perkDef.Attribute("name").Value,
                perkDef.Attribute("description").Value,
                (float)System.Convert.ToDouble(perkDef.Attribute("weight").Value, System.Globalization.CultureInfo.InvariantCulture),
                useCosts,        //unlocked per run
                buffs,      //unlocked per run
                purchaseCosts,   //unlocked per career
                unlockGroups);

            Perks.Add(newPerk);
            // Sums each perk's purchased upgrade level as the new CPerk reports it, e.g. levels 2,
            // 0 and 5 give 7.
            totalUpgradesPurchased += newPerk.UpgradePurchasedIndex;
        }

        // The reader is closed only after XDocument.Load has consumed it, and the manager's
        // temporary document is released last.
        xml.Close();

        game.XmlManager.DisposeTempDoc();
    }
    #endregion
}
