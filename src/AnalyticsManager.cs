/*
 * Keeps a single persistent instance that sends game events to Firebase Analytics. Start checks
 * Firebase's dependencies and, if they are missing, tries to fix them asynchronously; collection
 * is enabled only once they resolve. Each event method logs one named event, built from its
 * arguments and from values read from StaticData. Callers reach it through Instance.
 */
using Firebase;
using Firebase.Analytics;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager Instance = null;

    public enum MonetizacionType
    {
        GoldenHeart, BlueHearts, VideoWatched, VideoExit, Share, Nick
    }

    /// <summary>
    /// Holds UnavailableOther until Start runs the real check.
    /// </summary>
    DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    void Awake()
    {
        // The first instance becomes the singleton and survives scene loads. Any later copy
        // destroys its own GameObject, so only one instance remains.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
    }

    // Start is called before the first frame update
    public virtual void Start()
    {
        // When the app starts, check to make sure that we have
        // the required dependencies to use Firebase, and if not,
        // add them if possible.
        dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                // After the fix attempt, the status is checked again. If it is still unavailable,
                // only an error is logged and collection is never enabled.
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    Debug.LogError(
                    "Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
        else
            InitializeFirebase();
    }

    private void InitializeFirebase()
    {
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
    }

    public void LevelFinishedEvent(bool victory, int time)
    {
        // Nivel joins the level type, number and outcome into one string. For example, special
        // level 3 won gives "Especial 3 Victoria", and normal level 12 lost gives "Normal 12
        // Derrota".
        FirebaseAnalytics.LogEvent("Niveles",
            new Parameter("Nivel", (StaticData.OptionsData.lastLevelPlayedWasSpecial ? "Especial " : "Normal ") + (StaticData.OptionsData.lastLevelPlayedNum) + (victory ? " Victoria" : " Derrota")),
            new Parameter("Tiempo", time),
            new Parameter("DiasJugando", StaticData.GetNumDaysPlaying()));
    }

    public void RateWindowEvent(string rated)
    {
        FirebaseAnalytics.LogEvent("Rate", "RatePressed", rated);
    }
    public void MonetizacionEvent(MonetizacionType purchaseType)
    {
        // Compra is the enum member's name, for example "BlueHearts".
        FirebaseAnalytics.LogEvent("Monetizacion",
            new Parameter("Compra", purchaseType.ToString()),
            new Parameter("NivelesNormales", StaticData.OptionsData.numUnlockedLevels),
            new Parameter("NivelesEspeciales", StaticData.OptionsData.numUnlockedSpecialLevels),
            new Parameter("DiasJugando", StaticData.GetNumDaysPlaying()));
    }

    public void GyroscopeEvent()
    {
        // Logs "Giroscopio" when the device reports gyroscope support and "Acelerometro"
        // otherwise.
        FirebaseAnalytics.LogEvent("Sensor", "Sensor", SystemInfo.supportsGyroscope ? "Giroscopio" : "Acelerometro");
    }

    public void FriendNickEvent()
    {
        FirebaseAnalytics.LogEvent("AmigoIntroducido");
    }

    public void RewardedByFriendEvent()
    {
        FirebaseAnalytics.LogEvent("RecompensadoPorAmigo");
    }
}
