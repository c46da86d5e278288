/*
 * Loads the skater's trick catalogue from the Actions XML and turns action numbers into animation,
 * scoring and upgrade data. The enum's declaration order is also the index order of skaterActions,
 * and its marker entries act as exclusive bounds for the category tests. Call order matters: Awake
 * fills the assigned trick slots, Initialize loads the XML and works out purchase totals, and
 * PostInitialize caches the score manager, skater and model. It then mirrors upgrade levels onto
 * front-side and air variants. At run time, DoAction resolves front-side and lipslide variants,
 * records the previous action, plays the animation on both skater and board, and passes scoring
 * tricks to the score manager.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using Random = UnityEngine.Random;

public class CSkaterActionManager : MonoBehaviour {		
	#region constants
	[HideInInspector]
	public enum eSkaterAction  {
		ACTION_NONE = -1,
		
		ACTION_SHOPLOOP01,
		ACTION_SHOPIDLE,
		ACTION_SHOPBOARD,
		ACTION_SHOPGRIP,
		ACTION_SHOPINFO,
		
		ACTION_RUNSTART,
		ACTION_HEADSTART,
		ACTION_HEADSTARTOUT,
		
		ACTION_FINISHTIME,
		
		ACTION_FINISHLINESTART,
		ACTION_FINISHLINEEND,
		
		ACTION_IDLE,
		ACTION_CROUCH,
		ACTION_OLLIE,
		ACTION_OLLIEIDLE,
		ACTION_LAND,
		ACTION_LANDCROUCH,
		ACTION_TRANSFER,
		
		ACTION_TURNAROUND,
		ACTION_CROUCHTURNAROUND,
		
		ACTION_PLANTTRICKS,
		ACTION_WALLPLANT,
		ACTION_WALLPLANT_OUT,
		ACTION_WALLPUSH,
		
		ACTION_BALANCETRICKS,
		ACTION_MANUAL,
		ACTION_NOSEMANUAL,
		
		ACTION_GRINDTRICKS,
		ACTION_5050,
		ACTION_50,
		ACTION_NOSEGRIND,
		ACTION_BSCROOKED,
		ACTION_FSCROOKED,
		ACTION_BSOVERCROOKED,
		ACTION_FSOVERCROOKED,
		ACTION_BSSMITH,
		ACTION_FSSMITH,
		ACTION_BSFEEBLE,
		ACTION_FSFEEBLE,
		ACTION_BSSALAD,
		ACTION_FSSALAD,
		
		ACTION_SLIDETRICKS,
		ACTION_BSBOARDSLIDE,
		ACTION_FSBOARDSLIDE,
		ACTION_BSTAILSLIDE,
		ACTION_FSTAILSLIDE,
		ACTION_BSNOSESLIDE,
		ACTION_FSNOSESLIDE,
		ACTION_BSLIPLIDE,
		ACTION_FSLIPLIDE,
		ACTION_BSBLUNTSLIDE,
		ACTION_FSBLUNTSLIDE,
		ACTION_BSNOSEBLUNTSLIDE,
		ACTION_FSNOSEBLUNTSLIDE,
		ACTION_BSDARKSLIDE,
		ACTION_FSDARKSLIDE,
		ACTION_BSCASPERSLIDE,
		ACTION_FSCASPERSLIDE,
		
		ACTION_FLIPTRICKS,
		ACTION_POPSHOVEIT,
		ACTION_POPSHOVEIT_AIR,
		ACTION_KICKFLIP,
		ACTION_KICKFLIP_AIR,
		ACTION_HEELFLIP,
		ACTION_HEELFLIP_AIR,
		ACTION_VARIALKICKFLIP,
		ACTION_VARIALKICKFLIP_AIR,
		ACTION_VARIALHEELFLIP,
		ACTION_VARIALHEELFLIP_AIR,
		ACTION_360FLIP,
		ACTION_360FLIP_AIR,
		ACTION_HARDFLIP,
		ACTION_HARDFLIP_AIR,
		ACTION_IMPOSSIBLE,
		ACTION_IMPOSSIBLE_AIR,		

		ACTION_GRABTRICKS_IN,
		ACTION_INDY,
		ACTION_NOSEGRAB,
		ACTION_TAILGRAB,
		ACTION_MELON,
		ACTION_JAPAN,
		ACTION_METHOD,
		ACTION_BENIHANA,
		ACTION_MADONNA,
		
		ACTION_GRABTRICKS_IDLE,
		ACTION_INDY_IDLE,
		ACTION_NOSEGRAB_IDLE,
		ACTION_TAILGRAB_IDLE,
		ACTION_MELON_IDLE,
		ACTION_JAPAN_IDLE,
		ACTION_METHOD_IDLE,
		ACTION_BENIHANA_IDLE,
		ACTION_MADONNA_IDLE,
		
		ACTION_GRABTRICKS_OUT,
		ACTION_INDY_OUT,
		ACTION_NOSEGRAB_OUT,
		ACTION_TAILGRAB_OUT,
		ACTION_MELON_OUT,
		ACTION_JAPAN_OUT,
		ACTION_METHOD_OUT,
		ACTION_BENIHANA_OUT,
		ACTION_MADONNA_OUT,
		
		ACTION_ROTATIONTRICKS,
		ACTION_180,
		ACTION_360,
		ACTION_540,
		ACTION_720,
		ACTION_900,
		ACTION_1080,
		
		ACTION_FRONTFLIP,
		ACTION_BACKFLIP,
		ACTION_FRONTROLL,
		ACTION_BACKROLL,
		
		ACTION_END,

		// Range bounds of another version, as aliases so no action number moves: grinds start at
		// ACTION_GRIND, slides at ACTION_SLIDE, and ACTION_QUICKBWSLIDEEXIT is the last slide.
		ACTION_GRIND = ACTION_GRINDTRICKS,
		ACTION_SLIDE = ACTION_SLIDETRICKS,
		ACTION_QUICKBWSLIDEEXIT = ACTION_FSCASPERSLIDE
	};

    public enum eMaxUpgrades
    {
		MAX = 10,
	}
	#endregion
		
	#region action values
	/// <summary>
	/// Holds the action after front-side and lipslide resolution, never the raw value passed to
	/// SetAction; it drives the IsGrinding, IsSliding and IsGrabbing checks and
	/// PlayCurrentActionAnim.
	/// </summary>
	[HideInInspector] public eSkaterAction currentSkaterActionEnum;
	/// <summary>
	/// Updated by SetAction just before current changes, so WasGrinding and WasSliding describe the
	/// action that was replaced.
	/// </summary>
	[HideInInspector] public eSkaterAction previousSkaterActionEnum;
	[HideInInspector] public eSkaterAction DefaultGrindAction;
	[HideInInspector] public eSkaterAction DefaultSlideAction;
	/// <summary>
	/// Entry n holds the action whose enum value is n, because loadActions numbers the XML action
	/// elements in file order; GetAction(eSkaterAction) depends on this.
	/// </summary>
	[HideInInspector] public List<CSkaterAction> skaterActions;
	/// <summary>
	/// Each array has eight slots and is filled in Awake; GetAssignedIndexForAction searches them
	/// by category.
	/// </summary>
	[HideInInspector] public eSkaterAction[] AssignedFlipTricks;
	[HideInInspector] public eSkaterAction[] AssignedGrabTricks;
	[HideInInspector] public eSkaterAction[] AssignedGrindTricks;
	[HideInInspector] public eSkaterAction[] AssignedSlideTricks;
	private CGame game;
	private CScoreManager scoreManager;
	[HideInInspector] public CCasModel casModel;
	/// <summary>
	/// Read from the settings element; it is the normalized start time for air flip animations and
	/// also shortens the loaded durations of air flip variants.
	/// </summary>
	private float airFlipTrickAnimOffset;
	#endregion
		
	#region upgrade values
	/// <summary>
	/// Score multipliers for upgrade levels 0..MAX-1, filled by the settings element in
	/// loadActions.
	/// </summary>
	private ObscuredFloat[] upgradeScoreFactors;
	private ObscuredInt[] upgradeCosts;
	private ObscuredInt totalPurchasable;
	private ObscuredInt totalUpgradesPurchasable;
	private ObscuredInt totalPurchased;
	private ObscuredInt totalUpgradesPurchased;
	public ObscuredFloat flipRollSpeedMin;
	public ObscuredFloat flipRollSpeedMax;
	private ObscuredInt totalTrickUpgrades;
	private ObscuredInt trickUpgradesPurchased;
	#endregion
	
	#region getters
	/// <summary>
	/// Reads from the table built in loadActions; index must be within 0..MAX-1, or the array
	/// access throws.
	/// </summary>
	public float GetUpgradeScoreFactor(eSkaterAction action, int index) {
		return (float)upgradeScoreFactors[index];
	}

	public int GetUpgradeCost(int index) {
		return (int)upgradeCosts[index];
	}

	public ObscuredInt TotalPurchasable {
		get { return totalPurchasable; }
	}
	
	public ObscuredInt TotalUpgradesPurchasable {
		get { return totalUpgradesPurchasable; }
	}
	
	public ObscuredInt TotalPurchased {
		get { return totalPurchased; }
	}
	
	public void IncrementPurchased() {
		totalPurchased++;
	}
	
	public ObscuredInt TotalUpgradesPurchased {
		get { return totalUpgradesPurchased; }
	}
	
	public void IncrementUpgradesPurchased() {
		totalUpgradesPurchased++;
	}
	
	public ObscuredFloat FlipRollSpeedMin {
		get { return flipRollSpeedMin; }
	}
	
	public ObscuredFloat FlipRollSpeedMax {
		get { return flipRollSpeedMax; }
	}

	private CSkater skater;
	private ObscuredFloat averageTrickUpgrade; 
	public ObscuredFloat AverageTrickUpgrade {
		get { return averageTrickUpgrade; }
	}
	
	/// <summary>
	/// Averages UpgradePurchasedIndex + 2 over unlockable actions using integer division. Example:
	/// two unlockable actions at indices 0 and 1 give u = 2 + 3 = 5 and b = 2, so 5 / 2 = 2 and the
	/// average is 2.0. With no unlockable actions b stays 0 and the division throws
	/// DivideByZeroException.
	/// </summary>
	public void UpdateAverageTrickUpgrade() {
		int b = 0;
		int u = 0;
		
		for (int a = 0; a < skaterActions.Count; a++) {
			CSkaterAction action = skaterActions[a];
			if (action.IsUnlockable) {
				b++;
				u += action.UpgradePurchasedIndex + 2;
			}
		}
		
		averageTrickUpgrade = (float)(u / b);
	}
		
	private ObscuredString gapTextColor = "<#00FFFFFF>";
	public ObscuredString GapTextColor {
		get { return gapTextColor; }
	}
	
	private ObscuredString interactionTextColor = "<#DC00FF>";
	public ObscuredString InteractionTextColor {
		get { return interactionTextColor; }
	}
	
	/// <summary>
	/// Four smash types have their own message, and any other type gets the generic "THRASHED!"
	/// text.
	/// </summary>
	public ObscuredString GetInteractionText(CAchievement.eType interactionType) {
		if (interactionType == CAchievement.eType.RAMPSSMASHED) {
			return "RAMP THRASHED!";
		}
		
		if (interactionType == CAchievement.eType.CAMERASSMASHED) {
			return "CAMERA SMASHED!";
		}
		
		if (interactionType == CAchievement.eType.DONUTSSMASHED) {
			return "DONUT POPPED!";
		}
		
		if (interactionType == CAchievement.eType.GRATESSMASHED) {
			return "GRATE SMASHED!";
		}
		
		return "THRASHED!";
	}
	
	private ObscuredInt interactionBaseScore = 1000;
	public ObscuredInt InteractionBaseScore {
		get { return interactionBaseScore; }
	}
	#endregion
		
	#region awake/start/update
	/// <summary>
	/// Runs before Initialize, so the assigned trick arrays exist before anything asks
	/// GetAssignedIndexForAction for a slot.
	/// </summary>
	void Awake() {
		AssignedFlipTricks = new eSkaterAction[] { 
			eSkaterAction.ACTION_POPSHOVEIT, 
			eSkaterAction.ACTION_VARIALKICKFLIP, 
			eSkaterAction.ACTION_KICKFLIP, 
			eSkaterAction.ACTION_HARDFLIP, 
			eSkaterAction.ACTION_IMPOSSIBLE, 
			eSkaterAction.ACTION_360FLIP, 
			eSkaterAction.ACTION_HEELFLIP, 
			eSkaterAction.ACTION_VARIALHEELFLIP
		};
		
		AssignedGrabTricks = new eSkaterAction[] {
			eSkaterAction.ACTION_INDY, 
			eSkaterAction.ACTION_JAPAN, 
			eSkaterAction.ACTION_NOSEGRAB,
			eSkaterAction.ACTION_MADONNA, 
			eSkaterAction.ACTION_METHOD, 
			eSkaterAction.ACTION_BENIHANA, 
			eSkaterAction.ACTION_TAILGRAB, 
			eSkaterAction.ACTION_MELON
		};
		
		AssignedGrindTricks = new eSkaterAction[] {
			eSkaterAction.ACTION_BSSALAD, 
			eSkaterAction.ACTION_BSOVERCROOKED, 
			eSkaterAction.ACTION_NOSEGRIND, 
			eSkaterAction.ACTION_BSCROOKED, 
			eSkaterAction.ACTION_5050, 
			eSkaterAction.ACTION_BSSMITH, 
			eSkaterAction.ACTION_50, 
			eSkaterAction.ACTION_BSFEEBLE
		};
		
		// Every entry here is a backside slide; checkAndSetFsVariation swaps in front-side or
		// lipslide versions when the trick is performed.
		AssignedSlideTricks = new eSkaterAction[] {
			eSkaterAction.ACTION_BSBOARDSLIDE, 
			eSkaterAction.ACTION_BSNOSEBLUNTSLIDE, 
			eSkaterAction.ACTION_BSNOSESLIDE, 
			eSkaterAction.ACTION_BSCASPERSLIDE, 
			eSkaterAction.ACTION_BSBOARDSLIDE, 
			eSkaterAction.ACTION_BSDARKSLIDE, 
			eSkaterAction.ACTION_BSTAILSLIDE, 
			eSkaterAction.ACTION_BSBLUNTSLIDE
		};
	}
		
	/// <summary>
	/// The category must be one of the marker values FLIPTRICKS, GRABTRICKS_IN, GRINDTRICKS or
	/// SLIDETRICKS; any other category returns -1. The lookup returns the first matching slot, so
	/// if an action appears twice in an array the lower index is returned. An action that is in no
	/// slot also gives -1.
	/// </summary>
	public int GetAssignedIndexForAction(eSkaterAction category, eSkaterAction action) {
		if (category == eSkaterAction.ACTION_FLIPTRICKS) {
			for (int a = 0; a < AssignedFlipTricks.Length; a++) {
				if (AssignedFlipTricks[a] == action) {
					return a;
				}
			}
		} else if (category == eSkaterAction.ACTION_GRABTRICKS_IN) {
			for (int a = 0; a < AssignedGrabTricks.Length; a++) {
				if (AssignedGrabTricks[a] == action) {
					return a;
				}
			}
		} else if (category == eSkaterAction.ACTION_GRINDTRICKS) {
			for (int a = 0; a < AssignedGrindTricks.Length; a++) {
				if (AssignedGrindTricks[a] == action) {
					return a;
				}
			}
		} else if (category == eSkaterAction.ACTION_SLIDETRICKS) {
			for (int a = 0; a < AssignedSlideTricks.Length; a++) {
				if (AssignedSlideTricks[a] == action) {
					return a;
				}
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Needs game.XmlManager and game.ScoreManager ready, because loadActions reads the XML and
	/// sends score settings to the score manager. The average can only be computed after the
	/// actions are loaded.
	/// </summary>
	public void Initialize(CGame _game) {
		game = _game;
		
		currentSkaterActionEnum = eSkaterAction.ACTION_NONE;
		previousSkaterActionEnum = eSkaterAction.ACTION_NONE;
		
		DefaultGrindAction = eSkaterAction.ACTION_5050;
		DefaultSlideAction = eSkaterAction.ACTION_BSBOARDSLIDE;
		
		loadActions();
		
		UpdateAverageTrickUpgrade();
	}
	
	/// <summary>
	/// Must run after Initialize and before any SetAction or DoAction call, because those use the
	/// skater, model and score manager cached here. The sync loop copies each backside grind or
	/// slide's upgrade indices to its front-side twin and each ground flip's indices to its air
	/// variant.
	/// </summary>
	public void PostInitialize() {
		scoreManager = game.ScoreManager;
		skater = game.skater;
		casModel = game.skater.CasModel;
		
		for (int a = 0; a < skaterActions.Count; a++) {
			SyncActionVariantUpgrades(skaterActions[a]);
		}
	}
	#endregion
		
	#region getters
	/// <summary>
	/// Clears only the current action; previousSkaterActionEnum keeps its value.
	/// </summary>
	public void Reset() {
		currentSkaterActionEnum = eSkaterAction.ACTION_NONE;
	}
		
	/// <summary>
	/// Does a linear scan that returns the first action with that animator state hash, or null when
	/// none matches.
	/// </summary>
	public CSkaterAction GetAction(int animStateHash) {
		for (int a = 0; a < skaterActions.Count; a++) {
			if (skaterActions[a].AnimStateHash == animStateHash) {
				return skaterActions[a];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Indexes skaterActions by enum value, so ACTION_NONE (-1) or any value past the loaded list
	/// throws.
	/// </summary>
	public int GetAnimStateHash(eSkaterAction actionEnum) {
		return skaterActions[(int)actionEnum].AnimStateHash;
	}
	
	public CSkaterAction GetAction(eSkaterAction actionEnum) {
		return skaterActions[(int)actionEnum];
	}
	
	/// <summary>
	/// A backside grind or slide copies its unlocked and purchased upgrade indices to its
	/// front-side version. A ground flip copies its indices to its _AIR version. Any action that is
	/// its own front-side and air variant, such as 5050 or a spin, changes nothing. Example:
	/// ACTION_BSSMITH pushes its indices onto ACTION_FSSMITH.
	/// </summary>
	public void SyncActionVariantUpgrades(CSkaterAction action) {
		eSkaterAction fs = GetFrontSideVariant(action.SkaterActionEnum);
		
		if (action.SkaterActionEnum != fs) {
			CSkaterAction actionvariant = GetAction(fs);
			actionvariant.SetUpgradeUnlockedIndex(action.UpgradeUnlockedIndex);
			actionvariant.SetUpgradePurchasedIndex(action.UpgradePurchasedIndex);
		} else {
			eSkaterAction air = GetAirVariant(action.SkaterActionEnum);
			if (action.SkaterActionEnum != air) {
				CSkaterAction actionvariant = GetAction(air);
                actionvariant.SetUpgradeUnlockedIndex(action.UpgradeUnlockedIndex);
                actionvariant.SetUpgradePurchasedIndex(action.UpgradePurchasedIndex);
			}
		}
	}
	#endregion
		
	#region actions
	public bool IsBalancing() {
		return IsBalanceTrick(currentSkaterActionEnum);
	}
	
	public bool IsInManual() {
		return IsManualTrick(currentSkaterActionEnum);
	}
	
	public bool IsGrinding() {
		return IsGrindTrick(currentSkaterActionEnum);
	}
	
	public bool WasGrinding() {
		return IsGrindTrick(previousSkaterActionEnum);
	}
	
	public bool IsSliding() {
		return IsSlideTrick(currentSkaterActionEnum);
	}
	
	public bool WasSliding() {
		return IsSlideTrick(previousSkaterActionEnum);
	}
	
	/// <summary>
	/// Strictly between GRABTRICKS_IN and GRABTRICKS_OUT covers the eight grab-in actions, the
	/// GRABTRICKS_IDLE marker and the eight idle actions, but not the OUT actions.
	/// </summary>
	public bool IsGrabbing() {
		return (int)currentSkaterActionEnum > (int)eSkaterAction.ACTION_GRABTRICKS_IN && (int)currentSkaterActionEnum < (int)eSkaterAction.ACTION_GRABTRICKS_OUT;
	}
	
	/// <summary>
	/// Covers only MANUAL and NOSEMANUAL, which lie between the BALANCETRICKS and GRINDTRICKS
	/// markers.
	/// </summary>
	public bool IsManualTrick(eSkaterAction skaterAction) {
		return ((int)skaterAction > (int)eSkaterAction.ACTION_BALANCETRICKS && (int)skaterAction < (int)eSkaterAction.ACTION_GRINDTRICKS);
	}

	public bool IsGrindTrick(eSkaterAction skaterAction) {
		return ((int)skaterAction > (int)eSkaterAction.ACTION_GRINDTRICKS && (int)skaterAction < (int)eSkaterAction.ACTION_SLIDETRICKS);
	}

	public bool IsSlideTrick(eSkaterAction skaterAction) {
		return ((int)skaterAction > (int)eSkaterAction.ACTION_SLIDETRICKS && (int)skaterAction < (int)eSkaterAction.ACTION_FLIPTRICKS);
	}
	
	public bool IsBalanceTrick(eSkaterAction skaterAction) {
		return (IsManualTrick(skaterAction) || IsGrindTrick(skaterAction) || IsSlideTrick(skaterAction));
	}

	/// <summary>
	/// Accepts both ground and _AIR flip variants, since all of them sit between FLIPTRICKS and
	/// GRABTRICKS_IN.
	/// </summary>
	public bool IsFlipTrick(eSkaterAction skaterAction) {
		return ((int)skaterAction > (int)eSkaterAction.ACTION_FLIPTRICKS && (int)skaterAction < (int)eSkaterAction.ACTION_GRABTRICKS_IN);
	}
	
	/// <summary>
	/// Unlike IsGrabbing, this range also includes the idle and out actions and the GRABTRICKS_IDLE
	/// and GRABTRICKS_OUT markers.
	/// </summary>
	public bool IsGrabTrick(eSkaterAction skaterAction) {
		return ((int)skaterAction > (int)eSkaterAction.ACTION_GRABTRICKS_IN && (int)skaterAction < (int)eSkaterAction.ACTION_ROTATIONTRICKS);
	}
	
	/// <summary>
	/// Matches ACTION_180 through ACTION_1080; front flips and rolls are checked by IsFlip and
	/// IsRoll.
	/// </summary>
	public bool IsSpin(eSkaterAction skaterAction) {
		return ((int)skaterAction > (int)eSkaterAction.ACTION_ROTATIONTRICKS && (int)skaterAction < (int)eSkaterAction.ACTION_FRONTFLIP);
	}

	public bool IsFlip(eSkaterAction skaterAction) {
		return (skaterAction == eSkaterAction.ACTION_FRONTFLIP || skaterAction == eSkaterAction.ACTION_BACKFLIP);
	}

	public bool IsRoll(eSkaterAction skaterAction) {
		return (skaterAction == eSkaterAction.ACTION_FRONTROLL || skaterAction == eSkaterAction.ACTION_BACKROLL);
	}
	
	/// <summary>
	/// Maps an idle grab back to its base grab; every other value, including base and out grabs, is
	/// returned unchanged.
	/// </summary>
	public eSkaterAction GetGrab(eSkaterAction grab) {
		switch (grab) {
			case eSkaterAction.ACTION_INDY_IDLE: {
				return eSkaterAction.ACTION_INDY;
			}
			case eSkaterAction.ACTION_NOSEGRAB_IDLE: {
				return eSkaterAction.ACTION_NOSEGRAB;
			}
			case eSkaterAction.ACTION_TAILGRAB_IDLE: {
				return eSkaterAction.ACTION_TAILGRAB;
			}
			case eSkaterAction.ACTION_MELON_IDLE: {
				return eSkaterAction.ACTION_MELON;
			}
			case eSkaterAction.ACTION_JAPAN_IDLE: {
				return eSkaterAction.ACTION_JAPAN;
			}
			case eSkaterAction.ACTION_METHOD_IDLE: {
				return eSkaterAction.ACTION_METHOD;
			}
			case eSkaterAction.ACTION_BENIHANA_IDLE: {
				return eSkaterAction.ACTION_BENIHANA;
			}
			case eSkaterAction.ACTION_MADONNA_IDLE: {
				return eSkaterAction.ACTION_MADONNA;
			}
		}
		
		return grab;
	}
	
	/// <summary>
	/// Accepts a base or idle grab; any other input falls back to ACTION_INDY_IDLE instead of
	/// returning itself.
	/// </summary>
	public eSkaterAction GetGrabIdle(eSkaterAction grab) {
		switch (grab) {
			case eSkaterAction.ACTION_INDY:
			case eSkaterAction.ACTION_INDY_IDLE: {
				return eSkaterAction.ACTION_INDY_IDLE;
			}
			case eSkaterAction.ACTION_NOSEGRAB:
			case eSkaterAction.ACTION_NOSEGRAB_IDLE: {
				return eSkaterAction.ACTION_NOSEGRAB_IDLE;
			}
			case eSkaterAction.ACTION_TAILGRAB:
			case eSkaterAction.ACTION_TAILGRAB_IDLE: {
				return eSkaterAction.ACTION_TAILGRAB_IDLE;
			}
			case eSkaterAction.ACTION_MELON:
			case eSkaterAction.ACTION_MELON_IDLE: {
				return eSkaterAction.ACTION_MELON_IDLE;
			}
			case eSkaterAction.ACTION_JAPAN:
			case eSkaterAction.ACTION_JAPAN_IDLE: {
				return eSkaterAction.ACTION_JAPAN_IDLE;
			}
			case eSkaterAction.ACTION_METHOD:
			case eSkaterAction.ACTION_METHOD_IDLE: {
				return eSkaterAction.ACTION_METHOD_IDLE;
			}
			case eSkaterAction.ACTION_BENIHANA:
			case eSkaterAction.ACTION_BENIHANA_IDLE: {
				return eSkaterAction.ACTION_BENIHANA_IDLE;
			}
			case eSkaterAction.ACTION_MADONNA:
			case eSkaterAction.ACTION_MADONNA_IDLE: {
				return eSkaterAction.ACTION_MADONNA_IDLE;
			}
		}
		
		return eSkaterAction.ACTION_INDY_IDLE;
	}
	
	/// <summary>
	/// Accepts a base or idle grab; anything else falls back to ACTION_INDY_OUT.
	/// </summary>
	public eSkaterAction GetGrabOut(eSkaterAction grab) {
		switch (grab) {
			case eSkaterAction.ACTION_INDY:
			case eSkaterAction.ACTION_INDY_IDLE: {
				return eSkaterAction.ACTION_INDY_OUT;
			}
			case eSkaterAction.ACTION_NOSEGRAB:
			case eSkaterAction.ACTION_NOSEGRAB_IDLE: {
				return eSkaterAction.ACTION_NOSEGRAB_OUT;
			}
			case eSkaterAction.ACTION_TAILGRAB:
			case eSkaterAction.ACTION_TAILGRAB_IDLE: {
				return eSkaterAction.ACTION_TAILGRAB_OUT;
			}
			case eSkaterAction.ACTION_MELON:
			case eSkaterAction.ACTION_MELON_IDLE: {
				return eSkaterAction.ACTION_MELON_OUT;
			}
			case eSkaterAction.ACTION_JAPAN:
			case eSkaterAction.ACTION_JAPAN_IDLE: {
				return eSkaterAction.ACTION_JAPAN_OUT;
			}
			case eSkaterAction.ACTION_METHOD:
			case eSkaterAction.ACTION_METHOD_IDLE: {
				return eSkaterAction.ACTION_METHOD_OUT;
			}
			case eSkaterAction.ACTION_BENIHANA:
			case eSkaterAction.ACTION_BENIHANA_IDLE: {
				return eSkaterAction.ACTION_BENIHANA_OUT;
			}
			case eSkaterAction.ACTION_MADONNA:
			case eSkaterAction.ACTION_MADONNA_IDLE: {
				return eSkaterAction.ACTION_MADONNA_OUT;
			}
		}
		
		return eSkaterAction.ACTION_INDY_OUT;
	}
	
	/// <summary>
	/// Only ground flips have an air counterpart; values outside the flip range, and air variants
	/// already, come back unchanged.
	/// </summary>
	public eSkaterAction GetAirVariant(eSkaterAction action) {
		if ((int)action > (int)eSkaterAction.ACTION_FLIPTRICKS && (int)action < (int)eSkaterAction.ACTION_GRABTRICKS_IN) {
			switch (action) {
				case eSkaterAction.ACTION_POPSHOVEIT: {
					return eSkaterAction.ACTION_POPSHOVEIT_AIR;
				}
				case eSkaterAction.ACTION_KICKFLIP: {
					return eSkaterAction.ACTION_KICKFLIP_AIR;
				}
				case eSkaterAction.ACTION_HEELFLIP: {
					return eSkaterAction.ACTION_HEELFLIP_AIR;
				}
				case eSkaterAction.ACTION_VARIALKICKFLIP: {
					return eSkaterAction.ACTION_VARIALKICKFLIP_AIR;
				}
				case eSkaterAction.ACTION_VARIALHEELFLIP: {
					return eSkaterAction.ACTION_VARIALHEELFLIP_AIR;
				}
				case eSkaterAction.ACTION_360FLIP : {
					return eSkaterAction.ACTION_360FLIP_AIR;
				}
				case eSkaterAction.ACTION_HARDFLIP: {
					return eSkaterAction.ACTION_HARDFLIP_AIR;
				}
				case eSkaterAction.ACTION_IMPOSSIBLE: {
					return eSkaterAction.ACTION_IMPOSSIBLE_AIR;
				}
			}
		}
		
		return action;
	}
	
	/// <summary>
	/// Reverses GetAirVariant; ground flips and non-flip actions are returned as given.
	/// </summary>
	public eSkaterAction GetNonAirVariant(eSkaterAction action) {
		if ((int)action > (int)eSkaterAction.ACTION_FLIPTRICKS && (int)action < (int)eSkaterAction.ACTION_GRABTRICKS_IN) {
			switch (action) {
				case eSkaterAction.ACTION_POPSHOVEIT_AIR: {
					return eSkaterAction.ACTION_POPSHOVEIT;
				}
				case eSkaterAction.ACTION_KICKFLIP_AIR: {
					return eSkaterAction.ACTION_KICKFLIP;
				}
				case eSkaterAction.ACTION_HEELFLIP_AIR: {
					return eSkaterAction.ACTION_HEELFLIP;
				}
				case eSkaterAction.ACTION_VARIALKICKFLIP_AIR: {
					return eSkaterAction.ACTION_VARIALKICKFLIP;
				}
				case eSkaterAction.ACTION_VARIALHEELFLIP_AIR: {
					return eSkaterAction.ACTION_VARIALHEELFLIP;
				}
				case eSkaterAction.ACTION_360FLIP_AIR : {
					return eSkaterAction.ACTION_360FLIP;
				}
				case eSkaterAction.ACTION_HARDFLIP_AIR: {
					return eSkaterAction.ACTION_HARDFLIP;
				}
				case eSkaterAction.ACTION_IMPOSSIBLE_AIR: {
					return eSkaterAction.ACTION_IMPOSSIBLE;
				}
			}
		}
		
		return action;
	}

	/// <summary>
	/// Only values in the balance range are considered, so manual tricks, the grind and slide
	/// markers, and actions that are already front-side come back unchanged. 5050, 50 and nosegrind
	/// have no side, so they map to themselves.
	/// </summary>
	public eSkaterAction GetFrontSideVariant(eSkaterAction actionEnum) {
		if ((int)actionEnum > (int)eSkaterAction.ACTION_BALANCETRICKS && (int)actionEnum < (int)eSkaterAction.ACTION_FLIPTRICKS) {
			switch (actionEnum) {
				case eSkaterAction.ACTION_5050:
				case eSkaterAction.ACTION_50:
				case eSkaterAction.ACTION_NOSEGRIND: {
					return actionEnum;
				}
				case eSkaterAction.ACTION_BSCROOKED: {
					return eSkaterAction.ACTION_FSCROOKED;
				}
				case eSkaterAction.ACTION_BSOVERCROOKED: {
					return eSkaterAction.ACTION_FSOVERCROOKED;
				}
				case eSkaterAction.ACTION_BSSMITH: {
					return eSkaterAction.ACTION_FSSMITH;
				}
				case eSkaterAction.ACTION_BSFEEBLE: {
					return eSkaterAction.ACTION_FSFEEBLE;
				}
				case eSkaterAction.ACTION_BSSALAD: {
					return eSkaterAction.ACTION_FSSALAD;
				}
				case eSkaterAction.ACTION_BSBOARDSLIDE: {
					return eSkaterAction.ACTION_FSBOARDSLIDE;
				}
				case eSkaterAction.ACTION_BSLIPLIDE: {
					return eSkaterAction.ACTION_FSLIPLIDE;
				}
				case eSkaterAction.ACTION_BSTAILSLIDE: {
					return eSkaterAction.ACTION_FSTAILSLIDE;
				}
				case eSkaterAction.ACTION_BSNOSESLIDE: {
					return eSkaterAction.ACTION_FSNOSESLIDE;
				}
				case eSkaterAction.ACTION_BSBLUNTSLIDE: {
					return eSkaterAction.ACTION_FSBLUNTSLIDE;
				}
				case eSkaterAction.ACTION_BSNOSEBLUNTSLIDE: {
					return eSkaterAction.ACTION_FSNOSEBLUNTSLIDE;
				}
				case eSkaterAction.ACTION_BSDARKSLIDE: {
					return eSkaterAction.ACTION_FSDARKSLIDE;
				}
				case eSkaterAction.ACTION_BSCASPERSLIDE: {
					return eSkaterAction.ACTION_FSCASPERSLIDE;
				}
			}
		}
		
		return actionEnum;
	}
	
	/// <summary>
	/// Unlike GetFrontSideVariant there is no range check, but the switch only matches front-side
	/// grinds and slides, so every other value is returned as is.
	/// </summary>
	public eSkaterAction GetBackSideVariant(eSkaterAction actionEnum) {
		switch (actionEnum) {
			case eSkaterAction.ACTION_5050:
			case eSkaterAction.ACTION_50:
			case eSkaterAction.ACTION_NOSEGRIND: {
				return actionEnum;
			}
			case eSkaterAction.ACTION_FSCROOKED: {
				return eSkaterAction.ACTION_BSCROOKED;
			}
			case eSkaterAction.ACTION_FSOVERCROOKED: {
				return eSkaterAction.ACTION_BSOVERCROOKED;
			}
			case eSkaterAction.ACTION_FSSMITH: {
				return eSkaterAction.ACTION_BSSMITH;
			}
			case eSkaterAction.ACTION_FSFEEBLE: {
				return eSkaterAction.ACTION_BSFEEBLE;
			}
			case eSkaterAction.ACTION_FSSALAD: {
				return eSkaterAction.ACTION_BSSALAD;
			}
			case eSkaterAction.ACTION_FSBOARDSLIDE: {
				return eSkaterAction.ACTION_BSBOARDSLIDE;
			}
			case eSkaterAction.ACTION_FSLIPLIDE: {
				return eSkaterAction.ACTION_BSLIPLIDE;
			}
			case eSkaterAction.ACTION_FSTAILSLIDE: {
				return eSkaterAction.ACTION_BSTAILSLIDE;
			}
			case eSkaterAction.ACTION_FSNOSESLIDE: {
				return eSkaterAction.ACTION_BSNOSESLIDE;
			}
			case eSkaterAction.ACTION_FSBLUNTSLIDE: {
				return eSkaterAction.ACTION_BSBLUNTSLIDE;
			}
			case eSkaterAction.ACTION_FSNOSEBLUNTSLIDE: {
				return eSkaterAction.ACTION_BSNOSEBLUNTSLIDE;
			}
			case eSkaterAction.ACTION_FSDARKSLIDE: {
				return eSkaterAction.ACTION_BSDARKSLIDE;
			}
			case eSkaterAction.ACTION_FSCASPERSLIDE: {
				return eSkaterAction.ACTION_BSCASPERSLIDE;
			}
		}
		
		return actionEnum;
	}
	
	/// <summary>
	/// Exact multiples of 180 from 180 to 1080 pick their own action. Anything above 1080 clamps to
	/// ACTION_1080, and every other value falls to ACTION_180. Example: 1260 gives 1080, and 270 or
	/// 0 gives 180.
	/// </summary>
	public CSkaterAction GetSpinAction(int spin) {
		switch (spin) {
			case 180: {
				return skaterActions[(int)eSkaterAction.ACTION_180];
			}
			case 360: {
				return skaterActions[(int)eSkaterAction.ACTION_360];
			}
			case 540: {
				return skaterActions[(int)eSkaterAction.ACTION_540];
			}
			case 720: {
				return skaterActions[(int)eSkaterAction.ACTION_720];
			}
			case 900: {
				return skaterActions[(int)eSkaterAction.ACTION_900];
			}
			case 1080: {
				return skaterActions[(int)eSkaterAction.ACTION_1080];
			}
			default: {
				if (spin > 1080) {
					return skaterActions[(int)eSkaterAction.ACTION_1080];
				}
				
				return skaterActions[(int)eSkaterAction.ACTION_180];	
			}
		}
	}
	
	public string GetRandomActionFromRange(eSkaterAction start, eSkaterAction end) {
		// Random.Range with ints excludes its maximum, and start is moved up by one, so both
		// marker bounds are skipped. Example: FLIPTRICKS to GRABTRICKS_IN picks any ground or air
		// flip name.
		return skaterActions[Random.Range((int)start + 1, (int)end)].DisplayName;
	}
	
	/// <summary>
	/// Both animators play the same state hash, so the skater and board controllers must each
	/// contain that state. Air flips start at normalized time airFlipTrickAnimOffset on the default
	/// layer (-1), and everything else starts from its default. currentSkaterActionEnum must not be
	/// ACTION_NONE here.
	/// </summary>
	public void PlayCurrentActionAnim() {
		if (currentSkaterActionEnum == eSkaterAction.ACTION_POPSHOVEIT_AIR ||
			currentSkaterActionEnum == eSkaterAction.ACTION_KICKFLIP_AIR ||
			currentSkaterActionEnum == eSkaterAction.ACTION_HEELFLIP_AIR ||
			currentSkaterActionEnum == eSkaterAction.ACTION_VARIALKICKFLIP_AIR ||
			currentSkaterActionEnum == eSkaterAction.ACTION_VARIALHEELFLIP_AIR ||
			currentSkaterActionEnum == eSkaterAction.ACTION_360FLIP_AIR || 
			currentSkaterActionEnum == eSkaterAction.ACTION_HARDFLIP_AIR || 
			currentSkaterActionEnum == eSkaterAction.ACTION_IMPOSSIBLE_AIR) {
			casModel.SkaterAnimator.Play(skaterActions[(int)currentSkaterActionEnum].AnimStateHash, -1, airFlipTrickAnimOffset);
			casModel.BoardAnimator.Play(skaterActions[(int)currentSkaterActionEnum].AnimStateHash, -1, airFlipTrickAnimOffset);
		} else {
			casModel.SkaterAnimator.Play(skaterActions[(int)currentSkaterActionEnum].AnimStateHash);
			casModel.BoardAnimator.Play(skaterActions[(int)currentSkaterActionEnum].AnimStateHash);
		}
	}
	
	/// <summary>
	/// Grinds switch to front-side when the skater is frontside. A backside boardslide first
	/// becomes a backside lipslide if the skater is lipsliding, and then goes front-side if
	/// frontside. Example: BSBOARDSLIDE while lipsliding and frontside gives FSLIPLIDE. Non-grind
	/// and non-slide actions pass through unchanged.
	/// </summary>
	private eSkaterAction checkAndSetFsVariation(eSkaterAction skaterActionEnum) {
		if (IsGrindTrick(skaterActionEnum) && skater.IsFrontside()) {
			return GetFrontSideVariant(skaterActionEnum);
		} else if (IsSlideTrick(skaterActionEnum)) {
			if (skaterActionEnum == eSkaterAction.ACTION_BSBOARDSLIDE) {
				eSkaterAction s = skaterActionEnum;
					
				if (skater.IsLipslide()) {
					s = eSkaterAction.ACTION_BSLIPLIDE;
				}
					
				if (skater.IsFrontside()) {
					return GetFrontSideVariant(s);
				}
					
				return s;
			} else if (skater.IsFrontside()) {
				return GetFrontSideVariant(skaterActionEnum);
			}
				
			return skaterActionEnum;
		}
		
		return skaterActionEnum;
	}
	
	/// <summary>
	/// The previous action is saved before the current one is overwritten, so WasGrinding and
	/// WasSliding see the replaced action.
	/// </summary>
	public void SetAction(eSkaterAction skaterActionEnum) {
		previousSkaterActionEnum = currentSkaterActionEnum;
		currentSkaterActionEnum = checkAndSetFsVariation(skaterActionEnum);
	}
	
	/// <summary>
	/// SetAction has to come first, because both the animation and the score lookup read the
	/// resolved current action. Actions with a positive score are added as tricks and trigger board
	/// effects. Only LAND and LANDCROUCH with no score play the land sound and close the landing in
	/// the score manager, and only while the HUD menu is active.
	/// </summary>
	public void DoAction(eSkaterAction skaterActionEnum) {
		SetAction(skaterActionEnum);
			
		PlayCurrentActionAnim();
		
		if ((int)skaterActions[(int)currentSkaterActionEnum].Score > 0) {		
			scoreManager.AddTrick(skaterActions[(int)currentSkaterActionEnum]);
			
			game.FxManager.SetBoardEffectsForAction(currentSkaterActionEnum);
		} else if (currentSkaterActionEnum == eSkaterAction.ACTION_LAND || currentSkaterActionEnum == eSkaterAction.ACTION_LANDCROUCH) {
			if (game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_HUD) {
				game.SoundManager.SoundEvent(CSoundManager.eSoundEvent.LAND);
                
				scoreManager.Land();
			}
		}
	}
	
	/// <summary>
	/// Uses the given enum directly, without front-side resolution, and skips actions whose score
	/// is zero or less.
	/// </summary>
	public void UpdateActionScore(eSkaterAction skaterActionEnum) {
		if ((int)skaterActions[(int)skaterActionEnum].Score > 0) {
			game.ScoreManager.IncrementTrick(skaterActions[(int)skaterActionEnum]);
		}
	}
	#endregion
	
	#region Unlockables
	/// <summary>
	/// Both unlock helpers look up the action by enum index and change only that one entry; a
	/// variant's upgrade index is copied over only by SyncActionVariantUpgrades.
	/// </summary>
	public void UnlockAction(eSkaterAction actionEnum) {
		CSkaterAction action = GetAction(actionEnum);
		action.SetUnlocked(true);
	}
	
	public void UnlockActionUpgrade(eSkaterAction actionEnum, int upgradeIndex) {
		CSkaterAction action = GetAction(actionEnum);
		action.SetUpgradeUnlockedIndex(upgradeIndex);
	}
	#endregion
	
	#region utils
	// xx = rounding value
	// x = value to round
	//        |-xx--|-xx--|
	// |------x-----------|
	private int round(int i, int nearest) {
		if (nearest <= 0 || nearest % 10 != 0) {
			throw new ArgumentOutOfRangeException("nearest", "Must round to a positive multiple of 10");
		}

		return (i + 5 * nearest / 10) / nearest * nearest;
	}
	
	/// <summary>
	/// Maps x linearly from the range x1..x2 onto y1..y2. Example: interpolate(5, 0, 10, 100, 200)
	/// = 150. x outside the range extrapolates, and x1 == x2 divides a float by zero, giving
	/// infinity or NaN.
	/// </summary>
	private float interpolate(float x, float x1, float x2, float y1, float y2) {
		return ((x - x1) * (y2 - y1) / (x2 - x1) + y1);
	}
	#endregion
	
	#region Load/Save
	/// <summary>
	/// Rebuilds the action list and upgrade tables from scratch and zeroes the purchase totals
	/// before reading, so calling it again does not double-count. Action elements are numbered by
	/// the running counter i, in file order.
	/// </summary>
	private void loadActions() {
		skaterActions = new List<CSkaterAction>();
		upgradeScoreFactors = new ObscuredFloat[(int)eMaxUpgrades.MAX];
		upgradeCosts = new ObscuredInt[(int)eMaxUpgrades.MAX];
		int i = 0;

		totalPurchasable = 0;
		totalUpgradesPurchasable = 0;
		totalPurchased = 0;
		totalUpgradesPurchased = 0;
		
		XmlReader xmlReader = game.XmlManager.GetXmlReader(CXmlManager.eFile.Actions);
		while (xmlReader.Read()) {
			if (xmlReader.IsStartElement()) {
				switch (xmlReader.Name) {
					case "settings": {
						// Parses with the invariant culture, so decimals in the XML must use a dot
						// on every device locale.
						airFlipTrickAnimOffset = (float)Convert.ToDouble(xmlReader["airFlipTrickAnimOffset"], CultureInfo.InvariantCulture);
						
						game.ScoreManager.SetScoreSettings(
							Convert.ToInt32(xmlReader["grindSlideScorePerMeter"]), 
							(float)Convert.ToDouble(xmlReader["grabScoreDelay"], CultureInfo.InvariantCulture), 
							Convert.ToInt32(xmlReader["grabScorePerDelay"]),
							(float)Convert.ToDouble(xmlReader["healTime"], CultureInfo.InvariantCulture),
							(float)Convert.ToDouble(xmlReader["healthFactor1"], CultureInfo.InvariantCulture),
							(float)Convert.ToDouble(xmlReader["healthFactor2"], CultureInfo.InvariantCulture),
							(float)Convert.ToDouble(xmlReader["healthFactor3"], CultureInfo.InvariantCulture),
							(float)Convert.ToDouble(xmlReader["healthFactor4"], CultureInfo.InvariantCulture),
							(float)Convert.ToDouble(xmlReader["healthFactor5"], CultureInfo.InvariantCulture)
						);
						
						flipRollSpeedMin = (float)Convert.ToDouble(xmlReader["flipRollSpeedMin"], CultureInfo.InvariantCulture);
						flipRollSpeedMax = (float)Convert.ToDouble(xmlReader["flipRollSpeedMax"], CultureInfo.InvariantCulture);
						
						// Spreads the factors linearly from just above 1 up to the maximum:
						// factor[a-1] = 1 + (max - 1) * a / MAX. Example: with
						// maxUpgradeScoreFactor 2.0, factor[0] = 1.1 and factor[9] = 2.0.
						float maxUpgradeScoreFactor = (float)Convert.ToDouble(xmlReader["maxUpgradeScoreFactor"], CultureInfo.InvariantCulture);
						for (int a = 1; a < (int)eMaxUpgrades.MAX + 1; a++) {
							upgradeScoreFactors[a - 1] = (1.0f + (maxUpgradeScoreFactor - 1.0f) * ((float)a / (float)eMaxUpgrades.MAX));
						}
						
						upgradeCosts[0] = Convert.ToInt32(xmlReader["upgrade01Cost"]);
						upgradeCosts[1] = Convert.ToInt32(xmlReader["upgrade02Cost"]);
						upgradeCosts[2] = Convert.ToInt32(xmlReader["upgrade03Cost"]);
						upgradeCosts[3] = Convert.ToInt32(xmlReader["upgrade04Cost"]);
						upgradeCosts[4] = Convert.ToInt32(xmlReader["upgrade05Cost"]);
						upgradeCosts[5] = Convert.ToInt32(xmlReader["upgrade06Cost"]);
						upgradeCosts[6] = Convert.ToInt32(xmlReader["upgrade07Cost"]);
						upgradeCosts[7] = Convert.ToInt32(xmlReader["upgrade08Cost"]);
						upgradeCosts[8] = Convert.ToInt32(xmlReader["upgrade09Cost"]);
						upgradeCosts[9] = Convert.ToInt32(xmlReader["upgrade10Cost"]);
						break;
					}
					case "action": {
						bool purchasable = false;
						int cost = 0;
						CProgressionManager.eUnlockGroup eUnlockGroup = CProgressionManager.eUnlockGroup.NONE;
						
						// An action is purchasable only if it has a cost attribute and its
						// animation state is not "Spin". A missing or unrecognized unlockGroup
						// leaves the group at NONE.
						string costString = xmlReader["cost"];
						string animStateName = xmlReader["animStateName"];
						
						if (costString != null && !string.Equals(animStateName, "Spin")) {
							purchasable = true;
							cost = Convert.ToInt32(costString);
							
							string unlockGroup = xmlReader["unlockGroup"];
							if (string.Equals(unlockGroup, "mass")) {
								eUnlockGroup = CProgressionManager.eUnlockGroup.MASS;
							} else if (string.Equals(unlockGroup, "early")) {
								eUnlockGroup = CProgressionManager.eUnlockGroup.EARLY;
							} else if (string.Equals(unlockGroup, "unlocked")) {
								eUnlockGroup = CProgressionManager.eUnlockGroup.UNLOCKED;
							} else if (string.Equals(unlockGroup, "purchased")) {
								eUnlockGroup = CProgressionManager.eUnlockGroup.PURCHASED;
							} else if (string.Equals(unlockGroup, "equipped")) {
								eUnlockGroup = CProgressionManager.eUnlockGroup.EQUIPPED;
							}
						}
						
						float timeMin = 0;
						float timeMax = 0;
						
						if (purchasable) {
							// Only purchasable flips and grabs read timeMin and timeMax from the
							// XML; other purchasable actions keep 0.
							if (IsFlipTrick((eSkaterAction)i) || IsGrabTrick((eSkaterAction)i)) {
								timeMin = (float)Convert.ToDouble(xmlReader["timeMin"], CultureInfo.InvariantCulture);
								timeMax = (float)Convert.ToDouble(xmlReader["timeMax"], CultureInfo.InvariantCulture);
							}
						}
						
						if (!purchasable && IsFlipTrick((eSkaterAction)i)) { //ollie air variants
							// The list does not yet hold the current element, so Count - 1 is the
							// entry just before it; this assumes each air flip directly follows
							// its ground flip in the enum. Example: a ground flip with durationMin
							// 0.8 and an offset of 0.25 gives the air variant a minimum of 0.6.
							timeMin = skaterActions[skaterActions.Count - 1].durationMin * (1.0f - airFlipTrickAnimOffset);
							timeMax = skaterActions[skaterActions.Count - 1].durationMax * (1.0f - airFlipTrickAnimOffset);
						}
						
						CSkaterAction action = new CSkaterAction(
							game,
							(eSkaterAction)i,
							animStateName, 
							xmlReader["displayName"], 
							Convert.ToInt32(xmlReader["score"]), 
							purchasable, 
							cost,
							eUnlockGroup,
							timeMin,
							timeMax
						);
						
						skaterActions.Add(action);

						// The counter advances only for action elements, which keeps list index
						// and enum value in step.
						i++;
						
						// Actions in the EQUIPPED or PURCHASED groups are not counted toward the
						// totals. Each counted action adds MAX possible upgrades, and a purchased
						// one adds UpgradePurchasedIndex + 1 owned levels. Example: a purchased
						// action at index 2 adds 3.
						if (purchasable &&
							eUnlockGroup != CProgressionManager.eUnlockGroup.EQUIPPED && 
							eUnlockGroup != CProgressionManager.eUnlockGroup.PURCHASED) {
							totalPurchasable++;
							totalUpgradesPurchasable += (int)eMaxUpgrades.MAX;
							if ((bool)action.Purchased) {
								totalPurchased++;
								totalUpgradesPurchased += (action.UpgradePurchasedIndex + 1);
							}
						}
						
						break;
					}
				}
			}
		}
		xmlReader.Close();
		game.XmlManager.DisposeTempDoc();
	}

	/// <summary>
	/// Compares display names by exact, case-sensitive string equality across all loaded actions.
	/// </summary>
	private bool displayNameAlreadyAdded(string displayName) {
		for (int a = 0; a < skaterActions.Count; a++) {
			if (string.Equals(skaterActions[a].DisplayName, displayName)) {
				return true;
			}
		}
		
		return false;
	}
	#endregion
}
