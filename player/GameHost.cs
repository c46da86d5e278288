// The start: builds what the game's scene would hold, runs frames as Unity would, and turns typed actions into taps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Rewired;
using UnityEngine;

public class GameHost
{
    static readonly Type[] gameManagers = {
        typeof(CGame), typeof(CXmlManager), typeof(CSaveManager), typeof(CEndlessManager), typeof(CInventoryManager),
        typeof(CTouchController), typeof(CLanguageManager), typeof(CNewsManager), typeof(CGoalManager), typeof(CCareerManager),
        typeof(CRewardManager), typeof(CPerksManager), typeof(CCasManager), typeof(CShopManager), typeof(CScoreManager),
        typeof(CSkaterActionManager), typeof(CMusicManager), typeof(CSoundManager), typeof(CFxManager), typeof(CSkyboxManager),
        typeof(CProgressionManager), typeof(CResourceManager) };

    // Prefab fields typed GameObject and the component each prefab carries (what the scene's prefab files hold).
    static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]> {
        { "CMenuManager.pfbColorProfiles", new[] { typeof(CMenuColorProfiles) } },
        { "CMenuManager.pfbBgBackdrop", new Type[0] },
        { "CMenuManager.pfbHud", new[] { typeof(CMenuHud) } },
        { "CMenuManager.pfbHeader", new[] { typeof(CMenuHeader) } },
        { "CMenuManager.pfbFooter", new[] { typeof(CMenuFooter) } },
        { "CMenuManager.pfbShop", new[] { typeof(CMenuShop) } },
        { "CMenuManager.pfbDailyChallenge", new[] { typeof(CMenuDailyChallenge) } },
        { "CMenuManager.pfbAd", new[] { typeof(CMenuAd) } },
        { "CMenuManager.pfbRunStats", new[] { typeof(CMenuRunStats) } },
        { "CMenuManager.pfbControls", new[] { typeof(CMenuControls) } },
        { "CMenuManager.pfbIapStatus", new[] { typeof(CMenuIapStatus) } },
        { "CMenuManager.pfbIapDetail", new[] { typeof(CMenuIapDetail) } },
        { "CMenuCrate.pfbCrateMain", new[] { typeof(CMenuCrateMain) } },
        { "CMenuCrate.pfbCrateRewards", new[] { typeof(CMenuCrateRewards) } },
        { "CMenuCrate.pfbCrateReveal", new[] { typeof(CMenuCrateReveal) } },
        { "CMenuEnd.pfbUnlock", new[] { typeof(CMenuEndUnlock) } },
        { "CMenuEntry.pfbSelectSpot", new[] { typeof(CMenuEntrySpot) } },
        { "CMenuEntry.pfbPerksUpsell", new[] { typeof(CMenuEntryUpsell) } },
        { "CMenuEntry.pfbLoading", new[] { typeof(CMenuEntryLoading) } },
        { "CMenuEntry.pfbCareerCameras", new[] { typeof(CMenuEntryCareerCameras) } },
        { "CMenuEntrySpot.ItemButtonPrefab", new[] { typeof(CMenuEntrySpotItemButton) } },
        { "CMenuEntryUpsell.perkPrefab", new[] { typeof(CMenuEntryUpsellItemButton), typeof(UIPopScale) } },
        { "CMenuFrontEnd.pfbMainMenu", new[] { typeof(CMenuMain) } },
        { "CMenuFrontEnd.pfbRecords", new[] { typeof(CMenuRecords) } },
        { "CMenuRecords.pfbRecordsItemGap", new[] { typeof(CMenuRecordsItemGap) } },
        { "CCasManager.pfbPedestrian", new[] { typeof(CPedestrian), typeof(CCasModel) } },
        { "CCasManager.pfbBird", new[] { typeof(CPedestrian), typeof(CBirdModel) } },
    };

    // Arrays that the code indexes by an enum or a fixed count.
    static readonly Dictionary<string, int> arraySizes = new Dictionary<string, int> {
        { "CGame.CrateMenuTypePrefabs", 6 }, { "CGame.CrateEntering", 6 }, { "CGame.CrateIdle", 6 }, { "CGame.CrateOpening", 6 },
        { "CGame.CrateOpen", 6 }, { "CGame.CrateTake", 6 }, { "CGame.EndlessSpecialPickups", 12 }, { "CGame.CanvasScalars", 1 },
        { "CMenuDailyChallenge.DayPanels", 5 }, { "CMenuDailyChallenge.DayPanelTitles", 5 }, { "CMenuDailyChallenge.DayPanelAmounts", 5 },
        { "CMenuDailyChallenge.DayPanelBgs", 5 }, { "CMenuDailyChallenge.DayPanelBgTodays", 5 }, { "CMenuDailyChallenge.DayPanelCompletedBanners", 5 },
        { "CMenuDailyChallenge.DayPanelTakeFx", 5 },
        { "CMenuCrateMain.crateTypeNames", 6 }, { "CMenuCrateMain.CrateTypeIcons", 6 }, { "CMenuCrateMain.CrateTypeAmountTexts", 6 },
        { "CMenuCrateReveal.CrateTypeIcons", 6 }, { "CMenuCrateReveal.CrateTypeAmountTexts", 6 },
        { "CMenuHud.BailContinuAdRewardIcons", 12 }, { "CMenuHud.UsedPerks", 3 }, { "CMenuHud.UsedPerkLevels", 3 }, { "CMenuHud.HudActions", 4 },
        { "CMenuHud.CareerStokenImagesOff", 3 }, { "CMenuHud.CareerStokenImagesOn", 3 }, { "CMenuHud.GoalItems", 3 }, { "CMenuHud.GotLetterFx", 5 },
        { "CMenuSettings.LanguageToggles", 8 }, { "CMenuSettings.QualityButtons", 4 },
        { "CMenuEntrySpot.CityButtonImages", 3 }, { "CMenuEntrySpot.CityButtonTexts", 3 }, { "CMenuEntrySpot.CityButtonLocks", 3 },
        { "CMenuEntrySpot.CityButtonChecksPanels", 3 }, { "CMenuEntrySpot.CityButtonChecksTexts", 3 }, { "CMenuEntrySpot.CityMenus", 3 },
        { "CMenuEntrySpot.CityContentPanels", 3 },
        { "CMenuEntrySpotItemButton.GoalTier01", 6 }, { "CMenuEntrySpotItemButton.GoalTier02", 6 }, { "CMenuEntrySpotItemButton.GoalTier03", 6 },
        { "CMenuControls.KicktrickTexts", 8 }, { "CMenuControls.KicktrickLocks", 8 }, { "CMenuControls.GrabsTexts", 8 }, { "CMenuControls.GrabsLocks", 8 },
        { "CMenuControls.GrindsTexts", 8 }, { "CMenuControls.GrindsLocks", 8 }, { "CMenuControls.SlidesTexts", 8 }, { "CMenuControls.SlidesLocks", 8 },
        { "CMenuControls.FlipsTexts", 4 }, { "CMenuControls.FlipsLocks", 4 },
        { "CMenuRecords.CareerPipImages", 10 }, { "CMenuRecords.EndlessPipImages", 10 }, { "CMenuRecords.TricksPipImages", 10 },
        { "CMenuRecords.PerksPipImages", 10 }, { "CMenuRecords.GearPipImages", 10 }, { "CMenuRecords.GapsPipImages", 10 },
        { "CSoundManager.*", 5 },
        { "CMenuShop.PerksSprites", Enum.GetValues(typeof(CPerksManager.ePerkType)).Length },
        { "CMenuRunStats.goalItems", 3 }, { "CMenuRunStats.BuyGoalItemsFx", 3 }, { "CMenuRunStats.NewGoalItemFx", 3 }, { "CMenuEntryUpsell.*", 4 },
    };

    // Panels that the code shows and hides, and the texts and buttons they hold ("Class.panel" -> fields of Class; for arrays,
    // each element under the same element of the panels).
    static readonly Dictionary<string, string> panels = new Dictionary<string, string> {
        { "CMenuHeader.panelScore", "Score Distance" },
        { "CMenuAd.TipsPanel", "TipText" }, { "CMenuAd.OurAdPanel", "OurAdSkipText OurAdSkipButton" }, { "CMenuAd.OurAdSponsorAd", "OurAdSponsorAdSkipButton" },
        { "CMenuAd.SpecialOfferPanel", "SpecialOfferHeader SpecialOfferUpsell SpecialOfferName SpecialOfferDescription SpecialOfferCost" },
        { "CMenuMain.RewardPanel", "RewardItemText" }, { "CMenuMain.CrateNotification", "CrateNotificationText" },
        { "CMenuMain.ShopNotification", "ShopNotificationText" }, { "CMenuMain.EndlessButtonLockedPanel", "EndlessButtonUnlockRequirmentText" },
        { "CMenuMain.EndlessButtonUnlockedPanel", "EndlessButtonProgressText EndlessButtonProgressionText" },
        { "CMenuCrateMain.CrateTypeIcons", "CrateTypeAmountTexts" }, { "CMenuCrateReveal.CrateTypeIcons", "CrateTypeAmountTexts" },
        { "CMenuIapDetail.GemCostPanel", "GemCostText" },
        { "CMenuRunStats.GoalTierPanel", "GoalTierText" }, { "CMenuRunStats.TimeRemainingPanel", "TimeRemaining" },
        { "CMenuRunStats.RecordsPanel", "HighScore CurrentScore HighCombo CurrentCombo" }, { "CMenuRunStats.RecordsDistancePanel", "HighDistance CurrentDistance" },
        { "CMenuRunStats.TokensToNextEpicCratePanel", "TokensToNextEpicCrateText" }, { "CMenuRunStats.ButtonBailDrink", "BailContinueCost" },
        { "CMenuRunStats.ButtonsBail", "ButtonBailTrainingDrink ButtonBailDrink ButtonBailAd" }, { "CMenuRunStats.RegenGoalsPanel", "RegenGoalsCostText RegenGoalsButton" },
        { "CMenuEndUnlock.UnlockPanel", "UnlockButton" },
        { "CMenuEntryUpsell.PermanentPerksPanel", "PermanentPerkButtons" }, { "CMenuEntryUpsell.PermanentPerkButtons", "PermanentPerkPurchaseButtons PermanentPerkWatchAdButtons" },
        { "CMenuEntryUpsell.PermanentPerkPurchaseButtons", "PermanentPerkUseCosts" }, { "CMenuEntryUpsellItemButton.CostPanel", "PerkCost" },
        { "CMenuDailyChallenge.TimerPanel", "TimerTimePrefix TimerTimeAmount" },
        { "CMenuHud.TimeRemainingPanel", "TimeRemaining PlusTimeRemaining" }, { "CMenuHud.TurnaroundCooldownPanel", "TurnaroundCooldownTimer" },
        { "CMenuHud.RecordsPanel", "HighScore HighCombo" }, { "CMenuHud.GotGoalPanel", "GotGoalText" },
        { "CMenuHud.BailPanel", "BailContinueTrainingButton BailContinueAdButton" }, { "CMenuHud.BailContinuePanel", "BailContinueDrinkButton" },
        { "CMenuHud.BalanceMeterPanel", "BalanceMeterPegRoot" }, { "CMenuHudTraining.BalanceMeterPanel", "BalanceMeterPegRoot" },
    };

    public CGame Game { get; private set; }
    public GameObject Canvas { get; private set; }
    // The roots of the UI, whose components' buttons can be tapped.
    GameObject[] canvases;

    // Builds the scene objects inactive, fills what the scene file would set, then wakes them as a scene load does.
    public void Build()
    {
        EngineLoop.Reset();
        Placeholders.Scene.Clear();
        Placeholders.Prefabs.Clear();
        Placeholders.ArraySizes.Clear();
        Placeholders.PrefabFiles.Clear();
        Placeholders.Carries.Clear();
        Placeholders.ElementNames.Clear();
        Placeholders.Templates.Clear();
        Placeholders.Under.Clear();
        Placeholders.OnValueChanged.Clear();
        foreach (var p in prefabs) { Placeholders.Prefabs[p.Key] = p.Value; }
        foreach (var a in arraySizes) { Placeholders.ArraySizes[a.Key] = a.Value; }
        Placeholders.PrefabFiles["CGame.pfbSplash"] = "Scene/Splash";
        Placeholders.PrefabFiles["CGame.CrateMenuTypePrefabs"] = "Scene/CratePack,Scene/CratePack,Scene/CratePack,Scene/Crate";
        Placeholders.PrefabFiles["CMenuCrateReveal.CrateRewardPrefab"] = "Scene/CrateReward";
        Placeholders.PrefabFiles["CMenuDailyChallenge.DailyChallengeProgressPrefab"] = "Scene/DailyChallengeProgress";
        Placeholders.PrefabFiles["CMenuMain.DailyChallengeProgressPrefab"] = "Scene/DailyChallengeProgress";
        Placeholders.Templates["CMenuRecords.*Progress"] = "Scene/Pips";
        Placeholders.ElementNames["CMenuSettings.LanguageToggles"] = new[] { "toggle_english", "toggle_french", "toggle_italian", "toggle_german", "toggle_spanish", "toggle_portuguese", "toggle_russian", "toggle_chinese" };
        // The settings' toggles call their handlers when their value changes, as the scene wires them.
        Placeholders.PrefabFiles["CMenuManager.pfbSettings"] = "Scene/Settings";
        Placeholders.OnValueChanged["CMenuSettings.LanguageToggles"] = "ChangeLanguage";
        Placeholders.OnValueChanged["CMenuSettings.musicToggle"] = "btnToggleMusic";
        Placeholders.OnValueChanged["CMenuSettings.sfxToggle"] = "btnToggleSfx";
        Placeholders.OnValueChanged["CMenuSettings.ambienceToggle"] = "btnToggleAmbience";
        // Panels hold their texts: the records' tabs (fields in declared order: the overall records from CareerText, the
        // achievements from GoalsText, the gap rows' content), the controls' categories, and the message of the day, closed at first.
        string tab = null;
        foreach (FieldInfo f in typeof(CMenuRecords).GetFields())
        {
            tab = f.Name == "CareerText" ? "panelOverall" : f.Name == "GoalsText" ? "panelAchievements" : f.Name == "pfbRecordsItemGap" ? null : tab;
            if (tab != null) { Placeholders.Under["CMenuRecords." + f.Name] = tab; }
        }
        Placeholders.Under["CMenuRecords.GapsContent"] = "panelGaps";
        foreach (var p in panels)
        {
            string[] panel = p.Key.Split('.');
            foreach (string f in p.Value.Split(' ')) { Placeholders.Under[panel[0] + "." + f] = panel[1]; }
        }
        foreach (string c in new[] { "Kicktrick", "Grabs", "Grinds", "Slides", "Flips" })
        {
            Placeholders.Under["CMenuControls." + c + "Texts"] = Placeholders.Under["CMenuControls." + c + "Locks"] = (c == "Kicktrick" ? "Kicktricks" : c) + "Panel";
        }
        Placeholders.Templates["CMenuControls.*Locks"] = "Scene/Lock";
        // The endless pool of special pickups: one spot each, naming the item prefabs it loads.
        Placeholders.Templates["CGame.EndlessSpecialPickups"] = "Prefabs/Items/SpecialPickup";
        Placeholders.Templates["CMenuMain.MotdPanel"] = "Scene/Hidden";
        Placeholders.Under["CMenuMain.messageOfTheDay"] = "MotdPanel";
        Placeholders.Templates["CMenuHud.DailyChallengePanel"] = "Scene/DailyChallengeProgress";
        Placeholders.Templates["CMenuHud.GoalItems"] = "Scene/HudGoalItem";
        Placeholders.Templates["CMenuHeader.panelCloudActivity"] = "Scene/Hidden";
        foreach (string pop in new[] { "GoalItems", "CareerStokenImagesOn", "DrinkPickupOn", "CratePickupCommon", "CratePickupRare", "CratePickupEpic", "PlusTimeRemaining", "GotObjectivePanel" })
        {
            Placeholders.Carries["CMenuHud." + pop] = new[] { typeof(UIPopScale) };
        }
        Placeholders.Carries["CMenuHud.TrainingPanel"] = new[] { typeof(CMenuHudTraining) };
        Placeholders.Carries["CMenuHud.HudSwipeArrowXform"] = new[] { typeof(UnityEngine.UI.Image) };
        Placeholders.Carries["CMenuHud.HudActions"] = new[] { typeof(RectTransform) };
        // The HUD's panels hold their texts: the combo and the transfer button under the gameplay panel; the bail's reason, combo, cost and countdown under the bail panel.
        foreach (string f in new[] { "Multiplier", "MultiplierX", "BaseScore", "ActiveTrick", "TrickLog", "HudActions", "TransferButton" }) { Placeholders.Under["CMenuHud." + f] = "GameplayPanel"; }
        foreach (string f in new[] { "BailText", "BailComboPanel", "BailContinuePanel" }) { Placeholders.Under["CMenuHud." + f] = "BailPanel"; }
        Placeholders.Under["CMenuHud.BailComboText"] = "BailComboPanel";
        Placeholders.Under["CMenuHud.BailContinueCostText"] = Placeholders.Under["CMenuHud.BailCountdownText"] = "BailContinuePanel";
        foreach (string f in new[] { "DevPiece", "DevFps", "DevActiveCamera", "DevBuildVersion" }) { Placeholders.Under["CMenuHud." + f] = "DevPanel"; }
        Placeholders.Carries["CMenuHudTraining.SwipeArrowXform"] = new[] { typeof(UnityEngine.UI.Image) };
        // Career panels hold their texts: the training's popup, header and objective; each city's spot cards and check count; a spot
        // card's checks, price, reward and records; the intro shot's caption.
        foreach (string t in new[] { "PopupHeaderText", "PopupHeaderSubText", "PopupFooterText", "PopupFooterSubText" }) { Placeholders.Under["CMenuHudTraining." + t] = "PopupPanel"; }
        Placeholders.Under["CMenuHudTraining.HeaderTitle"] = Placeholders.Under["CMenuHudTraining.HeaderText"] = "Header";
        Placeholders.Under["CMenuHudTraining.GotObjectiveText"] = "GotObjectivePanel";
        Placeholders.Under["CMenuEntrySpot.CityContentPanels"] = "CityMenus";
        Placeholders.Under["CMenuEntrySpot.CityButtonChecksTexts"] = "CityButtonChecksPanels";
        Placeholders.Under["CMenuEntrySpotItemButton.ChecksRequiredText"] = "ChecksRequiredPanel";
        Placeholders.Under["CMenuEntrySpotItemButton.PurchaseCostText"] = "PurchaseButton";
        Placeholders.Under["CMenuEntrySpotItemButton.PurchaseButton"] = Placeholders.Under["CMenuEntrySpotItemButton.ChecksRequiredPanel"] = "LockedPanel";
        foreach (string r in new[] { "RewardNameText", "RewardPurchaseCostText", "RewardPurchaseButton" }) { Placeholders.Under["CMenuEntrySpotItemButton." + r] = "RewardPanel"; }
        Placeholders.Under["CMenuEntrySpotItemButton.RecordScoreText"] = Placeholders.Under["CMenuEntrySpotItemButton.RecordComboText"] = "BeatenPanel";
        Placeholders.Under["CMenuEntryCareerCameras.ShotText"] = "ShotPanel";
        Placeholders.Carries["CMenuDailyChallenge.DayPanels"] = new[] { typeof(UIPulse), typeof(UnityEngine.UI.Button) };
        Placeholders.Carries["CMenuCrateMain.CrateTypeIcons"] = new[] { typeof(UnityEngine.UI.Image) };
        Placeholders.Carries["CMenuCrateReveal.CrateTypeIcons"] = new[] { typeof(UnityEngine.UI.Image) };
        Placeholders.PrefabFiles["CCasModel.SkaterPrefab"] = "Scene/SkaterModel";
        Placeholders.PrefabFiles["CCasModel.BoardPrefab"] = "Scene/BoardModel";

        GameObject game = root("Game", gameManagers);
        Canvas = root("Canvas", typeof(CMenuManager));
        // The HUD and header canvases stand beside the menus' canvas: the HUD turns the menus' one off, and the header shows on it.
        CMenuManager menus = Canvas.GetComponent<CMenuManager>();
        menus.CanvasHud = root("CanvasHud");
        menus.CanvasHeader = root("CanvasHeader");
        foreach (string x in new[] { "Hud", "Header" }) { Placeholders.Under["CMenuManager.xForm" + x] = "Canvas" + x; }
        canvases = new[] { Canvas, menus.CanvasHud, menus.CanvasHeader };
        // The skater's body and its board and pickup colliders, so that the level's triggers reach them.
        Placeholders.Carries["CSkater.boardCollider"] = new[] { typeof(BoxCollider) };
        Placeholders.Carries["CSkater.pickupCollider"] = new[] { typeof(BoxCollider) };
        GameObject skater = root("Skater", typeof(CSkater), typeof(CCasModel), typeof(Rigidbody));
        GameObject camera = root("Camera", typeof(Camera), typeof(CCameraManager));
        camera.tag = "MainCamera";
        GameObject ambience = root("Ambience", typeof(CAmbienceManager));
        // The streets skate-shop piece of the endless pool, which the scene holds.
        GameObject skateshop = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/Endless/endless_Streets_T0", typeof(GameObject)));
        skateshop.SetActive(false);

        Game = game.GetComponent<CGame>();
        Game.CanvasObject = Canvas;
        Game.SkaterObject = skater;
        Game.CameraObject = camera;
        Game.AmbienceObject = ambience;
        Game.SkateshopObject = skateshop;
        GameObject splashHolder = new GameObject("xFormSplash");
        splashHolder.AddComponent<RectTransform>();
        splashHolder.transform.SetParent(Canvas.transform, false);
        Game.xFormSplash = (RectTransform)splashHolder.transform;
        skater.GetComponent<CSkater>().xForm = skater.transform;
        // The effects and the bones they follow, by the names the model and effect placeholders carry.
        foreach (FieldInfo f in typeof(CFxManager).GetFields().Where(f => f.FieldType == typeof(string)))
        {
            f.SetValue(game.GetComponent<CFxManager>(), f.Name.EndsWith("Bone") ? f.Name.Substring(0, f.Name.Length - 4) : f.Name.EndsWith("Trail") ? "Trail" : "Particles");
        }

        foreach (GameObject r in new[] { game, Canvas, skater, camera, ambience, skateshop })
        {
            // A skater model is not one of a kind: the skate shop's skater (CCasManager.skateshopCasModel) is a model of its own.
            Placeholders.Scene.AddRange(r.GetComponentsInChildren<Component>(true).Where(c => !(c is Transform) && !(c is CCasModel)));
        }
        foreach (GameObject r in new[] { game, Canvas, skater, camera, ambience, skateshop }) { Placeholders.Fill(r); }

        // The canvas starts off: CGame.Start turns it on once the splash is up.
        foreach (GameObject r in new[] { game, skater, camera, ambience, skateshop }) { r.SetActive(true); }
        // The HUD's canvas is on in the scene: the HUD's Initialize finds the daily challenge letters under it, then turns it off.
        menus.CanvasHud.SetActive(true);
    }

    static GameObject root(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        foreach (Type t in components) { go.AddComponent(t); }
        return go;
    }

    // Runs frames until the boot reaches the front end or waits on the player (the cloud popup), at most maxSeconds of game time.
    public void Boot(float maxSeconds = 60f)
    {
        Build();
        RunUntil(() => Game.GameState == CGame.eGameState.GAME_MENU || (Game.menuSplash && Game.menuSplash.PopupPanel.activeInHierarchy), maxSeconds);
        EngineLoop.RunSeconds(0.5f);
    }

    public bool RunUntil(Func<bool> done, float maxSeconds)
    {
        for (float t = 0; t < maxSeconds; t += EngineLoop.FrameStep)
        {
            if (done()) { return true; }
            EngineLoop.Step();
        }
        return done();
    }

    // What a person would see: each active text with its path, in the order of the hierarchy (the layout's order).
    public List<string> ScreenLines()
    {
        var lines = new List<string>();
        foreach (GameObject go in EngineLoop.AllObjects.Where(g => g.transform.parent == null)) { texts(go.transform, lines); }
        return lines;
    }

    static void texts(Transform t, List<string> lines)
    {
        if (!t.gameObject.activeSelf) { return; }
        TMPro.TMP_Text tmp = t.gameObject.GetComponent<TMPro.TMP_Text>();
        string text = tmp ? tmp.text : null;
        if (!string.IsNullOrEmpty(text)) { lines.Add(path(t) + ": " + text.Replace("\n", " / ").Replace("\t", "")); }
        // The balance meter's peg is art, not text: what a person reads off it is its lean.
        if (t.gameObject.name == "BalanceMeterPegRoot")
        {
            float z = t.rotation.eulerAngles.z > 180f ? t.rotation.eulerAngles.z - 360f : t.rotation.eulerAngles.z;
            lines.Add(path(t) + ": leans " + Math.Abs(Math.Round(z)) + "° " + (z > 0 ? "left" : "right"));
        }
        for (int i = 0; i < t.childCount; i++) { texts(t.GetChild(i), lines); }
    }

    public string Screen() { return string.Join("\n", ScreenLines()); }

    static string path(Transform t)
    {
        string p = t.gameObject.name;
        for (Transform up = t.parent; up != null; up = up.parent) { p = up.gameObject.name + "/" + p; }
        return p;
    }

    // One typed action, then frames; returns what to print.
    public string Act(string line, float settleSeconds = 1f)
    {
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) { return ""; }
        List<string> before = ScreenLines();
        switch (w[0])
        {
            case "screen": return Screen();
            case "wait": EngineLoop.RunSeconds(num(w[1])); break;
            // The player leaves the game (the phone pauses it, and the game saves) and returns to it.
            case "leave": EngineLoop.SendMessageToAll("OnApplicationPause", true); break;
            case "return": EngineLoop.SendMessageToAll("OnApplicationPause", false); EngineLoop.RunSeconds(settleSeconds); break;
            case "touch": hold(num(w[1]), num(w[2]), num(w[1]), num(w[2]), w.Length > 3 ? num(w[3]) : 0.1f, 1); break;
            case "swipe": hold(num(w[1]), num(w[2]), num(w[3]), num(w[4]), 0.15f, 1, w.Length > 5 ? num(w[5]) : 0f); break;
            case "swipe2": hold(num(w[1]), num(w[2]), num(w[3]), num(w[4]), 0.15f, 2, w.Length > 5 ? num(w[5]) : 0f); break;
            // A finger that stays down across actions until it is lifted.
            case "down": down(num(w[1]), num(w[2]), 1); break;
            case "move": move(num(w[1]), num(w[2]), Math.Max(1, (int)((w.Length > 3 ? num(w[3]) : 0.1f) / EngineLoop.FrameStep))); break;
            case "up": up(); break;
            default:
                string error = call(w);
                if (error != null) { return error; }
                EngineLoop.RunSeconds(settleSeconds);
                break;
        }
        return string.Join("\n", ScreenLines().Except(before));
    }

    static float num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // The fingers on the screen for the Rewired touch stand-in, from down to up, and where the first one is (others stand 40 to its right).
    int fingers;
    Vector2 at;

    // Puts the fingers at a point in a phase for one frame; a lift stays on screen until a physics step has read it (the game
    // reads touches in FixedUpdate). Between frames the fingers rest there.
    void press(Vector2 to, TouchPhase phase)
    {
        at = to;
        ReInput.touch.SetTouches(touches(phase));
        int steps = EngineLoop.FixedSteps;
        do { EngineLoop.Step(); } while (phase == TouchPhase.Ended && EngineLoop.FixedSteps == steps);
        ReInput.touch.SetTouches(phase == TouchPhase.Ended ? new Touch[0] : touches(TouchPhase.Stationary));
        if (phase == TouchPhase.Ended) { fingers = 0; EngineLoop.Step(); }
    }

    Touch[] touches(TouchPhase phase)
    {
        return Enumerable.Range(0, fingers).Select(f => new Touch { fingerId = f, phase = phase, position = new Vector2(at.x + 40 * f, at.y) }).ToArray();
    }

    void down(float x, float y, int n) { fingers = n; press(new Vector2(x, y), TouchPhase.Began); }

    // Moves the fingers on to (x,y) over the given frames.
    void move(float x, float y, int frames)
    {
        Vector2 from = at;
        for (int i = 1; i <= frames; i++) { press(new Vector2(from.x + (x - from.x) * i / frames, from.y + (y - from.y) * i / frames), TouchPhase.Moved); }
    }

    void up() { if (fingers > 0) { press(at, TouchPhase.Ended); } }

    // A whole touch: down at (x1,y1), moving to (x2,y2) over the hold, resting there rest seconds, then lifted.
    void hold(float x1, float y1, float x2, float y2, float seconds, int n, float rest = 0f)
    {
        down(x1, y1, n);
        move(x2, y2, Math.Max(2, (int)(seconds / EngineLoop.FrameStep)) - 1);
        EngineLoop.RunFrames((int)(rest / EngineLoop.FrameStep));
        up();
    }

    // "Class.method args": what a tap on a button wired to that handler does — the public method on the active instance.
    string call(string[] w)
    {
        int dot = w[0].IndexOf('.');
        if (dot < 0) { return "unknown action: " + w[0]; }
        string className = w[0].Substring(0, dot), methodName = w[0].Substring(dot + 1);
        int index = 0;
        int hash = className.IndexOf('#');
        if (hash >= 0) { index = int.Parse(className.Substring(hash + 1)); className = className.Substring(0, hash); }
        Type type = typeof(CGame).Assembly.GetType(className);
        if (type == null) { return "no class " + className; }
        // Only a button can be tapped: a handler (btn…) of a UI component, or one of the handlers that the code names otherwise.
        bool named = otherHandlers.Contains(className + "." + methodName);
        if (!named && !methodName.StartsWith("btn")) { return "no button calls " + w[0]; }
        List<Component> active = instances(type, !named).ToList();
        if (active.Count <= index) { return "no active " + className; }
        MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == w.Length - 1);
        if (m == null) { return "no method " + w[0] + " with " + (w.Length - 1) + " arguments"; }
        ParameterInfo[] ps = m.GetParameters();
        object[] args = new object[ps.Length];
        string button;
        if (buttons.TryGetValue(className + "." + methodName + (w.Length > 1 ? " " + w[1] : ""), out button) || buttons.TryGetValue(className + "." + methodName, out button))
        {
            // The handler's button (or any one of its buttons, "A|B") must be tappable.
            string[] refusals = button.Split('|').Select(b => refusal(b, type, active[index], w)).ToArray();
            if (refusals.All(r => r != null)) { return string.Join(", ", refusals); }
        }
        for (int i = 0; i < ps.Length; i++) { args[i] = argument(ps[i].ParameterType, w[i + 1]); tap(args[i] as UnityEngine.UI.Toggle, active[index]); }
        m.Invoke(active[index], args);
        return null;
    }

    // The active instances of a component, or of a UI component (one under the canvases).
    IEnumerable<Component> instances(Type type, bool ui)
    {
        return EngineLoop.AllObjects.Where(g => g.activeInHierarchy && (!ui || canvases.Contains(rootOf(g.transform)))).Select(g => g.GetComponent(type)).Where(c => c);
    }

    static GameObject rootOf(Transform t) { return t.parent == null ? t.gameObject : rootOf(t.parent); }

    // Why a button can't be tapped, or null: a button object (GameObject) is tapped only while shown, a Selectable (its own, or
    // the object's) only while interactable too. "Field" is a field of the handler's class, "Class.Field" one of that class's
    // active instance, and "Field[]" the element of an array that the handler's argument picks.
    string refusal(string button, Type type, Component owner, string[] w)
    {
        int dot = button.IndexOf('.');
        if (dot > 0)
        {
            type = typeof(CGame).Assembly.GetType(button.Substring(0, dot));
            owner = instances(type, true).FirstOrDefault();
            button = button.Substring(dot + 1);
        }
        string field = button.TrimEnd('[', ']');
        object b = owner ? type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner) : null;
        if (b is Array) { b = ((Array)b).GetValue(int.Parse(w[1])); }
        GameObject go = b as GameObject ?? (b as Component ? ((Component)b).gameObject : null);
        if (!go || !go.activeInHierarchy) { return button + " is not shown"; }
        UnityEngine.UI.Selectable s = b as UnityEngine.UI.Selectable ?? go.GetComponent<UnityEngine.UI.Selectable>();
        return s && !s.interactable ? button + " is not interactable" : null;
    }

    // The handlers that the code does not name btn…: the language toggles', the daily challenge's shop and back buttons, the
    // purchase status's close button, and the splash popup's two answers, which its buttons call on the save manager.
    static readonly HashSet<string> otherHandlers = new HashSet<string> { "CMenuSettings.ChangeLanguage", "CMenuDailyChallenge.Shop",
        "CMenuDailyChallenge.Back", "CMenuIapStatus.Hide", "CSaveManager.CloudPromptResponseCreateNew", "CSaveManager.CloudPromptResponseUseSaved" };

    // Handlers whose button the code shows, hides or makes interactable or not ("Class.method arg" where it depends on the argument).
    static readonly Dictionary<string, string> buttons = new Dictionary<string, string> { { "CMenuMain.btnEndless", "EndlessButton" },
        { "CMenuEntrySpotItemButton.btnPurchase", "PurchaseButton" }, { "CMenuEntrySpotItemButton.btnPurchaseReward", "RewardPurchaseButton" },
        { "CMenuEntrySpotItemButton.btnSelect", "SelectButton" }, { "CMenuGoalsItem.btnBuy", "BuyButton" },
        { "CMenuEntryCareerCameras.btnNext", "NextButton" }, { "CMenuHudTraining.btnOk", "PopupPanel" }, { "CMenuHudTraining.btnHelp", "Header" },
        { "CMenuHud.btnBailContinueAd", "BailContinueAdButton" }, { "CMenuHud.btnGetRewards", "GetRewardsButton" },
        { "CMenuHud.btnTransfer", "TransferButton|CMenuHudTraining.TransferButton" },
        { "CMenuHud.btnBailContinue", "BailContinueTrainingButton|BailContinueDrinkButton" },
        { "CMenuEntryUpsellItemButton.btnPurchase", "PurchaseButton" }, { "CMenuEntryUpsellItemButton.btnWatchAd", "WatchAdButton" },
        { "CMenuEntryUpsell.btnBuyPermanentPerk", "PermanentPerkPurchaseButtons[]" }, { "CMenuEntryUpsell.btnWatchAdPermanentPerk", "PermanentPerkWatchAdButtons[]" },
        { "CMenuFooter.btnOk", "okButton" }, { "CMenuFooter.btnRespin True", "upsellRespinButton" },
        { "CMenuDailyChallenge.btnToday", "DayPanels[]" },
        { "CMenuAd.btnCloseOurAdOrTip", "TipsPanel|ReviewPanel|OurAdSkipButton|OurAdSponsorAdSkipButton" }, { "CMenuAd.btnReviewUs", "ReviewPanel" },
        { "CMenuAd.btnBuySpecialOffer", "RemoveAdsPanel|SpecialOfferPanel" }, { "CMenuAd.btnCloseSpecialOffer", "RemoveAdsPanel|SpecialOfferPanel" },
        { "CMenuHeader.btnSettings", "panelSettings" }, { "CMenuHeader.btnBack", "panelBack|panelBackPlay" }, { "CMenuHeader.btnPause", "panelPause" },
        { "CMenuHeader.btnFacebook", "panelSocial" }, { "CMenuHeader.btnTwitter", "panelSocial" }, { "CMenuHeader.btnDiscord", "panelSocial" },
        { "CMenuHeader.btnInstagram", "panelSocial" }, { "CMenuHeader.btnEpicSkater", "panelSocial" },
        { "CMenuEndUnlock.btnOk", "UnlockButton" }, { "CMenuCrateMain.btnRewards", "CrateRewardsButton" },
        { "CMenuIapStatus.Hide", "CloseButton" }, { "CMenuSettings.btnRestorePurchases", "RestorePurchasesButton" },
        { "CSaveManager.CloudPromptResponseCreateNew", "CMenuSplash.popupButtons" }, { "CSaveManager.CloudPromptResponseUseSaved", "CMenuSplash.popupButtons" },
        { "CMenuRunStats.btnOk", "ButtonsEntry" }, { "CMenuRunStats.btnSetCareerTier", "SetCareerTierButtons" },
        { "CMenuRunStats.btnEndRun", "ButtonsPause|ButtonsBail" }, { "CMenuRunStats.btnSettings", "ButtonsPause" }, { "CMenuRunStats.btnControls", "ButtonsPause" },
        { "CMenuRunStats.btnCancelEndRun", "ConfirmQuit" }, { "CMenuRunStats.btnConfirmEndRun", "ConfirmQuit" },
        { "CMenuRunStats.btnContinue", "ButtonBailTrainingDrink|ButtonBailDrink" }, { "CMenuRunStats.btnWatchAd", "ButtonBailAd" },
        { "CMenuRunStats.btnBuyRegenEndlessGoals", "RegenGoalsPanel" }, { "CMenuRunStats.btnWatchAdRegenEndlessGoals", "RegenGoalsButton" } };

    // A tap on a toggle switches it before its handler runs; in a set of toggles (a Toggle[] field of the handler's class, as the
    // language toggles) the tapped one goes on and the others off.
    static void tap(UnityEngine.UI.Toggle t, Component owner)
    {
        if (!t) { return; }
        UnityEngine.UI.Toggle[] set = owner.GetType().GetFields().Select(f => f.GetValue(owner) as UnityEngine.UI.Toggle[]).FirstOrDefault(s => s != null && s.Contains(t));
        if (set != null) { foreach (UnityEngine.UI.Toggle o in set) { if (o != t) { o.isOn = false; } } }
        t.SetIsOnWithoutNotify(set != null || !t.isOn);
    }

    // An argument of a component type names the object that holds it.
    static object argument(Type t, string s)
    {
        if (t == typeof(string)) { return s; }
        if (t.IsEnum) { return Enum.Parse(t, s); }
        if (typeof(Component).IsAssignableFrom(t)) { return EngineLoop.AllObjects.Where(g => g.name == s).Select(g => g.GetComponent(t)).FirstOrDefault(c => c); }
        if (t == typeof(GameObject)) { return EngineLoop.AllObjects.FirstOrDefault(g => g.name == s); }
        return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }
}
