/*
 * Pins down the boundary cases the game's rules rest on. It calls StaticData, SaveLoadData,
 * AutoLocalizingText, InterfaceMapValues and Giroscopio directly where a value can be set exactly,
 * and plays through device commands elsewhere. Helpers shrink each case to one value: Shown names
 * the single hearts group on screen, Panel changes the options and reopens a level's panel, Sync
 * runs a device-and-cloud start and returns the records kept, and Stars lists a level's shown
 * stars. Results are read back from Options, the device file through Saved, the cloud file or
 * scene objects.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules and error paths the jobs rest on, each group of cases through the example.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void RecordsUnlockOnAFirstWinAndOnlyALowerTimeReplacesThem()
    {
        Start();
        Options.lastLevelPlayedNum = 1;
        // With level 1 played, 9 is a first win, a second 9 is not lower, 10 is higher and 8 beats
        // it: true, false, false, true.
        Assert.Equal(new[] { true, false, false, true }, new[] { 9, 9, 10, 8 }.Select(StaticData.SetCurrentLevelRecord));
        Options.lastLevelPlayedWasSpecial = true;
        // A first special win counts too, and both unlocked counts reach 2. The saved levelsTimes
        // keeps only the 8, so the special time does not enter it.
        Assert.True(StaticData.SetCurrentLevelRecord(30));
        Assert.Equal((2, 2), (Options.numUnlockedLevels, Options.numUnlockedSpecialLevels));
        Assert.Equal(new[] { 8 }, Saved().levelsTimes);

        // GetNumDaysPlaying is -1 until SetToday sets a first day. That day counts as 1, and two
        // days later it reads 3.
        Assert.Equal(-1, StaticData.GetNumDaysPlaying());
        DateTime first = new DateTime(2024, 12, 30, 20, 0, 0);
        StaticData.SetToday(first);
        Assert.Equal(1, StaticData.GetNumDaysPlaying());
        StaticData.SetToday(first.AddDays(2));
        Assert.Equal(3, StaticData.GetNumDaysPlaying());
    }

    [Fact]
    public void SavingANameAgainReplacesItsValueBesideTheOthers()
    {
        Start();
        SaveLoadData.SaveSingleData("Name", "one");
        SaveLoadData.SaveSingleData("Other", "kept");
        SaveLoadData.SaveSingleData("Name", "two");
        // Entries take the form #name$value, so a single #Name$ match shows that the second save
        // replaced the first.
        string file = SaveLoadData.Decrypt(File.ReadAllLines(Path.Combine(Data, "a0j5l0o5"))[0]);
        Assert.Single(Regex.Matches(file, "#Name\\$"));
        Assert.Contains("#Other$kept", file);

        Restart();
        Start();
        // After a fresh start both values load from the file; CleanAllData then leaves Name unset.
        Assert.Equal("two", SaveLoadData.LoadSingleData("Name"));
        Assert.Equal("kept", SaveLoadData.LoadSingleData("Other"));
        SaveLoadData.CleanAllData();
        Assert.Null(SaveLoadData.LoadSingleData("Name"));
    }

    [Fact]
    public void TextsFallBackToEnglishForAnUnknownLanguageOrAMissingCellAndToTheKey()
    {
        Start(SystemLanguage.French);
        // French has no column of its own, so the English text is used.
        Assert.Equal("Play", TextOf("PlayText"));
        Assert.Equal("Music", AutoLocalizingText.GetString("Word.Music"));
        Restart();
        Start(SystemLanguage.Spanish);
        // A missing Spanish cell falls back to English, and an unknown key comes back as itself.
        // The lookup after the unknown key still finds the Spanish word.
        Assert.Equal(Localization.GetString("English", "Tutorial3.Page1"), AutoLocalizingText.GetString("Tutorial3.Page1"));
        Assert.Equal("Música", AutoLocalizingText.GetString("Word.Music"));
        Assert.Equal("No.Such.Key", AutoLocalizingText.GetString("No.Such.Key"));
        Assert.Equal("Música", AutoLocalizingText.GetString("Word.Music"));
        // The page must hold a real line break and no backslash, so the table's escape is turned
        // into a newline.
        Assert.Matches("^[^\\\\]+\n[^\\\\]+$", AutoLocalizingText.GetString("Tutorial1.Page4"));
    }

    [Fact]
    public void StarTiersMeetAtTheirGoalsAndASpecialLevelShowsEveryTenLevels()
    {
        // Best times 2, 3, 3, 2, 3, 4: goals best+12, best+5, best.
        Returning(19, "Map", o => o.levelsTimes = new[] { 2, 4, 8, 8, 15, 17 }.Concat(Enumerable.Repeat(99, 13)).ToList());
        // Level 3's 8 equals best+5 and level 5's 15 equals best+12, so a goal met exactly earns
        // its stars. Level 6's 17 is past 16, and level 20 has no record. The counter sums
        // 3+2+2+1+1 = 9.
        Assert.Equal(new[] { "Estrella3", "Estrella2", "Estrella2", "Estrella1", "Estrella1", "", "" }, new[] { 1, 2, 3, 4, 5, 6, 20 }.Select(Stars));
        Assert.Equal("9", TextOf("StarsCount"));
        // Nineteen beaten levels show Especial1 only; twenty bring Especial2.
        Assert.True(Active("Especial1") && !Active("Especial2"));

        Restart();
        Returning(20, "Map");
        Assert.True(Active("Especial2") && !Active("Especial3"));
    }

    [Fact]
    public void RedHeartsRefillOnALaterDayOrYearOnlyOnceTheOnlineDateWasGot()
    {
        Returning(2, "Map");
        Run("frames 40");
        InterfaceMapValues values = Get<InterfaceMapValues>("Canvas");
        Options.numRedHearts = 1;
        Options.lastDateRedHeartsRecharged = new DateTime(2024, 5, 10, 23, 0, 0);
        // The recharge time is late on one day. A check earlier that same day leaves 1 heart, and
        // one just after midnight on the next day refills to 4 and saves.
        values.CheckDateAtStart(new DateTime(2024, 5, 10, 8, 0, 0));
        Assert.Equal(1, Options.numRedHearts);
        values.CheckDateAtStart(new DateTime(2024, 5, 11, 0, 30, 0));
        Assert.Equal(4, Saved().numRedHearts);

        Options.numRedHearts = 0;
        Options.lastDateRedHeartsRecharged = new DateTime(2024, 12, 31, 23, 0, 0);
        // Across the year's end the next day still refills the hearts, and the saved recharge date
        // takes the new year.
        values.CheckDateAtStart(new DateTime(2025, 1, 1, 0, 10, 0));
        Assert.Equal((4, 2025), (Saved().numRedHearts, Saved().lastDateRedHeartsRecharged.Year));

        Restart();
        // With the network off the online date never comes, so even a check a day later leaves the
        // single heart.
        Run("device net off");
        Returning(2, "Map", o => o.numRedHearts = 1);
        Run("frames 40");
        Get<InterfaceMapValues>("Canvas").CheckDateAtStart(DateTime.Now.AddDays(1));
        Assert.Equal(1, Saved().numRedHearts);
    }

    /// <summary>
    /// Single throws unless exactly one of the five groups is active, so each check also shows that
    /// the others are hidden.
    /// </summary>
    static string Shown() => new[] { "WithGoldenHeart", "WithRedHearts", "WithoutRedHearts", "WithBlueHearts", "WithoutBlueHearts" }.Single(Active);

    /// <summary>The options changed, then the hearts group that the level's panel shows.</summary>
    static string Panel(string level, Action<StaticData.OptionsJson> change)
    {
        // Closing the panel and tapping again rebuilds it from the changed options.
        change(Options);
        Run("click ClosePanel", "tap " + level);
        return Shown();
    }

    [Fact]
    public void TheLevelPanelOffersTheHeartThePlayerCanSpend()
    {
        Returning(10, "Map");
        Assert.Equal("WithGoldenHeart", Panel("Nivel10", o => o.goldenHeart = true));
        // While tutorial 2 is unseen, the golden group shows even with goldenHeart false. Once it
        // is seen again, the red group returns.
        Assert.Equal("WithGoldenHeart", Panel("Nivel10", o => { o.goldenHeart = false; o.tutorialsShown.Remove(2); }));
        Assert.Equal("WithRedHearts", Panel("Nivel10", o => o.tutorialsShown.Add(2)));
        // Without red hearts, one blue heart makes blue play on a normal level available. With
        // none, the button is disabled and its block shown.
        Assert.Equal("WithoutRedHearts", Panel("Nivel10", o => { o.numRedHearts = 0; o.numBlueHearts = 1; }));
        Assert.True(Get<Button>("PlayBlueOnNormal").interactable && !Active("BlockBlueOnNormal"));
        Assert.Equal("WithoutRedHearts", Panel("Nivel10", o => o.numBlueHearts = 0));
        Assert.True(!Get<Button>("PlayBlueOnNormal").interactable && Active("BlockBlueOnNormal"));

        Run("click ClosePanel", "click SpecialLevelsButton", "frames 200");
        // Special levels ask for blue hearts: with none the panel shows the without group, and
        // with one the with group.
        Assert.Equal("WithoutBlueHearts", Shown());
        Assert.Equal("WithBlueHearts", Panel("Especial1", o => o.numBlueHearts = 1));
    }

    [Fact]
    public void ARestartInALevelFollowsTheHeartRules()
    {
        Returning(3, "L3", o => { o.numRedHearts = 0; o.numBlueHearts = 1; });
        // With no red hearts, RestartRed after a loss keeps the defeat screen and shows the
        // without-red group.
        Run("click StartButton", "tilt 0 -20", "frames 200", "click RestartRed", "frames 10");
        Assert.True(Shown() == "WithoutRedHearts" && Active("Defeat"));
        // The blue restart spends the one blue heart and restarts the level. Once both counts are
        // 0, RestartRed no longer restarts it.
        Run("click RestartBlueOnNormal", "frames 10");
        Assert.True(Active("StartButton") && Saved().numBlueHearts == 0);
        Run("tilt 0 0", "click StartButton", "click RestartRed", "frames 10");
        Assert.False(Active("StartButton"));

        Options.goldenHeart = true;
        Options.numRedHearts = 2;
        // The golden restart works and spends neither red nor blue hearts.
        Run("load L3", "frames 2", "click StartButton", "click RestartGolden", "frames 10");
        Assert.True(Active("StartButton"));
        Assert.Equal((2, 0), (Saved().numRedHearts, Saved().numBlueHearts));

        Options.lastLevelPlayedNum = 1;
        Options.lastLevelPlayedWasSpecial = true;
        // Marked as a special level, S1's blue restart with no blue hearts stays on the defeat
        // screen.
        Run("load S1", "frames 2", "click StartButton", "tilt 0 -20", "frames 200", "click RestartBlue", "frames 10");
        Assert.True(Shown() == "WithoutBlueHearts" && Active("Defeat"));
    }

    [Fact]
    public void TheServerUnreachableOrANickUnknownEachSayWhy()
    {
        Start();
        Program.Server.StoredText = SaveLoadData.Encrypt("{\"nicksInUse\":[\"bob\"]}");
        // An unknown nick shows a warning and gives neither hearts nor a friend.
        Run("frames 40", "click PlayButton", "type FriendNick carl", "frames 3");
        Assert.True(Active("InvalidNickWarning"));
        Assert.Equal((0, ""), (Options.numBlueHearts, Options.nickOfMyFriend));

        // With the network off, only the no-internet warning shows. With the network on but the
        // server stopped, the server-error warning shows and there is no tick.
        Run("device net off", "type FriendNick bob", "frames 3");
        Assert.True(Active("NoInternetWarning") && !Active("ServerErrorWarning"));
        Program.Server.Stop();
        Run("device net on", "type FriendNick bob", "frames 3");
        Assert.True(Active("ServerErrorWarning") && !Active("GreenTick"));

        // A nick save against the stopped server logs ConnectionError and leaves myNick empty.
        Run("send Scripts SaveNick ana", "frames 2", "send Scripts SaveNick ana");
        Assert.Contains("SaveNick -> ConnectionError", Output.ToString());
        Assert.Equal("", Options.myNick);
    }

    /// <summary>
    /// Days are kept in DateTime.ToBinary form, the form _firstDayPlaying holds.
    /// </summary>
    static readonly long Day = new DateTime(2024, 6, 1).ToBinary(), TenDaysBefore = new DateTime(2024, 5, 22).ToBinary();

    string CloudFile => Path.Combine(Data, "cloud", "OptionsJson");

    /// <summary>Device options saved, the cloud's file, then a start that syncs them: the records kept.</summary>
    string Sync(int deviceLevels, long deviceDay, string cloud)
    {
        // The first start saves the device options before the cloud file is written. The second
        // start does the sync over 60 frames, and the device file's records are returned joined by
        // commas.
        Restart();
        Start();
        Options.levelsTimes = Enumerable.Repeat(5, deviceLevels).ToList();
        Options._firstDayPlaying = deviceDay;
        StaticData.SaveOptionsJson();
        File.WriteAllText(CloudFile, cloud);
        Restart();
        Start();
        Run("frames 60");
        return string.Join(",", Saved().levelsTimes);
    }

    /// <summary>
    /// Cloud records are 4s and device records are 5s, so the returned string tells which copy won.
    /// </summary>
    static string Json(int levels, long day) => "{\"levelsTimes\":[" + string.Join(",", Enumerable.Repeat(4, levels)) + "],\"_firstDayPlaying\":" + day + "}";

    [Fact]
    public void TheCloudCopyIsKeptWhenItHasMoreDaysOrElseMoreLevels()
    {
        // A device with no first day, or with a later one than the cloud's, loses to the cloud,
        // whose earlier first day means more days playing. The reverse keeps the device's records
        // and writes them to the cloud.
        Assert.Equal("4", Sync(3, 0, Json(1, Day)));
        Assert.Equal("4", Sync(3, Day, Json(1, TenDaysBefore)));
        Assert.Equal("5,5,5", Sync(3, TenDaysBefore, Json(1, Day)));
        Assert.Contains("[5,5,5]", File.ReadAllText(CloudFile));
        // On the same first day, the copy with more records wins either way.
        Assert.Equal("4,4,4", Sync(1, Day, Json(3, Day)));
        Assert.Equal("5,5", Sync(2, Day, Json(1, Day)));

        // Broken or empty cloud text keeps the device's records and rewrites the cloud file from
        // them. The broken case also reports invalid JSON.
        Assert.Equal("5,5", Sync(2, Day, "{\"levelsTimes\":[4,4,4"));
        Assert.Contains("Invalid Json Data", TextOf("SavedGamesDebug"));
        Assert.Contains("[5,5]", File.ReadAllText(CloudFile));
        Assert.Equal("5", Sync(1, 0, ""));
        Assert.Contains("[5]", File.ReadAllText(CloudFile));
    }

    [Fact]
    public void ThePlatformTiltIsWrappedAndClampedAndTheAccelerometerWarnsWhenUpright()
    {
        // Angles are brought into the range above -180 up to 180: 350 gives -10, -190 gives 170,
        // and both 540 and 180 give 180.
        Assert.Equal(new[] { -10f, 170f, 180f, 180f }, new[] { 350f, -190f, 540f, 180f }.Select(Giroscopio.eulerUntil180));
        Returning(3, "L3");
        Transform platform = Find("Platform").transform;
        // A -60 tilt is clamped to 5 degrees and a +60 tilt to 355, that is -5. Tapping the
        // platform levels it back to 0.
        Run("click StartButton", "tilt -60 0", "frames 5");
        Assert.Equal(5, platform.eulerAngles.x, 3);
        Run("tilt 60 0", "frames 5");
        Assert.Equal(355, platform.eulerAngles.x, 3);
        Run("tap Platform", "frames 5");
        Assert.Equal(0, Giroscopio.eulerUntil180(platform.eulerAngles.x), 3);

        // With only the accelerometer, tilting by 80 shows the inclination alert, and levelling
        // the device hides it.
        Run("device gyro off", "tilt 0 0", "load L3", "frames 2", "click StartButton", "tilt -80 0", "frames 5");
        Assert.True(Active("InclinationAlert"));
        Run("tilt 0 0", "frames 5");
        Assert.False(Active("InclinationAlert"));
    }

    [Fact]
    public void ThePenguinWalksWithinOneRowAndDivesFurtherOrToTheOtherKind()
    {
        Returning(30, "Map", o => o.lastLevelPlayedNum = 24);
        PinguMapa pingu = Get<PinguMapa>("PinguMapa");
        Transform at = Find("PinguMapa").transform;
        // From level 24 (row 4), five frames on: walking or diving; then second taps jump there and back.
        bool Dives(int level)
        {
            Vector3 from = at.position;
            Run("tap Nivel" + level, "frames 5");
            Assert.NotEqual(from, at.position);
            bool dives = pingu.GetDivingState() != PinguMapa.DivingState.Nothing;
            // The second tap jumps onto the level. Two taps on Nivel24 then bring the penguin back
            // for the next case.
            Run("tap Nivel" + level, "click ClosePanel", "tap Nivel24", "tap Nivel24", "click ClosePanel");
            return dives;
        }
        // Levels 22, 19 and 29 are all reached by walking.
        Assert.Equal(new[] { false, false, false }, new[] { 22, 19, 29 }.Select(Dives));
        // Two rows up, on the screen once the map is scrolled to its top.
        Run("swipe -5000", "frames 200", "tap Nivel14", "frames 5");
        // Level 14, two rows up, is reached by diving.
        Assert.NotEqual(PinguMapa.DivingState.Nothing, pingu.GetDivingState());

        // Going from level 3 to the special zone also dives.
        Run("tap Nivel3", "tap Nivel3", "click ClosePanel", "click SpecialLevelsButton", "frames 5");
        Assert.NotEqual(PinguMapa.DivingState.Nothing, pingu.GetDivingState());
    }

    [Fact]
    public void SwipesStopAtTheMapsEndsAndWaitWhileAPanelIsOpen()
    {
        Returning(5, "Map", o => o.lastLevelPlayedNum = 1);
        Transform camera = Find("MainCamera").transform;
        float After(string swipe)
        {
            Run(swipe, "frames 200");
            return camera.position.z;
        }
        // The camera starts at z -10, the bottom end, so a further swipe down keeps it there. A
        // long swipe reaches -214 at the top, a short one stays there, and a long one back returns
        // to -10.
        Assert.Equal(new[] { -10f, -214f, -214f, -10f }, new[] { "swipe -300", "swipe 5000", "swipe 300", "swipe -5000" }.Select(After));

        // While a level panel or the options are open, a swipe leaves the camera where it is. Once
        // the options close, the camera moves below -10.
        Run("tap Nivel1");
        Assert.Equal(-10, After("swipe 300"));
        Run("click ClosePanel", "click OptionsButton");
        Assert.Equal(-10, After("swipe 300"));
        Run("click OptionsBack");
        Assert.True(After("swipe 300") < -10);
    }

    [Fact]
    public void AReturnFromTheStoreWithinSixSecondsGivesNoReward()
    {
        Returning(11, "Map", o => { o.rateUsShown = false; o.numBlueHearts = 0; });
        // Coming back twice without waiting logs the rate event once and gives no hearts. The
        // panel stays open for a later choice.
        Run("click RateUs", "pause", "resume", "pause", "resume");
        Assert.Single(FirebaseAnalytics.LoggedEvents, "Rate RatePressed=Listillo");
        Assert.Equal((0, false), (Saved().numBlueHearts, Saved().rateUsShown));
        Assert.True(Active("RateUsPanel"));
        // NoThanks marks the panel as shown, hides it and logs a no-rate event.
        Run("click NoThanks");
        Assert.True(Saved().rateUsShown && !Active("RateUsPanel"));
        Assert.Contains("Rate RatePressed=No Rated", FirebaseAnalytics.LoggedEvents);
    }

    [Fact]
    public void ACrossedPathMovesByItsRowEndOrAwayFromThePenguin()
    {
        Returning(12, "Map", o => o.lastLevelPlayedNum = 5);
        // Child 3 of a level object is its path.
        Transform Path(int level) => Find("Nivel" + level).transform.GetChild(3);
        Vector3 five = Path(5).position, six = Path(6).position, ten = Path(10).position;
        // 5 to 6 crosses the end of the first row, 6 to 7 a path within the row, 7 to 11 the end of the second row.
        Run("tap Nivel6", "frames 30");
        // Crossing the row end shifts level 5's path by more than 0.5 in x while its z stays the
        // same.
        Assert.True(Path(5).position.x > five.x + 0.5f);
        Assert.Equal(five.z, Path(5).position.z, 3);
        // Level 7 stands higher up the map than level 6: the path moves away from where the penguin comes.
        Run("frames 120", "click ClosePanel", "tap Nivel7", "frames 15");
        // Going to level 7 moves level 6's path up in z, and coming back moves it down.
        Assert.True(Path(6).position.z > six.z + 0.5f);
        Assert.Equal(six.x, Path(6).position.x, 3);
        Run("frames 120", "click ClosePanel", "tap Nivel6", "frames 15");
        Assert.True(Path(6).position.z < six.z - 0.5f);
        Run("frames 120", "click ClosePanel", "tap Nivel11", "frames 112");
        // Going from 7 to 11 moves level 10's path down in x.
        Assert.True(Path(10).position.x < ten.x - 0.5f);
    }

    /// <summary>The star objects shown on the map's level.</summary>
    static string Stars(int level) =>
        string.Join(",", Find("Nivel" + level).transform.GetChild(2).GetComponentsInChildren<Transform>().Skip(1).Where(t => t.gameObject.activeSelf).Select(t => t.name));
}
