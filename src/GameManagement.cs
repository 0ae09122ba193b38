using UnityEngine;

/// <summary>
/// Level clock and end of the level: won when only the player's pingu is left on the platform,
/// lost when it falls. The level ends only once.
/// </summary>
public class GameManagement : MonoBehaviour
{
    public GameObject VictoryScreen;
    public GameObject DefeatScreen;

    int numElementos;
    bool countingTime;
    float time;
    bool gameEnded;
    bool victory;

    void Update()
    {
        // Tiempo escalado: se para con el menú del nivel (timeScale 0).
        if (countingTime)
        {
            time += Time.deltaTime;
        }
    }

    public void SetNumElementos(int n)
    {
        numElementos = n;
    }

    public void StartCountingTime()
    {
        countingTime = true;
    }

    public void OneLessElement()
    {
        numElementos--;
        // Solo queda el pingu del jugador.
        if (numElementos <= 1)
        {
            EndGame(true);
        }
    }

    public void PlayerIsFalling()
    {
        EndGame(false);
    }

    public void PlayerInWater()
    {
        if (victory)
            return;
        ShowLevelInfo();
        DefeatScreen.SetActive(true);
    }

    public bool DidGameEnd()
    {
        return gameEnded;
    }

    void EndGame(bool won)
    {
        if (gameEnded)
            return;
        gameEnded = true;
        countingTime = false;
        victory = won;
        int seconds = (int)time;
        if (won)
        {
            StaticData.SetCurrentLevelRecord(seconds);
            ShowLevelInfo();
            VictoryScreen.SetActive(true);
        }
        if (AnalyticsManager.Instance != null)
            AnalyticsManager.Instance.LevelFinishedEvent(won, seconds);
    }

    void ShowLevelInfo()
    {
        InterfaceMapLevels levelInfo = GameObject.FindGameObjectWithTag("Canvas").GetComponent<InterfaceMapLevels>();
        levelInfo.ShowLevelInfoInGame();
        levelInfo.PanelSelectNivel.SetActive(true);
    }
}
