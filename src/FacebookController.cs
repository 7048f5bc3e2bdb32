/*
 * Sends analytics to the Facebook SDK. Awake starts initialization, and the three SendAnalitics
 * overloads log events or purchases directly once the SDK reports it is initialized. Calls made
 * earlier are stored as LogEvent or LogPurchase objects that keep their arguments plus the same
 * overload as a callback. InitCallback replays both queues after activating the app. The SDK's
 * hide callback pauses and resumes game time.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FacebookController : MonoBehaviour
{
    private static Queue<LogEvent> _logEvents = new Queue<LogEvent>();
    private static Queue<LogPurchase> _logPurchases = new Queue<LogPurchase>();

    private void Awake()
    {
        Init();
    }

    private static void Init()
    {
        // Every queued send calls Init again. This check makes that a no-op once the SDK is
        // initialized.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK

            FB.Init(
                "YOUR_FACEBOOK_APP_ID",
                onHideUnity: OnHideUnity,
                onInitComplete: InitCallback
            );
        }
    }

    private static void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
            SendAllSaveAnalitics();
        }
        else
        {
            Debug.Log("---- Failed to Initialize the Facebook SDK");
        }
    }

    private static void OnHideUnity(bool isGameShown)
    {
        // A time scale of 0 freezes scaled time while the SDK covers the game.
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    private static void SendAllSaveAnalitics()
    {
        // Events are replayed before purchases. Each Call re-enters SendAnalitics, which now logs
        // directly because this runs only after initialization succeeded.
        while (_logEvents.Count > 0)
            _logEvents.Dequeue().Call();

        while (_logPurchases.Count > 0)
            _logPurchases.Dequeue().Call();
    }

    public static void SendAnalitics(string eventKey)
    {
        if (!FB.IsInitialized)
        {
            // The overload stores itself as the callback, so the replay takes the same path as a
            // live call.
            _logEvents.Enqueue(new LogEvent(eventKey, SendAnalitics));
            Init();
            return;
        }

        FB.LogAppEvent(eventKey, null, null);
    }

    public static void SendAnalitics(string eventKey, string key, string value)
    {
        if (!FB.IsInitialized)
        {
            _logEvents.Enqueue(new LogEvent(eventKey, key, value, SendAnalitics));
            Init();
            return;
        }

        var parameters = new Dictionary<string, object>();
        // Exactly one parameter is sent, keyed by key with value as its value.
        parameters[key] = value;
        FB.LogAppEvent(eventKey, null, parameters);
    }

    public static void SendAnalitics(float price, string currency, int productId)
    {
        if (!FB.IsInitialized)
        {
            _logPurchases.Enqueue(new LogPurchase(price, currency, productId, SendAnalitics));
            Init();
            return;
        }

        var parameters = new Dictionary<string, object>();
        parameters["mygame_packagename"] = Application.identifier;
        parameters["platform"] = NetworkController.GetPlatform;
        parameters["product_id"] = productId;        

        FB.LogPurchase(price, currency, parameters);
    }

    private class LogEvent
    {
        public string EventKey;
        public string Key, Value;

        /// <summary>
        /// Both delegates start as no-op lambdas, so Call can invoke both without null checks. Each
        /// constructor adds the real callback to only one of them, so each Call sends exactly once.
        /// </summary>
        private System.Action<string, string, string> _callbackMany = (e, k, v) => { };
        private System.Action<string> _callbackOne = (e) => { };

        public LogEvent(string eventKey, string key, string value, System.Action<string, string, string> callback)
        {
            EventKey = eventKey;
            Key = key;
            Value = value;
            _callbackMany += callback;
        }

        public LogEvent(string eventKey, System.Action<string> callback)
        {
            EventKey = eventKey;
            _callbackOne += callback;
        }

        public void Call()
        {
            _callbackOne(EventKey);
            _callbackMany(EventKey, Key, Value);
        }
    }

    private class LogPurchase
    {
        public float Price;
        public string Currency;
        public int ProducId;
        private System.Action<float, string, int> _callback;

        public LogPurchase(float price, string currency, int producId, System.Action<float, string, int> callback)
        {
            Price = price;
            Currency = currency;
            ProducId = producId;
            _callback = callback;
        }

        public void Call()
        {
            _callback(Price, Currency, ProducId);
        }
    }
}
