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
        { "CMenuControls.GrindsTexts", 9 }, { "CMenuControls.GrindsLocks", 9 }, { "CMenuControls.SlidesTexts", 8 }, { "CMenuControls.SlidesLocks", 8 },
        { "CMenuControls.FlipsTexts", 4 }, { "CMenuControls.FlipsLocks", 4 },
        { "CMenuRecords.CareerPipImages", 10 }, { "CMenuRecords.EndlessPipImages", 10 }, { "CMenuRecords.TricksPipImages", 10 },
        { "CMenuRecords.PerksPipImages", 10 }, { "CMenuRecords.GearPipImages", 10 }, { "CMenuRecords.GapsPipImages", 10 },
        { "CSoundManager.*", 5 },
        { "CMenuShop.PerksSprites", Enum.GetValues(typeof(CPerksManager.ePerkType)).Length },
        { "CMenuRunStats.goalItems", 3 }, { "CMenuRunStats.BuyGoalItemsFx", 3 }, { "CMenuRunStats.NewGoalItemFx", 3 }, { "CMenuEntryUpsell.*", 4 },
    };

    public CGame Game { get; private set; }
    public GameObject Canvas { get; private set; }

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
        // The HUD's panels hold their texts: the combo under the gameplay panel; the bail's reason, combo, cost and countdown under the bail panel.
        foreach (string f in new[] { "Multiplier", "MultiplierX", "BaseScore", "ActiveTrick", "TrickLog", "HudActions" }) { Placeholders.Under["CMenuHud." + f] = "GameplayPanel"; }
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
            default:
                string error = call(w);
                if (error != null) { return error; }
                EngineLoop.RunSeconds(settleSeconds);
                break;
        }
        return string.Join("\n", ScreenLines().Except(before));
    }

    static float num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // Touches for the Rewired touch stand-in: down at (x1,y1), moving to (x2,y2) over the hold, resting there rest seconds, then lifted.
    static void hold(float x1, float y1, float x2, float y2, float seconds, int fingers, float rest = 0f)
    {
        int frames = Math.Max(2, (int)(seconds / EngineLoop.FrameStep)), end = frames + (int)(rest / EngineLoop.FrameStep);
        for (int i = 0; i <= end; i++)
        {
            float k = Math.Min(1f, (float)i / frames);
            TouchPhase phase = i == 0 ? TouchPhase.Began : (i == end ? TouchPhase.Ended : (k < 1f ? TouchPhase.Moved : TouchPhase.Stationary));
            var touches = new Touch[fingers];
            for (int f = 0; f < fingers; f++)
            {
                touches[f] = new Touch { fingerId = f, phase = phase, position = new Vector2(x1 + (x2 - x1) * k + 40 * f, y1 + (y2 - y1) * k) };
            }
            ReInput.touch.SetTouches(touches);
            // The game reads touches in FixedUpdate: the lift stays on screen until a physics step has read it.
            int steps = EngineLoop.FixedSteps;
            do { EngineLoop.Step(); } while (phase == TouchPhase.Ended && EngineLoop.FixedSteps == steps);
        }
        ReInput.touch.SetTouches();
        EngineLoop.Step();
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
        List<Component> active = EngineLoop.AllObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent(type)).Where(c => c).ToList();
        if (active.Count <= index) { return "no active " + className; }
        MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == w.Length - 1);
        if (m == null) { return "no method " + w[0] + " with " + (w.Length - 1) + " arguments"; }
        ParameterInfo[] ps = m.GetParameters();
        object[] args = new object[ps.Length];
        string button;
        if (buttons.TryGetValue(className + "." + methodName, out button))
        {
            // A button object (GameObject) is tapped only while shown, a Selectable only while interactable too.
            object b = type.GetField(button).GetValue(active[index]);
            if (!(b as GameObject ?? ((Component)b).gameObject).activeInHierarchy) { return button + " is not shown"; }
            if (b is UnityEngine.UI.Selectable && !((UnityEngine.UI.Selectable)b).interactable) { return button + " is not interactable"; }
        }
        for (int i = 0; i < ps.Length; i++) { args[i] = argument(ps[i].ParameterType, w[i + 1]); tap(args[i] as UnityEngine.UI.Toggle, active[index]); }
        m.Invoke(active[index], args);
        return null;
    }

    // Handlers whose button the code makes interactable or not: a tap on a button that is not interactable does nothing.
    static readonly Dictionary<string, string> buttons = new Dictionary<string, string> { { "CMenuMain.btnEndless", "EndlessButton" },
        { "CMenuEntrySpotItemButton.btnPurchase", "PurchaseButton" }, { "CMenuEntrySpotItemButton.btnPurchaseReward", "RewardPurchaseButton" },
        { "CMenuEntrySpotItemButton.btnSelect", "SelectButton" }, { "CMenuGoalsItem.btnBuy", "BuyButton" },
        { "CMenuEntryCareerCameras.btnNext", "NextButton" }, { "CMenuHudTraining.btnOk", "PopupPanel" }, { "CMenuHudTraining.btnHelp", "Header" },
        { "CMenuHud.btnBailContinueAd", "BailContinueAdButton" }, { "CMenuHud.btnGetRewards", "GetRewardsButton" }, { "CMenuHud.btnTransfer", "TransferButton" } };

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
