/*
 * Builds one replay button for each tutorial recorded as shown in StaticData. Each button is
 * labelled with its localized title and opens that tutorial through Tutorials.Instance, hiding
 * this object while it runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TutorialsInMap : MonoBehaviour {

    public RectTransform LayoutContent;
    public GameObject tutorialButton;

    string titleFormat = "Tutorial{0}.Title";

    private void Awake() {
        foreach (int tutorialNum in StaticData.OptionsData.tutorialsShown) {
            GameObject newButton = Instantiate(tutorialButton,LayoutContent);
            newButton.GetComponentInChildren<Text>().text = AutoLocalizingText.GetString(string.Format(titleFormat, tutorialNum));
            // foreach gives each iteration its own tutorialNum, so each listener opens its own
            // tutorial.
            newButton.GetComponent<Button>().onClick.AddListener(delegate { Tutorials.Instance.ShowTutorial(tutorialNum, this.gameObject); });
        }

        // Height is 50 per child minus 25, so four children give 175. The template is destroyed
        // only afterwards, and Destroy takes effect at frame end.
        LayoutContent.sizeDelta = new Vector2(LayoutContent.sizeDelta.x, LayoutContent.childCount * 50 - 25);

        Destroy(tutorialButton);
    }

}
