// The start: plays the engine's part for the game's scripts. It sets up the phone, starts the game
// server stand-in, registers a builder for each scene, loads MainMenu and reads device commands.
using System;
using System.IO;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static GameServer Server;

    public static void Main(string[] args)
    {
        string data = "device-data", server = "game-server.txt";
        SystemLanguage language = SystemLanguage.English;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--server") server = args[i + 1];
            else if (args[i] == "--lang") language = Enum.TryParse(args[i + 1], true, out SystemLanguage l) ? l : SystemLanguage.Unknown;
        }
        Start(data, language, server);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            Device.Run(line);
        Server.Stop();
    }

    /// <summary>An Android phone with a gyroscope, an accelerometer and internet, its storage in <paramref name="data"/>;
    /// the game server keeps its text in <paramref name="server"/>.</summary>
    public static void Start(string data, SystemLanguage language, string server)
    {
        data = Path.GetFullPath(data);
        Directory.CreateDirectory(Path.Combine(data, "cloud"));
        // The save file goes beside persistentDataPath, in the device folder itself.
        Application.persistentDataPath = Path.Combine(data, "files");
        Application.dataPath = Path.Combine(data, "Data");
        Application.systemLanguage = language;
        PlayGamesPlatform.SavedGamesFolder = Path.Combine(data, "cloud");

        Server = GameServer.Start(server);
        GlobalDateTime.url = Server.BaseUrl + "MiTextoOnline.txt";

        // The project's layer collision matrix: cubes don't touch the water trigger.
        Physics.IgnoreLayerCollision(Scenes.CubeLayer, Scenes.WaterLayer);
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
    }
}
