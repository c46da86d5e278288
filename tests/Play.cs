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

    // A player past the first training tier: the next start comes up in the front end, as the code sends players there.
    public static Play AtFrontEnd()
    {
        Play first = New();
        CSaveSpot training = first.Game.SaveManager.Save.Spots[first.Game.CareerManager.Cities[0].Spots[0].LevelName];
        for (int goal = 0; goal < 3; goal++) { training.Goals[goal] = true; }
        first.Game.SaveManager.SaveGame();
        return new Play(first.SaveFolder);
    }

    public string Do(string line) { return Host.Act(line); }
    public string Screen() { return Host.Screen(); }
}
