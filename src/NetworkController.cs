using System;
using System.Collections;
using System.Globalization;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game's client for its own server: connection check, server time, best score and
/// leaderboard, and the statistics calls. Every call is a coroutine over UnityWebRequest and ends
/// in its callback; a failed request is logged and reported as offline (or not answered at all
/// when there is nothing to hand back). The player is known to the server by a registration id
/// made on the first call and kept in the profile.
/// </summary>
public class NetworkController : MonoBehaviour
{
    #region Fields

    private const string PING_PATH = "/ping";
    private const string TIME_PATH = "/time";
    private const string SCORE_PATH = "/score";
    private const string LEADERBOARD_PATH = "/leaderboard";
    private const string STATISTICS_PATH = "/statistics/";

    /// <summary>
    /// Seconds a request may take before it counts as failed.
    /// </summary>
    private const int TIMEOUT = 5;

    /// <summary>
    /// The game server's address, set in the scene.
    /// </summary>
    [SerializeField]
    private string _serverUrl = "http://127.0.0.1:5080";

    #endregion

    #region Properties

    /// <summary>
    /// Set in Awake; the scene's NetworkController must exist before the profile sends anything.
    /// </summary>
    public static NetworkController Instance { get; private set; }

    /// <summary>
    /// 1 Android, 2 iOS, 0 anything else (editor, desktop).
    /// </summary>
    public static int GetPlatform
    {
        get
        {
#if UNITY_ANDROID
            return 1;
#elif UNITY_IOS
            return 2;
#else
            return 0;
#endif
        }
    }

    /// <summary>
    /// The profile's registration id, created once as a random GUID.
    /// </summary>
    private static string PlayerId
    {
        get
        {
            if (string.IsNullOrEmpty(PlayerProfile.RegistrationId))
            {
                PlayerProfile.RegistrationId = Guid.NewGuid().ToString("N");
            }
            return PlayerProfile.RegistrationId;
        }
    }

    #endregion

    #region UnityEngine

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    #endregion

    #region Requests

    /// <summary>
    /// With showWindow, being offline also opens the No Internet window before the callback runs.
    /// </summary>
    public void CheckInternetConnection(bool showWindow, Action<bool> callback)
    {
        StartCoroutine(Send<string>(UnityWebRequest.Get(Url(PING_PATH)), null, text =>
        {
            callback?.Invoke(true);
        }, () =>
        {
            if (showWindow)
            {
                UIController.OpenWindow(eWindowName.NoInternetConnection);
            }
            callback?.Invoke(false);
        }));
    }

    /// <summary>
    /// The callback gets the server's UTC time; it is not called when the server cannot be
    /// reached.
    /// </summary>
    public void GetServerTime(Action<DateTime> callback)
    {
        StartCoroutine(Send(UnityWebRequest.Get(Url(TIME_PATH)), ReadTime, callback, null));
    }

    /// <summary>
    /// Top rows high to low; index is this player's row in them, or -1.
    /// </summary>
    public void GetLeaderboard(Action<LeaderboardData> callback)
    {
        StartCoroutine(Send(UnityWebRequest.Get(Url(LEADERBOARD_PATH) + "?id=" + Uri.EscapeDataString(PlayerId)),
            JsonMapper.ToObject<LeaderboardData>, callback, null));
    }

    /// <summary>
    /// Sends the best score as it is shown (times ten) under the player's name. A player without
    /// a name is not on the leaderboard, so nothing is sent until a name is saved.
    /// </summary>
    public void SendBestScore()
    {
        if (string.IsNullOrEmpty(PlayerProfile.UserName))
        {
            return;
        }

        WWWForm form = PlayerForm();
        form.AddField("name", PlayerProfile.UserName);
        form.AddField("score", (10 * PlayerProfile.BestScore).ToString());
        StartCoroutine(Send<string>(UnityWebRequest.Post(Url(SCORE_PATH), form), null, null, null));
    }

    #endregion

    #region Statistics

    public void SendOpenedPlanetStatistics()
    {
        WWWForm form = PlayerForm();
        form.AddField("planets", PlayerProfile.PassedPlanetsCount.ToString());
        SendStatistics("planet", form);
    }

    public void SendOpenedShipStatistics(eShipName ship)
    {
        WWWForm form = PlayerForm();
        form.AddField("ship", ship.ToString());
        SendStatistics("ship", form);
    }

    /// <summary>
    /// The id is kept in the profile once the server has it, so it is sent again only when it
    /// changes.
    /// </summary>
    public void SendAdvertisingId(string advertisingId, int idType)
    {
        WWWForm form = PlayerForm();
        form.AddField("advertisingId", advertisingId);
        form.AddField("type", idType.ToString());
        StartCoroutine(Send<string>(UnityWebRequest.Post(Url(STATISTICS_PATH + "advertising"), form), null, text =>
        {
            PlayerProfile.AdvertisingId = advertisingId;
        }, null));
    }

    public void SendPaymentStatistics(string currency, string price, int productId)
    {
        WWWForm form = PlayerForm();
        form.AddField("currency", currency);
        form.AddField("price", price);
        form.AddField("product", productId.ToString());
        SendStatistics("payment", form);
    }

    public void SendLogEventStatistics(string eventKey, string value)
    {
        WWWForm form = PlayerForm();
        form.AddField("event", eventKey);
        form.AddField("value", value);
        SendStatistics("event", form);
    }

    /// <summary>
    /// Sent before the step advances, so the day sent is the one being collected.
    /// </summary>
    public void SendDailyBonusStatistics()
    {
        WWWForm form = PlayerForm();
        form.AddField("step", PlayerProfile.DailyBonusStep.ToString());
        SendStatistics("daily-bonus", form);
    }

    public void SendReturnBonusStatistics()
    {
        SendStatistics("return-bonus", PlayerForm());
    }

    #endregion

    #region Helpers

    /// <summary>
    /// The server address is read on every call, so it can change between requests.
    /// </summary>
    private string Url(string path)
    {
        return _serverUrl.TrimEnd('/') + path;
    }

    /// <summary>
    /// The server sends {"time": "2024-05-01T12:00:00Z"}; the result is a UTC DateTime.
    /// </summary>
    private static DateTime ReadTime(string text)
    {
        string time = (string)JsonMapper.ToObject(text)["time"];
        return DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }

    private static WWWForm PlayerForm()
    {
        WWWForm form = new WWWForm();
        form.AddField("id", PlayerId);
        form.AddField("platform", GetPlatform.ToString());
        return form;
    }

    private void SendStatistics(string kind, WWWForm form)
    {
        StartCoroutine(Send<string>(UnityWebRequest.Post(Url(STATISTICS_PATH + kind), form), null, null, null));
    }

    /// <summary>
    /// Runs the request, reads the response text with read and hands the result to onSuccess; a
    /// connection or HTTP error, or a reply that cannot be read, calls onFail instead.
    /// </summary>
    private IEnumerator Send<T>(UnityWebRequest request, Func<string, T> read, Action<T> onSuccess, Action onFail)
    {
        using (request)
        {
            request.timeout = TIMEOUT;
            yield return request.SendWebRequest();

            string error = request.isNetworkError || request.isHttpError ? request.error : null;
            T result = default(T);
            if (error == null && read != null)
            {
                try
                {
                    result = read(request.downloadHandler.text);
                }
                catch (Exception e)
                {
                    error = "bad reply: " + e.Message;
                }
            }

            if (error != null)
            {
                Debug.LogWarning("=== Network " + request.url + ": " + error);
                onFail?.Invoke();
            }
            else
            {
                onSuccess?.Invoke(result);
            }
        }
    }

    #endregion
}
