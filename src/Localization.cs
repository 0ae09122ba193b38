using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts from Resources/Localization.txt, tab separated: the first line names the key column and
/// one column per language, then one line per key.
/// </summary>
public static class Localization
{
    static List<string> languages;
    static Dictionary<string, string[]> texts;

    public static void Initialize()
    {
        languages = new List<string>();
        texts = new Dictionary<string, string[]>();
        string[] lines = Resources.Load<TextAsset>("Localization").text.Split('\n');
        languages.AddRange(lines[0].TrimEnd('\r').Split('\t'));
        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = lines[i].TrimEnd('\r').Split('\t');
            texts[cells[0]] = cells;
        }
    }

    /// <summary>
    /// The key itself for a language without a column, null for a key not in the table, empty for
    /// a key without text in that language.
    /// </summary>
    public static string GetString(string language, string key)
    {
        if (texts == null)
            Initialize();
        int column = languages.IndexOf(language);
        if (column < 1)
            return key;
        string[] cells;
        if (!texts.TryGetValue(key, out cells))
            return null;
        return column < cells.Length ? cells[column] : string.Empty;
    }
}
