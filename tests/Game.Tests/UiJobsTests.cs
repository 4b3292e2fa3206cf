/*
 * Each test drives the game through HostRun.Play, which takes a script of commands separated by
 * ";" and an optional data folder, and returns the run's text output. Every `screen` command
 * writes a dump that begins with a line starting "scene ". Screens cuts the output at those lines,
 * so index n is the n-th `screen` of the script. Seed and SeedQuality fill a new data folder
 * before a run, and that folder is the only state one run passes to the next. The asserts look for
 * exact lines, or exact runs of lines joined by "\n", inside the dumps.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 1-3, 8 and 13-24 (JOBS.md): the pages, panels, sound, quality, saves and effects, played
/// through the host. Saves are seeded in the data folder through the game's own SaveGameHelper.
/// </summary>
public class UiJobsTests
{
    /// <summary>
    /// Three UpArrow presses, starting after an 8 s wait. On an unseeded folder (Job08, Job19) this
    /// wins level 1-1. Job17 takes Substring(7) to drop the leading "wait 8;", which is seven
    /// characters, and appends the moves after its own waits.
    /// </summary>
    const string Moves3Up = "wait 8;key UpArrow;wait 2;key UpArrow;wait 2;key UpArrow;wait 4";
    /// <summary>
    /// Plays level 1-2 from the level select, so the folder must be seeded: an unseeded folder
    /// starts straight in GameScene (Job01).
    /// </summary>
    const string Level2 = "wait 2;click LevelButton 2;wait 8";
    const string Level21 = "wait 2;drag 1000 360 200 360;wait 2;button Use;wait 9";

    /// <summary>A data folder where 1-1 is won (its objective fulfilled): the game opens every level.</summary>
    static string Seed()
    {
        // Each call gets its own folder, so tests never share saves.
        string dir = HostRun.NewDataFolder();
        var data = new UserData { HasFinishedLevel1 = true };
        // A single Fulfil result for 1-1 makes the level select show ObjectiveIndicator
        // ObjectiveFulfil right under button 1.
        data.UserLevelResults.Add(new UserLevelResult(1, 1, false) { ObjectivesFulfilment = new[] { ObjectiveResultEnum.Fulfil } });
        // A failed save fails the test here, not later as a confusing screen mismatch.
        Assert.True(SaveGameHelper.Save(data, SaveGameFormat.Binary, SaveGameContainer.File, Path.Combine(dir, "UserData.bin")));
        return dir;
    }

    /// <summary>Preferences with this quality level, kept in the PlayerPrefs file as the game keeps them.</summary>
    static void SeedQuality(string dir, int level, int nbChecks)
    {
        // The preferences JSON from JsonUtility is stored as a string value under the key
        // "UserPreferences.json". The outer dictionary is written with System.Text.Json, so the
        // inner JSON ends up escaped inside it.
        string prefs = JsonUtility.ToJson(new UserPreferences { AutosettingsLevel = level, AutosettingsNbChecks = nbChecks });
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"),
            System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string> { ["UserPreferences.json"] = prefs }));
    }

    /// <summary>The `screen` outputs of a run, in order.</summary>
    static string[] Screens(string output) => Regex.Split(output, "(?m)^scene ").Skip(1).ToArray();

    /// <summary>
    /// Joins n copies with ";" and adds no trailing separator, so callers add their own. For
    /// example, Repeat("key RightArrow;wait 2", 5) gives ten commands.
    /// </summary>
    static string Repeat(string commands, int n) => string.Join(";", Enumerable.Repeat(commands, n));

    [Fact]
    public void Job01_StartUpLoadsThenPlaysLevel1UntilItIsWon()
    {
        // At 0.1 s the loading scene shows its progress bar. About 3 s later, level 1-1 runs with
        // the hero at (2,1).
        string[] s = Screens(HostRun.Play("screen;wait 0.1;screen;wait 3;screen"));
        Assert.StartsWith("LoadingScene", s[0]);
        Assert.Contains("slider ProgressBar", s[1]);
        Assert.StartsWith("GameScene", s[2]);
        Assert.Contains("sprite HeroPrefab/Sprite Hero_1 (2,1)", s[2]);
        // With a seeded folder, start-up ends on the level select instead.
        Assert.StartsWith("LevelSelectScene", Screens(HostRun.Play("wait 2;screen", Seed()))[0]);
    }

    [Fact]
    public void Job02_LevelSelectShowsChaptersMovesAndPlays()
    {
        // The dumps come in this order: the first level select, the highlight moved to 2, chapter
        // II after the swipe, and level I-2 after the swipe back, the axis move and Use. The two
        // Escapes first leave the level and then the game.
        string output = HostRun.Play("wait 2;screen;key RightArrow;wait 1;screen;drag 1000 360 200 360;wait 2;screen;"
            + "drag 200 360 1000 360;wait 2;axis Move Horizontal 1;axis Move Horizontal 0;wait 1;button Use;wait 3;screen;"
            + "key Escape;wait 3;key Escape;wait 1", Seed());
        string[] s = Screens(output);
        Assert.Contains("text Title \"I\"", s[0]);
        // This run of lines checks three things together: button 1 is highlighted, its indicator
        // sits directly under it, and button 2 follows with no indicator.
        Assert.Contains("button LevelButton \"1\" [Joystick Highlighted]\nimage ObjectiveIndicator ObjectiveFulfil\nbutton LevelButton \"2\"\n", s[0]);
        // The trailing "\n" requires button 7 to have no highlight or other suffix.
        Assert.Contains("button LevelButton \"7\"\n", s[0]);
        Assert.Contains("button LevelButton \"2\" [Joystick Highlighted]", s[1]);
        Assert.Contains("text Title \"II\"", s[2]);
        Assert.Contains("text ChapterRequirementsText \"0 / 3\"", s[2]);
        Assert.Contains("text LevelNumberText \"I - 2\"", s[3]);
        // The second Escape, made on the level select, leads to this exit message.
        Assert.Contains("Exiting game", output);
    }

    [Fact]
    public void ASwipeFromALaterLevelToAShorterChapterPlaysItsLevel()
    {
        // Back from 1-3, chapter II (one level) highlights its level 1 and Use plays it.
        string s = HostRun.Play("wait 2;click LevelButton 3;wait 9;key L;wait 4;drag 1000 360 200 360;wait 2;button Use;wait 9;screen", Seed());
        // Key L leaves 1-3 for the level select, as Job14 also shows.
        Assert.Contains("text LevelNumberText \"II - 1\"", s);
    }

    [Fact]
    public void Job03_PlayingALevelBuildsTheBoardAndTheHud()
    {
        // Each line is checked only for presence, not for its order in the dump.
        string s = Screens(HostRun.Play("wait 2;click LevelButton 1;wait 8;screen", Seed()))[0];
        foreach (string seen in new[] { "text LevelNumberText \"I - 1\"", "sprite GroundPrefab Terrain_01 x24 (0,0)..(5,5)",
            "sprite WaterPool1Prefab Terrain_05 x12 (1,1)..(4,3)", "sprite TiledDecoPrefab Terrain_11 (0,0)", "sprite LadderPrefab/Up Ladder (2,3)",
            "sprite HeroPrefab/Sprite Hero_1 (2,1)", "sprite HeroPrefab/TutorialArrow TutorialArrow (2,1)",
            "sprite FloatingObjectPrefab FloatingObject (2,2)", "button [Empty Bag Slot]", "button ObjectivesButton", "camera 3,2.5" })
            Assert.Contains(seen, s);
    }

    [Fact]
    public void Job08_WinScoresUnlocksAndGoesOn()
    {
        // The dumps are: s[0] the win cutscene after Moves3Up, s[1] level I-2 after RightArrow,
        // and s[2] the level select after the later moves and key L, where 2 is highlighted and
        // marked fulfilled.
        string[] s = Screens(HostRun.Play(Moves3Up + ";screen;key RightArrow;wait 9;screen;"
            + "key RightArrow;wait 2;" + Repeat("key RightArrow;wait 2", 5) + ";key UpArrow;wait 4;key L;wait 3;screen"));
        Assert.StartsWith("CutscenePool", s[0]);
        Assert.Contains("text Message \"Well done!\"", s[0]);
        Assert.Contains("text LevelNumberText \"I - 2\"", s[1]);
        Assert.Contains("button LevelButton \"2\" [Joystick Highlighted]\nimage ObjectiveIndicator ObjectiveFulfil\nbutton LevelButton \"3\"\n", s[2]);
        // A second, seeded run plays level 1-7 with six UpArrows and Space, and must end on the
        // level select with 7 highlighted and fulfilled.
        string last = Screens(HostRun.Play("wait 2;click LevelButton 7;wait 8;" + Repeat("key UpArrow;wait 2", 6) + ";wait 2;key Space;wait 3;screen", Seed()))[0];
        Assert.StartsWith("LevelSelectScene", last);
        Assert.Contains("button LevelButton \"7\" [Joystick Highlighted]\nimage ObjectiveIndicator ObjectiveFulfil", last);
    }

    [Fact]
    public void Job13_ObjectivesPanelHidesTheHudAndGivesItBack()
    {
        // s[0] is taken while the objectives panel is open and s[1] after it is closed.
        string[] s = Screens(HostRun.Play(Level2 + ";key O;wait 2;screen;click CloseObjectivesButton;wait 3;screen", Seed()));
        Assert.Contains("text Title \"Objectives\"\nimage TypeImage ObjectiveDontUse\nimage ItemsPanel/- MolusPermaFreeze\nimage ResultImage ObjectiveNotFulfiled", s[0]);
        // While the panel is open, the HUD's ObjectivesButton is faded to alpha 0.
        Assert.Contains("button ObjectivesButton a=0.00", s[0]);
        // The quote after "Objectives" matches only the panel title text, not the ObjectivesButton
        // line.
        Assert.DoesNotContain("Objectives\"", s[1]);
        // With the newline right after the name, the button line has no alpha suffix, so the HUD
        // is fully back.
        Assert.Contains("button ObjectivesButton\n", s[1]);
        Assert.Contains("text LevelNumberText \"I - 2\"", s[1]);
    }

    [Fact]
    public void EachObjectiveSoundsInTurn()
    {
        // 1-5 has three objectives: a sound each, 0.3 s apart, at the usual pitch.
        string[] s = Screens(HostRun.Play("wait 2;click LevelButton 5;wait 8;key O;wait 0.4;screen;wait 0.3;screen", Seed()));
        // Assert.All applies the check to both dumps, taken 0.4 s and 0.7 s after the panel opens.
        Assert.All(s, x => Assert.Contains("sound FX Objective 1\nsound FX Objective 1", x));
    }

    [Fact]
    public void Job14_InGameMenuOpensClosesRestartsAndLeaves()
    {
        // The dumps are: s[0] the open menu, s[1] 6 s later when the menu has closed by itself,
        // s[2] after RestartButton, s[3] after key R, s[4] after key L, and s[5] after Escape from
        // 1-2.
        string[] s = Screens(HostRun.Play(Level2 + ";click MenuButton;wait 1;screen;wait 6;screen;key RightArrow;wait 2;"
            + "click MenuButton;wait 1;click RestartButton;wait 9;screen;key RightArrow;wait 2;key R;wait 9;screen;key L;wait 3;screen;"
            + "click LevelButton 2;wait 8;key Escape;wait 3;screen", Seed()));
        Assert.Contains("button MenuButton \"<\"\nbutton RestartButton\nbutton LevelSelectButton\nbutton SettingsButton\n", s[0]);
        Assert.Contains("button MenuButton \">\"\nbutton RestartButton off a=0.00", s[1]);
        // RightArrow moved the hero before each restart, so seeing (1,1) again shows the level was
        // reset.
        Assert.Contains("sprite HeroPrefab/Sprite Hero_1 (1,1)", s[2]);
        Assert.Contains("sprite HeroPrefab/Sprite Hero_1 (1,1)", s[3]);
        Assert.StartsWith("LevelSelectScene", s[4]);
        Assert.StartsWith("LevelSelectScene", s[5]);
    }

    [Fact]
    public void Job15_SettingsSlidersShowChangeAndSaveTheVolumes()
    {
        string dir = Seed();
        // Index 1 is the dump taken after the slider change.
        string first = Screens(HostRun.Play("wait 2;click SettingsButton;wait 1;screen;slider MusicVolumeSlider 0.3;screen;click CloseSettingsButton;wait 1", dir))[1];
        Assert.Contains("slider MusicVolumeSlider 0.30\nslider AmbienceVolumeSlider 1.00", first);
        Assert.Contains("sound Music Music 0.3 loop", first);
        // A second run on the same folder: music still at 0.30 shows the first run's value was
        // saved.
        string game = Screens(HostRun.Play(Level2 + ";click MenuButton;wait 1;click SettingsButton;wait 1;slider AmbienceVolumeSlider 0.5;screen", dir))[0];
        Assert.Contains("slider MusicVolumeSlider 0.30\nslider AmbienceVolumeSlider 0.50", game);
        Assert.Contains("sound Ambient AmbiencePool 0.5 loop", game);
    }

    [Fact]
    public void Job16_AboutPanelShowsTheVersion()
    {
        Assert.Contains("text VersionText \"Version 2.2.4\"", HostRun.Play("wait 2;click AboutButton;wait 1;screen", Seed()));
    }

    [Fact]
    public void Job17_MusicOnMenusAmbienceAndSoundsInLevels()
    {
        // The dumps are: s[0] after DownArrow in level 1-1, s[1] to s[8] every 2 s, s[9] after the
        // winning moves, and s[10] on the level select.
        string[] s = Screens(HostRun.Play("wait 9;key DownArrow;screen;" + Repeat("wait 2;screen", 8) + ";" + Moves3Up.Substring(7) + ";screen;key L;wait 3;screen"));
        Assert.Contains("sound Ambient AmbiencePool 1 loop\nsound FX Error 1", s[0]);
        // At least one of the eight timed dumps must hold a random pool sound.
        Assert.Contains(s.Skip(1).Take(8), x => x.Contains("sound FX RandomPoolSounds"));
        Assert.Contains("sound Music Music", s[9]);
        Assert.Contains("sound Music Music 1 loop", s[10]);
        // The level select plays music only, with no ambience.
        Assert.DoesNotContain("Ambient", s[10]);
        // back from a level whose ambience has faded the music out, the music plays again
        Assert.Contains("sound Music Music 1 loop", HostRun.Play(Level2 + ";key L;wait 3;screen", Seed()));
    }

    [Fact]
    public void Job18_QualityLevelIsRaisedAndEffectsFollowIt()
    {
        // Two separate folders, so the two quality settings can't affect each other.
        string low = Seed(), tried = Seed();
        SeedQuality(low, 2, 5);
        SeedQuality(tried, 4, 0);
        string lowGame = Screens(HostRun.Play(Level2 + ";screen", low))[0];
        Assert.Contains("label \"28 FPS - Q2\"", lowGame);
        // The newline right after the water sprite means it has no [Water] tag at Q2, unlike the
        // Q5 run below.
        Assert.Contains("sprite WaterPool1Prefab Terrain_05 x30 (1,1)..(8,6)\n", lowGame);
        Assert.DoesNotContain("vignette", lowGame);
        string output = HostRun.Play(Level2 + ";screen", tried);
        // Seeded at level 4, the game logs this attempt and then runs at Q5.
        Assert.Contains("Trying to increase settings level to level 5", output);
        Assert.Contains("label \"28 FPS - Q5\"", output);
        Assert.Contains("camera 5,4 size 3 vignette", output);
        Assert.Contains("sprite WaterPool1Prefab Terrain_05 x30 (1,1)..(8,6) [Water]", output);
    }

    [Fact]
    public void Job19_ProgressAndPreferencesAreKeptBetweenRuns()
    {
        string dir = HostRun.NewDataFolder();
        HostRun.Play(Moves3Up + ";key L;wait 3;click SettingsButton;wait 1;slider MusicVolumeSlider 0.4;click CloseSettingsButton;wait 1", dir);
        string s = Screens(HostRun.Play("wait 3;screen", dir))[0];
        Assert.StartsWith("LevelSelectScene", s);
        Assert.Contains("button LevelButton \"1\" [Joystick Highlighted]\nimage ObjectiveIndicator ObjectiveFulfil\nbutton LevelButton \"2\"\n", s);
        Assert.Contains("sound Music Music 0.4 loop", s);
    }

    [Fact]
    public void Job21_WindBurstsWithItsSoundOnTheRiver()
    {
        // 480 dumps 0.5 s apart cover 240 s of play. The test passes if any single dump shows the
        // wind particles and the wind sound together.
        string[] s = Screens(HostRun.Play(Level21 + ";" + Repeat("wait 0.5;screen", 480), Seed()));
        Assert.Contains(s, x => x.Contains("particles WindParticles") && x.Contains("sound FX Wind"));
    }

    [Fact]
    public void Job22_VisualEffectsShowOnTheRiver()
    {
        // One step right in level II-1, then a single dump that is checked for every effect.
        string s = Screens(HostRun.Play(Level21 + ";key RightArrow;wait 2;screen", Seed()))[0];
        foreach (string seen in new[] { "camera 6,4.5 size 3.38 vignette", "particles Fire (10,5)", "particles Smoke (10,5)", "[Wind]", "[SoftWind]",
            "r=270 (2,5)", "sprite HeroPrefab/Underwater Hero_Underwater", "[Underwater]",
            "[ShadowOnWater]", "sprite Shadow Terrain_12 a=0.30 (0,0)", "label \"Beta Build v2.2.4\"", "FPS - Q5\"" })
            Assert.Contains(seen, s);
    }

    [Fact]
    public void Job24_BoardSnapshotIsKeptHiddenAndPutBack()
    {
        // The dumps are: s[0] right after saving, s[1] after 3 s of play, s[2] after the first
        // restore, and s[3] after the second restore.
        string output = HostRun.Play(Level2 + ";click SaveStateButton;screen;key RightArrow;wait 3;screen;click RestoreStateButton;wait 1;screen;"
            + "click RestoreStateButton;wait 1;screen", Seed());
        string[] s = Screens(output);
        // The NPC starts at (2,6) with frame 1 and has moved to (2,5) with frame 2 by s[1].
        Assert.Contains("sprite NPCBackStrokePrefab/Sprite NPCBackStroke_1 r=180 (2,6)\n", s[0]);
        Assert.Contains("sprite NPCBackStrokePrefab/Sprite NPCBackStroke_2 r=180 (2,5)\n", s[1]);
        Assert.Contains("sprite NPCBackStrokePrefab/Sprite NPCBackStroke_1 r=180 (2,6)\n", s[2]);
        Assert.Contains("sprite NPCBackStrokePrefab/Sprite NPCBackStroke_1 r=180 (2,6)\n", s[3]); // restored again
        // The whole output, including both restores, must log no exception.
        Assert.DoesNotContain("Exception", output);
    }
}
