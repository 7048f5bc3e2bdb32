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
        /// <summary>Called by Application.OpenURL.</summary>
        public static Func<string, bool> OpenUrl { get; set; }
        public static Vector3 MousePosition { get => Input.s_mousePosition; set => Input.s_mousePosition = value; }
        /// <summary>Count of Debug.LogError/LogException calls (engine-caught exceptions included) since start or Reset.</summary>
        public static int ErrorCount { get; internal set; }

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
        /// <summary>All live components of type T on scene objects, active or not.</summary>
        public static IEnumerable<T> AllIncludingInactive<T>() where T : Component => Engine.All<T>().Where(c => Object.IsAlive(c)).ToArray();

        /// <summary>Mouse button 0 goes down on the next frame and up on the frame after.</summary>
        public static void Tap() => Input.s_queue.Enqueue((true, 0));
        public static void Tap(Vector3 screenPosition) { MousePosition = screenPosition; Tap(); }
        /// <summary>Mouse button 0 goes down at that point on the next frame and stays held, while MousePosition may move, until MouseUp.</summary>
        public static void MouseDown(Vector3 screenPosition) { Input.s_mouseHeld = true; Tap(screenPosition); }
        /// <summary>The held mouse button 0 goes up on the next frame.</summary>
        public static void MouseUp() => Input.s_mouseHeld = false;
        /// <summary>The key goes down on the next frame and up on the frame after.</summary>
        public static void PressKey(KeyCode key) => Input.s_queue.Enqueue((false, (int)key));

        /// <summary>Sends OnApplicationPause(paused) to every active script, as the OS would.</summary>
        public static void ApplicationPause(bool paused) => Engine.SendAll(Engine.Msg.OnApplicationPause, paused);
        public static void ApplicationFocus(bool focus) => Engine.SendAll(Engine.Msg.OnApplicationFocus, focus);
        /// <summary>The app leaves the foreground: focus lost, then paused.</summary>
        public static void LeaveApp() { ApplicationFocus(false); ApplicationPause(true); }
        /// <summary>The app comes back: unpaused, then focused.</summary>
        public static void ReturnToApp() { ApplicationPause(false); ApplicationFocus(true); }

        /// <summary>Destroys everything; resets Time, Input, the resource cache, and reloads PlayerPrefs.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            Resources.ClearCache();
            PlayerPrefs.Unload();
            AudioListener.volume = 1;
            ErrorCount = 0;
            Application.targetFrameRate = -1;
        }
    }
}

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            try { StandIn.Host.Log?.WriteLine(prefix + (message ?? "Null")); } catch (ObjectDisposedException) { }
        }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) { StandIn.Host.ErrorCount++; Write("Error: ", message); }
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
        {
            StandIn.Host.ErrorCount++;
            Write("Exception: ", exception);
        }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public static string identifier => "com.example.game";
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
            StandIn.Host.OpenUrl?.Invoke(url);
        }
        /// <summary>
        /// Answers as a phone with tracking on: the device's advertising id, the same for the same data
        /// folder (the player's device), made from a hash of that folder's full path.
        /// </summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            var hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(System.IO.Path.GetFullPath(StandIn.Host.DataFolder)));
            delegateMethod?.Invoke(new Guid(hash).ToString(), true, "");
            return true;
        }
    }

    public static class Screen
    {
        static int s_w = 1080, s_h = 1920;
        public static int width => s_w;
        public static int height => s_h;
        public static Rect safeArea => new Rect(0, 0, s_w, s_h);
    }
}
