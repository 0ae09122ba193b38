using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;


public class SavedGamesManager : MonoBehaviour
{
	public static SavedGamesManager Instance = null;
	public Text textDebug;

	void Awake ()
    {
        // Only the first instance initializes and survives scene loads.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // Initialize and SignIn run 0.2 s later through Invoke by method name, so renaming
            // either breaks these string calls.
            Invoke("Initialize", 0.2f);
        }
    }

    //----------INITIALIZE AND SIGN IN-----------

    private void Initialize()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();
        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.DebugLogEnabled = false;
        PlayGamesPlatform.Activate();

        if (textDebug)
        {
            textDebug.text += "\nInicialized";
        }

        Invoke("SignIn", 0.2f);
    }

    private void SignIn()
    {
        if (textDebug)
        {
            textDebug.text += "\nTrying to authenticate";
        }

        // With no network it gives up and schedules no further attempt.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (textDebug)
            {
                textDebug.text += "\nNo internet";
            }
            return;
        }

        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                if (textDebug)
                {
                    textDebug.text += "\nAuthenticated";
                }
                LoadDataAndSaveIfNecessary();
            }
            else
            {
                if (textDebug)
                {
                    textDebug.text += "\nAuthentication failed";
                }
            }
        });
    }

    //----------LOAD DATA-----------

    public void LoadDataAndSaveIfNecessary()
    {
        // Cloud sync runs only on Android; elsewhere nothing is loaded or uploaded.
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        if (!Social.Active.localUser.authenticated)
        {
            // Not signed in yet: retries SignIn after 0.5 s, which calls back here on success.
            Invoke("SignIn", 0.5f);
            return;
        }
        if (textDebug)
        {
            textDebug.text += "\nAuthenticated Confirmed";
        }
        GPG_CloudSaveSystem.Instance.LoadFromCloud();
    }

    //------------DATA LOADED------------

    public void OnDataLoaded(string loadedDataJson)
    {
        if (textDebug)
        {
            textDebug.text += "\nData Loaded";
        }
        //Si hay datos en la nube, los comparamos con los locales
        if (loadedDataJson != string.Empty)
        {
            //Ponemos el Json en una clase
            StaticData.OptionsJson loaded = new StaticData.OptionsJson();
            // Fields missing from the JSON keep the defaults of a new OptionsJson.
            try
            {
                JsonUtility.FromJsonOverwrite(loadedDataJson, loaded);
            }
            catch (Exception e)
            {
                if (textDebug)
                {
                    textDebug.text += "\nInvalid Json Data";
                }
                // Unreadable cloud data is replaced with the local data.
                DataOfflineToOnline();
                return;
            }

            //Si tenemos algún dato de la nube...
            //Y no tenemos ni un día de partida persistente, O los datos en la nube tienen más días de partida, usamos los datos en la nube
            //y cargamos la escena del menú principal. Además, desmarcamos los tutoriales y borramos TODAS las pantallas de la
            //primera vez y de victoria.
            if ((loaded._firstDayPlaying != 0 && 
                    StaticData.OptionsData._firstDayPlaying == 0) ||
                    (loaded._firstDayPlaying != 0 && loaded.firstDayPlaying < StaticData.OptionsData.firstDayPlaying))
            {
                if (textDebug)
                {
                    textDebug.text += "\nMore Days";
                }
                DataOnlineToOffline(loaded);
            }
            //Si en la nube tenemos más niveles desbloqueados pero en este momento estamos con los mismos días (normalmente ninguno), elegimos los datos en la nube igualmente
            else if (loaded.numUnlockedLevels > StaticData.OptionsData.numUnlockedLevels)
            {
                if (textDebug)
                {
                    textDebug.text += "\nMore Levels";
                }
                DataOnlineToOffline(loaded);
            }
            //En cualquier otro caso, tenemos datos más actualizados, así que los subimos a la nube
            else
            {
                // Equal levels with no earlier cloud day also land here, so the local copy
                // overwrites the cloud.
                if (textDebug)
                {
                    textDebug.text += "\nOld Data";
                }
                DataOfflineToOnline();
            }
        }
        else //Si no hay datos, sencillamente subimos los actuales
        {
            if (textDebug)
            {
                textDebug.text += "\nVoid Data";
            }
            DataOfflineToOnline();
        }
    }

    //------------DATA WRITTEN----------

    public void OnDataWritten()
    {
        if (textDebug)
        {
            textDebug.text += "\nData written successfully";
        }
    }
    
    //------------LOGIC-------------

    private void DataOnlineToOffline(StaticData.OptionsJson onlineData)
    {
        // Local data is replaced first; the flags and lists below are reset afterwards so MainMenu
        // rebuilds from the cloud copy.
        StaticData.RewriteData(onlineData);
        if (textDebug)
        {
            textDebug.text += "\nData write to local";
        }
        //Borramos las listas de niveles para que se actualicen
        MainMenu.OnlineDataRecovered = true;
        Nivel.CleanLevelsLists();
        if (Tutorials.Instance != null)
        {
            Tutorials.Instance.ForceBadEnd();
        }
        //Cargamos el menú principal para que se refresquen los datos y se carguen en caché los activos correctos
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
    }

    private void DataOfflineToOnline()
    {
        if (textDebug)
        {
            textDebug.text += "\nAttempting Data write to online";
        }
        //Escribir los datos locales a la nube
        GPG_CloudSaveSystem.Instance.SaveToCloud(JsonUtility.ToJson(StaticData.OptionsData));
    }
}
