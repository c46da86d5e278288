/*
 * Each test starts the game through Play, then checks the game state, the save state and the
 * screen text. The cases cover a first boot answering the cloud-save prompt, a typed command that
 * no button calls, a cloud request while not signed in, and two starts that share one save folder.
 */
using Xunit;

public class BootTests
{
    [Fact]
    public void FirstStartAsksAboutTheCloudThenBootsToTheMenus()
    {
        Play play = new Play();
        Assert.Contains("popupText: Load your cloud save, or start a new game?", play.Screen());
        Assert.Equal(CGame.eGameState.GAME_LOAD, play.Game.GameState);

        play.Do("CSaveManager.CloudPromptResponseCreateNew");
        // The test fails if RunUntil reaches its limit of 60 before the menu state.
        Assert.True(play.Host.RunUntil(() => play.Game.GameState == CGame.eGameState.GAME_MENU, 60f));
        Assert.Equal(CSaveManager.eDataState.NEW_SAVEFILE, play.Game.SaveManager.DataState);
        Assert.Contains("txtCoins: 0", play.Screen());
    }

    [Fact]
    public void ATypedLineReachesOnlyWhatAButtonCalls()
    {
        Play play = new Play();
        // Do answers with this text and runs nothing when no button calls the named method.
        Assert.Equal("no button calls CInventoryManager.AddGems", play.Do("CInventoryManager.AddGems 999"));
    }

    [Fact]
    public void AskingForTheCloudSaveFailsWhileNotSignedIn()
    {
        Play play = new Play();
        string shown = play.Do("CSaveManager.CloudPromptResponseUseSaved");
        // The stub social platform is not signed in, so the request fails and the game stays in
        // GAME_LOAD.
        Assert.Contains("popupText: Google Play Login Failed.", shown);
        Assert.Equal(CGame.eGameState.GAME_LOAD, play.Game.GameState);
    }

    [Fact]
    public void TheNextStartLoadsWhatTheLastOneSaved()
    {
        // The second Play is given this Play's SaveFolder, so it starts from the save written
        // here.
        Play first = Play.New();
        first.Game.SaveManager.Save.Coins = 1234;
        first.Game.SaveManager.SaveGame();

        Play second = new Play(first.SaveFolder);
        Assert.Equal(CGame.eGameState.GAME_MENU, second.Game.GameState);
        Assert.Equal(CSaveManager.eDataState.IN_SAVEFILE, second.Game.SaveManager.DataState);
        Assert.Equal(1234, (int)second.Game.SaveManager.Save.Coins);
        // The coin text uses a thousands separator: 1234 shows as 1,234.
        Assert.Contains("txtCoins: 1,234", second.Screen());
    }
}
