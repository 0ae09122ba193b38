/*
 * Plays the game as a player would through GameTest's helpers: Start or Returning brings a phone
 * up, Run feeds device commands such as frames, click, tap, tilt, swipe, load and send, and each
 * step is checked against scene objects, the options read back from the device file by Saved,
 * logged analytics events or the captured console. The base constructor gives each test reset
 * statics and its own data folder. A test that needs a second start calls Restart first, so the
 * statics go back to their process-start values before Program.Start runs again.
 */
using System;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test for each job of DESIGN.md, played through the example as a player would.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// A tilt of -20 on the first axis. The level tests send it after StartButton and run 200
    /// frames, after which TiltingThePlatformWinsALevel finds the Victory screen and a time of 2.
    /// </summary>
    const string Win = "tilt -20 0";

    [Fact]
    public void MainMenuPlaysTheIntroLoadsTheSingletonsAndGoesToLevel1OrTheMap()
    {
        Start();
        // Forty frames let the main menu run before its camera audio and singleton objects are
        // checked.
        Run("frames 40");
        Assert.True(Get<AudioSource>("MainCamera").isPlaying);
        Assert.True(Active("AnalyticsManager") && Active("SavedGamesManager") && Active("DateManager"));
        Run("click PlayButton", "click FirstPlayContinue", "frames 10");
        Assert.Equal("L1", Scene);

        // One stored record makes the player a returning one, so the same Play click now loads the
        // Map instead of L1.
        Options.levelsTimes.Add(4);
        Run("load MainMenu", "frames 40", "click PlayButton", "frames 10");
        Assert.Equal("Map", Scene);
    }

    [Fact]
    public void PlayShowsTheFirstPlayScreenTheMapBehindTheLoadingScreenOrTheNoSensorPanel()
    {
        Start();
        Run("frames 40", "click PlayButton");
        Assert.True(Active("FirstPlayScreen"));
        // The event text is matched whole, so both its wording and the sensor value must stay
        // exactly as logged.
        Assert.Contains("Sensor Sensor=Giroscopio", FirebaseAnalytics.LoggedEvents);

        Options.levelsTimes.Add(4);
        // With both sensors off, Play stops at NoSensorPanel. Switching only the accelerometer
        // back on is enough for the next Play to bring up the loading canvas.
        Run("load MainMenu", "device gyro off", "device accel off", "frames 40", "click PlayButton");
        Assert.True(Active("NoSensorPanel"));
        Run("device accel on", "click PlayButton");
        Assert.True(Active("CanvasLoading(Clone)"));
        Run("frames 10");
        Assert.Equal("Map", Scene);
    }

    [Fact]
    public void AKnownFriendNickGivesAGreenTickAndTwoBlueHearts()
    {
        Start();
        // Seeded through SaveLoadData.Encrypt because the server holds encrypted text; the game
        // then finds bob among the nicks in use.
        Program.Server.StoredText = SaveLoadData.Encrypt("{\"nicksInUse\":[\"bob\"]}");
        Run("frames 40", "click PlayButton", "type FriendNick bob", "frames 3");
        Assert.True(Active("GreenTick"));
        Assert.True(Get<InputField>("FriendNick").readOnly);
        // Saved reads the device file, so these checks show that the hearts and the friend's nick
        // were written to storage, not only set in memory.
        Assert.Equal(2, Saved().numBlueHearts);
        Assert.Equal("bob", Saved().nickOfMyFriend);
    }

    [Fact]
    public void FriendRewardsGoThroughTheGameServer()
    {
        // Phone A registers its nick and plays level 1.
        Start();
        Run("frames 40", "send Scripts SaveNick ana", "frames 2", "send Scripts SaveNick ana", "frames 2", "send Scripts SaveNick ana");
        Assert.Equal("ana", Saved().myNick);
        // Phone A wins level 1, so it has progress of its own when the reward later reaches it.
        Run("click PlayButton", "click FirstPlayContinue", "frames 10", "click StartButton", Win, "frames 200");

        // Phone B, from the same folder, takes it as its friend's nick; past level 10 its map credits A.
        string phoneB = Path.Combine(Data, "phone-b");
        // Restart drops A's options from memory. Phone B's storage lies inside Data, so Dispose
        // removes it too, while Start keeps game-server.txt in Data, so both phones talk to the
        // same server.
        Restart();
        Start(data: phoneB);
        Run("frames 40", "click PlayButton", "type FriendNick ana", "frames 3");
        Assert.True(Active("GreenTick"));
        // Ten saved records and a fresh start put B past level 10, the point at which its map
        // credits the friend.
        Options.levelsTimes = Enumerable.Repeat(5, 10).ToList();
        StaticData.SaveOptionsJson();
        Restart();
        Start(data: phoneB);
        Run("frames 40", "click PlayButton", "frames 20");
        // The server now lists ana as waiting for a reward, and B's saved friend nick is cleared
        // once the friend has been credited.
        Assert.Contains("\"pendingNicksToReceiveReward\":[\"ana\"]", SaveLoadData.Decrypt(Program.Server.StoredText));
        Assert.Equal("", Saved(phoneB).nickOfMyFriend);

        // A's next start finds the reward and takes it.
        Restart();
        Start();
        Run("frames 40", "click PlayButton");
        // A's Play shows the reward first. Accepting it goes on to the Map, with eight blue hearts
        // saved and the friend-reward event logged.
        Assert.True(Active("RewardScreen"));
        Run("click AcceptReward", "frames 10");
        Assert.Equal("Map", Scene);
        Assert.Equal(8, Saved().numBlueHearts);
        Assert.Contains("RecompensadoPorAmigo", FirebaseAnalytics.LoggedEvents);

        // CleanServer empties the server's stored text.
        Run("send Canvas CleanServer", "frames 2");
        Assert.Equal("", Program.Server.StoredText);
    }

    [Fact]
    public void TheMapShowsNumberedLevelsStarsAndPathsThatMoveWhenCrossed()
    {
        // Records of 2, 30 and 9 give level 1 three stars, level 2 none and level 3 one, so
        // StarsCount reads 3 + 0 + 1 = 4.
        Returning(3, "Map", o => { o.levelsTimes = new() { 2, 30, 9 }; o.lastLevelPlayedNum = 1; });
        Assert.All(new[] { "Nivel2", "Nivel11", "Nivel15" }, level => Assert.True(OnScreen(level)));
        Assert.Equal("7", Find("Nivel7").GetComponentInChildren<Text>().text);
        Assert.Equal(new[] { "Estrella3" }, Stars("Nivel1"));
        Assert.Empty(Stars("Nivel2"));
        Assert.Equal(new[] { "Estrella1" }, Stars("Nivel3"));
        Assert.Equal("4", TextOf("StarsCount"));
        Assert.Equal(3, Engine.Objects.Count(o => o.name == "Path(Clone)"));

        // The path is recorded before the penguin goes from level 1 to level 2. Ten frames later
        // it has moved, and 120 frames after that it is back within 0.02 of where it was.
        Vector3 path = Find("Path(Clone)").transform.position;
        Run("tap Nivel2", "frames 10");
        Assert.NotEqual(path, Find("Path(Clone)").transform.position);
        Run("frames 120");
        Assert.True(Vector3.Distance(path, Find("Path(Clone)").transform.position) < 0.02f);
    }

    /// <summary>
    /// Names of the level's descendant objects that begin with Estrella, leaving out the Estrellas
    /// object itself.
    /// </summary>
    static string[] Stars(string level) =>
        Find(level).GetComponentsInChildren<Transform>().Select(t => t.name).Where(n => n.StartsWith("Estrella") && n != "Estrellas").ToArray();

    [Fact]
    public void TappingALevelWalksDivesOrJumpsAndSwipesScrollTheMap()
    {
        Returning(24, "Map");
        // After 60 frames the penguin stands at Nivel23's x, and that level's panel is open.
        Run("tap Nivel23", "frames 60");
        Assert.Equal(Find("Nivel23").transform.position.x, Find("PinguMapa").transform.position.x);
        Assert.True(Active("PanelNivel"));
        Run("click ClosePanel", "tap Nivel30", "frames 60");
        Assert.Equal(Find("Nivel23").transform.position.z, Find("PinguMapa").transform.position.z);

        // Level 12, two rows up, comes on the screen once the map is scrolled.
        float z = Find("MainCamera").transform.position.z;
        // The swipe raises the camera's z. Ten frames after the first tap on Nivel12 the penguin
        // is diving, and a second tap puts it on the level at once, with no further frames, and
        // the panel gets its title.
        Run("swipe -300", "frames 200");
        Assert.True(Find("MainCamera").transform.position.z > z);
        Run("tap Nivel12", "frames 10");
        Assert.NotEqual(PinguMapa.DivingState.Nothing, Get<PinguMapa>("PinguMapa").GetDivingState());
        Run("tap Nivel12");
        Assert.Equal(Find("Nivel12").transform.position.z, Find("PinguMapa").transform.position.z);
        Assert.Equal("Level 12", TextOf("NivelText"));
    }

    [Fact]
    public void PlayFromTheLevelPanelSpendsTheRightHeartAndLoadsTheLevel()
    {
        // Ten levels are beaten and there is one blue heart. Level 11's panel shows the three star
        // goals and the red-heart group.
        Returning(10, "Map", o => o.numBlueHearts = 1);
        Run("tap Nivel11", "frames 60");
        Assert.Equal(new[] { "17s", "10s", "5s" }, new[] { "Star1Goal", "Star2Goal", "Star3Goal" }.Select(TextOf));
        Assert.True(Active("WithRedHearts"));
        Run("click PlayRed", "frames 10");
        Assert.Equal("L11", Scene);
        // Once PlayRed has loaded L11, the device file holds three red hearts.
        Assert.Equal(3, Saved().numRedHearts);

        // The camera gets 200 frames to reach the special levels before Especial1 is tapped.
        // PlayBlue then spends the only blue heart, so 0 is saved as S1 loads.
        Run("load Map", "frames 2", "click SpecialLevelsButton", "frames 200", "tap Especial1", "frames 60", "click PlayBlue", "frames 10");
        Assert.Equal("S1", Scene);
        Assert.Equal(0, Saved().numBlueHearts);
    }

    [Fact]
    public void HeartsAreShownAndRedHeartsRefillOnceADayFromTheOnlineDate()
    {
        // The player starts with one red heart and a recharge date a day back. Before the online
        // date arrives, RedHeart2 shows the empty sprite; after 40 frames the hearts are refilled
        // to 4 and saved.
        Returning(2, "Map", o => { o.numRedHearts = 1; o.numBlueHearts = 5; o.lastDateRedHeartsRecharged = DateTime.Now.AddDays(-1); });
        Assert.Equal("CorazonVacio", Get<Image>("RedHeart2").sprite.name);
        Assert.Equal("5", TextOf("BlueHearts"));
        Run("frames 40");
        Assert.Equal(4, Saved().numRedHearts);
        Assert.Equal("CorazonLleno", Get<Image>("RedHeart4").sprite.name);

        // With the golden heart, the reloaded map shows it in place of the red hearts and the red
        // shop button.
        Options.goldenHeart = true;
        Run("load Map", "frames 2");
        Assert.True(Active("GoldenHeart"));
        Assert.False(Active("RedHeart4") || Active("RedShopButton"));
    }

    [Fact]
    public void EveryOptionTogglesAndIsSavedOnBack()
    {
        Returning(2, "Map", o => o.numRedHearts = 3);
        // One click per option, except Accelerometer: it is a toggle, and changing it leaves the
        // Gyroscope toggle off. LevelsMusic is clicked once and lands on Waves.
        Run("click OptionsButton", "click MuteAll", "click IntroMusic", "click MapMusic", "click MapEffects", "click LevelsMusic",
            "click LevelsEffects", "click Shadows", "toggle Accelerometer", "click Notifications");
        Assert.Equal(0, AudioListener.volume);
        Assert.False(Get<AudioSource>("MainCamera").isPlaying);
        Assert.Equal(LightShadows.Hard, Get<Light>("Light").shadows);
        Assert.Equal("Waves", TextOf("LevelsMusicText"));
        Assert.False(Get<Toggle>("Gyroscope").isOn);
        // The options are read from the device file only after OptionsBack, the step that saves
        // them.
        Run("click OptionsBack");
        StaticData.OptionsJson saved = Saved();
        Assert.True(saved.muteAll && !saved.introMusic && !saved.mapMusic && !saved.mapEffects && !saved.levelsEffects && saved.shadows && !saved.gyroscope && !saved.notifications);
        Assert.Equal(InterfaceScript.Music.WAVES, saved.levelsMusic);
        // Turning notifications off logs the cancelling of notification 1 on the console that the
        // base class captures.
        Assert.Contains("[Notification] cancelled 1", Output.ToString());

        // Turning them back on leaves exactly one notification scheduled.
        Run("click OptionsButton", "click Notifications", "click OptionsBack");
        Assert.Single(NotificationManager.Scheduled);
    }

    [Fact]
    public void TheSpecialLevelsZoneSwitchesCameraAndColoursOrSaysToWait()
    {
        Returning(10, "Map");
        // 400 frames let the camera reach the special zone, at an x between 30 and 50. The water's
        // horizon green is compared only to one decimal place.
        Run("click SpecialLevelsButton", "frames 400");
        Assert.InRange(Find("MainCamera").transform.position.x, 30, 50);
        Assert.True(OnScreen("Especial1") && OnScreen("Especial5"));
        Assert.Equal(new Color(0.5f, 0.1f, 0.6f).g, Get<MeshRenderer>("Water").material.GetColor("_horizonColor").g, 1);
        Assert.Equal("Normal levels", TextOf("SpecialLevelsText"));
        // A second click brings the camera back near x 0 and the label back to Special levels.
        Run("click ClosePanel", "click SpecialLevelsButton", "frames 400");
        Assert.InRange(Find("MainCamera").transform.position.x, -5, 5);
        Assert.Equal("Special levels", TextOf("SpecialLevelsText"));

        // With only nine levels beaten, the button shows the wait panel.
        Returning(9, "Map");
        Run("click SpecialLevelsButton");
        Assert.True(Active("WaitForSpecialLevels"));
    }

    [Fact]
    public void TheBackKeyAsksBeforeQuitting()
    {
        Returning(2, "Map");
        // One Escape opens the quit screen and StayInGame closes it. A second Escape while the
        // screen is open sets Application.quitRequested.
        Run("key Escape");
        Assert.True(Active("QuitScreen"));
        Run("click StayInGame");
        Assert.False(Active("QuitScreen"));
        Run("key Escape", "key Escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void RateUsAfterLevel11OpensTheStoreAndRewardsARealVisit()
    {
        // Eleven levels beaten and rateUsShown false open the panel on the Map. Starting from 0
        // blue hearts means the later 2 is the reward alone.
        Returning(11, "Map", o => { o.rateUsShown = false; o.numBlueHearts = 0; });
        Assert.True(Active("RateUsPanel"));
        // The store is opened through Application.OpenURL, seen on the console with the game's own
        // identifier.
        Run("click RateUs");
        Assert.Contains("OpenURL market://details?id=" + Application.identifier, Output.ToString());
        // A pause of 6.1 seconds counts as a real visit: two blue hearts are saved and the panel
        // stays closed. RuleTests shows that a quicker return gives nothing.
        Run("pause", "wait 6.1", "resume");
        Assert.Equal(2, Saved().numBlueHearts);
        Assert.True(Saved().rateUsShown);
        Assert.False(Active("RateUsPanel"));
    }

    [Fact]
    public void TiltingThePlatformWinsALevel()
    {
        Start();
        // Level 1 is won in 2 seconds with all three stars. DiasJugando=-1 matches the -1 that
        // GetNumDaysPlaying gives on a fresh start, as RuleTests checks.
        Run("frames 40", "click PlayButton", "click FirstPlayContinue", "frames 10", "click StartButton", Win, "frames 200");
        Assert.True(Active("Victory"));
        Assert.Equal(new[] { 2 }, Saved().levelsTimes);
        Assert.All(new[] { "Star1", "Star2", "Star3" }, star => Assert.Equal("Estrella", Get<Image>(star).sprite.name));
        Assert.Contains("Niveles Nivel=Normal 1 Victoria Tiempo=2 DiasJugando=-1", FirebaseAnalytics.LoggedEvents);
    }

    [Fact]
    public void TheBombPenguinInflatesPushesAndFreesTheBigCube()
    {
        Returning(1, "L2");
        // After 90 frames the bomb penguin has grown, and Cubazo's X and Z position freezes are
        // both cleared: the bitwise and with the two flags is 0.
        Run("click StartButton", Win, "frames 90");
        Assert.True(Find("PinguBomba").transform.localScale.x > 1);
        Assert.Equal(0, (int)(Get<Rigidbody>("Cubazo").constraints & (RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ)));
        Run("frames 60");
        // Sixty frames later Pingu is fully frozen. The DeactiveMainCamera message then turns the
        // camera off.
        Assert.Equal(RigidbodyConstraints.FreezeAll, Get<Rigidbody>("Pingu").constraints);
        Run("send MainCamera DeactiveMainCamera");
        Assert.False(Get<Camera>("MainCamera").enabled);
    }

    [Fact]
    public void TheInLevelMenuPausesCyclesMusicAndRestartsOrGoesBack()
    {
        Returning(3, "L3");
        // The menu pauses the game with a time scale of 0. Two music clicks cycle to Mute and one
        // sounds click mutes; closing the menu restores 1 and saves MUTE.
        Run("click MenuButton");
        Assert.Equal(0, Time.timeScale);
        Run("click MusicButton", "click MusicButton", "click SoundsButton");
        Assert.Equal("Mute", TextOf("MusicButtonText"));
        Assert.Equal("Mute", TextOf("SoundsButtonText"));
        Run("click MenuButton");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(InterfaceScript.Music.MUTE, Saved().levelsMusic);

        // RestartRed reloads L3 and leaves three red hearts saved. MenuBack then returns to the
        // Map.
        Run("click StartButton", "click RestartRed", "frames 10");
        Assert.Equal("L3", Scene);
        Assert.Equal(3, Saved().numRedHearts);
        Run("click MenuButton", "click MenuBack", "frames 10");
        Assert.Equal("Map", Scene);
    }

    [Fact]
    public void TutorialsShowTheirPagesOnceAndReopenFromTheMap()
    {
        Start();
        // The tutorial opens on its first page and hides StartButton. Its second page brings in
        // PinguProta and Aura.
        Run("frames 40", "click PlayButton", "click FirstPlayContinue", "frames 10", "click TutorialButtonBig");
        Assert.Equal(AutoLocalizingText.GetString("Tutorial1.Page1"), TextOf("TutorialText"));
        Assert.False(Active("StartButton"));
        Run("click TutorialNext");
        Assert.True(Active("PinguProta") && Active("Aura"));
        Run("click TutorialNext", "click TutorialNext", "click TutorialNext", "click TutorialStart");
        // Finishing the tutorial records 1 in tutorialsShown and swaps the big tutorial button for
        // the small one.
        Assert.Contains(1, Saved().tutorialsShown);
        Assert.True(Active("StartButton") && Active("TutorialButtonSmall") && !Active("TutorialButtonBig"));

        // Winning level 1 and going back opens tutorial 2 by itself.
        Run("click StartButton", Win, "frames 200", "click BackToMap", "frames 10");
        Assert.Equal(AutoLocalizingText.GetString("Tutorial2.Page1"), TextOf("TutorialText"));
        Run("click TutorialNext", "click TutorialStart", "click TutorialsButton");
        // The tutorials menu lists three buttons here. The clone picked by #2 reopens tutorial 1
        // and closes the menu.
        Assert.Equal(3, Engine.Objects.Count(o => o.name == "TutorialButton(Clone)"));
        Run("click TutorialButton(Clone)#2");
        Assert.Equal(AutoLocalizingText.GetString("Tutorial1.Page1"), TextOf("TutorialText"));
        Assert.False(Active("TutorialsMenu"));

        // Level 4 holds tutorial 4; level 2 none.
        Run("load L4", "frames 2", "click TutorialButtonBig", "click TutorialNext");
        // The second page of this tutorial brings in PinguRojo.
        Assert.True(Active("PinguRojo"));
        Run("load L2", "frames 2");
        Assert.False(Active("TutorialButtonBig") || Active("TutorialButtonSmall"));
    }

    [Fact]
    public void OptionsAndRecordsAreSavedInTheDeviceFileAndLoadedAtStart()
    {
        // Index 2 is level 3's record, so the times 5, 5, 7, 5 show whether each record came back
        // in its place.
        Returning(4, "Map", o => o.levelsTimes[2] = 7);
        Run("click OptionsButton", "click Shadows", "click OptionsBack");
        // Options are checked right after Start with no frames run, so the device file is loaded
        // within Program.Start.
        Restart();
        Start();
        Assert.True(Options.shadows);
        Assert.Equal(new[] { 5, 5, 7, 5 }, Options.levelsTimes);
    }

    [Fact]
    public void TextsFollowTheDeviceLanguageWithEnglishForWhatIsMissing()
    {
        // In Spanish the start text is translated. The first tutorial page has no Spanish text, so
        // it falls back to the English cell.
        Start(SystemLanguage.Spanish);
        Run("frames 40", "click PlayButton", "click FirstPlayContinue", "frames 10", "click TutorialButtonBig");
        Assert.Equal("Empezar", TextOf("StartText"));
        Assert.Equal(Localization.GetString("English", "Tutorial1.Page1"), TextOf("TutorialText"));
    }

    [Fact]
    public void CloudSaveKeepsTheCopyWithMoreProgress()
    {
        // The cloud copy has three records and six blue hearts, against a new device with none.
        // After 60 frames the device holds six hearts and shows the recovered-data screen.
        string cloud = Path.Combine(Data, "cloud", "OptionsJson");
        Directory.CreateDirectory(Path.GetDirectoryName(cloud));
        File.WriteAllText(cloud, "{\"levelsTimes\":[4,4,4],\"numBlueHearts\":6}");
        Start();
        Run("frames 60");
        Assert.Equal(6, Saved().numBlueHearts);
        Assert.True(Active("OnlineDataRecoveredScreen"));

        // Once the device has one record more, the next start writes the cloud file with all four.
        Options.levelsTimes.Add(3);
        StaticData.SaveOptionsJson();
        Restart();
        Start();
        Run("frames 60");
        Assert.Contains("[4,4,4,3]", File.ReadAllText(cloud));
    }

    [Fact]
    public void AnalyticsEventsCarryTheDaysPlaying()
    {
        Returning(1, "Map");
        // Losing level 2 by tilting the other way logs a defeat in 1 second, with DiasJugando=1.
        Run("frames 40", "tap Nivel2", "frames 60", "click PlayRed", "frames 10", "click StartButton", "tilt 0 -20", "frames 200");
        Assert.Contains("Niveles Nivel=Normal 2 Derrota Tiempo=1 DiasJugando=1", FirebaseAnalytics.LoggedEvents);
    }

    [Fact]
    public void SpendingTheFirstRedHeartSchedulesTheHeartsRestoredNotification()
    {
        Returning(2, "Map");
        // Spending a red heart on level 2 schedules a single notification with the heart icon, due
        // on tomorrow's date and carrying the localized title.
        Run("tap Nivel2", "frames 60", "click PlayRed");
        NotificationParams scheduled = Assert.Single(NotificationManager.Scheduled);
        Assert.Equal(NotificationIcon.Heart, scheduled.SmallIcon);
        Assert.Equal(DateTime.Today.AddDays(1), (DateTime.Now + scheduled.Delay).Date);
        Assert.Equal(AutoLocalizingText.GetString("Notification.HeartsRestored.Title"), scheduled.Title);
    }

    [Fact]
    public void ThePlayersModelIsCombinedIntoOneSkinnedMesh()
    {
        Returning(1, "L2");
        // The combined mesh is three parts of three vertices each: nine vertices and three bones,
        // with each block of three weighted to its own bone.
        SkinnedMeshRenderer combined = Get<SkinnedMeshRenderer>("Modelo");
        Assert.Equal(9, combined.sharedMesh.vertexCount);
        Assert.Equal(3, combined.bones.Length);
        Assert.Equal(new[] { 0, 0, 0, 1, 1, 1, 2, 2, 2 }, combined.sharedMesh.boneWeights.Select(w => w.boneIndex0));
        // The second part's UVs lie in the middle third of x, within 1e-5.
        Assert.True(combined.sharedMesh.uv.Skip(3).Take(3).All(uv => uv.x >= 1 / 3f - 1e-5 && uv.x <= 2 / 3f + 1e-5));
        // Skinned by its bones, the combined mesh stands where the parts stood, away from the origin.
        Vector3 skinned = combined.bones[1].localToWorldMatrix.MultiplyPoint(combined.sharedMesh.bindposes[1].MultiplyPoint(combined.sharedMesh.vertices[4]));
        // Vertex 4, put through bone 1's bindpose and then the bone's world matrix, lands on the
        // point (0.2, 0, 0) of the combined object, within 1e-4. The separate Cuerpo object is
        // gone.
        Assert.True(Vector3.Distance(combined.transform.TransformPoint(new Vector3(0.2f, 0, 0)), skinned) < 1e-4);
        Assert.Null(Find("Cuerpo"));
    }

    [Fact]
    public void TheOlderTiltControllersTiltTheirPlatformsAndBallGoodFollowsTheGravity()
    {
        Start();
        // The Prototypes scene holds the older controllers. Tapping PlataformaGOOD hides GoodText,
        // and one tilt turns every platform.
        Run("load Prototypes", "tap PlataformaGOOD", "tilt -20 0", "frames 10");
        Assert.False(Get<Text>("GoodText").enabled);
        Assert.NotEqual(0, Find("PlataformaGOOD").transform.eulerAngles.x);
        Assert.NotEqual(0, Find("PlataformaBALLS").transform.eulerAngles.x);
        Assert.NotEqual(0, Find("PlataformaNOTBAD").transform.eulerAngles.x);
        Assert.NotEqual(Quaternion.identity.w, Find("PlataformaOLD").transform.rotation.w);
        // Gravity reads -100 in y, and PinguBALLS starts at a height of 1, to two decimals.
        Assert.Equal(-100, Physics.gravity.y);
        Assert.Equal(1, Find("PinguBALLS").transform.position.y, 2);
        // Off its platform, the penguin falls into the water: the player's defeat, with no error.
        Run("frames 1100");
        Assert.True(Active("Defeat") && Find("PinguBALLS").transform.position.y < Find("Water").transform.position.y);
        Assert.DoesNotContain("Error", Output.ToString());

        // Back in L2 with one level beaten, BallGOOD reaches a higher z within 30 frames of the
        // winning tilt.
        Returning(1, "L2");
        float z = Find("BallGOOD").transform.position.z;
        Run("click StartButton", Win, "frames 30");
        Assert.True(Find("BallGOOD").transform.position.z > z);
    }
}
