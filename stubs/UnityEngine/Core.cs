// Stand-in for UnityEngine's static services: Time (simulated by the frame loop), Debug (to Engine.Logged),
// Application, Screen, QualitySettings, SystemInfo, Cursor, Input (set by the host) and the script attributes.
// Part of the engine stand-in (see README); not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Simulated like unscaledTime, moving only by the fixed frame step, where Unity reports
        /// the real time elapsed.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(LogType.Log, message?.ToString());
        public static void LogWarning(object message) => Engine.Log(LogType.Warning, message?.ToString());
        public static void LogError(object message) => Engine.Log(LogType.Error, message?.ToString());
        public static void LogException(Exception exception) => Engine.Log(LogType.Exception, exception?.ToString());
        /// <summary>
        /// Draws nothing; Unity shows the ray in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>The addresses OpenURL was given, newest last (the host prints them).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.DataPath);
                return Engine.DataPath;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Always Android here, whatever the host runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static string version => Environment.GetEnvironmentVariable("GAME_VERSION") ?? "2.0.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            QuitRequested = true;
            Engine.Quit();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes here; Unity reports the real screen.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; }
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Host";
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public enum KeyCode { None = 0, Return = 13, E = 101, KeypadEnter = 271 }

    /// <summary>Keys and the pointer as the host sets them; a key pressed counts as down for one frame, then up.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static bool mouseHeld, mouseDown;

        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Always zero: touches are never simulated, only the left mouse button.
        /// </summary>
        public static int touchCount => 0;
        public static bool multiTouchEnabled { get; set; }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// Only button 0 is ever held or pressed; other buttons always give false.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && (mouseHeld || mouseDown);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        /// <summary>Host: the key goes down in the next frame and up in the one after.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);

        /// <summary>Host: holds or releases the left mouse button.</summary>
        public static void SetMouseButton(bool held) => mouseHeld = held;

        /// <summary>Host: the left button goes down in the next frame (a tap).</summary>
        public static void PressMouseButton() => mouseDown = true;

        internal static void EndFrame()
        {
            mouseDown = false;
            up.Clear();
            up.UnionWith(down);
            down.Clear();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        /// <summary>
        /// Takes one type only; Unity also has constructors for two and three.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute { }

    public sealed class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// min and max are dropped; Unity keeps them in public fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}
