// Stand-in for Unity's Time, Input, Touch, KeyCode, Application, Screen, Debug and their enums, driven by the console.
using System;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return Engine.deltaTime; } }
        public static float time { get { return Engine.time; } }
        public static float realtimeSinceStartup { get { return Engine.Now; } }
    }

    public enum KeyCode { Escape = 27, BackQuote = 96, Home = 278 }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // The console sets the mouse button for one frame (down) and releases it the next (up), and one key for one frame.
    public static class Input
    {
        internal static int downFrame = -10, keyFrame = -10;
        internal static KeyCode key;

        internal static void Clear() { downFrame = keyFrame = -10; }

        /// <summary>
        /// Always the centre of the screen here; Unity reports where the pointer is.
        /// </summary>
        public static Vector3 mousePosition { get { return new Vector3(Screen.width / 2, Screen.height / 2, 0); } }
        /// <summary>
        /// Always empty in this stub; Unity lists the current touches.
        /// </summary>
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.frameCount == downFrame; }
        /// <summary>
        /// True only on the frame of the press here; Unity's GetMouseButton stays true on every
        /// frame the button is held.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && Engine.frameCount == downFrame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.frameCount == downFrame + 1; }
        public static bool GetKeyDown(KeyCode k) { return Engine.frameCount == keyFrame && k == key; }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string s_Version;

        // The game's build version (Game.csproj's Version), as Unity's player settings would ship it.
        public static string version
        {
            get
            {
                if (s_Version == null)
                {
                    try
                    {
                        var v = Assembly.Load("Game").GetName().Version;
                        s_Version = v.Major + "." + v.Minor + "." + Math.Max(v.Build, 0);
                    }
                    catch (Exception) { s_Version = "1.0.0"; }
                }
                return s_Version;
            }
        }

        public static string dataPath { get { return Engine.DataPath; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static void Quit()
        {
            Engine.quit = true;
            // Quit only sets a flag and prints here; Unity's Quit closes the player.
            Headless.Player.Print("Application.Quit");
        }

        /// <summary>
        /// Prints the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Headless.Player.Print("OpenURL " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 here; Unity reports the actual screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; } = -2;
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger logger = new Logger();

        static void Write(string prefix, object message)
        {
            if (logger.logEnabled) Console.Error.WriteLine(prefix + (message ?? "Null"));
        }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
    }
}

namespace UnityEngine.SceneManagement
{
    using System.Collections.Generic;

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        // Within a frame the load happens at its end, as Unity's completes on the next frame; outside, at once.
        public static void LoadScene(string sceneName)
        {
            if (Engine.inFrame) Engine.pendingScene = sceneName;
            else Build(sceneName);
        }

        internal static void Build(string sceneName)
        {
            foreach (var r in Engine.roots.ToArray()) Engine.DestroyNow(r.gameObject);
            if (builders.TryGetValue(sceneName, out var b))
            {
                try { b(); } catch (Exception e) { Engine.ReportException(e); }
            }
            else Engine.ReportError("Scene '" + sceneName + "' couldn't be loaded: no builder registered.");
        }
    }
}
