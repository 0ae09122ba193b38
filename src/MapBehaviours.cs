/*
 * Runs the level map screen. Awake caches scene objects found by tag and the starting colors of
 * the water, light and top panel. Start applies the special-zone look when the last level played
 * was special, and may show the rate-us panel. OnSpecialLevelsButton sends the player and a camera
 * target to the other zone of levels. Update then eases the camera and colors toward that target
 * each frame, and hands control back once the camera is close. A zero camDestiny means no move is
 * in progress, and touchOnMap.Pause blocks map input while a move or panel is active.
 */
using UnityEngine;
using UnityEngine.UI;
using AndroidAudioBypass;

public class MapBehaviours : MonoBehaviour 
{
	#region Public Variables

    public GameObject QuitScreen;
    public Transform SpecialZone;

    #endregion

    #region Private Variables

	private PinguMapa pinguMap;
    /// <summary>
    /// Camera target; the zero vector means idle, which Update tests against new Vector3().
    /// </summary>
    private Vector3 camDestiny;
    private Camera myCamera;
    /// <summary>
    /// Camera Z at load, the base Z for both zones.
    /// </summary>
    private float initialCameraZ;

    private TouchOnMap touchOnMap;

    public Button SpecialLevelsButton;
    public PopUp WaitForSpecialLevels;
    /// <summary>
    /// Flipped at the end of OnSpecialLevelsButton, so during a move it already names the
    /// destination zone for Update's colors and button label.
    /// </summary>
    private bool onSpecialLevelsScreen;
    private float toSpecialLevelsCameraSpeed = 0.6f;

    private MeshRenderer water;
    private Color waterOriginalColor;
    public Color waterSpecialZoneColor;

    private Light light;
    private Color lightOriginalColor;
    public Color lightSpecialZoneColor;

    public Image topPanel;
    private Color topPanelOriginalColor;
    public Color topPanelSpecialZoneColor;

    private float toSpecialLevelsColorsSpeed = 0.8f;

    private const int LEVELS_IN_A_ROW = 5;

    public AudioSource popSound;
    private BypassAudioSource popSoundByPass;

    /// <summary>
    /// Static, so it keeps its value when the scene reloads. It holds the normal level to return
    /// to, and -1 means unset.
    /// </summary>
    private static int returnLevelNumFromNormalLevels = -1;

    private string wordNormalLevels;
    private string wordSpecialLevels;

    public GameObject RateUsPanel;

    InterfaceMapValues interfaceMapValues;

    /// <summary>
    /// Set by RateUsAccepted and read on resume in OnApplicationPause, together with
    /// LocalTimeRatePressed.
    /// </summary>
    bool rateButtonPressed = false;
    System.DateTime LocalTimeRatePressed;
    #endregion

    #region Main Methods

    void Awake()
    {
        wordNormalLevels = AutoLocalizingText.GetString("Map.NormalLevels");
        wordSpecialLevels = AutoLocalizingText.GetString("Map.SpecialLevels");
        touchOnMap = GetComponent<TouchOnMap>();
        pinguMap = GameObject.FindGameObjectWithTag("Player").GetComponent<PinguMapa>();
        water = GameObject.FindGameObjectWithTag("Water").GetComponent<MeshRenderer>();
        // The water's starting horizon color is kept so Update can ease back to it.
        waterOriginalColor = water.material.GetColor("_horizonColor");
        light = GameObject.FindGameObjectWithTag("Light").GetComponent<Light>();
        lightOriginalColor = light.color;
        topPanelOriginalColor = topPanel.color;
        myCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        initialCameraZ = myCamera.transform.position.z;
        camDestiny = new Vector3();
        // The map opens on the zone of the last level played.
        onSpecialLevelsScreen = StaticData.OptionsData.lastLevelPlayedWasSpecial;
        popSoundByPass = GetComponent<BypassAudioSource>();
    }

    void Start()
    {
        if (onSpecialLevelsScreen)
        {
            water.material.SetColor("_horizonColor", waterSpecialZoneColor);
            light.color = lightSpecialZoneColor;
            topPanel.color = topPanelSpecialZoneColor;

            // Opening on the special zone with no remembered normal level makes the return trip go
            // to level 1.
            if (returnLevelNumFromNormalLevels == -1)
                returnLevelNumFromNormalLevels = 1;

            SpecialLevelsButton.GetComponentInChildren<Text>().text = wordNormalLevels;
        }

        interfaceMapValues = GameObject.FindGameObjectWithTag("Canvas").GetComponent<InterfaceMapValues>();

        // Runs on every Start where more than 10 levels are unlocked and a friend nick is stored.
        if (StaticData.OptionsData.numUnlockedLevels > 10 && StaticData.OptionsData.nickOfMyFriend != string.Empty)
        {
            interfaceMapValues.GetComponent<ServerManager>().GiveRewardToFriend();
        }

        // The rate panel appears once more than 11 levels are unlocked, until rateUsShown is set
        // by accepting with a reward or by cancelling.
        if (StaticData.OptionsData.numUnlockedLevels > 11 && !StaticData.OptionsData.rateUsShown)
        {
            touchOnMap.Pause = true;
            RateUsPanel.SetActive(true);
            PlayPopSound();
        }
    }

    void Update()
    {
        // A first Escape opens the quit screen and sets Pause2; a second Escape while it is open
        // quits.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!QuitScreen.activeSelf)
            {
                touchOnMap.Pause2 = true;
                QuitScreen.SetActive(true);
            }
            else
                QuitGameButton();
        }

        if (camDestiny != new Vector3())
        {
            // Lerp by deltaTime*speed gives an ease-out. At 60 fps, t = 0.6/60 = 0.01, so X covers
            // 1% of the remaining gap per frame; Z uses four times that.
            float destinyX = Mathf.Lerp(myCamera.transform.position.x, camDestiny.x, Time.deltaTime * toSpecialLevelsCameraSpeed);
            float destinyZ = Mathf.Lerp(myCamera.transform.position.z, camDestiny.z, Time.deltaTime * toSpecialLevelsCameraSpeed * 4f);
            myCamera.transform.position = new Vector3(destinyX, myCamera.transform.position.y, destinyZ);


            // Control returns once X is within 14 units and the player is not diving. camDestiny.z
            // is pinned to the current Z, so Z stops moving and only X keeps settling.
            if (Mathf.Abs(myCamera.transform.position.x - camDestiny.x) < 14f && pinguMap.GetDivingState() == PinguMapa.DivingState.Nothing)
            {
                camDestiny = new Vector3(camDestiny.x, camDestiny.y, myCamera.transform.position.z);
                SpecialLevelsButton.interactable = true;
                touchOnMap.Pause = false;

                SpecialLevelsButton.GetComponentInChildren<Text>().text = onSpecialLevelsScreen ? wordNormalLevels : wordSpecialLevels;
            }

            // Under 0.5 units the target is cleared, which ends the move and also stops the color
            // easing below.
            if (Mathf.Abs(myCamera.transform.position.x - camDestiny.x) < 0.5f)
            {
                camDestiny = new Vector3(); 
            }

            // Each color eases at 0.8*deltaTime toward the zone that onSpecialLevelsScreen names.
            Color wantedColorWater = onSpecialLevelsScreen ? waterSpecialZoneColor : waterOriginalColor;
            water.material.SetColor("_horizonColor",
                                    Color.Lerp(water.material.GetColor("_horizonColor"), wantedColorWater, Time.deltaTime * toSpecialLevelsColorsSpeed));

            Color wantedColorLight = onSpecialLevelsScreen ? lightSpecialZoneColor : lightOriginalColor;
            light.color = Color.Lerp(light.color, wantedColorLight, Time.deltaTime * toSpecialLevelsColorsSpeed);

            Color wantedColorTopPanel = onSpecialLevelsScreen ? topPanelSpecialZoneColor : topPanelOriginalColor;
            topPanel.color = Color.Lerp(topPanel.color, wantedColorTopPanel, Time.deltaTime * toSpecialLevelsColorsSpeed);
        }
    }

    /// <summary>
    /// Options are saved before quitting.
    /// </summary>
    public void QuitGameButton()
    {
        StaticData.SaveOptionsJson();
        Application.Quit();
    }

    public void StayInGameButton()
    {
        QuitScreen.SetActive(false);
        touchOnMap.Pause2 = false;
    }

    /// <summary>
    /// Plays the pop sound. With no visible special levels it only shows the wait pop-up and does
    /// not switch zones.
    /// </summary>
    public void OnSpecialLevelsButton()
    {
        PlayPopSound();

        if (StaticData.OptionsData.numVisibleSpecialLevels == 0)
        {
            WaitForSpecialLevels.PopItUp();
            return;
        }

        if (!onSpecialLevelsScreen)
        {
            // The current normal level is remembered so the return trip lands on it.
            Nivel currentLevel = pinguMap.GetCurrentLevelBeforeNextDiving();
            returnLevelNumFromNormalLevels = currentLevel.GetLevelNum();

            // The special zone is moved to the current level's Z, so it appears beside the rows in
            // view.
            SpecialZone.position = new Vector3(SpecialZone.position.x, SpecialZone.position.y, currentLevel.transform.position.z);


            Nivel firstSpecialLevel = Nivel.GetLevelFromList(1, true);

            pinguMap.SetDestiny(firstSpecialLevel, true);


            // The camera X is special level 1's X plus the X gap between normal levels 1 and 3.
            // For example, with those at 0 and 20 and special level 1 at 100, the target X is 120.
            float destinyX = firstSpecialLevel.transform.position.x + (Nivel.GetLevelFromList(3, false).transform.position.x -
                             Nivel.GetLevelFromList(1, false).transform.position.x);

            float destinyY = myCamera.transform.position.y;

            // Keeps the same Z offset from the zone that the camera had at load.
            float destinyZ = SpecialZone.position.z + initialCameraZ;

            camDestiny = new Vector3(destinyX, destinyY, destinyZ);

            touchOnMap.UpdateInitialAndFinalZ(true);
        }
        else
        {
            // Returns to the remembered normal level number.
            Nivel currentLevel = Nivel.GetLevelFromList(returnLevelNumFromNormalLevels, false);
            pinguMap.SetDestiny(currentLevel, true);

            // The same offset as the special case, here applied to normal level 1.
            float destinyX = Nivel.GetLevelFromList(1, false).transform.position.x + (Nivel.GetLevelFromList(3, false).transform.position.x -
                             Nivel.GetLevelFromList(1, false).transform.position.x);

            float destinyY = myCamera.transform.position.y;

            float destinyZ = initialCameraZ;

            // The row is 1-based: level 12 gives 11/5+1 = 3. Beyond row 2 the camera moves back
            // (row-2) separations, one fewer on the last row. For example, level 98 of 100 is row
            // 20, the last row, so Z moves back by 17 separations.
            int rowsOfLevels = (currentLevel.GetLevelNum() - 1) / LEVELS_IN_A_ROW;
            rowsOfLevels += 1;
            if (rowsOfLevels > 2)
            {
                int rowSubtract = rowsOfLevels - 2;
                if (rowsOfLevels == Nivel.GetTotalNumOfRows(false))
                {
                    rowSubtract--;
                }
                int separation = GetComponent<TouchOnMap>().SeparationRows;
                destinyZ -= (rowSubtract * separation);
            }

            camDestiny = new Vector3(destinyX, destinyY, destinyZ);

            touchOnMap.UpdateInitialAndFinalZ(false);
        }

        // Stays disabled and paused until Update finds the camera within 14 units.
        SpecialLevelsButton.interactable = false;
        touchOnMap.Pause = true;

        // Flipped last: the branch above used the old zone, and Update must target the new one.
        onSpecialLevelsScreen = !onSpecialLevelsScreen;
    }

    public void RateUsAccepted()
    {
        rateButtonPressed = true;
        LocalTimeRatePressed = System.DateTime.UtcNow;
        PlayPopSound();
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    /// <summary>
    /// Adds 2 blue hearts, marks the panel as shown, saves, refreshes the heart display and
    /// releases the map.
    /// </summary>
    void GiveRateUsReward()
    {
        StaticData.OptionsData.numBlueHearts += 2;
        StaticData.OptionsData.rateUsShown = true;
        StaticData.SaveOptionsJson();

        interfaceMapValues.UpdateBlueHearts();

        RateUsPanel.SetActive(false);
        touchOnMap.Pause = false;
    }

    /// <summary>
    /// On resume after pressing rate, a return within 6 seconds logs one analytics label with no
    /// reward. Otherwise it logs "Rated" and rewards. The flag is then cleared so later resumes are
    /// ignored.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause && rateButtonPressed)
        {
            if((System.DateTime.UtcNow - LocalTimeRatePressed).TotalSeconds < 6)
            {
                AnalyticsManager.Instance.RateWindowEvent("Listillo");
            }
            else
            {
                AnalyticsManager.Instance.RateWindowEvent("Rated");
                GiveRateUsReward();
            }
            rateButtonPressed = false;
        }
    }

    /// <summary>
    /// Marks the panel as shown so Start's condition no longer opens it.
    /// </summary>
    public void RateUsCancelled()
    {
        RateUsPanel.SetActive(false);
        StaticData.OptionsData.rateUsShown = true;
        StaticData.SaveOptionsJson();
        touchOnMap.Pause = false;
        PlayPopSound();
        AnalyticsManager.Instance.RateWindowEvent("No Rated");
    }

    /// <summary>
    /// Plays only when the mapEffects option is on. Android uses the BypassAudioSource component,
    /// and other platforms use the AudioSource.
    /// </summary>
    public void PlayPopSound()
    {
        if (StaticData.OptionsData.mapEffects)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                popSoundByPass.Play();
            }
            else
                popSound.Play();
        }
    }

    #endregion
}
