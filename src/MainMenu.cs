/*
 * Runs the main menu: it decides the next scene, checks in the background for rewards earned
 * through friends, and handles the first-play friend nickname. Server calls are polled each frame
 * from Update through a small state machine; button handlers only set the state and additively
 * load the "Cargando..." scene, which each finished request unloads again. The play button routes
 * the player to the first-play screen, the reward screen or straight to the next scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class MainMenu : MonoBehaviour
{
    public bool DebugFirstPlay;
    public bool DebugEraseData;

    /// <summary>
    /// Selects which ServerManager request Update polls each frame; Nothing stops polling.
    /// </summary>
    private enum State { Nothing, CheckingFriendNick, CheckingRewards, ObtainingReward }

    private bool firstTimePlaying;
    private bool aRewardWaitsForMe;

    private MySceneManager sceneManager;
    private ServerManager serverManager;

    public GameObject FirstPlayScreen;
    public GameObject RewardScreen;
    public static bool OnlineDataRecovered = false;
    public GameObject OnlineDataRecoveredScreen;
    public PopUp NoInternetWarning;
    public PopUp ServerErrorWarning;
    public PopUp InvalidNickWarning;
    public InputField friendNickInputField;
    public GameObject greenTick;
    private State state = State.Nothing;

    public GameObject NoSensorPanel;

    private void Awake()
    {
        // Debug switches: wiping all saved data, or emptying the level times.
        if (DebugEraseData)
        {
            SaveLoadData.CleanAllData();
        }
        if (DebugFirstPlay)
        {
            StaticData.OptionsData.levelsTimes = new List<int>();
            StaticData.OptionsData.specialLevelsTimes = new List<int>();
        }

        //Get needed references
        sceneManager = GetComponent<MySceneManager>();
        serverManager = GetComponent<ServerManager>();


        // Static flag set before this scene loads; the notice shows once and the flag is cleared.
        if (OnlineDataRecovered)
        {
            OnlineDataRecoveredScreen.SetActive(true);
            OnlineDataRecovered = false;
        }
    }

    string nextScene = "Map";
    void Start()
    {
        if (StaticData.OptionsData.introMusic)
            Camera.main.GetComponent<AudioSource>().Play();

        // A first-time player has only one unlocked level and has not entered a friend's nick.
        firstTimePlaying = StaticData.OptionsData.numUnlockedLevels == 1 && StaticData.OptionsData.nickOfMyFriend == string.Empty;


        // With only the first level unlocked, play goes directly to level scene "L1" instead of
        // the map.
        if (StaticData.OptionsData.numUnlockedLevels == 1) nextScene = "L1";


        bool nickExists = StaticData.OptionsData.myNick != string.Empty;
        // Rewards are only checked for a returning player with a nick while the network is
        // reachable.
        if (!firstTimePlaying && nickExists && Application.internetReachability != NetworkReachability.NotReachable)
        {
            state = State.CheckingRewards;
        }

        Invoke("LoadAssets", 0.5f);

        // Keeps the device screen on while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void LoadAssets()
    {
        // Errors from unloading the loading scene are ignored, so the additive load of
        // "SingletonHolder" still runs.
        try
        {
            SceneManager.UnloadSceneAsync("Cargando...");
        }
        catch
        {

        }

        SceneManager.LoadSceneAsync("SingletonHolder", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Each state polls ServerManager every frame until the answer stops being StillWorking.
    /// </summary>
    private void Update()
    {
        switch (state)
        {
            case State.Nothing:
                break;
            case State.CheckingRewards:
                {
                    ServerManager.Response result = serverManager.CheckRewardsByFriends();

                    // A pending reward is only remembered here; it is shown when the player
                    // presses play.
                    if (result == ServerManager.Response.True)
                    {
                        aRewardWaitsForMe = true;
                        state = State.Nothing;
                    }
                    else
                    {
                        if(result != ServerManager.Response.StillWorking)
                        {
                            state = State.Nothing;
                        }
                    }
                    break;
                }
            case State.ObtainingReward:
                {
                    ServerManager.Response result = serverManager.ObtainRewardByFriend();

                    // On success the next scene loads at once; other non-working answers show the
                    // server error and still move on after a short delay.
                    if (result == ServerManager.Response.True)
                    {
                        AnalyticsManager.Instance.RewardedByFriendEvent();
                        LoadMapOfLevels();
                    }
                    else
                    {
                        if (result != ServerManager.Response.StillWorking)
                        {
                            SceneManager.UnloadSceneAsync("Cargando...");
                            ServerErrorWarning.PopItUp();
                            Invoke("LoadMapOfLevels", 0.1f);
                            state = State.Nothing;
                        }   
                    }
                    break;
                }
            case State.CheckingFriendNick:
                {
                    ServerManager.Response result = serverManager.CheckNickAvailability(friendNickInputField.text);

                    // A False answer is treated as an accepted friend nick: the field is locked
                    // with a tick, the nick is saved and two blue hearts are granted.
                    if (result == ServerManager.Response.False)
                    {
                        SceneManager.UnloadSceneAsync("Cargando...");
                        friendNickInputField.textComponent.alignment = TextAnchor.MiddleCenter;
                        friendNickInputField.readOnly = true;
                        greenTick.SetActive(true);

                        StaticData.OptionsData.nickOfMyFriend = friendNickInputField.text;
                        StaticData.OptionsData.numBlueHearts += 2;
                        StaticData.SaveOptionsJson();

                        AnalyticsManager.Instance.FriendNickEvent();

                        state = State.Nothing;
                    }
                    else if (result == ServerManager.Response.True)
                    {
                        SceneManager.UnloadSceneAsync("Cargando...");
                        InvalidNickWarning.PopItUp();
                        state = State.Nothing;
                    }
                    else if(result == ServerManager.Response.ConnectionError)
                    {
                        SceneManager.UnloadSceneAsync("Cargando...");
                        ServerErrorWarning.PopItUp();
                        state = State.Nothing;
                    }
                    break;
                }
        }
    }

    private void LoadMapOfLevels()
    {
        SceneManager.LoadScene(nextScene); 
    }

    public void LoadMapOfLevelsWithLoadingScreen()
    {
        sceneManager.LoadSceneWithLoadingScreen(nextScene);
    }

    /// <summary>
    /// Play is refused when the device has neither a gyroscope nor an accelerometer.
    /// </summary>
    public void MainPlayButton()
    {
        if (!SystemInfo.supportsGyroscope && !SystemInfo.supportsAccelerometer)
        {
            NoSensorPanel.SetActive(true);
            return;
        }

        if (firstTimePlaying)
        {
            FirstPlayScreen.SetActive(true);
            AnalyticsManager.Instance.GyroscopeEvent();
        }
        else
        {
            if (aRewardWaitsForMe)
                RewardScreen.SetActive(true);
            else
                LoadMapOfLevelsWithLoadingScreen();
        }
    }

    public void AcceptRewardButton()
    {
        // Offline, the warning is shown and the player proceeds to the next scene without the
        // reward.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoInternetWarning.PopItUp();
            Invoke("LoadMapOfLevels", 0.1f);
            return;
        }

        SceneManager.LoadScene("Cargando...", LoadSceneMode.Additive);
        state = State.ObtainingReward;
    }

    public void OnInputFriendNickEnd()
    {
        // A read-only field means a friend nick was already accepted; empty input starts no
        // request.
        if (friendNickInputField.readOnly)
            return;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoInternetWarning.PopItUp();
            return;
        }
        if (friendNickInputField.text != string.Empty)
        {
            SceneManager.LoadScene("Cargando...", LoadSceneMode.Additive);
            state = State.CheckingFriendNick;
        }
    }
}
