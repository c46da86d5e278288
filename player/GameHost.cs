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
        { "CMenuManager.pfbSettings", new[] { typeof(CMenuSettings) } },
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
        { "CMenuCrateReveal.CrateRewardPrefab", new[] { typeof(CMenuCrateReward) } },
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
        { "CMenuControls.KicktrickTexts", 8 }, { "CMenuControls.KicktrickLocks", 8 }, { "CMenuControls.GrabsTexts", 8 }, { "CMenuControls.GrabsLocks", 8 },
        { "CMenuControls.GrindsTexts", 9 }, { "CMenuControls.GrindsLocks", 9 }, { "CMenuControls.SlidesTexts", 8 }, { "CMenuControls.SlidesLocks", 8 },
        { "CMenuControls.FlipsTexts", 4 }, { "CMenuControls.FlipsLocks", 4 },
        { "CSoundManager.*", 5 },
        { "CMenuShop.PerksSprites", Enum.GetValues(typeof(CPerksManager.ePerkType)).Length },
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
        foreach (var p in prefabs) { Placeholders.Prefabs[p.Key] = p.Value; }
        foreach (var a in arraySizes) { Placeholders.ArraySizes[a.Key] = a.Value; }
        Placeholders.PrefabFiles["CGame.pfbSplash"] = "Scene/Splash";
        Placeholders.PrefabFiles["CGame.CrateMenuTypePrefabs"] = "Scene/CratePack,Scene/CratePack,Scene/CratePack,Scene/Crate";
        Placeholders.PrefabFiles["CMenuDailyChallenge.DailyChallengeProgressPrefab"] = "Scene/DailyChallengeProgress";
        Placeholders.PrefabFiles["CMenuMain.DailyChallengeProgressPrefab"] = "Scene/DailyChallengeProgress";
        Placeholders.Templates["CMenuRecords.*Progress"] = "Scene/Pips";
        Placeholders.ElementNames["CMenuSettings.LanguageToggles"] = new[] { "toggle_english", "toggle_french", "toggle_italian", "toggle_german", "toggle_spanish", "toggle_portuguese", "toggle_russian", "toggle_chinese" };
        Placeholders.Templates["CMenuHud.DailyChallengePanel"] = "Scene/DailyChallengeProgress";
        foreach (string pop in new[] { "GoalItems", "CareerStokenImagesOn", "DrinkPickupOn", "CratePickupCommon", "CratePickupRare", "CratePickupEpic", "PlusTimeRemaining", "GotObjectivePanel" })
        {
            Placeholders.Carries["CMenuHud." + pop] = new[] { typeof(UIPopScale) };
        }
        Placeholders.Carries["CMenuHud.TrainingPanel"] = new[] { typeof(CMenuHudTraining) };
        Placeholders.Carries["CMenuHud.HudSwipeArrowXform"] = new[] { typeof(UnityEngine.UI.Image) };
        Placeholders.Carries["CMenuDailyChallenge.DayPanels"] = new[] { typeof(UIPulse), typeof(UnityEngine.UI.Button) };
        Placeholders.Carries["CMenuCrateMain.CrateTypeIcons"] = new[] { typeof(UnityEngine.UI.Image) };
        Placeholders.Carries["CMenuCrateReveal.CrateTypeIcons"] = new[] { typeof(UnityEngine.UI.Image) };
        Placeholders.PrefabFiles["CCasModel.SkaterPrefab"] = "Scene/SkaterModel";
        Placeholders.PrefabFiles["CCasModel.BoardPrefab"] = "Scene/BoardModel";

        GameObject game = root("Game", gameManagers);
        Canvas = root("Canvas", typeof(CMenuManager));
        GameObject skater = root("Skater", typeof(CSkater), typeof(CCasModel));
        GameObject camera = root("Camera", typeof(Camera), typeof(CCameraManager));
        camera.tag = "MainCamera";
        GameObject ambience = root("Ambience", typeof(CAmbienceManager));
        GameObject skateshop = root("Skateshop", typeof(CEndlessPiece), typeof(CContainer));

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
            Placeholders.Scene.AddRange(r.GetComponentsInChildren<Component>(true).Where(c => !(c is Transform)));
        }
        foreach (GameObject r in new[] { game, Canvas, skater, camera, ambience, skateshop }) { Placeholders.Fill(r); }

        // The canvas starts off: CGame.Start turns it on once the splash is up.
        foreach (GameObject r in new[] { game, skater, camera, ambience, skateshop }) { r.SetActive(true); }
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

    // What a person would see: each active text with its path.
    public List<string> ScreenLines()
    {
        var lines = new List<string>();
        foreach (GameObject go in EngineLoop.AllObjects)
        {
            if (!go.activeInHierarchy) { continue; }
            TMPro.TMP_Text tmp = go.GetComponent<TMPro.TMP_Text>();
            string text = tmp ? tmp.text : null;
            if (string.IsNullOrEmpty(text)) { continue; }
            lines.Add(path(go.transform) + ": " + text.Replace("\n", " / ").Replace("\t", ""));
        }
        return lines;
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
            case "touch": hold(num(w[1]), num(w[2]), num(w[1]), num(w[2]), w.Length > 3 ? num(w[3]) : 0.1f, 1); break;
            case "swipe": hold(num(w[1]), num(w[2]), num(w[3]), num(w[4]), 0.15f, 1); break;
            case "swipe2": hold(num(w[1]), num(w[2]), num(w[3]), num(w[4]), 0.15f, 2); break;
            default:
                string error = call(w);
                if (error != null) { return error; }
                EngineLoop.RunSeconds(settleSeconds);
                break;
        }
        return string.Join("\n", ScreenLines().Except(before));
    }

    static float num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // Touches for the Rewired touch stand-in: down at (x1,y1), moving to (x2,y2) over the hold, then lifted.
    static void hold(float x1, float y1, float x2, float y2, float seconds, int fingers)
    {
        int frames = Math.Max(2, (int)(seconds / EngineLoop.FrameStep));
        for (int i = 0; i <= frames; i++)
        {
            float k = (float)i / frames;
            TouchPhase phase = i == 0 ? TouchPhase.Began : (i == frames ? TouchPhase.Ended : TouchPhase.Moved);
            var touches = new Touch[fingers];
            for (int f = 0; f < fingers; f++)
            {
                touches[f] = new Touch { fingerId = f, phase = phase, position = new Vector2(x1 + (x2 - x1) * k + 40 * f, y1 + (y2 - y1) * k) };
            }
            ReInput.touch.SetTouches(touches);
            EngineLoop.Step();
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
        for (int i = 0; i < ps.Length; i++) { args[i] = argument(ps[i].ParameterType, w[i + 1]); }
        m.Invoke(active[index], args);
        return null;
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
