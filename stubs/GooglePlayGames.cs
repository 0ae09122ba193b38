// Stands in for the Google Play Games plug-in: sign-in and saved games, each saved game a file in SavedGamesFolder.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>Folder of the saved games, set by the host.</summary>
        public static string SavedGamesFolder;
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }

        PlayGamesLocalUser user = new PlayGamesLocalUser();
        SavedGameClient savedGame = new SavedGameClient();

        public ILocalUser localUser { get { return user; } }
        public ISavedGameClient SavedGame { get { return savedGame; } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            // The configuration is ignored, so saved games work without EnableSavedGames, which
            // the plug-in needs before its saved-game calls.
            Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
                Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        class PlayGamesLocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                // Sign-in succeeds whenever the network is reachable, with no account, prompt or
                // cancel.
                authenticated = Online();
                callback(authenticated);
            }
        }

        class SavedGameClient : ISavedGameClient
        {
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy strategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                // The data source and conflict strategy are ignored: the open just reports the
                // reachability and sign-in status, and there are no conflicts to resolve.
                callback(Status(), new SavedGameMetadata { Filename = filename });
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback)
            {
                SavedGameRequestStatus status = Status();
                byte[] data = new byte[0];
                if (status == SavedGameRequestStatus.Success)
                {
                    try
                    {
                        string path = Path.Combine(SavedGamesFolder, metadata.Filename);
                        if (File.Exists(path))
                            data = File.ReadAllBytes(path);
                    }
                    catch (Exception)
                    {
                        status = SavedGameRequestStatus.InternalError;
                    }
                }
                callback(status, data);
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                // The metadata update is ignored, so nothing such as a description or played time
                // is stored with the data.
                SavedGameRequestStatus status = Status();
                if (status == SavedGameRequestStatus.Success)
                {
                    try
                    {
                        Directory.CreateDirectory(SavedGamesFolder);
                        File.WriteAllBytes(Path.Combine(SavedGamesFolder, metadata.Filename), data);
                    }
                    catch (Exception)
                    {
                        status = SavedGameRequestStatus.InternalError;
                    }
                }
                callback(status, metadata);
            }

            static SavedGameRequestStatus Status()
            {
                if (!Online())
                    return SavedGameRequestStatus.TimeoutError;
                if (Instance == null || !Instance.user.authenticated)
                    return SavedGameRequestStatus.AuthenticationError;
                return SavedGameRequestStatus.Success;
            }
        }

        class SavedGameMetadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
        }

        static bool Online()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    public enum DataSource { ReadCacheOrNetwork }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success, TimeoutError, AuthenticationError, InternalError }

    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy strategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }
}
