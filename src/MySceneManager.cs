/*
 * Scene loading behind a loading canvas, plus button handlers that open or close UI windows. Some
 * of those handlers also toggle pause on TouchOnMap.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MySceneManager : MonoBehaviour {

    public GameObject CanvasLoading;

    private GameObject myCanvasLoading;
    private string sceneToLoad;

    private TouchOnMap touchOnMap;
    private MapBehaviours mapBehaviours;

    private void Awake()
    {
        // Resets the time scale whenever this scene starts.
        Time.timeScale = 1;
        myCanvasLoading = Instantiate(CanvasLoading);
        myCanvasLoading.SetActive(false);
        // Moves the canvas to the end of its siblings.
        myCanvasLoading.transform.SetAsLastSibling();
    }

    public void LoadSceneWithLoadingScreen(string sceneName)
    {
        myCanvasLoading.SetActive(true);

        sceneToLoad = sceneName;
        // Loading is deferred by 0.1 s so the activated loading canvas is shown before the
        // blocking load.
        Invoke("LoadTheScene", .1f);

    }

    private void LoadTheScene()
    {
        SceneManager.LoadScene(sceneToLoad);
    }

    public void CloseWindowButton(GameObject window)
    {
        window.SetActive(false);
    }
    public void OpenWindowButton(GameObject window)
    {
        window.SetActive(true);
    }

    public void CloseWindowAndDespauseButton(GameObject window)
    {
        touchOnMap.Pause = false;
        window.SetActive(false);
    }

    public void OpenWindowAndPauseButton(GameObject window)
    {
        // touchOnMap and mapBehaviours are assigned only here, so CloseWindowAndDespauseButton
        // needs this method to have run first.
        if (touchOnMap == null)
        {
            touchOnMap = GetComponent<TouchOnMap>();
            mapBehaviours = GetComponent<MapBehaviours>();
        }
        touchOnMap.Pause = true;
        mapBehaviours.PlayPopSound();
        window.SetActive(true);
    }
}
