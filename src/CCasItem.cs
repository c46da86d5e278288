/*
 * Holds one item's display and pricing data and tracks its unlocked and purchased state, mirroring
 * each change into a save record keyed by id. Initialize must run before SetUnlocked or
 * SetPurchased, since both write to that record; it reads the existing record when data is in a
 * save file, otherwise creates and registers a fresh one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;

public class CCasItem {

    public CCasManager.eCasClass Class;
    public CCasManager.eCasParts part;
    public CCasManager.eCasHatSubCategories hatSubCategory;
	public CCasManager.eCasTorsoSubCategories torsoSubCategory;
	public CCasManager.eCasPantsSubCategories pantsSubCategory;

	public string displayName;
	public string id;
	public ObscuredInt hash;
	public string model;
	public string texture;
	public string secondaryTexture;
	public Color color;
	public CProgressionManager.eUnlockGroup unlockGroup;
	public ObscuredBool IsSponsor;
	public ObscuredInt SponsorIndex;
    public ObscuredBool IsNone;

	private ObscuredBool unlocked;
	public ObscuredBool Unlocked { get { return unlocked; } }
	public void SetUnlocked(bool _unlocked) {
		unlocked = _unlocked;
		saveCas.Unlocked = unlocked;
	}

	private ObscuredBool purchased;
	public ObscuredBool Purchased { get { return purchased; } }
	public void SetPurchased(bool _purchased) {
		purchased = _purchased;
		saveCas.Purchased = purchased;
		// The manager's count is incremented on every call, including repeated calls or a false
		// argument.
		game.CasManager.IncrementPurchased();
	}

	private ObscuredInt purchaseCost;
	public ObscuredInt PurchaseCost { get { return purchaseCost; } }


	private CGame game;
    private CSaveCas saveCas;

    public void Initialize(CGame _game, int cost) {

		game = _game;

		bool beenUnlocked = false;
		bool beenPurchased = false;

		if (game.SaveManager.DataState == CSaveManager.eDataState.IN_SAVEFILE) {
            saveCas = game.SaveManager.Save.Cas[id];
			beenUnlocked = saveCas.Unlocked;
			beenPurchased = saveCas.Purchased;
		}
		else {
            saveCas = new CSaveCas();
            game.SaveManager.Save.Cas.Add(id, saveCas);
		}

		// Saved flags can only add to what the group grants; for example, group UNLOCKED with
		// nothing saved gives unlocked true and purchased false.
		unlocked = (unlockGroup == CProgressionManager.eUnlockGroup.EQUIPPED || unlockGroup == CProgressionManager.eUnlockGroup.PURCHASED || unlockGroup == CProgressionManager.eUnlockGroup.UNLOCKED || beenUnlocked);
		// Writing back keeps the record in step when the group, not the save, decided the state.
		saveCas.Unlocked = unlocked;

		purchased = (unlockGroup == CProgressionManager.eUnlockGroup.EQUIPPED || unlockGroup == CProgressionManager.eUnlockGroup.PURCHASED || beenPurchased);
		saveCas.Purchased = purchased;

		purchaseCost = cost;
	}
}
