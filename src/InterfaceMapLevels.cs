/*
 * Drives the level-selection panel on the map and the level summary shown inside a level, and
 * spends hearts when a level is started or restarted. On the map, ShowLevelInfoPanel stores the
 * chosen level, fills the title and stars and picks which button group to show; PlayButton then
 * charges the right heart, saves progress and loads the level scene. The star time goals of the
 * started level are copied into static fields, so they survive the scene change and
 * ShowLevelInfoInGame can score against them. In a level, inLevelUse switches the component to
 * read the last played level from the saved options instead of a selected one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InterfaceMapLevels : MonoBehaviour
{
    /// <summary>
    /// When true the component runs inside a level: map references are not looked up and the last
    /// played level in StaticData replaces selectedNivel.
    /// </summary>
    public bool inLevelUse; // Used for display level info within the level
    public GameObject PanelSelectNivel;
    public Text NivelText;
    public Image Star1;
    public Image Star2;
    public Image Star3;
    public Sprite StarSprite;
    public Sprite EmptyStarSprite;
    public GameObject WithRedHeartsButtons;
    public GameObject WithoutRedHeartsButtons;
    public GameObject WithBlueHeartsButtons;
    public GameObject WithoutBlueHeartsButtons;
    public GameObject WithGoldenHeartsButtons;
    public Button PlayWithBlueHeartOnNormalLevel;
    public GameObject BlockPlayWithBlueHeartOnNormalLevel;

    private Nivel selectedNivel;
    private TouchOnMap touchOnMap;
    private MapBehaviours mapBehaviours;
    private string wordLevel;
    private string wordSpecialLevel;

    // Tutorials
    private int mapTutorialNum = 2;
    /// <summary>
    /// Tutorial ids passed to Tutorials.Instance and StaticData.IsThisTutorialShown.
    /// </summary>
    private int redHeartsTutorialNum = 3;
    private int specialMapTutorialNum = 16;
    private int blueHeartsTutorialNum = 17;

    // Showing the times in last level played when in-level
    static int selectedNivelStar1TimeGoal = 14;
    static int selectedNivelStar2TimeGoal = 7;
    static int selectedNivelStar3TimeGoal = 2;


    private void Awake()
    {
        wordLevel = AutoLocalizingText.GetString("Word.Level");
        wordSpecialLevel = AutoLocalizingText.GetString("Word.SpecialLevel");
        // Map references are only looked up on the map; in a level the buttons are set up at once
        // from the last played level.
        if (!inLevelUse)
        {
            touchOnMap = GameObject.FindGameObjectWithTag("Scripts").GetComponent<TouchOnMap>();
            mapBehaviours = touchOnMap.GetComponent<MapBehaviours>();
        }
        else
        {
            UpdateButtonsDependingOnHearts();
        }
    }


    private void Start()
    {
            if (!inLevelUse)
            {
                // The map tutorial fires when exactly two levels are unlocked, the special-map
                // tutorial when exactly eleven are, each only until it has been marked shown.
                if (StaticData.OptionsData.numUnlockedLevels == 2 && !StaticData.IsThisTutorialShown(mapTutorialNum))
                {
                    Tutorials.Instance.ShowTutorial(mapTutorialNum);
                }
                else if (StaticData.OptionsData.numUnlockedLevels == 11 && !StaticData.IsThisTutorialShown(specialMapTutorialNum))
                {
                    Tutorials.Instance.ShowTutorial(specialMapTutorialNum);
                }
        }
    }


    /// <summary>
    /// Heart cost on a normal level: nothing with the golden heart, otherwise one red heart, or one
    /// blue heart once red hearts run out; a special level always costs one blue heart.
    /// </summary>
    public void PlayButton()
    {
        mapBehaviours.PlayPopSound();
        Nivel.CleanLevelsLists(); //  se tienen que limpiar las listas para el siguiente nivel no hay problemas de continuidad
        if (!selectedNivel.SpecialLevel) // normal level
        {
            if (!StaticData.OptionsData.goldenHeart) // normal gem
            {
                if (StaticData.OptionsData.numRedHearts > 0) // red hearts
                {
                    // Spending the first heart from a full stock is when a restore notification
                    // gets scheduled.
                    if (StaticData.OptionsData.numRedHearts == StaticData.maxNumRedHearts)
                    {
                        RedShop.ScheduleNotificationHeartsRestored();
                    }
                    StaticData.OptionsData.numRedHearts--;
                    GetComponent<InterfaceMapValues>().UpdateRedHearts();
                }
                else // blue hearts
                {
                    StaticData.OptionsData.numBlueHearts -= 1;
                    GetComponent<InterfaceMapValues>().UpdateBlueHearts();
                }
            }
        }
        else // special level
        {
            StaticData.OptionsData.numBlueHearts -= 1;
            GetComponent<InterfaceMapValues>().UpdateBlueHearts();
        }

        // Saved before loading so the level scene and a later restart know which level and kind
        // were played.
        StaticData.OptionsData.lastLevelPlayedNum = selectedNivel.GetLevelNum();
        StaticData.OptionsData.lastLevelPlayedWasSpecial = selectedNivel.SpecialLevel;
        StaticData.SaveOptionsJson();

        // From this others values are obtained when in-level
        selectedNivelStar1TimeGoal = selectedNivel.Star1TimeGoal;
        selectedNivelStar2TimeGoal = selectedNivel.Star2TimeGoal;
        selectedNivelStar3TimeGoal = selectedNivel.Star3TimeGoal;

        // Scene names are the level number prefixed by "L" for normal levels and "S" for special
        // ones, for example level 5 loads "L5" or "S5".
        string levelSceneToLoad = string.Empty;
        if (!selectedNivel.SpecialLevel)
        {
            levelSceneToLoad = "L" + selectedNivel.GetLevelNum();
        }
        else
        {
            levelSceneToLoad = "S" + selectedNivel.GetLevelNum();
        }

        GameObject.FindGameObjectWithTag("Scripts").GetComponent<MySceneManager>().LoadSceneWithLoadingScreen(levelSceneToLoad);
    }


    /// <summary>
    /// Same charging rules as PlayButton, plus a free restart while the map tutorial has not been
    /// shown; the active scene is reloaded, so the level replays as it is.
    /// </summary>
    public void InGameRestartButton()
    {
        if (!StaticData.OptionsData.lastLevelPlayedWasSpecial) // normal level
        {
            if (!StaticData.OptionsData.goldenHeart) // normal gem
            {
                if (StaticData.IsThisTutorialShown(mapTutorialNum)) // tutorial 1st normal level consumes only red hearts
                {
                    if (StaticData.OptionsData.numRedHearts > 0) // red hearts
                    {
                        if (StaticData.OptionsData.numRedHearts == StaticData.maxNumRedHearts)
                        {
                            RedShop.ScheduleNotificationHeartsRestored();
                        }
                        StaticData.OptionsData.numRedHearts--;
                        GetComponent<InterfaceMapValues>().UpdateRedHearts();
                    }
                    else // blue hearts
                    {
                        StaticData.OptionsData.numBlueHearts -= 1;
                        GetComponent<InterfaceMapValues>().UpdateBlueHearts();
                    }
                }
            }
        }
        else // special level
        {
            StaticData.OptionsData.numBlueHearts -= 1;
            GetComponent<InterfaceMapValues>().UpdateBlueHearts();
        }
        StaticData.SaveOptionsJson();

        GameObject.FindGameObjectWithTag("Scripts").GetComponent<MySceneManager>().LoadSceneWithLoadingScreen(SceneManager.GetActiveScene().name);
    }


    /// <summary>
    /// Lets map touches work again after the panel closes.
    /// </summary>
    public void ExitPanelButton()
    {
        touchOnMap.Pause = false;
        PanelSelectNivel.SetActive(false);
    }

    public void ShowLevelInfoPanel(Nivel level)
    {
        // Map touches are paused while the panel is open; ExitPanelButton releases them.
        touchOnMap.Pause = true;
        selectedNivel = level;
        NivelText.text = (level.SpecialLevel ? wordSpecialLevel : wordLevel) + " " + level.GetLevelNum();
        int recordTime = level.GetRecordTime();
        CheckStar(Star1, level.GetStar1TimeGoal(), recordTime);
        CheckStar(Star2, level.GetStar2TimeGoal(), recordTime);
        CheckStar(Star3, level.GetStar3TimeGoal(), recordTime);
        UpdateButtonsDependingOnHearts();
        PanelSelectNivel.SetActive(true);
        // The red-hearts tutorial takes priority when two levels are unlocked; otherwise the
        // blue-hearts tutorial appears on the first special level opened.
        if (StaticData.OptionsData.numUnlockedLevels == 2 && !StaticData.IsThisTutorialShown(redHeartsTutorialNum))
        {
            Tutorials.Instance.ShowTutorial(redHeartsTutorialNum, PanelSelectNivel);
        }
        else if (level.SpecialLevel && !StaticData.IsThisTutorialShown(blueHeartsTutorialNum))
        {
            Tutorials.Instance.ShowTutorial(blueHeartsTutorialNum, PanelSelectNivel);
        }
    }

    /// <summary>
    /// Counts how many of the three goals the current record meets, using the goals stored by
    /// PlayButton.
    /// </summary>
    public int ShowLevelInfoInGame()
    {
        NivelText.text = (StaticData.OptionsData.lastLevelPlayedWasSpecial ? wordSpecialLevel : wordLevel) + " " + StaticData.OptionsData.lastLevelPlayedNum;
        int recordTime = StaticData.GetCurrentLevelRecord();
        int stars = 0;
        if (CheckStar(Star1, selectedNivelStar1TimeGoal, recordTime))
            stars++;
        if (CheckStar(Star2, selectedNivelStar2TimeGoal, recordTime))
            stars++;
        if (CheckStar(Star3, selectedNivelStar3TimeGoal, recordTime))
            stars++;

        return stars;
    }

    /// <summary>
    /// A star is earned when a record exists (-1 means none) and it is at most the goal: with goal
    /// 7, a record of 5 fills the star and clears its label, a record of 9 leaves it empty with the
    /// label "7s".
    /// </summary>
    private bool CheckStar(Image star, int timeGoal, int playerRecord)
    {
        Text timeGoalText = star.GetComponentInChildren<Text>();
        if (playerRecord == -1 || timeGoal < playerRecord)
        {
            timeGoalText.text = string.Empty + timeGoal + "s";
            star.sprite = EmptyStarSprite;
            return false;
        }
        else
        {
            timeGoalText.text = string.Empty;
            star.sprite = StarSprite;
            return true;
        }
    }

    public void UpdateButtonsDependingOnHearts()
    {
        // On the map nothing can be shown until a level has been selected.
        if (!selectedNivel && !inLevelUse)
            return;

        bool specialLevelSelected;
        if (!inLevelUse)
            specialLevelSelected = selectedNivel.SpecialLevel;
        else
            specialLevelSelected = StaticData.OptionsData.lastLevelPlayedWasSpecial;

        // All groups are hidden first so exactly one, or the without-hearts variant, ends up
        // visible.
        WithRedHeartsButtons.SetActive(false);
        WithoutRedHeartsButtons.SetActive(false);
        WithBlueHeartsButtons.SetActive(false);
        WithoutBlueHeartsButtons.SetActive(false);
        WithGoldenHeartsButtons.SetActive(false);

        if (!specialLevelSelected)
        {
            if (StaticData.OptionsData.goldenHeart)
            {
                WithGoldenHeartsButtons.SetActive(true);
            }
            else if (!StaticData.IsThisTutorialShown(mapTutorialNum)) // tutorial first normal level consumes only red hearts
            {
                WithGoldenHeartsButtons.SetActive(true);
            }
            else if (StaticData.OptionsData.numRedHearts > 0 || inLevelUse)
            {
                WithRedHeartsButtons.SetActive(true);
            }
            else
            {
                ShowWithoutRedHeartsButtons();
            }
        }
        else
        {
            if (StaticData.OptionsData.numBlueHearts > 0 || inLevelUse)
            {
                WithBlueHeartsButtons.SetActive(true);
            }
            else
            {
                ShowWithoutBlueHeartsButtons();
            }
        }
    }

    /// <summary>
    /// The blue-heart play button is disabled and covered by its blocker when no blue hearts
    /// remain.
    /// </summary>
    public void ShowWithoutRedHeartsButtons()
    {
        WithRedHeartsButtons.SetActive(false);
        WithoutRedHeartsButtons.SetActive(true);
        PlayWithBlueHeartOnNormalLevel.interactable = StaticData.OptionsData.numBlueHearts > 0;
        BlockPlayWithBlueHeartOnNormalLevel.SetActive(!(PlayWithBlueHeartOnNormalLevel.interactable));
    }

    public void ShowWithoutBlueHeartsButtons()
    {
        WithBlueHeartsButtons.SetActive(false);
        WithoutBlueHeartsButtons.SetActive(true);
    }
}
