using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The engine is static: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program as a new phone would: every static as the process starts, a fresh
/// device folder, the console captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    static List<(FieldInfo field, object value)> initial;
    static readonly MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    readonly TextWriter console = Console.Out;
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter Output = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(Output);
        Restart();
    }

    /// <summary>As if the process started again: the statics go back to their first values.</summary>
    protected static void Restart()
    {
        Program.Server?.Stop();
        initial ??= new[] { typeof(StaticData).Assembly, typeof(Program).Assembly }
            .SelectMany(a => a.GetTypes()).Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .Select(f => (f, Copy(f.GetValue(null)))).ToList();
        foreach (var (field, value) in initial) field.SetValue(null, Copy(value));
    }

    // Collections and the game's own objects are copied, so no test sees another's changes.
    static object Copy(object value)
    {
        if (value is Array array) return array.Clone();
        if (value is IEnumerable items && !(value is string) && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), items);
        if (value != null && value.GetType().Assembly == typeof(StaticData).Assembly) return clone.Invoke(value, null);
        return value;
    }

    public void Dispose()
    {
        Program.Server?.Stop();
        Console.SetOut(console);
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }

    /// <summary>A start of the phone whose storage is <paramref name="data"/> (this test's own by default); all phones share one game server.</summary>
    protected void Start(SystemLanguage language = SystemLanguage.English, string data = null)
    {
        Program.Server?.Stop();
        Program.Start(data ?? Data, language, Path.Combine(Data, "game-server.txt"));
    }

    /// <summary>A returning player: the saved options as <paramref name="change"/> leaves them, then <paramref name="scene"/>.</summary>
    protected void Returning(int levelsBeaten, string scene, Action<StaticData.OptionsJson> change = null)
    {
        Start();
        Options.levelsTimes = Enumerable.Repeat(5, levelsBeaten).ToList();
        Options.lastLevelPlayedNum = levelsBeaten;
        Options.tutorialsShown = Enumerable.Range(0, 18).ToList();
        Options.rateUsShown = true;
        change?.Invoke(Options);
        StaticData.SaveOptionsJson();
        Run("frames 40", "load " + scene, "frames 2");
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) Device.Run(command);
    }

    protected static StaticData.OptionsJson Options => StaticData.OptionsData;
    protected static string Scene => SceneManager.GetActiveScene().name;
    protected static GameObject Find(string name) => Device.Find(name, true);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static string TextOf(string name) => Get<Text>(name).text;
    protected static bool Active(string name) => Find(name)?.activeInHierarchy == true;

    protected static bool OnScreen(string name) => Device.OnScreen(Find(name));

    /// <summary>The options as the device file holds them.</summary>
    protected StaticData.OptionsJson Saved(string data = null)
    {
        string file = SaveLoadData.Decrypt(File.ReadAllLines(Path.Combine(data ?? Data, "a0j5l0o5"))[0]);
        var saved = new StaticData.OptionsJson();
        JsonUtility.FromJsonOverwrite(file.Substring(file.IndexOf('$') + 1), saved);
        return saved;
    }
}
