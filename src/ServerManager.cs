/*
 * Keeps a shared list of taken nicks, and of nicks owed a friend reward, in a text file on a web
 * server, read and written as Base64-encoded JSON. Each public operation is a polled state machine
 * over the one state field. The first call starts a download, and later calls return StillWorking
 * until the read and any following write finish. Then a result is returned and state goes back to
 * Nothing. Because the state is shared, only one operation should be polled at a time, and a
 * finished read is consumed by whichever method polls next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerManager : MonoBehaviour
{
    //Referencias
    State state;

    //Internas
    string textFromWWW;
    /// <summary>
    /// Filled by FromJsonOverwrite after each successful download and serialized back whole for
    /// every write, so the server file is replaced, not patched.
    /// </summary>
    ServerData serverData = new ServerData();
    public string url = "http://game-server.example/MiTextoOnline.txt";
    public string urlPHP = "http://game-server.example/WriteScript.php";

    //WWW

    IEnumerator GetTextFromWWW() {
        WWW www = new WWW(url);
        yield return www;
        // Any download error moves state to ConnectionError, which the next poll reports and
        // clears.
        if (www.error != null) {
            ConnectionError();
        }
        else {
            textFromWWW = www.text;
            textFromWWW = SaveLoadData.Decrypt(textFromWWW);
            TextSuccessfullyGotFromWWW();
        }
    }

    IEnumerator WriteTextToWWW(string text) {
        text = SaveLoadData.Encrypt(text);

        // The whole encoded JSON is sent as the txt query parameter of a GET request, escaped for
        // the URL.
        WWW www = new WWW(urlPHP + "?txt=" + WWW.EscapeURL(text));
        yield return www;
        if (www.error != null) {
            ConnectionError();
        }
        else {
            TextSuccessfullyWrittenToWWW();
        }
    }

    void ConnectionError() {
        Debug.Log("Error on connecting to www");
        state = State.ConnectionError;
    }

    void TextSuccessfullyGotFromWWW() {
        JsonUtility.FromJsonOverwrite(textFromWWW, serverData);
        state = State.FinishedReading;
        print(textFromWWW);
    }

    void TextSuccessfullyWrittenToWWW() {
        state = State.FinishedWriting;
    }

    /// <summary>
    /// StillWorking tells the caller to call the same method again on a later frame.
    /// </summary>
    public enum Response { True, False, StillWorking, ConnectionError }

    /// <summary>
    /// Normal path: Nothing, TryingToRead, FinishedReading, then for writing operations
    /// TryingToWrite and FinishedWriting, and back to Nothing.
    /// </summary>
    enum State { Nothing, TryingToRead, FinishedReading, TryingToWrite, FinishedWriting, ConnectionError }

    [System.Serializable]
    class ServerData {
        public List<string> nicksInUse = new List<string>();
        public List<string> pendingNicksToReceiveReward = new List<string>();
    }



    //Public

    /// <summary>
    /// ONLY USED ONCE!!!
    /// </summary>
    public void CleanServer() {
        // Encrypt of an empty string is empty, so the server is sent an empty txt.
        StartCoroutine(WriteTextToWWW(""));
    }

    /// <summary>
    /// Returns True if the nick is not taken. False if it is. You need to save it locally (and to server?) later
    /// </summary>
    public Response CheckNickAvailability(string nick) {
        switch(state) {
            case State.Nothing:
                state = State.TryingToRead;
                StartCoroutine(GetTextFromWWW());
                break;
            case State.TryingToRead:
                break;
            case State.FinishedReading:
                state = State.Nothing;
                // A case-sensitive exact match on the freshly downloaded list decides the answer.
                // Nothing is written.
                return serverData.nicksInUse.Contains(nick) ? Response.False : Response.True;
            case State.ConnectionError:
                state = State.Nothing;
                return Response.ConnectionError;
            default:
                break;
        }
        return Response.StillWorking;
    }

    /// <summary>
    /// Returns True if the nick is not taken and has been registered. False if it is. DOES NOT SAVE LOCALLY
    /// </summary>
    public Response SaveNick(string nick) {
        switch (state) {
            case State.Nothing:
                state = State.TryingToRead;
                StartCoroutine(GetTextFromWWW());
                break;
            case State.TryingToRead:
                break;
            case State.FinishedReading:
                // Read, add and write back form one cycle. A nick already taken ends it with False
                // before any write.
                if (!serverData.nicksInUse.Contains(nick)) {
                    serverData.nicksInUse.Add(nick);
                    state = State.TryingToWrite;
                    StartCoroutine(WriteTextToWWW(JsonUtility.ToJson(serverData)));
                }
                else {
                    state = State.Nothing;
                    return Response.False;
                }
                break;
            case State.TryingToWrite:
                break;
            case State.FinishedWriting:
                state = State.Nothing;
                // Only after the server write succeeds is the nick stored in the local options and
                // saved.
                StaticData.OptionsData.myNick = nick;
                StaticData.SaveOptionsJson();
                return Response.True;
            case State.ConnectionError:
                state = State.Nothing;
                return Response.ConnectionError;
            default:
                break;
        }
        return Response.StillWorking;
    }

    public Response CheckRewardsByFriends() {
        switch (state) {
            case State.Nothing:
                state = State.TryingToRead;
                StartCoroutine(GetTextFromWWW());
                break;
            case State.TryingToRead:
                break;
            case State.FinishedReading:
                state = State.Nothing;
                // Checks whether this player's own nick is on the pending reward list, without
                // changing the list.
                return serverData.pendingNicksToReceiveReward.Contains(
                    StaticData.OptionsData.myNick) ? Response.True : Response.False;
            case State.ConnectionError:
                state = State.Nothing;
                return Response.ConnectionError;
            default:
                break;
        }
        return Response.StillWorking;
    }

    public Response ObtainRewardByFriend() {
        switch (state) {
            case State.Nothing:
                state = State.TryingToRead;
                StartCoroutine(GetTextFromWWW());
                break;
            case State.TryingToRead:
                break;
            case State.FinishedReading:
                if (serverData.pendingNicksToReceiveReward.Contains(
                    StaticData.OptionsData.myNick)) {
                    // Remove drops only the first match, so a nick added twice yields one reward
                    // per completed cycle.
                    serverData.pendingNicksToReceiveReward.Remove(
                        StaticData.OptionsData.myNick);
                    state = State.TryingToWrite;
                    StartCoroutine(WriteTextToWWW(JsonUtility.ToJson(serverData)));
                }
                else {
                    state = State.Nothing;
                    return Response.False;
                }
                break;
            case State.TryingToWrite:
                break;
            case State.FinishedWriting:
                state = State.Nothing;
                // The 8 blue hearts are granted only after the removal has been written to the
                // server.
                StaticData.OptionsData.numBlueHearts += 8;
                StaticData.SaveOptionsJson();
                return Response.True;
            case State.ConnectionError:
                state = State.Nothing;
                return Response.ConnectionError;
            default:
                break;
        }
        return Response.StillWorking;
    }

    public void GiveRewardToFriend() {
        switch (state) {
            case State.Nothing:
                state = State.TryingToRead;
                StartCoroutine(GetTextFromWWW());
                break;
            case State.TryingToRead:
                break;
            case State.FinishedReading:
                // Adds the friend's nick with no duplicate check, so each completed call queues
                // another reward.
                serverData.pendingNicksToReceiveReward.Add(StaticData.OptionsData.nickOfMyFriend);
                state = State.TryingToWrite;
                StartCoroutine(WriteTextToWWW(JsonUtility.ToJson(serverData)));
                break;
            case State.TryingToWrite:
                break;
            case State.FinishedWriting:
                state = State.Nothing;
                StaticData.OptionsData.nickOfMyFriend = string.Empty;
                StaticData.SaveOptionsJson();
                break;
            case State.ConnectionError:
                state = State.Nothing;
                // A connection error ends the loop silently and leaves nickOfMyFriend set, so a
                // later call can retry.
                break;
            default:
                break;
        }
        // Unlike the other operations, this one polls itself by re-invoking after Time.deltaTime
        // until state returns to Nothing.
        if (state != State.Nothing) {
            Invoke("GiveRewardToFriend", Time.deltaTime);
        }
    }
}
