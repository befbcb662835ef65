/*
 * Sends minigame scores to the server and fetches friend or global rankings, all through static
 * methods. Each call builds an access-token header and a small JSON body by string concatenation,
 * and requests go out only when web saving is on. Ranking requests always end by passing the
 * caller a list, which is empty when saving is local or the request fails, so callers can use a
 * single code path.
 */
using System;
using UnityEngine;
using System.Net;
using System.Collections.Generic;

public class ServerRequestMinigames : MonoBehaviour
{

    //******************************
    //**** INTEGRACIÓN AL SERVER ***
    //******************************
    #region BACK
    public static void Save(MiniGameType minigameName, int score, Action onSuccess = null, Action onFail = null)
    {
        // In local save mode no request is made, and neither onSuccess nor onFail runs.
        if (Configuration._Instance._IsWebSaved)
        {
            WebHeaderCollection headers = new WebHeaderCollection();
            headers.Add("access-token:" + LogConfiguration.instance.Ptoken);

            // For a score of 120 the body reads {"nameHash":"NAME","minigame":"GAME","score":120};
            // the score is written as a bare number and the other two values as quoted strings.
            Rest._Instance.POST("saveScore",
            "{" +
                "\"nameHash\":" + "\"" + PlayerName + "\"" + "," +
                "\"minigame\":" + "\"" + minigameName.ToString() + "\"" + "," +
                "\"score\":" + score +
            "}",
            (obj) =>
            {
                Debug.Log("Saved score: 200");
                onSuccess?.Invoke();
            },
            (obj) =>
            {
                Debug.Log("Saved score Error: " + (string)obj);
                ErrorReceiver.ViewError((string)obj);
                onFail?.Invoke();
            }, headers, 5);
        }
    }

    public static void GetFriends(MiniGameType minigameName, Action<List<string[]>> onFinish = null)
    {
        Request(minigameName, true, onFinish);
    }

    public static void GetGlobal(MiniGameType minigameName, Action<List<string[]>> onFinish = null)
    {
        Request(minigameName, false, onFinish);
    }

    private static void Request(MiniGameType minigameName, bool isFriends, Action<List<string[]>> onFinish = null)
    {
        // Created before the branch so that every exit path passes the same list to onFinish.
        List<string[]> usersAndScores = new List<string[]>();
        if (Configuration._Instance._IsWebSaved)
        {
            // Create headers
            WebHeaderCollection headers = new WebHeaderCollection();
            headers.Add("access-token:" + LogConfiguration.instance.Ptoken);

            Rest._Instance.POST(isFriends ? "getFriendsRanking" : "getGlobalRanking",
            "{" +
                "\"nameHash\":" + "\"" + PlayerName + "\"" + "," +
                "\"minigame\":" + "\"" + minigameName.ToString() + "\"" +
            "}",
            (obj) =>
            {
                Debug.Log(isFriends ? "Loaded friends: 200" : "Loaded world: 200");
                Debug.Log((string)obj);
                Debug.Log("POSTED {" +
                                "\"nameHash\":" + "\"" + PlayerName + "\"" + "," +
                                "\"minigame\":" + "\"" + minigameName.ToString() + "\"" +
                          "}");
                var response = Rest.ToDicitionary((string)obj);

                // Each item in body is itself a JSON object read as a dictionary; a missing name,
                // score or rank key makes the indexer throw KeyNotFoundException.
                List<string> users = Rest.ToList(response["body"]);
                foreach (string user in users)
                {
                    Dictionary<string, string> userDict = Rest.ToDicitionary(user);
                    // Each entry is ordered name, score, rank, e.g. {"NAME#0001", "120", "3"}, and
                    // all three values stay strings.
                    usersAndScores.Add(new string[] { userDict["name"], userDict["score"], userDict["rank"] });
                }
                onFinish?.Invoke(usersAndScores);
            },
            (obj) =>
            {
                // On failure
                Debug.Log((isFriends ? "Loaded friends Error: " : "Loaded world Error: ") + (string)obj);
                ErrorReceiver.ViewError((string)obj);
                // On failure the list is still passed on, with no entries in it.
                onFinish?.Invoke(usersAndScores);
            }, headers, 5);
        }
        else
        {
            onFinish?.Invoke(usersAndScores);
        }
    }

    public static string PlayerName
    {
        get
        {
            // Reads the personalization name only in web mode; the local fallback keeps the
            // "name#number" shape that RankingSlot splits at '#'.
            return Configuration._Instance._IsWebSaved ? LogConfiguration.instance.Ppersonalization.name : "Local Save#0000";
        }
    }

    #endregion
}
