/*
 * Shows a panel with text that stays fully visible for a while and then fades to transparent,
 * after which the object deactivates itself. Awake records opaque and transparent versions of both
 * colors and starts hidden. PopItUp restarts the cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUp : MonoBehaviour
{
    Image panel;
    Text text;
    Color panelInitialColor;
    Color textInitialColor;
    Color panelFinalColor;
    Color textFinalColor;

    float panelInitialAlpha = 0.8f;
    float textInitialAlpha = 1;
    bool fadeOut;

    float fadeStep;
    float fadeSpeed = 1.1f;
    float timeBeforeStartFading = 1.4f;

    private void Awake() {
        //Cogemos componentes
        panel = GetComponent<Image>();
        text = GetComponentInChildren<Text>();

        panel.raycastTarget = false; //Bloquea la señal de los tactiles, no necesitamos nada de eso aquí
        text.raycastTarget = false;

        //Creamos colores para luego aplicar los cambios
        panelInitialColor = new Color(panel.color.r, panel.color.g, panel.color.b, panelInitialAlpha);
        panelFinalColor = new Color(panel.color.r, panel.color.g, panel.color.b, 0);

        textInitialColor = new Color(text.color.r, text.color.g, text.color.b, textInitialAlpha);
        textFinalColor = new Color(text.color.r, text.color.g, text.color.b, 0);

        //Lo pasamos a 100% transparente
        panel.color = panelFinalColor;
        text.color = textFinalColor;
    }

    private void Update() {
        if (fadeOut) {
            // Unscaled time keeps the fade running while the game is paused or slowed.
            fadeStep += Time.unscaledDeltaTime * fadeSpeed;
            panel.color = Color.Lerp(panelInitialColor, panelFinalColor, fadeStep);
            text.color = Color.Lerp(textInitialColor, textFinalColor, fadeStep);
            if (fadeStep >= 1) {
                fadeOut = false;
                gameObject.SetActive(false);
            }
        }
    }

    public void PopItUp() {
        gameObject.SetActive(true);
        // A negative start holds the initial colors, since Lerp clamps t to 0..1. At fadeSpeed 1.1
        // the hold lasts about 1.27 s and the fade about 0.91 s.
        fadeStep = -timeBeforeStartFading;
        fadeOut = true;
    }
}
