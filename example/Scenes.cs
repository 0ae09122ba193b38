// The game's scenes, built in code from what the scripts look up, as the engine's scene files would
// hold them: tags, layers, components and every public field a script reads. Art is a blank placeholder.
using System.Reflection;
using AndroidAudioBypass;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds each game scene in code. Register ties scene names to builder methods that take the
/// scene's name, and each builder makes objects through small helpers (Obj, Child, Label, ButtonTo,
/// Sound) while filling the scripts' public fields and button listeners by hand. Shared pieces such
/// as the hearts bar, the level panel and the tutorial pop-up come from helpers used by the map,
/// level and prototype scenes. Every level, L and S alike, goes through one builder, which reads
/// the level number from the scene name. The layer numbers are public because the program sets a
/// layer collision rule from them before any scene is built.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Unity's built-in layers are 2 for Ignore Raycast and 4 for Water; 8 and 9 are this game's
    /// own. Cubes on layer 9 do not collide with water on layer 4.
    /// </summary>
    public const int IgnoreRaycastLayer = 2, WaterLayer = 4, PlatformLayer = 8, CubeLayer = 9;
    /// <summary>
    /// On the map: five levels to a row, rows 12 units apart along z, columns 4 apart along x.
    /// </summary>
    const int LevelsInARow = 5, RowSeparation = 12, ColumnSeparation = 4;
    /// <summary>
    /// Freezes height and all rotation, so a body only slides across the platform in x and z.
    /// </summary>
    const RigidbodyConstraints OnPlatform = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;

    public static void Register()
    {
        SceneManager.Register("MainMenu", MainMenu);
        SceneManager.Register("SingletonHolder", SingletonHolder);
        // The loading scene holds nothing but its text label.
        SceneManager.Register("Cargando...", scene => Label(Obj("Cargando"), "CargandoText", "Cargando..."));
        SceneManager.Register("Map", Map);
        SceneManager.Register("L", Level);
        SceneManager.Register("S", Level);
        SceneManager.Register("Prototypes", Prototypes);
    }

    // ---------- helpers ----------

    static GameObject Obj(string name, GameObject parent = null, string tag = "Untagged", bool active = true, Vector3 position = default)
    {
        // The tag is set first. The object sits at the scene root when parent is null, and its
        // position is always local to the parent.
        var go = new GameObject(name) { tag = tag };
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        // Objects built inactive stay hidden until a script or a button shows them.
        go.SetActive(active);
        return go;
    }

    /// <summary>A child object with a component.</summary>
    static T Child<T>(GameObject parent, string name, bool active = true) where T : Component =>
        Obj(name, parent, active: active).AddComponent<T>();

    static Text Label(GameObject parent, string name, string text)
    {
        Text label = Child<Text>(parent, name);
        label.text = text;
        return label;
    }

    /// <summary>A label whose text is a key that AutoLocalizingText translates on Awake.</summary>
    static void Localized(GameObject parent, string name, string key) =>
        Child<AutoLocalizingText>(parent, name).GetComponent<Text>().text = key;

    /// <summary>
    /// A null onClick makes a button with no listener.
    /// </summary>
    static Button ButtonTo(GameObject parent, string name, UnityAction onClick, bool active = true)
    {
        Button button = Child<Button>(parent, name, active);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A button with a label that its script rewrites.</summary>
    static Text LabelledButton(GameObject parent, string name, UnityAction onClick) =>
        Label(ButtonTo(parent, name, onClick).gameObject, name + "Text", "");

    /// <summary>
    /// A clip has only a name and a length in seconds, with no samples.
    /// </summary>
    static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };
    /// <summary>
    /// A sprite has only a name, which Look prints.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    static AudioSource Sound(GameObject go, string clip, float length)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Clip(clip, length);
        return source;
    }

    /// <summary>
    /// The MainCamera tag is what Camera.main finds, and Tap and OnScreen depend on it. A null
    /// music name adds no AudioSource.
    /// </summary>
    static GameObject MainCamera(Vector3 position, Vector3 euler, string music)
    {
        GameObject camera = Obj("MainCamera", tag: "MainCamera", position: position);
        camera.transform.eulerAngles = euler;
        camera.AddComponent<Camera>();
        if (music != null) Sound(camera, music, 120);
        return camera;
    }

    static MySceneManager SceneManagerOn(GameObject scripts)
    {
        MySceneManager manager = scripts.AddComponent<MySceneManager>();
        // The loading canvas is made into a prefab, and its label is added under that prefab
        // object.
        manager.CanvasLoading = Engine.MakePrefab(Obj("CanvasLoading"));
        Label(manager.CanvasLoading, "CanvasLoadingText", "Cargando...");
        return manager;
    }

    static void PointAtServer(ServerManager server)
    {
        // Both addresses point at the local game server: the text file also read by
        // GlobalDateTime, and the PHP script that writes it.
        server.url = Program.Server.BaseUrl + "MiTextoOnline.txt";
        server.urlPHP = Program.Server.BaseUrl + "WriteScript.php";
    }

    static PopUp PopUp(GameObject parent, string name, string message)
    {
        // A pop-up starts inactive, holding an image and a label with its message.
        GameObject go = Obj(name, parent, active: false);
        go.AddComponent<Image>();
        Label(go, name + "Text", message);
        return go.AddComponent<PopUp>();
    }

    // ---------- MainMenu, SingletonHolder ----------

    static void MainMenu(string scene)
    {
        MainCamera(new Vector3(0, 1, -10), Vector3.zero, "Intro");
        GameObject scripts = Obj("Scripts", tag: "Scripts");
        MainMenu menu = scripts.AddComponent<MainMenu>();
        MySceneManager scenes = SceneManagerOn(scripts);
        PointAtServer(scripts.AddComponent<ServerManager>());

        GameObject canvas = Obj("Canvas");
        // The play label holds a key that AutoLocalizingText translates.
        Localized(ButtonTo(canvas, "PlayButton", menu.MainPlayButton).gameObject, "PlayText", "Menu.Play");

        // The chained assignment fills the script's field and a local at once.
        GameObject first = menu.FirstPlayScreen = Obj("FirstPlayScreen", canvas, active: false);
        Localized(first, "FirstPlayText", "Menu.FriendNick");
        InputField nick = menu.friendNickInputField = Child<InputField>(first, "FriendNick");
        // The field shows its text through this child label.
        nick.textComponent = Label(nick.gameObject, "FriendNickText", "");
        // Ignores the text and calls OnInputFriendNickEnd. Device's "type" command reaches it by
        // firing onEndEdit.
        nick.onEndEdit.AddListener(text => menu.OnInputFriendNickEnd());
        menu.greenTick = Obj("GreenTick", first, active: false);
        ButtonTo(first, "FirstPlayContinue", menu.LoadMapOfLevelsWithLoadingScreen);

        menu.RewardScreen = Obj("RewardScreen", canvas, active: false);
        ButtonTo(menu.RewardScreen, "AcceptReward", menu.AcceptRewardButton);
        GameObject recovered = menu.OnlineDataRecoveredScreen = Obj("OnlineDataRecoveredScreen", canvas, active: false);
        // The close buttons hand their own window to CloseWindowButton through captured locals.
        ButtonTo(recovered, "CloseRecovered", () => scenes.CloseWindowButton(recovered));
        GameObject noSensor = menu.NoSensorPanel = Obj("NoSensorPanel", canvas, active: false);
        ButtonTo(noSensor, "CloseNoSensor", () => scenes.CloseWindowButton(noSensor));
        menu.NoInternetWarning = PopUp(canvas, "NoInternetWarning", "No internet connection");
        menu.ServerErrorWarning = PopUp(canvas, "ServerErrorWarning", "Server error");
        menu.InvalidNickWarning = PopUp(canvas, "InvalidNickWarning", "Nobody has that nick");
    }

    static void SingletonHolder(string scene)
    {
        // Four singletons, each on an object named after its component.
        Obj("AnalyticsManager").AddComponent<AnalyticsManager>();
        SavedGamesManager saved = Obj("SavedGamesManager").AddComponent<SavedGamesManager>();
        saved.textDebug = Label(saved.gameObject, "SavedGamesDebug", "");
        Obj("GPG_CloudSaveSystem").AddComponent<GPG_CloudSaveSystem>();
        Obj("DateManager").AddComponent<DateManager>();
    }

    // ---------- Map ----------

    static void Map(string scene)
    {
        // The first three rows on the screen at the start, as TouchOnMap counts them.
        GameObject camera = MainCamera(new Vector3(0, 25, -10), new Vector3(90, 0, 0), "MapMusic");
        // An orthographic size of 18 covers 36 units of z, which is three rows 12 apart.
        camera.GetComponent<Camera>().orthographicSize = 18;
        // A body with no gravity and drag 2 lets the camera move and slow to a stop without
        // falling.
        Rigidbody cameraBody = camera.AddComponent<Rigidbody>();
        cameraBody.useGravity = false;
        cameraBody.drag = 2;

        GameObject scripts = Obj("Scripts", tag: "Scripts");
        scripts.AddComponent<TouchOnMap>();
        MapBehaviours map = scripts.AddComponent<MapBehaviours>();
        map.popSound = Sound(scripts, "Pop", 0.2f);
        scripts.AddComponent<BypassAudioSource>();
        MySceneManager scenes = SceneManagerOn(scripts);

        // The water sits one unit below the levels and tints its shader through _horizonColor.
        GameObject water = Obj("Water", tag: "Water", position: new Vector3(0, -1, 0));
        water.AddComponent<MeshRenderer>().material.SetColor("_horizonColor", new Color(0.1f, 0.4f, 0.8f));
        Obj("Light", tag: "Light").AddComponent<Light>();
        // The colours that water, light and top panel take in the special zone.
        map.waterSpecialZoneColor = new Color(0.5f, 0.1f, 0.6f);
        map.lightSpecialZoneColor = new Color(1f, 0.8f, 0.5f);
        map.topPanelSpecialZoneColor = new Color(0.6f, 0.2f, 0.7f);

        GameObject canvas = Obj("Canvas", tag: "Canvas");
        InterfaceMapLevels levels = canvas.AddComponent<InterfaceMapLevels>();
        InterfaceMapValues values = canvas.AddComponent<InterfaceMapValues>();
        InterfaceMapOptions options = canvas.AddComponent<InterfaceMapOptions>();
        PointAtServer(canvas.AddComponent<ServerManager>());

        GameObject pingu = Obj("PinguMapa", tag: "Player", position: new Vector3(0, 1, 0));
        // On Ignore Raycast, so rays cast at the level objects pass through the penguin.
        pingu.layer = IgnoreRaycastLayer;
        pingu.AddComponent<Animator>();
        pingu.AddComponent<SphereCollider>();
        pingu.AddComponent<Rigidbody>().useGravity = false;
        Child<ParticleSystem>(pingu, "Nieve");
        Child<EllipsoidParticleEmitter>(pingu, "Salpicadura");
        PinguMapa pinguMapa = pingu.AddComponent<PinguMapa>();
        pinguMapa.interfaceMapLevels = levels;
        // Each sound gets a child object and AudioSource of its own.
        pinguMapa.splashSound = Sound(Obj("SplashSound", pingu), "Splash", 1);
        pinguMapa.stepsSound = Sound(Obj("StepsSound", pingu), "Steps", 1);

        Image top = map.topPanel = Child<Image>(canvas, "TopPanel");
        top.color = new Color(0.2f, 0.6f, 0.9f);
        HeartsBar(top.gameObject, values);
        map.SpecialLevelsButton = ButtonTo(top.gameObject, "SpecialLevelsButton", map.OnSpecialLevelsButton);
        Localized(map.SpecialLevelsButton.gameObject, "SpecialLevelsText", "Map.SpecialLevels");
        ButtonTo(top.gameObject, "OptionsButton", options.OptionsButton);
        map.WaitForSpecialLevels = PopUp(canvas, "WaitForSpecialLevels", "Special levels open every ten levels");

        map.QuitScreen = Obj("QuitScreen", canvas, active: false);
        ButtonTo(map.QuitScreen, "QuitGame", map.QuitGameButton);
        ButtonTo(map.QuitScreen, "StayInGame", map.StayInGameButton);
        map.RateUsPanel = Obj("RateUsPanel", canvas, active: false);
        ButtonTo(map.RateUsPanel, "RateUs", map.RateUsAccepted);
        ButtonTo(map.RateUsPanel, "NoThanks", map.RateUsCancelled);

        // Normal and blue-on-normal play both call levels.PlayButton.
        LevelPanel(canvas, levels, "Play", levels.PlayButton, levels.PlayButton);
        // Added after LevelPanel, which creates PanelSelectNivel.
        ButtonTo(levels.PanelSelectNivel, "ClosePanel", levels.ExitPanelButton);
        OptionsMenu(canvas, options);

        GameObject tutorialsMenu = Obj("TutorialsMenu", canvas, active: false);
        TutorialsInMap list = tutorialsMenu.AddComponent<TutorialsInMap>();
        list.LayoutContent = Obj("LayoutContent", tutorialsMenu).AddComponent<RectTransform>();
        // The template button has no listener of its own.
        list.tutorialButton = ButtonTo(list.LayoutContent.gameObject, "TutorialButton", null).gameObject;
        Label(list.tutorialButton, "TutorialButtonText", "");
        ButtonTo(tutorialsMenu, "TutorialsClose", () => scenes.CloseWindowAndDespauseButton(tutorialsMenu));
        ButtonTo(top.gameObject, "TutorialsButton", () => scenes.OpenWindowAndPauseButton(tutorialsMenu));

        // One trigger prefab, 2×2×1 on Ignore Raycast, is shared by every map level.
        GameObject path = Engine.MakePrefab(Obj("Path"));
        path.layer = IgnoreRaycastLayer;
        path.AddComponent<PathTrigger>();
        BoxCollider pathCollider = path.AddComponent<BoxCollider>();
        pathCollider.isTrigger = true;
        pathCollider.size = new Vector3(2, 2, 1);
        // A hundred normal levels sit at the scene root. The ten special ones are children of
        // SpecialZone, so their grid is shifted 40 units along x.
        for (int n = 1; n <= 100; n++) MapLevel(null, "Nivel" + n, n, false, path);
        map.SpecialZone = Obj("SpecialZone", position: new Vector3(40, 0, 0)).transform;
        for (int n = 1; n <= 10; n++) MapLevel(map.SpecialZone.gameObject, "Especial" + n, n, true, path);

        TutorialsPopUp();
    }

    // Five levels a row, rows twelve apart, in a snake: odd rows run right to left. Every other
    // column stands a little higher up the map.
    static void MapLevel(GameObject parent, string name, int n, bool special, GameObject path)
    {
        // n = 7 gives row 1 and column 1, which the odd row flips to 3. Position: x = (3−2)×4 = 4,
        // z = 3%2×2 − 12 = −10. n = 1 gives x = −8, z = 0.
        int row = (n - 1) / LevelsInARow, column = (n - 1) % LevelsInARow;
        if (row % 2 == 1) column = LevelsInARow - 1 - column;
        GameObject go = Obj(name, parent, "Nivel", position: new Vector3((column - 2) * ColumnSeparation, 0, column % 2 * 2 - row * RowSeparation));
        go.AddComponent<BoxCollider>().size = new Vector3(2, 1, 2);
        Label(go, "Numero", "");
        Child<MeshRenderer>(go, "Hielo");
        GameObject stars = Obj("Estrellas", go);
        // Three stars, all hidden at first, under Estrellas; StarsParent points at them.
        for (int s = 1; s <= 3; s++) Obj("Estrella" + s, stars, active: false);
        Nivel nivel = go.AddComponent<Nivel>();
        nivel.LevelNum = n;
        nivel.SpecialLevel = special;
        nivel.Path = path;
        nivel.StarsParent = stars.transform;
    }

    static void HeartsBar(GameObject parent, InterfaceMapValues values)
    {
        values.StarsCountText = Label(parent, "StarsCount", "");
        // Four red heart images, a full and an empty sprite, a shop button, a hidden golden heart
        // and a blue-heart count.
        values.RedHeart1 = Child<Image>(parent, "RedHeart1");
        values.RedHeart2 = Child<Image>(parent, "RedHeart2");
        values.RedHeart3 = Child<Image>(parent, "RedHeart3");
        values.RedHeart4 = Child<Image>(parent, "RedHeart4");
        values.FilledRedHeart = Art("CorazonLleno");
        values.EmptyRedHeart = Art("CorazonVacio");
        values.RedShopButton = Obj("RedShopButton", parent);
        values.GoldenHeart = Obj("GoldenHeart", parent, active: false);
        values.NumBlueHeartsText = Label(parent, "BlueHearts", "");
    }

    // The level panel and the heart buttons: on the map they play from the panel, in a level they
    // restart from the restart buttons.
    static void LevelPanel(GameObject canvas, InterfaceMapLevels levels, string verb, UnityAction play, UnityAction blueOnNormal, GameObject buttons = null)
    {
        GameObject panel = levels.PanelSelectNivel = Obj("PanelNivel", canvas, active: false);
        // Buttons go in the panel unless a parent is given; levels put them under RestartButtons.
        buttons = buttons ?? panel;
        // The level's name and stars stay active: the stars look up their goal texts among active children.
        GameObject info = Obj("LevelInfo", canvas);
        levels.NivelText = Label(info, "NivelText", "");
        levels.Star1 = Star(info, 1);
        levels.Star2 = Star(info, 2);
        levels.Star3 = Star(info, 3);
        levels.StarSprite = Art("Estrella");
        levels.EmptyStarSprite = Art("EstrellaVacia");
        // ButtonTo returns the button inside WithRedHearts, and its parent is stored as the
        // container. The same pattern gives the blue and golden containers.
        levels.WithRedHeartsButtons = ButtonTo(Obj("WithRedHearts", buttons), verb + "Red", play).transform.parent.gameObject;
        levels.WithoutRedHeartsButtons = Obj("WithoutRedHearts", buttons);
        // The blue-on-normal button and the object that blocks it both sit inside
        // WithoutRedHearts.
        levels.PlayWithBlueHeartOnNormalLevel = ButtonTo(levels.WithoutRedHeartsButtons, verb + "BlueOnNormal", blueOnNormal);
        levels.BlockPlayWithBlueHeartOnNormalLevel = Obj("BlockBlueOnNormal", levels.WithoutRedHeartsButtons);
        levels.WithBlueHeartsButtons = ButtonTo(Obj("WithBlueHearts", buttons), verb + "Blue", play).transform.parent.gameObject;
        levels.WithoutBlueHeartsButtons = Obj("WithoutBlueHearts", buttons);
        levels.WithGoldenHeartsButtons = ButtonTo(Obj("WithGoldenHeart", buttons), verb + "Golden", play).transform.parent.gameObject;
    }

    static Image Star(GameObject panel, int n)
    {
        Image star = Child<Image>(panel, "Star" + n);
        // Each star image carries a goal label named "StarNGoal".
        Label(star.gameObject, "Star" + n + "Goal", "");
        return star;
    }

    static void OptionsMenu(GameObject canvas, InterfaceMapOptions options)
    {
        // The options scroll view starts hidden. Each LabelledButton returns the label its script
        // rewrites.
        options.optionsMenu = Child<ScrollRect>(canvas, "Options", active: false);
        GameObject menu = options.optionsMenu.gameObject;
        options.muteAllButton = LabelledButton(menu, "MuteAll", options.MuteAllButton);
        options.muteAllMask = Obj("MuteAllMask", menu, active: false);
        options.introMusicButton = LabelledButton(menu, "IntroMusic", options.IntroMusicButton);
        options.mapMusicButton = LabelledButton(menu, "MapMusic", options.MapMusicButton);
        options.mapEffectsButton = LabelledButton(menu, "MapEffects", options.MapEffectsButton);
        options.levelsMusicButton = LabelledButton(menu, "LevelsMusic", options.LevelsMusicButton);
        options.levelsEffectButton = LabelledButton(menu, "LevelsEffects", options.LevelsEffectButton);
        options.notificationsButton = LabelledButton(menu, "Notifications", options.NotificationsButton);
        options.shadowsButton = LabelledButton(menu, "Shadows", options.ShadowsButton);
        options.gyroscopeToggle = Child<Toggle>(menu, "Gyroscope");
        // Both toggles ignore the new value and call their handler on every change.
        options.gyroscopeToggle.onValueChanged.AddListener(on => options.GyroscopeToggle());
        options.gyroscopeMask = Obj("GyroscopeMask", menu, active: false);
        options.accelerometerToggle = Child<Toggle>(menu, "Accelerometer");
        options.accelerometerToggle.onValueChanged.AddListener(on => options.AccelerometerToggle());
        ButtonTo(menu, "OptionsBack", options.BackButton);
    }

    static void TutorialsPopUp()
    {
        Tutorials tutorials = Obj("Tutorials").AddComponent<Tutorials>();
        // All the tutorial content starts hidden under the Tutorials object.
        GameObject content = Obj("TutorialContent", tutorials.gameObject, active: false);
        tutorials.InfoText = Label(content, "TutorialText", "");
        tutorials.PrevBotton = ButtonTo(content, "TutorialPrev", tutorials.Prev).gameObject;
        tutorials.NextButton = ButtonTo(content, "TutorialNext", tutorials.Next).gameObject;
        tutorials.StartButton = ButtonTo(content, "TutorialStart", tutorials.LetsGo).gameObject;
        tutorials.Aura = Obj("Aura", content, active: false);
        // Each 3D model the pages show: PinguProta, PinguRojo, ... SocialNetworks.
        foreach (FieldInfo f in typeof(Tutorials).GetFields())
            if (f.FieldType == typeof(GameObject) && f.GetValue(tutorials) == null) f.SetValue(tutorials, Obj(f.Name, content, active: false));
    }

    // ---------- Levels L1..L100, S1..S10: one layout for all ----------

    static void Level(string scene)
    {
        // Twelve up and twelve back, tilted 45°, looking at the platform. The camera plays no
        // music of its own.
        GameObject camera = MainCamera(new Vector3(0, 12, -12), new Vector3(45, 0, 0), null);
        camera.AddComponent<AnimationEvents>().mainCamera = camera.GetComponent<Camera>();

        GameObject scripts = Obj("Scripts", tag: "Scripts");
        Giroscopio giroscopio = scripts.AddComponent<Giroscopio>();
        // The bit for layer 8 is 256, so only platform objects are in the mask.
        giroscopio.layerMask = 1 << PlatformLayer;
        GameManagement game = scripts.AddComponent<GameManagement>();
        InterfaceScript ui = scripts.AddComponent<InterfaceScript>();
        SceneManagerOn(scripts);
        // A music source with no clip; ui also holds the waves and music clips.
        ui.myAudioSource = Obj("Music", scripts).AddComponent<AudioSource>();
        ui.waves = Clip("Olas", 60);
        ui.music = Clip("Musica", 120);
        GameObject pop = Obj("PopSound", scripts);
        Sound(pop, "Pop", 0.2f);
        ui.popSoundByPass = pop.AddComponent<BypassAudioSource>();
        // Level 1 holds tutorial 1 and levels 4 to 15 the tutorial of their own number; the others none.
        int levelNum = int.Parse(scene.Substring(1));
        // "L7" gives 7, while "L2", "L20" and "S5" give −1. Substring(1) drops the prefix, so
        // "L12" reads as 12.
        ui.TutorialNum = scene[0] == 'L' && (levelNum == 1 || levelNum >= 4 && levelNum <= 15) ? levelNum : -1;
        Obj("Light", tag: "Light").AddComponent<Light>();

        GameObject canvas = Obj("Canvas", tag: "Canvas");
        InterfaceMapLevels levels = canvas.AddComponent<InterfaceMapLevels>();
        // Marks this InterfaceMapLevels as living inside a level rather than on the map.
        levels.inLevelUse = true;
        HeartsBar(Obj("TopPanel", canvas), canvas.AddComponent<InterfaceMapValues>());
        // The restart buttons show once the level starts; the level's panel shows when it ends.
        ui.RestartButtons = Obj("RestartButtons", canvas);
        // Red, blue and golden restart all call ui.RestartButton; blue-on-normal has its own
        // handler.
        LevelPanel(canvas, levels, "Restart", () => ui.RestartButton(), ui.RestartButtonBlueHeartInNormalLevel, ui.RestartButtons);
        ButtonTo(levels.PanelSelectNivel, "BackToMap", ui.BackButton);
        game.VictoryScreen = Obj("Victory", canvas, active: false);
        Localized(game.VictoryScreen, "VictoryText", "Level.Victory");
        game.DefeatScreen = Obj("Defeat", canvas, active: false);
        Localized(game.DefeatScreen, "DefeatText", "Level.Defeat");
        giroscopio.accelerometerWrongInclinationAlert = Obj("InclinationAlert", canvas, active: false);
        // Starting the level goes through the tilt controller's StartButton.
        ui.StartButton = ButtonTo(canvas, "StartButton", giroscopio.StartButton).gameObject;
        Localized(ui.StartButton, "StartText", "Level.Start");
        ButtonTo(canvas, "MenuButton", ui.MenuButton);
        ui.menuElements = Obj("MenuElements", canvas);
        ui.MusicButtonText = LabelledButton(ui.menuElements, "MusicButton", ui.MusicButton);
        ui.SoundsButtonText = LabelledButton(ui.menuElements, "SoundsButton", ui.SoundsButton);
        ButtonTo(ui.menuElements, "MenuBack", ui.BackButton);
        // Hidden unless the level has a tutorial; the big one hides itself once clicked.
        ui.TutorialButtonBig = ButtonTo(canvas, "TutorialButtonBig", ui.ShowTutorialButton, false).gameObject;
        ui.TutorialButtonBig.GetComponent<Button>().onClick.AddListener(() => ui.TutorialButtonBig.SetActive(false));
        ui.TutorialButtonSmall = ButtonTo(canvas, "TutorialButtonSmall", ui.ShowTutorialButton, false).gameObject;

        GameObject platform = Obj("Platform", tag: "Platform");
        // The platform is 10×1×10 on layer 8, the only layer in Giroscopio's mask.
        platform.layer = PlatformLayer;
        platform.transform.localScale = new Vector3(10, 1, 10);
        platform.AddComponent<BoxCollider>();
        UnderAndAround(platform.transform.position);

        // The player's penguin is the slowest; the penguin behind the bomb penguin catches it up
        // beside the big cube when the platform tilts forward.
        Pingu player = Penguin("PinguProta", new Vector3(-3.5f, 0.5f, 0), 10);
        player.isPlayer = true;
        Model(player.gameObject);
        // Speeds: player 10, plain penguin 50, bomb penguin 20.
        Penguin("Pingu", new Vector3(0, 0.5f, -2), 50);
        Pingu bomb = Penguin("PinguBomba", new Vector3(0, 0.5f, 2), 20);
        bomb.gameObject.AddComponent<BypassAudioSource>();
        // PinguBomba plays its boom through the penguin's own AudioSource.
        bomb.gameObject.AddComponent<PinguBomba>().myBoom = bomb.myAudioSource;
        // The small cube slides like the penguins; the big one starts frozen completely.
        Cube("Cubito", new Vector3(3, 0.5f, -3), OnPlatform);
        // The big cube, three long, stands still until a push frees it.
        GameObject big = Cube("Cubazo", new Vector3(0.85f, 0.5f, 3), RigidbodyConstraints.FreezeAll);
        big.GetComponent<BoxCollider>().size = new Vector3(1, 1, 3);
        big.AddComponent<CubazoTrigger>();

        GameObject ball = Obj("BallGOOD", position: new Vector3(0, 0.5f, -4));
        ball.AddComponent<Rigidbody>().constraints = OnPlatform;
        // Drag 5 slows the ball quickly; it slides only in x and z.
        ball.GetComponent<Rigidbody>().drag = 5;
        ball.AddComponent<BallGOOD>().velocidad = 1;

        TutorialsPopUp();
    }

    // Around the platform, a box inside which a penguin is still over or under it (out of the way of
    // raycasts); under it, the water.
    static void UnderAndAround(Vector3 platform)
    {
        BoxCollider platformCollider = Obj("PlatformCollider", tag: "PlatformCollider", position: platform).AddComponent<BoxCollider>();
        platformCollider.gameObject.layer = IgnoreRaycastLayer;
        platformCollider.isTrigger = true;
        // The trigger spans from 10 below the platform's centre to 2 above it, over the platform's
        // 10×10 footprint.
        platformCollider.center = new Vector3(0, -4, 0);
        platformCollider.size = new Vector3(10, 12, 10);
        GameObject water = Obj("Water", tag: "Water", position: new Vector3(0, -5, 0));
        // The water is a trigger from y −6 to −4, below the platform's box.
        water.layer = WaterLayer;
        BoxCollider waterCollider = water.AddComponent<BoxCollider>();
        waterCollider.isTrigger = true;
        waterCollider.size = new Vector3(100, 2, 100);
        water.AddComponent<WaterTrigger>();
    }

    static Pingu Penguin(string name, Vector3 position, float speed)
    {
        GameObject go = Obj(name, tag: "OnPlatform", position: position);
        Rigidbody body = go.AddComponent<Rigidbody>();
        // Every penguin gets mass 10, drag 5 and the platform constraints.
        body.mass = 10;
        body.drag = 5;
        body.constraints = OnPlatform;
        go.AddComponent<Animator>();
        SphereCollider collider = go.AddComponent<SphereCollider>();
        // A trigger sphere raised half a unit, so penguins pass through each other and report
        // contacts.
        collider.isTrigger = true;
        collider.center = new Vector3(0, 0.5f, 0);
        Child<ParticleSystem>(go, "Nieve");
        Child<EllipsoidParticleEmitter>(go, "Salpicadura");
        Pingu pingu = go.AddComponent<Pingu>();
        pingu.speed = speed;
        pingu.myAudioSource = go.AddComponent<AudioSource>();
        pingu.splashSound = Clip("Splash", 1);
        return pingu;
    }

    static GameObject Cube(string name, Vector3 position, RigidbodyConstraints constraints)
    {
        GameObject go = Obj(name, tag: "OnPlatform", position: position);
        // Cubes on layer 9 never collide with the water layer.
        go.layer = CubeLayer;
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.mass = 10;
        body.drag = 5;
        body.constraints = constraints;
        // A solid collider raised half a unit; every cube, the big one included, gets velocidad
        // 50.
        go.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        go.AddComponent<Cubito>().velocidad = 50;
        return go;
    }

    // The player's model in placeholder skinned parts, each with its bone, mesh and texture.
    static void Model(GameObject penguin)
    {
        GameObject model = Obj("Modelo", penguin);
        // A Modelo child holds the combiner and three parts, each with a bone object of its own
        // under Modelo.
        model.AddComponent<SkinnedMeshCombiner>();
        foreach (string part in new[] { "Cuerpo", "Pico", "Aletas" })
        {
            SkinnedMeshRenderer renderer = Child<SkinnedMeshRenderer>(model, part);
            renderer.bones = new[] { Obj(part + "Hueso", model).transform };
            // Three vertices with UVs, each weighted fully to bone 0, the part's only bone.
            renderer.sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(0, 0, 0), new Vector3(0.2f, 0, 0), new Vector3(0, 0.2f, 0) },
                uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1) },
                boneWeights = new[] { new BoneWeight { weight0 = 1 }, new BoneWeight { weight0 = 1 }, new BoneWeight { weight0 = 1 } }
            };
            // Each part gets a Standard material with a blank 8×8 texture.
            renderer.sharedMaterial = new Material(Shader.Find("Standard")) { mainTexture = new Texture2D(8, 8) };
        }
    }

    // ---------- Prototypes: the older tilt controllers ----------

    static void Prototypes(string scene)
    {
        // All four platforms on the screen.
        MainCamera(new Vector3(0, 30, 0), new Vector3(90, 0, 0), null).GetComponent<Camera>().orthographicSize = 64;
        // Scripts hold only GameManagement here, with a defeat screen and no victory screen.
        GameManagement game = Obj("Scripts", tag: "Scripts").AddComponent<GameManagement>();
        GameObject canvas = Obj("Canvas", tag: "Canvas");
        // The level's end as a level shows it, when the penguin falls.
        InterfaceMapLevels levels = canvas.AddComponent<InterfaceMapLevels>();
        levels.inLevelUse = true;
        // Null actions leave every restart button without a listener.
        LevelPanel(canvas, levels, "Restart", null, null);
        game.DefeatScreen = Obj("Defeat", canvas, active: false);

        GiroscopioBALLS balls = Obj("GiroscopioBALLS").AddComponent<GiroscopioBALLS>();
        balls.printText = Label(canvas, "BallsText", "Touch to start");
        // Four controllers, each with a label and a platform at x = −30, −10, 10 and 30. Only the
        // first gets the box, the water and a penguin.
        balls.plataforma = PrototypePlatform("PlataformaBALLS", -30);
        UnderAndAround(balls.plataforma.position);
        Pingu pinguBalls = Penguin("PinguBALLS", new Vector3(-30, 0.5f, 0), 50);
        // The penguin on Ignore Raycast is missed by rays aimed at the platform.
        pinguBalls.gameObject.layer = IgnoreRaycastLayer;
        pinguBalls.isPlayer = true;

        GiroscopioGOOD good = Obj("GiroscopioGOOD").AddComponent<GiroscopioGOOD>();
        good.printText = Label(canvas, "GoodText", "Touch to start");
        good.plataforma = PrototypePlatform("PlataformaGOOD", -10);

        GiroscopioNOTBAD notBad = Obj("GiroscopioNOTBAD").AddComponent<GiroscopioNOTBAD>();
        notBad.printText = Label(canvas, "NotBadText", "Touch to start");
        notBad.plataforma = PrototypePlatform("PlataformaNOTBAD", 10);

        GiroscopioOLD old = Obj("GiroscopioOLD").AddComponent<GiroscopioOLD>();
        old.printText = Label(canvas, "OldText", "Touch to start");
        old.plataforma = PrototypePlatform("PlataformaOLD", 30);
    }

    static Transform PrototypePlatform(string name, float x)
    {
        // A 10×1×10 platform tagged PlatformRaycast with a box collider.
        GameObject platform = Obj(name, tag: "PlatformRaycast", position: new Vector3(x, 0, 0));
        platform.transform.localScale = new Vector3(10, 1, 10);
        platform.AddComponent<BoxCollider>();
        return platform.transform;
    }
}
