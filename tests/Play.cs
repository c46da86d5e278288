using System;
using System.IO;
using UnityEngine;

// A game started through the player's own start, in a save folder of its own.
public class Play
{
    public readonly GameHost Host = new GameHost();
    public readonly string SaveFolder;

    public Play(string saveFolder = null)
    {
        SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", SaveFolder);
        Host.Boot();
    }

    public CGame Game { get { return Host.Game; } }

    // A first start: the cloud popup, then a new save, then the boot runs on.
    public static Play New()
    {
        Play play = new Play();
        play.Do("CSaveManager.CloudPromptResponseCreateNew");
        play.Host.RunUntil(() => play.Game.GameState == CGame.eGameState.GAME_MENU, 60f);
        play.Do("wait 1");
        return play;
    }

    // A player past the first training tier, the save changed as the test needs: the next start comes up in the front end,
    // as the code sends players there.
    public static Play AtFrontEnd(Action<CSave> edit = null)
    {
        Play first = New();
        CSave save = first.Game.SaveManager.Save;
        CSaveSpot training = save.Spots[first.Game.CareerManager.Cities[0].Spots[0].LevelName];
        for (int goal = 0; goal < 3; goal++) { training.Goals[goal] = true; }
        if (edit != null) { edit(save); }
        first.Game.SaveManager.SaveGame();
        return new Play(first.SaveFolder);
    }

    // The same, at the main menu: the boot ad has run its timer and is closed.
    public static Play AtMenu(Action<CSave> edit = null)
    {
        Play play = AtFrontEnd(edit);
        foreach (string line in new[] { "wait 6", "CMenuAd.btnCloseOurAdOrTip", "CMenuAd.btnCloseSpecialOffer" }) { play.Do(line); }
        return play;
    }

    // The Streets city unlocked, which opens endless too.
    public static void OpenStreets(CSave save) { save.Spots["career_streets_1"].Unlocked = true; }

    // On through the unlocks of a run's end or cash-in, each unlock's OK and each crate's rewards taken (crates found in the run
    // come up too), until they are left, the daily challenge opens or one shows the text looked for: all that they showed.
    public string EndScreens(string shown, string until = null)
    {
        CMenuManager menus = Game.MenuManager;
        for (int i = 0; i < 12 && (until == null || !shown.Contains(until)); i++)
        {
            bool end = menus.MenuState == CMenuManager.eMenuState.MENU_END, pause = menus.MenuState == CMenuManager.eMenuState.MENU_PAUSE;
            bool crate = (end && menus.menuEnd.EndState == CMenuEnd.eEndState.END_CRATE) || (pause && menus.menuPause.PauseState == CMenuPause.ePauseState.PAUSE_CRATE);
            if (!crate && !(end && menus.menuEnd.EndState == CMenuEnd.eEndState.END_UNLOCK) && !(pause && menus.menuPause.PauseState == CMenuPause.ePauseState.PAUSE_UNLOCK)) { break; }
            // Once the unlocks are done the screen goes dark for a moment and takes no tap, then moves on.
            string tapped = Do(crate ? "CMenuCrateReveal.btnTakeRewards" : "CMenuEndUnlock.btnOk");
            shown += tapped.EndsWith("is not shown") ? Do("wait 1") : tapped;
        }
        return shown;
    }

    public string Do(string line) { return Host.Act(line); }
    public string Screen() { return Host.Screen(); }
}
