/*
 * Reads and writes one string as UTF-8 bytes in a single Google Play Games saved game. Both
 * LoadFromCloud and SaveToCloud first go through OpenSavedGame, whose callback carries on with the
 * read or the commit on the opened game. A failure at the open, read or write step is only logged
 * and the chain stops there. SavedGamesManager therefore hears back only on success, through
 * OnDataLoaded with the decoded text or OnDataWritten.
 */
using System;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

/// <summary>
/// Persistent singleton that keeps the options JSON in the cloud as one saved game of Google Play
/// Games, and hands the results on to SavedGamesManager.
/// </summary>
public class GPG_CloudSaveSystem : MonoBehaviour
{
    public static GPG_CloudSaveSystem Instance = null;

    const string savedGameName = "OptionsJson";

    void Awake()
    {
        // Any later copy destroys its own object, so Instance stays the first one loaded and only
        // it reaches the saved game.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
    }

    public void LoadFromCloud()
    {
        OpenSavedGame((ISavedGameMetadata game) =>
        {
            PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, (SavedGameRequestStatus status, byte[] data) =>
            {
                if (status != SavedGameRequestStatus.Success)
                {
                    Debug.Log("Cloud read failed: " + status);
                    return;
                }
                // The bytes are decoded as UTF-8, the same encoding SaveToCloud commits with, so
                // saved text round-trips unchanged.
                SavedGamesManager.Instance.OnDataLoaded(Encoding.UTF8.GetString(data));
            });
        });
    }

    public void SaveToCloud(string json)
    {
        OpenSavedGame((ISavedGameMetadata game) =>
        {
            // An empty metadata update changes only the data bytes, not the description or played
            // time.
            SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder().Build();
            PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, update, Encoding.UTF8.GetBytes(json), (SavedGameRequestStatus status, ISavedGameMetadata written) =>
            {
                if (status != SavedGameRequestStatus.Success)
                {
                    Debug.Log("Cloud write failed: " + status);
                    return;
                }
                SavedGamesManager.Instance.OnDataWritten();
            });
        });
    }

    void OpenSavedGame(Action<ISavedGameMetadata> onOpened)
    {
        // The plug-in settles version conflicts itself by keeping the one with the longest played
        // time, and ReadCacheOrNetwork lets a cached copy answer.
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(savedGameName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (SavedGameRequestStatus status, ISavedGameMetadata game) =>
        {
            if (status != SavedGameRequestStatus.Success)
            {
                Debug.Log("Cloud open failed: " + status);
                return;
            }
            onOpened(game);
        });
    }
}
