/*
 * Replaces a UI Text's content in Awake with its translation, using the original text as the
 * Localization key. The language comes from the system language on first read, and that first read
 * also initializes Localization. Lookups fall back to English, then to the key itself.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public class AutoLocalizingText : MonoBehaviour
{
    private static string _gameLanguage;
    private static string defaultLanguage = "English";

    /// <summary>
    /// Lazy getter: the first read runs Initialize, which sets the value.
    /// </summary>
    public static string gameLanguage
    {
        get
        {
            if (_gameLanguage == null)
            {
                Initialize();
            }
            return _gameLanguage;
        }
        set
        {
            _gameLanguage = value;
        }
    }

    void Awake()
    {
        UnityEngine.UI.Text text = GetComponent<UnityEngine.UI.Text>();

        if (text != null)
        {
            text.text = GetString(text.text);
        }
    }

    private static void Initialize()
    {
        gameLanguage = Application.systemLanguage.ToString();

        Localization.Initialize();
    }

    public static string GetString(string key)
    {
        string result = Localization.GetString(gameLanguage, key);

        // A result equal to the key switches the shared gameLanguage to English for every later
        // lookup, not just this one.
        if (result == key) // LANGUAGE NOT WORKING
        {
            gameLanguage = defaultLanguage;
            result = Localization.GetString(gameLanguage, key);
        }

        // An empty or null result retries with English without changing gameLanguage.
        if (result == string.Empty || result == null) // Oversea's lenguage not implemented
        {
            result = Localization.GetString(defaultLanguage, key);
        }

        // If there isn't a translation to the key, return it
        if (result == string.Empty || result == null)
        {
            result = key;
        }
        else
            result = ReplaceSpecials(result);

        return result;
    }

    /// <summary>
    /// Turns literal backslash-n pairs into real line breaks.
    /// </summary>
    private static string ReplaceSpecials(string text)
    {
        if (text != null && text.Length > 0)
        {
            text = text.Replace("\\n", "\n");
        }
        return text;
    }
};
