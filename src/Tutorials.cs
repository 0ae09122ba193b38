/*
 * Runs a paged tutorial overlay. ShowTutorial opens a numbered tutorial, hides up to two caller
 * objects and sets its page count; Next and Prev move the page, and UpdateTutorialPage redraws the
 * text, the navigation buttons and an optional 3D model with its aura. LetsGo closes normally,
 * restoring the hidden objects and recording the tutorial as shown, while ForceBadEnd closes
 * without doing either. Other scripts reach it through the static Instance, for example the
 * buttons built by TutorialsInMap.
 */
using UnityEngine;
using UnityEngine.UI;
using DigitalOpus.MB.Core;
using UnityEngine.Events;

public class Tutorials : MonoBehaviour {

    MapBehaviours mapBehaviours;
    InterfaceScript interfaceScript;

    /// <summary>
    /// Objects hidden by ShowTutorial and reactivated by LetsGo; the second is only stored when the
    /// first was given.
    /// </summary>
    GameObject thing1ToDeactiveWhileTutorial;
    GameObject thing2ToDeactiveWhileTutorial;
    public Text InfoText;
    public GameObject PrevBotton;
    public GameObject NextButton;
    public GameObject StartButton;
    public GameObject Aura;

    public GameObject PinguProta;
    public GameObject PinguRojo;
    public GameObject PinguAmarillo;
    public GameObject PinguAzul;
    public GameObject PinguBomba;
    public GameObject PinguNaranja;
    public GameObject PinguRosa;
    public GameObject PinguVerde;
    public GameObject PinguProtaRojo;
    public GameObject Cubito;
    public GameObject CubazoDe2;
    public GameObject CubazoDe3;
    public GameObject CuboBomba;
    public GameObject Congelador;
    public GameObject PelrerexLogo;
    public GameObject RedHeart;
    public GameObject BlueHeart;
    public GameObject SocialNetworks;

    /// <summary>
    /// Current tutorial, its 1-based page and its page count; UpdateTutorialPage reads all three.
    /// </summary>
    int tutorialNum;
    int tutorialPage;
    int totalPages;

    /// <summary>
    /// Model currently shown, or null; Hide3DModel uses it to know what to switch off.
    /// </summary>
    GameObject current3DModel;
    GameObject tutorialsContent;

    public static Tutorials Instance = null;

    /// <summary>
    /// Localization key pattern; for example, tutorial 3 on page 2 gives "Tutorial3.Page2".
    /// </summary>
    string textFormat = "Tutorial{0}.Page{1}";

    #region singleton & awake
    /// <summary>
    /// Only the first instance claims Instance and caches its first child as the panel that is
    /// shown and hidden; any later instance leaves tutorialsContent unset.
    /// </summary>
    void Awake() {
        if (Instance == null) {
            Instance = this;
            tutorialsContent = transform.GetChild(0).gameObject;
        }
    }
    #endregion

    public void ShowTutorial(int tutorialNum, GameObject deactiveThis = null, GameObject deactiveAlsoThis = null) {
        tutorialsContent.SetActive(true);

        if(deactiveThis != null) {
            thing1ToDeactiveWhileTutorial = deactiveThis;
            deactiveThis.SetActive(false);
            if(deactiveAlsoThis != null) {
                thing2ToDeactiveWhileTutorial = deactiveAlsoThis;
                deactiveAlsoThis.SetActive(false);
            }
        }

        this.tutorialNum = tutorialNum;
        tutorialPage = 1;
        // Tutorial numbers outside 0 to 17 keep the previous totalPages. Tutorial 1 gets a sixth
        // page on devices without a gyroscope.
        switch (tutorialNum) {
            case 0: totalPages = 2; break;
            case 1: totalPages = 5; if(!SystemInfo.supportsGyroscope) { totalPages = 6; } break;
            case 2: totalPages = 2; break;
            case 3: totalPages = 2; break;
            case 4: totalPages = 2; break;
            case 5: totalPages = 2; break;
            case 6: totalPages = 3; break;
            case 7: totalPages = 2; break;
            case 8: totalPages = 2; break;
            case 9: totalPages = 5; break;
            case 10: totalPages = 2; break;
            case 11: totalPages = 2; break;
            case 12: totalPages = 2; break;
            case 13: totalPages = 5; break;
            case 14: totalPages = 2; break;
            case 15: totalPages = 3; break;
            case 16: totalPages = 3; break;
            case 17: totalPages = 3; break;
        }

        UpdateTutorialPage();

        // Audio components are looked up again on each open, from the object tagged Scripts,
        // because PlayPopSoundIntoTutorial needs one of them.
        GameObject scripts = GameObject.FindGameObjectWithTag("Scripts");
        mapBehaviours = scripts.GetComponent<MapBehaviours>();
        interfaceScript = scripts.GetComponent<InterfaceScript>();

        PlayPopSoundIntoTutorial();
    }

    /// <summary>
    /// There is no range check here. The page stays within 1..totalPages only because
    /// UpdateTutorialPage hides the Prev and Next buttons at the ends.
    /// </summary>
    public void Next() {
        PlayPopSoundIntoTutorial();
        tutorialPage++;
        UpdateTutorialPage();
    }

    public void Prev() {
        PlayPopSoundIntoTutorial();
        tutorialPage--;
        UpdateTutorialPage();
    }

    /// <summary>
    /// Normal close from the Start button. It restores whatever ShowTutorial hid and records the
    /// tutorial number in StaticData before hiding the panel.
    /// </summary>
    public void LetsGo() {
        PlayPopSoundIntoTutorial();
        Hide3DModel();

        if(thing1ToDeactiveWhileTutorial) {
            thing1ToDeactiveWhileTutorial.SetActive(true);
            thing1ToDeactiveWhileTutorial = null;

            if(thing2ToDeactiveWhileTutorial) {
                thing2ToDeactiveWhileTutorial.SetActive(true);
                thing2ToDeactiveWhileTutorial = null;
            }
        }

        StaticData.NewTutorialShown(tutorialNum);

        tutorialsContent.SetActive(false);
    }

    /// <summary>
    /// Closes an open tutorial without recording it as shown and without reactivating the hidden
    /// objects; their references are simply dropped. Does nothing if the panel is already inactive.
    /// </summary>
    public void ForceBadEnd() {
        if(tutorialsContent.activeSelf) {
            Hide3DModel();

            thing1ToDeactiveWhileTutorial = null;
            thing2ToDeactiveWhileTutorial = null;

            tutorialsContent.SetActive(false);
        }
    }

    void UpdateTutorialPage() {

        InfoText.text = AutoLocalizingText.GetString(string.Format(textFormat, tutorialNum, tutorialPage));

        // Button visibility keeps navigation in range: with totalPages 2, page 1 shows only Next,
        // and page 2 shows Prev and Start.
        PrevBotton.SetActive(tutorialPage > 1);
        NextButton.SetActive(tutorialPage < totalPages);
        StartButton.SetActive(tutorialPage == totalPages);

        GameObject model = null;

        // Most tutorials show their model on every page after the first. Tutorials 1, 15 and 17
        // pick specific pages, while 2, 16 and unlisted numbers show no model.
        switch (tutorialNum) {
            case 0:
                if (tutorialPage == 1) { model = PelrerexLogo; }
                break;
            case 1:
                if (tutorialPage == 2 || tutorialPage == 3) { model = PinguProta; }
                break;
            case 2:
                break;
            case 3:
                if (tutorialPage != 1) { model = RedHeart; }
                break;
            case 4:
                if (tutorialPage != 1) { model = PinguRojo; }
                break;
            case 5:
                if (tutorialPage != 1) { model = Cubito; }
                break;
            case 6:
                if (tutorialPage != 1) { model = CuboBomba; }
                break;
            case 7:
                if (tutorialPage != 1) { model = PinguRosa; }
                break;
            case 8:
                if (tutorialPage != 1) { model = PinguAmarillo; }
                break;
            case 9:
                if (tutorialPage != 1) { model = CubazoDe2; }
                break;
            case 10:
                if (tutorialPage != 1) { model = PinguNaranja; }
                break;
            case 11:
                if (tutorialPage != 1) { model = Congelador; }
                break;
            case 12:
                if (tutorialPage != 1) { model = PinguVerde; }
                break;
            case 13:
                if (tutorialPage != 1) { model = CubazoDe3; }
                break;
            case 14:
                if (tutorialPage != 1) { model = PinguBomba; }
                break;
            case 15:
                if (tutorialPage == 3) { model = PinguProtaRojo; }
                break;
            case 16:
                break;
            case 17:
                if (tutorialPage == 2) { model = BlueHeart; }
                else if (tutorialPage == 3) { model = SocialNetworks; }
                break;
        }

        // The old model is hidden when the page has none or a different one. If the same model
        // stays, it remains active and Show3DModel just sets it again.
        if(model == null || model != current3DModel) {
            Hide3DModel();
        }
        if (model != null) {
            Show3DModel(model);
        }
    }

    void Show3DModel(GameObject model) {
        model.SetActive(true);
        Aura.SetActive(true);
        current3DModel = model;
    }

    /// <summary>
    /// The aura is only switched off together with a tracked model, so it lives exactly as long as
    /// current3DModel is set.
    /// </summary>
    void Hide3DModel() {
        if (current3DModel != null) {
            Aura.SetActive(false);
            current3DModel.SetActive(false);
            current3DModel = null;
        }
    }

    /// <summary>
    /// Prefers MapBehaviours when the Scripts object has one; otherwise it falls back to
    /// InterfaceScript.
    /// </summary>
    void PlayPopSoundIntoTutorial() {
        if (mapBehaviours != null) { mapBehaviours.PlayPopSound(); }
        else { interfaceScript.PlayPopSound(); }
    }
}
