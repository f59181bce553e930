/*
 * Builds BestHTTP requests for the game server and runs a repeating poll that refreshes the
 * logged-in user's games. Each static builder aims its request at baseURL, and most add gameId and
 * the API version. Each routes the reply through OnReturnRequest, which turns it into a
 * ServerResponse for the caller's callback. Requests are returned unsent, so callers send them.
 * The instance, set in Awake, owns the poll coroutine and its interval in seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using System;
using UnityEngine.Networking;

/// <summary>
/// Passed to every callback: json is set only on success, and message holds text only on failure
/// (it is empty on success).
/// </summary>
public class ServerResponse
{
    public bool isSuccess;
    public string message;
    public JSONWrapper json;
}

public class ServerManager : MonoBehaviour
{
    /// <summary>
    /// Seconds. Awake sets the interval to the default, and SetPollInterval never lets it fall
    /// below the minimum.
    /// </summary>
    private const float DEFAULT_POLL_INTERVAL = 15;
    private const float MINIMUM_POLL_INTERVAL = 5;

    private UnityEngine.Coroutine pollCo;
    /// <summary>
    /// Guards StartPolling against starting a second loop.
    /// </summary>
    private bool isPolling;

    private float pollInterval = MINIMUM_POLL_INTERVAL;
    
    private void Awake()
    {
        instance = this;
        pollInterval = DEFAULT_POLL_INTERVAL;
    }

    /// <summary>
    /// Takes milliseconds and clamps the result at 5 s: 2000 becomes 2 s and is raised to 5, while
    /// 30000 becomes 30 s.
    /// </summary>
    public void SetPollInterval(float intervalMilliseconds)
    {
        pollInterval = intervalMilliseconds / 1000f;

        if (pollInterval < MINIMUM_POLL_INTERVAL)
        {
            pollInterval = MINIMUM_POLL_INTERVAL;
        }

        //restart poll if it was happening
        isPolling = false;
        // Clearing the flag makes StartPolling stop any running loop and start a new one with the
        // new interval, whether or not polling had been started.
        StartPolling();
    }

    public void StartPolling()
    {
        if (isPolling)
        {
            return;
        }

        isPolling = true;

        if (pollCo != null)
        {
            StopCoroutine(pollCo);
        }

        pollCo = StartCoroutine(CoPoll(pollInterval));
    }

    /// <summary>
    /// Waits before the first refresh, so nothing is fetched the moment polling starts. The delay
    /// is fixed for the loop's lifetime, which is why interval changes restart the loop. Refreshes
    /// run only for a logged-in user, and the loop runs until its coroutine is stopped.
    /// </summary>
    private IEnumerator CoPoll(float delay)
    {
        while (true)
        {
            yield return new WaitForSeconds(delay);

            if (DoomstarUser.me.IsLoggedIn())
            {
                DoomstarUser.me.RefreshAllGames(true);
            }
        }
    }

    public static HTTPRequest Register(string email, string username, string password, Action<ServerResponse> responseFunc = null)
    {
        // The reply is wrapped by OnReturnRequest; a null responseFunc is allowed because it is
        // only invoked with ?.Invoke.
        HTTPRequest req = new HTTPRequest(new Uri(baseURL + "register"), HTTPMethods.Post, (retRequest, retResponse) =>
        {
            OnReturnRequest(retRequest, retResponse, responseFunc);
        });
        req.AddField("Username", username);
        req.AddField("Email", email);
        req.AddField("Password", password);
        return req;
    }

    public static HTTPRequest Login(string email, string password, Action<ServerResponse> responseFunc = null)
    {
        HTTPRequest req = new HTTPRequest(new Uri(baseURL + "login"), HTTPMethods.Post, (retRequest, retResponse) =>
        {
            OnReturnRequest(retRequest, retResponse, responseFunc);
        });
        // Null credentials are sent as empty strings rather than being left out.
        req.AddField("email", email ?? string.Empty);
        req.AddField("password", password ?? string.Empty);
        req.AddField("v", ResourceSingleton<DoomstarSettings>.Instance.apiVersion.ToString());

        return req;
    }

    public static HTTPRequest LoginSteam(string steamId, string steamUsername, Action<ServerResponse> responseFunc = null)
    {
        HTTPRequest req = new HTTPRequest(new Uri(baseURL + "login_steamId"), HTTPMethods.Post, (retRequest, retResponse) =>
        {
            OnReturnRequest(retRequest, retResponse, responseFunc);
        });

        req.AddField("SteamID", steamId);
        req.AddField("Username", steamUsername);
        req.AddField("v", ResourceSingleton<DoomstarSettings>.Instance.apiVersion.ToString());

        return req;
    }

    public static IEnumerator SimpleLoginSteam(string steamId, string steamUsername)
    {
        // A GET through the legacy WWW API with the username URL-escaped. The reply is only
        // logged, never parsed, and the method must be run as a coroutine.
        var url = baseURL + "login_steamId?SteamID=" + steamId + "&Username=" + Uri.EscapeDataString(steamUsername) + "&v=" + ResourceSingleton<DoomstarSettings>.Instance.apiVersion;
        Debug.Log(url);
        WWW www = new WWW(url);
        yield return www;

        if (www.error == null)
        {
            Debug.Log("SimpleLoginSteam - SUCCESS:" + www.text);
        }
        else
        {
            Debug.Log("SimpleLoginSteam - ERROR:" + www.error);
        }
        www.Dispose();
    }

    public static HTTPRequest RequestNotificationsSteam(int userId, Action<ServerResponse> responseFunc = null)
    {
        string urlFetchAll = baseURL + "request_notifications/" + gameId + "?user_id=" + userId + "&v=" + ResourceSingleton<DoomstarSettings>.Instance.apiVersion;

        HTTPRequest req = new HTTPRequest(new Uri(urlFetchAll), HTTPMethods.Get, (retRequest, retResponse) =>
        {
            OnReturnRequest(retRequest, retResponse, responseFunc);
        });

        return req;
    }

    public static HTTPRequest FetchAllOpenGames(Action<ServerResponse> responseFunc)
    {
        // Unlike the other list call, this one carries no user id and no version.
        string urlFetchAll = baseURL + "list_open/" + gameId;

        HTTPRequest req = new HTTPRequest(new Uri(urlFetchAll), HTTPMethods.Get, (retRequest, retResponse) =>
        {
            OnReturnRequest(retRequest, retResponse, responseFunc);
        });

        return req;
    }

    public static HTTPRequest FetchAllUserGames(int userId, Action<ServerResponse> responseFunc)
    {
        string urlFetchAll = baseURL + "list_my_active/" + gameId + "?user_id=" + userId + "&v=" + ResourceSingleton<DoomstarSettings>.Instance.apiVersion;

        HTTPRequest req = new HTTPRequest(new Uri(urlFetchAll), HTTPMethods.Get, (retRequest, retResponse) =>
        {
            OnReturnRequest(retRequest, retResponse, responseFunc);
        });

        return req;
    }

    public static HTTPRequest CreateGame(int userId, Action<ServerResponse> responseFunc)
    {
        string url = baseURL + "create_match/" + gameId + "?user_id=" + userId + "&v=" + ResourceSingleton<DoomstarSettings>.Instance.apiVersion;

        HTTPRequest req = new HTTPRequest(new Uri(url), HTTPMethods.Get, (retRequest, retResponse) =>
        {
            OnReturnRequest(retRequest, retResponse, responseFunc);
        });

        return req;
    }

    public static HTTPRequest CreatePrivateGame(int userId, Action<ServerResponse> responseFunc)
    {
        string url = baseURL + "create_match_private/" + gameId + "?user_id=" + userId + "&v=" + ResourceSingleton<DoomstarSettings>.Instance.apiVersion;
        Debug.Log(url);
        HTTPRequest req = new HTTPRequest(new Uri(url), HTTPMethods.Get, (retRequest, retResponse) =>
        {
            OnReturnRequest(retRequest, retResponse, responseFunc);
        });

        return req;
    }

    public static HTTPRequest JoinPrivateGame(int userId, string password, Action<ServerResponse> responseFunc)
    {
        // The password is escaped with Uri.EscapeDataString so characters such as & or = can't
        // split the query string.
        HTTPRequest req = new HTTPRequest(
            new Uri(baseURL + "join_match/" + gameId + "/?password=" + Uri.EscapeDataString(password) + "&user_id=" + userId + "&v=" + ResourceSingleton<DoomstarSettings>.Instance.apiVersion),
            HTTPMethods.Get,
            (retRequest, retResponse) =>
            {
                OnReturnRequest(retRequest, retResponse, responseFunc);
            });

        return req;
    }

    public static HTTPRequest JoinGame(int userId, int matchId, Action<ServerResponse> responseFunc)
    {
        // Uses the same endpoint as JoinPrivateGame but selects the match by id instead of by
        // password.
        HTTPRequest req = new HTTPRequest(
            new Uri(baseURL + "join_match/" + gameId + "/?match_id=" + matchId + "&user_id=" + userId + "&v=" + ResourceSingleton<DoomstarSettings>.Instance.apiVersion),
            HTTPMethods.Get,
            (retRequest, retResponse) => {
                OnReturnRequest(retRequest, retResponse, responseFunc);
            });

        return req;
    }

    public static HTTPRequest LoadGame(int matchId, string steamSessionId = "", Action<ServerResponse> responseFunc = null)
    {
        // The match id goes in the path and the session id in the query; the default empty session
        // id still sends the parameter, with no value.
        HTTPRequest req = new HTTPRequest(
            new Uri(baseURL + "get/" + gameId + "/" + matchId + "?steam_session_id=" + steamSessionId),
            HTTPMethods.Get,
            (retRequest, retResponse) => {
                OnReturnRequest(retRequest, retResponse, responseFunc);
            });

        return req;
    }

    public static HTTPRequest SubmitGameMove(int userId, int matchId, string matchJson, int nextPlayerTurnId, int winnerId, Action<ServerResponse> responseFunc)
    {
        Debug.Log("SubmitGameMove---matchId:" + matchId + ", nextPlayerTurnId:" + nextPlayerTurnId);

        HTTPRequest req = new HTTPRequest(new Uri(baseURL + "submit"), HTTPMethods.Post, (retRequest, retResponse) =>
        {
            OnReturnRequest(retRequest, retResponse, responseFunc);
        });
        req.AddField("UserID", userId.ToString());
        req.AddField("GameID", gameId.ToString());
        req.AddField("MatchID", matchId.ToString());
        req.AddField("Data", matchJson);
        req.AddField("NextTurn", nextPlayerTurnId.ToString());
        // WinnerID is sent only for values above -2: -1 is sent as "-1", while -2 or lower leaves
        // the field out.
        if (winnerId > -2) req.AddField("WinnerID", winnerId.ToString());
        req.AddField("v", ResourceSingleton<DoomstarSettings>.Instance.apiVersion.ToString());

        return req;
    }

    /// <summary>
    /// Maps each reply to one of three outcomes. No response gives "Server error". Status 200 is
    /// parsed as JSON and judged by its "success" flag, where a missing flag counts as false. Any
    /// other status gives a message such as "HTTP error 404,msg:Not Found".
    /// </summary>
    protected static void OnReturnRequest(HTTPRequest retRequest, HTTPResponse retResponse, Action<ServerResponse> responseFunc)
    {
        if (retResponse == null)
        {
            responseFunc?.Invoke(new ServerResponse() { isSuccess = false, message = "Server error" });
        }
        else if (retResponse.StatusCode == 200)
        {
            JSONWrapper jsonWrapper = new JSONWrapper(retResponse.DataAsText);
            var isSuccess = jsonWrapper.GetBool("success", false);

            if (isSuccess)
            {
                responseFunc?.Invoke(new ServerResponse() { isSuccess = true, message = string.Empty, json = jsonWrapper });
            }
            else
            {
                // With no "message" field, the fallback is "Unknown Error" followed directly by
                // the raw body, with no separator.
                responseFunc?.Invoke(new ServerResponse() { isSuccess = false, message = jsonWrapper.GetString("message", "Unknown Error" + retResponse.DataAsText) });
            }
        }
        else
        {
            responseFunc?.Invoke(new ServerResponse() { isSuccess = false, message = "HTTP error " + retResponse.StatusCode + ",msg:" + retResponse.Message });
        }
    }

    /// <summary>
    /// The address comes from the GAME_SERVER_URL environment variable when it is set. Endpoint
    /// names are appended directly, so the value needs a trailing slash.
    /// </summary>
    private static string baseURL = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://game-server.example/api/";
    /// <summary>
    /// Placed in the URL path or the GameID field of most requests.
    /// </summary>
    private static int gameId = 2;
    /// <summary>
    /// Set in Awake, so it is null until this component has woken.
    /// </summary>
    public static ServerManager instance
    {
        get;
        private set;
    }
}
