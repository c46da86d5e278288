/*
 * Holds serializable data for one consumable shop entry: its type, id, cost and amount, pack crate
 * settings with per-crate chances, and display text. A newly built item has an empty CrateChances
 * list rather than null.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable()]
public class CConsumableItem
{
    public CShopManager.eConsumableItemType Type;
    public ObscuredString Id;
    public ObscuredInt Cost;
    public ObscuredInt Amount;

    /// <summary>
    /// Only for packs.
    /// </summary>
    public CRewardManager.eCrateType CratePackType;
    public ObscuredInt NumEpic;
    public List<ObscuredFloat> CrateChances;

    public string DisplayName;
    public string Description = string.Empty;
    [HideInInspector]
    public string DisplayCost;
    [HideInInspector]
    public string DisplayType;

    public CConsumableItem()
    {
        CrateChances = new List<ObscuredFloat>();
    }
}
