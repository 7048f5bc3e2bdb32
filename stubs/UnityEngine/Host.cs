// Stand-in for the Unity player itself: the host API the console player and the tests drive (Unity is not on this machine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        static string s_dataFolder = Environment.GetEnvironmentVariable("GAME_DATA") is string d && d != "" ? d : "./data";
        public static string DataFolder { get => s_dataFolder; set { s_dataFolder = value; PlayerPrefs.Unload(); } }
        /// <summary>Unscaled game seconds per frame.</summary>
        public static float FrameTime { get; set; } = 1f / 60f;
        /// <summary>Where Debug.Log/LogWarning/LogError write.</summary>
        public static TextWriter Log { get; set; } = Console.Error;
        /// <summary>Called by Application.OpenURL (after LastOpenedUrl is recorded).</summary>
        public static Func<string, bool> OpenUrl { get; set; }
        public static string LastOpenedUrl { get; set; }
        public static Vector3 MousePosition { get => Input.s_mousePosition; set => Input.s_mousePosition = value; }
        /// <summary>Count of Debug.LogError/LogException calls (engine-caught exceptions included) since start or Reset.</summary>
        public static int ErrorCount { get; internal set; }
        public static Exception LastException { get; internal set; }

        /// <summary>Runs one frame in Unity's order.</summary>
        public static void Frame() => Engine.Frame(FrameTime);
        /// <summary>Runs frames for that much unscaled game time.</summary>
        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < n; i++) Frame();
        }
        /// <summary>The scene's root objects (not prefab assets, not destroyed).</summary>
        public static IEnumerable<GameObject> Roots => Engine.SceneObjects.Where(g => Object.IsAlive(g) && g.transform.m_parent == null).ToArray();
        /// <summary>All live components of type T on scene objects active in the hierarchy.</summary>
        public static IEnumerable<T> All<T>() where T : Component => Engine.All<T>().Where(c => Object.IsAlive(c) && c.gameObject.activeInHierarchy).ToArray();
        /// <summary>Same, including inactive objects.</summary>
        public static IEnumerable<T> AllIncludingInactive<T>() where T : Component => Engine.All<T>().Where(c => Object.IsAlive(c)).ToArray();

        /// <summary>Mouse button 0 goes down on the next frame and up on the frame after.</summary>
        public static void Tap() => Input.s_queue.Enqueue((true, 0));
        public static void Tap(Vector3 screenPosition) { MousePosition = screenPosition; Tap(); }
        /// <summary>The key goes down on the next frame and up on the frame after.</summary>
        public static void PressKey(KeyCode key) => Input.s_queue.Enqueue((false, (int)key));

        /// <summary>Sends OnApplicationPause(paused) to every active script, as the OS would.</summary>
        public static void ApplicationPause(bool paused) => Engine.SendAll(Engine.Msg.OnApplicationPause, paused);
        public static void ApplicationFocus(bool focus) => Engine.SendAll(Engine.Msg.OnApplicationFocus, focus);

        /// <summary>Destroys everything; resets Time, Input, the resource cache, and reloads PlayerPrefs.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            Resources.ClearCache();
            PlayerPrefs.Unload();
            AudioListener.volume = 1;
            Camera.s_current = null;
            LastOpenedUrl = null;
            ErrorCount = 0; LastException = null;
            Application.targetFrameRate = -1;
        }
    }
}

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild => false;
        static void Write(string prefix, object message, Object context = null)
        {
            try { StandIn.Host.Log?.WriteLine(prefix + (message ?? "Null")); } catch (ObjectDisposedException) { }
        }
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message, context);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message, context);
        public static void LogError(object message) { StandIn.Host.ErrorCount++; Write("Error: ", message); }
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
        {
            StandIn.Host.ErrorCount++; StandIn.Host.LastException = exception;
            Write("Exception: ", exception);
        }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public static string identifier => "com.example.game";
        public static string version => "1.0";
        public static string productName => "Game";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath => StandIn.Host.DataFolder;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url)
        {
            StandIn.Host.LastOpenedUrl = url;
            Debug.Log("OpenURL: " + url);
            StandIn.Host.OpenUrl?.Invoke(url);
        }
        /// <summary>Answers as a device without advertising-id services does.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            delegateMethod?.Invoke("", false, "Advertising identifier is not supported on this device");
            return false;
        }
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class Screen
    {
        static int s_w = 1080, s_h = 1920;
        public static int width => s_w;
        public static int height => s_h;
        public static float dpi => 420f;
        public static Rect safeArea => new Rect(0, 0, s_w, s_h);
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int w, int h, bool fullscreen) { s_w = w; s_h = h; }
    }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
}
