/*
 * Drives the game's front end through a Play host that takes text commands (button names, "wait",
 * "touch", "leave", "return") and answers with the shown screen as "path: text" lines. The tests
 * check those lines together with the game's menu and mode state. Most tests start from FrontEnd,
 * which edits the save of a player past the first training tier, reboots into that save and closes
 * the boot ad. The pause tests start from Rolling instead, a fresh first start already in its
 * training run. To show that something was persisted, a test boots a new Play on the same save
 * folder and reads the save back.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The front end: main menu, news and tips, settings and language, records, controls help, pause.
public class FrontEndTests
{
    // A player at the front end with the boot ad closed; edit changes the save for that start.
    static Play FrontEnd(Action<Play> edit = null)
    {
        // AtFrontEnd has already saved and rebooted once, so an edit here goes to the rebooted
        // game.
        Play play = Play.AtFrontEnd();
        if (edit != null)
        {
            edit(play);
            // Saving and then booting a new Play on the same folder means the menu is built from
            // the edited save rather than from the one it was drawn with.
            play.Game.SaveManager.SaveGame();
            play = new Play(play.SaveFolder);
        }
        return CloseAd(play);
    }

    static Play CloseAd(Play play)
    {
        // The wait lets the boot ad's timer run out, so its close button can be tapped.
        play.Do("wait 5");
        // Closing the ad leads on to the special offer, which is why both buttons are tapped in
        // this order.
        play.Do("CMenuAd.btnCloseOurAdOrTip");
        play.Do("CMenuAd.btnCloseSpecialOffer");
        return play;
    }

    static void UnlockSecondCity(Play play)
    {
        // Cities[1] is the second city and Spots[0] its first spot; the save keys spots by level
        // name, and unlocking this spot is what opens endless in the test below.
        play.Game.SaveManager.Save.Spots[play.Game.CareerManager.Cities[1].Spots[0].LevelName].Unlocked = true;
    }

    [Fact]
    public void MainMenuShowsTheProgressAndItsButtonsOpenTheirScreens()
    {
        Play play = FrontEnd(p => p.Game.SaveManager.Save.Coins = 1234);
        string main = play.Screen();
        // The saved 1234 coins show with a grouping comma.
        Assert.Contains("txtCoins: 1,234", main);
        Assert.Contains("CareerButtonProgressText: 0/3", main);
        Assert.Contains("EndlessButtonUnlockRequirmentText: 3", main);
        Assert.Matches("DailyChallengeTimerAmount: \\d\\d:\\d\\d:\\d\\d", main);

        Assert.Contains("panelOverall/CareerText: Career: 0%", play.Do("CMenuMain.btnRecords"));
        // The records screen does not show the header's settings button, so the tap gives only
        // this message and Back still returns to the main menu.
        Assert.Equal("panelSettings is not shown", play.Do("CMenuHeader.btnSettings"));
        Assert.Contains("CareerButtonProgressText: 0/3", play.Do("CMenuHeader.btnBack"));
        Assert.Contains("txtMenuTitle: Settings", play.Do("CMenuHeader.btnSettings"));
        Assert.Contains("CareerButtonProgressText: 0/3", play.Do("CMenuHeader.btnBack"));
        play.Do("CMenuMain.btnDaily");
        // The daily screen is checked by the front-end state, not by screen text.
        Assert.Equal(CMenuFrontEnd.eFrontEndState.FRONTEND_DAILY, play.Game.MenuManager.menuFrontEnd.FrontEndState);
        Assert.Contains("CareerButtonProgressText: 0/3", play.Do("CMenuHeader.btnBack"));
    }

    [Fact]
    public void EndlessStaysLockedUntilTheSecondCityIsUnlocked()
    {
        Play locked = FrontEnd();
        // While locked, the tap is refused and the menu stays in the front end.
        Assert.Equal("EndlessButton is not interactable", locked.Do("CMenuMain.btnEndless"));
        Assert.Equal(CMenuManager.eMenuState.MENU_FRONTEND, locked.Game.MenuManager.MenuState);

        Play play = FrontEnd(UnlockSecondCity);
        Assert.Contains("EndlessButtonProgressionText: 0%", play.Screen());
        play.Do("CMenuMain.btnEndless");
        // Once the city is unlocked, the same tap moves on to the run's entry menu in endless
        // mode.
        Assert.Equal(CMenuManager.eMenuState.MENU_ENTRY, play.Game.MenuManager.MenuState);
        Assert.Equal(CGame.eGameMode.MODE_ENDLESS, play.Game.GameMode);
    }

    [Fact]
    public void NewsAndTipsComeInThePlayersLanguage()
    {
        // The second city is unlocked so that endless can be entered to reach a loading tip. The
        // language is stored in the save before the reboot.
        Play play = FrontEnd(p => { UnlockSecondCity(p); p.Game.SaveManager.Save.Language = (int)CLanguageManager.eLocLanguages.LANG_RUSSIAN; });
        Assert.Contains("MotdPanel/messageOfTheDay: Метро открыто. Грайнди рельсы под землёй!", play.Do("CMenuMain.btnOpenMotd"));
        play.Do("CMenuMain.btnCloseMotd");
        Assert.DoesNotContain("messageOfTheDay", play.Screen());

        play.Do("CMenuMain.btnEndless");
        play.Do("CMenuRunStats.btnOk");
        // After the run stats and the footer OK, the loading tip is checked to begin with a
        // Cyrillic letter.
        Assert.Matches("TipText: \\p{IsCyrillic}", play.Do("CMenuFooter.btnOk"));
        // Changing the language at run time affects the next tip with no restart.
        play.Game.LanguageManager.ChangeLanguage(CLanguageManager.eLocLanguages.LANG_CHINESE);
        Assert.Matches("^\\p{IsCJKUnifiedIdeographs}", play.Game.NewsManager.GetLoadingTip());
    }

    [Fact]
    public void SettingsTogglesAndQualityChangeTheGameAndAreSaved()
    {
        Play play = FrontEnd();
        play.Do("CMenuHeader.btnSettings");
        play.Do("CMenuSettings.btnToggleMusic musicToggle");
        play.Do("CMenuSettings.btnToggleSfx sfxToggle");
        play.Do("CMenuSettings.btnToggleAmbience ambienceToggle");
        Assert.False(play.Game.MusicManager.musicOn);
        Assert.False(play.Game.SoundManager.sfxEnabled);
        // Quality level 1 sets these Unity QualitySettings values at once.
        play.Do("CMenuSettings.btnSetQuality 1");
        Assert.Equal(1, QualitySettings.pixelLightCount);
        Assert.Equal(0.7f, QualitySettings.lodBias);
        Assert.Contains("CareerButtonProgressText", play.Do("CMenuHeader.btnBack"));

        // The test never calls SaveGame here, so reading the rebooted save shows that the settings
        // screen wrote these values itself.
        CSave saved = new Play(play.SaveFolder).Game.SaveManager.Save;
        Assert.Equal(1, saved.Quality);
        Assert.False(saved.MusicOn || saved.SfxOn || saved.AmbienceOn);
    }

    [Fact]
    public void ALanguageToggleTranslatesTheSettingsAndTheNextStartComesUpInIt()
    {
        Play play = FrontEnd();
        play.Do("CMenuHeader.btnSettings");
        // The returned screen already has its labels in German.
        string shown = play.Do("CMenuSettings.ChangeLanguage toggle_german");
        Assert.Contains("Settings(Clone)/Music: Musik", shown);
        Assert.Contains("txtMenuTitle: Einstellungen", shown);
        play.Do("leave");

        // A new start shows the boot ad again, so it has to be closed before the settings can be
        // reached.
        Play next = CloseAd(new Play(play.SaveFolder));
        Assert.Equal(CLanguageManager.eLocLanguages.LANG_GERMAN, next.Game.LanguageManager.CurrentLanguage);
        Assert.Contains("Settings(Clone)/Quality: Qualität", next.Do("CMenuHeader.btnSettings"));
        Assert.Contains("Settings(Clone)/Quality: Quality", next.Do("CMenuSettings.ChangeLanguage toggle_english"));
    }

    [Fact]
    public void ALanguageToggleOfAnUnknownNameChangesNothing()
    {
        Play play = FrontEnd();
        play.Do("CMenuHeader.btnSettings");
        // French is chosen first so that the later checks can show the unknown name kept the
        // previous choice.
        play.Do("CMenuSettings.ChangeLanguage toggle_french");
        // A toggle with an unknown name is created so the command finds its target; the empty
        // answer means nothing on screen changed.
        new GameObject("toggle_klingon").AddComponent<UnityEngine.UI.Toggle>();
        Assert.Equal("", play.Do("CMenuSettings.ChangeLanguage toggle_klingon"));
        Assert.Equal(CLanguageManager.eLocLanguages.LANG_FRENCH, play.Game.LanguageManager.CurrentLanguage);
        Assert.Equal((int)CLanguageManager.eLocLanguages.LANG_FRENCH, play.Game.SaveManager.Save.Language);
    }

    [Fact]
    public void RecordsShowTheSavedRecordsAchievementsAndGapsSortedBothWays()
    {
        Play play = FrontEnd(p =>
        {
            CSave s = p.Game.SaveManager.Save;
            s.RecordScore = 12345;
            s.RampsSmashed = 30;
            s.Gaps["Rail Gap"] = 12;
            s.Gaps["Big Gap"] = 3;
            s.Gaps["Stair Gap"] = 40;
        });
        string overall = play.Do("CMenuMain.btnRecords");
        Assert.Contains("panelOverall/EndlessScoreText: 12,345", overall);
        // The count is 3 because three distinct gap names were saved.
        Assert.Contains("panelOverall/GapsProgressText: 3/500", overall);
        Assert.Contains("panelAchievements/RampsSmashedText: Ramps Smashed: 30", play.Do("CMenuRecords.btnAchievements"));
        // Gaps are sorted by count, highest first: 40, 12, 3.
        Assert.Equal(new[] { "Stair Gap", "Rail Gap", "Big Gap" }, gapNames(play.Do("CMenuRecords.btnGaps")));
        // The false argument turns the order to lowest first: 3, 12, 40.
        play.Do("CMenuRecords.btnSortGaps false");
        Assert.Equal(new[] { "Big Gap", "Rail Gap", "Stair Gap" }, gapNames(play.Screen()));
        Assert.Contains("CareerButtonProgressText", play.Do("CMenuHeader.btnBack"));
    }

    static string[] gapNames(string screen)
    {
        // "." does not match a newline, so each match stays on one screen line and captures that
        // line's gap name in screen order.
        return Regex.Matches(screen, "panelGaps/GapsContent/.*/GapText: (.*)").Select(m => m.Groups[1].Value).ToArray();
    }

    [Fact]
    public void ControlsHelpShowsEachCategorysTricksAndWhichAreLocked()
    {
        Play play = FrontEnd(p =>
        {
            CSkaterActionManager actions = p.Game.SkaterActionManager;
            // This marks as purchased the trick in flip-trick slot 3, keyed by its animation state
            // name. Slot 3 then shows without a lock, while slot 4 stays locked.
            p.Game.SaveManager.Save.Tricks[actions.skaterActions[(int)actions.AssignedFlipTricks[3]].AnimStateName].Purchased = true;
        });
        string kicks = play.Do("CMenuMain.btnControls");
        Assert.Contains("KicktricksPanel/KicktrickTexts3: Hardflip", kicks);
        Assert.DoesNotContain("KicktrickLocks3", kicks);
        Assert.Contains("KicktricksPanel/KicktrickLocks4: Locked", kicks);
        // The controls help hides the header's coin count, which comes back once the help is
        // closed.
        Assert.DoesNotContain("txtCoins", play.Screen());

        // Category 2 is grinds; switching category also hides the kick tricks panel.
        string grinds = play.Do("CMenuControls.btnSelectCategory 2");
        Assert.Contains("GrindsPanel/GrindsTexts4: 50-50", grinds);
        Assert.DoesNotContain("GrindsLocks8", grinds);
        Assert.DoesNotContain("KicktrickTexts", play.Screen());
        play.Do("CMenuControls.btnCloseControls");
        Assert.DoesNotContain("GrindsTexts", play.Screen());
        Assert.Contains("txtCoins", play.Screen());
    }

    // A first start's training run, the ollie lesson begun: the skater rolls.
    static Play Rolling()
    {
        Play play = Play.New();
        // The footer OK starts the training run, and after the wait the training OK begins the
        // ollie lesson.
        play.Do("CMenuFooter.btnOk");
        play.Do("wait 5");
        play.Do("CMenuHudTraining.btnOk");
        return play;
    }

    [Fact]
    public void PauseShowsTheRunAndResumeGoesOn()
    {
        Play play = Rolling();
        string paused = play.Do("CMenuHudTraining.btnPause");
        Assert.Equal(CMenuManager.eMenuState.MENU_PAUSE, play.Game.MenuManager.MenuState);
        Assert.Contains("pfbRunStats(Clone)/Title: Training : Basic Training - Paused!", paused);
        Assert.Contains("pfbRunStats(Clone)/goalItems0/Description: Kickflip 3x", paused);

        // Back resumes the run, and the header shows the lesson's count.
        Assert.Contains("HeaderTitle: Ollies / 0/3", play.Do("CMenuHeader.btnBack"));
        Assert.Equal(CGame.eGameState.GAME_PLAY, play.Game.GameState);
        // A 0.3-second touch at 500, 500 raises the ollie count from 0/3 to 1/3.
        Assert.Contains("HeaderTitle: Ollies / 1/3", play.Do("touch 500 500 0.3"));
    }

    [Fact]
    public void ReturningToTheGamePausesTheRunButNotWhileTheSkaterBails()
    {
        Play play = Rolling();
        // Leaving the game and coming back pauses a rolling run.
        play.Do("leave");
        play.Do("return");
        Assert.Equal(CMenuManager.eMenuState.MENU_PAUSE, play.Game.MenuManager.MenuState);
        play.Do("CMenuHeader.btnBack");

        // The bail is called directly so the skater is bailing when the game is left.
        play.Game.Bail(CGame.eBailReason.BAIL_CRASHED, Vector3.up);
        play.Do("leave");
        play.Do("return");
        // During a bail, coming back keeps the HUD in its bail state instead of pausing.
        Assert.Equal(CMenuManager.eMenuState.MENU_HUD, play.Game.MenuManager.MenuState);
        Assert.Equal(CMenuHud.eHudState.HUD_BAIL, play.Game.MenuManager.menuHud.HudState);
    }
}
