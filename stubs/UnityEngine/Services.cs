// Stand-in for Unity's engine (UnityEngine): input, time, player prefs, application, screen, cursor,
// quality settings, logging, gizmos, resources and shader ids.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow, LeftShift = 304, LeftControl = 306,
    Mouse0 = 323, Mouse1, Mouse2
}

// Key and mouse states are set by the program's driver (SetKey, SetMouse: not Unity API).
public static class Input
{
    static readonly HashSet<KeyCode> held = new(), down = new(), up = new();
    static float mouseX, mouseY;

    public static void SetKey(KeyCode key, bool pressed)
    {
        if (held.Contains(key) == pressed) return;
        if (pressed) { held.Add(key); down.Add(key); }
        else { held.Remove(key); up.Add(key); }
    }

    public static void SetKey(string name, bool pressed) => SetKey(Key(name), pressed);

    // Mouse movement for the next frame only.
    public static void SetMouse(float dx, float dy) { mouseX = dx; mouseY = dy; }

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    public static bool GetKey(string name) => GetKey(Key(name));
    public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
    public static bool GetKeyUp(string name) => GetKeyUp(Key(name));

    // Unity's key names ("1", "a", "space", "left shift", "mouse 0") or KeyCode names.
    internal static KeyCode Key(string name)
    {
        var n = name.Trim().ToLowerInvariant();
        if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
        if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
        if (n == "enter") n = "return";
        // An unknown name gives KeyCode.None, so the GetKey, GetKeyDown and GetKeyUp overloads
        // that take a string return false; Unity throws an ArgumentException for an unknown key
        // name.
        return Enum.TryParse(n.Replace(" ", ""), true, out KeyCode k) ? k : KeyCode.None;
    }

    static float Pair(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2) =>
        (GetKey(plus) || GetKey(plus2) ? 1 : 0) - (GetKey(minus) || GetKey(minus2) ? 1 : 0);

    /// <summary>
    /// An axis name that is not listed gives 0 here; Unity throws an ArgumentException for an input
    /// axis that is not set up.
    /// </summary>
    public static float GetAxisRaw(string axisName) => axisName switch
    {
        "Horizontal" => Pair(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow),
        "Vertical" => Pair(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow),
        "Mouse X" => mouseX,
        "Mouse Y" => mouseY,
        _ => 0
    };

    /// <summary>
    /// Returns the raw value with no smoothing, so keyboard axes jump straight between -1, 0 and 1;
    /// Unity's GetAxis eases keyboard axes toward their target using the axis sensitivity and
    /// gravity.
    /// </summary>
    public static float GetAxis(string axisName) => GetAxisRaw(axisName);

    internal static void EndFrame() { down.Clear(); up.Clear(); mouseX = mouseY = 0; }
    internal static void Clear() { EndFrame(); held.Clear(); }
}

public static class Time
{
    internal static double now, fixedNow, unscaledNow;
    internal static float frameDelta;
    internal static bool inFixed;
    // Inside FixedUpdate (and collision messages) time and deltaTime are the fixed step's, as in Unity.
    public static float time => (float)(inFixed ? fixedNow : now);
    public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float unscaledDeltaTime { get; internal set; }
    public static float realtimeSinceStartup => (float)unscaledNow;
    public static float timeScale { get; set; } = 1;
    public static int frameCount { get; internal set; }

    internal static void Clear()
    {
        now = fixedNow = unscaledNow = frameDelta = unscaledDeltaTime = frameCount = 0;
        inFixed = false;
        fixedDeltaTime = 0.02f;
        timeScale = 1;
    }
}

// Kept in PlayerPrefs.txt beside the program, written on each change.
public static class PlayerPrefs
{
    static Dictionary<string, object> prefs;
    static string FilePath => Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

    static Dictionary<string, object> Prefs
    {
        get
        {
            if (prefs != null) return prefs;
            prefs = new Dictionary<string, object>();
            if (File.Exists(FilePath))
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    var p = line.Split('\t');
                    if (p.Length != 3) continue;
                    var v = Uri.UnescapeDataString(p[2]);
                    prefs[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                        : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                }
            return prefs;
        }
    }

    public static void Save()
    {
        var lines = Prefs.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key)
            + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
        try { File.WriteAllLines(FilePath, lines); }
        catch (IOException e) { Debug.LogWarning("PlayerPrefs not saved: " + e.Message); }
    }

    static T Get<T>(string key, T fallback) => Prefs.TryGetValue(key, out var v) && v is T t ? t : fallback;
    static void Set(string key, object value) { Prefs[key] = value; Save(); }

    public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
    public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
    public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
    public static void SetInt(string key, int value) => Set(key, value);
    public static void SetFloat(string key, float value) => Set(key, value);
    public static void SetString(string key, string value) => Set(key, value ?? "");
    public static bool HasKey(string key) => Prefs.ContainsKey(key);
    public static void DeleteAll() { Prefs.Clear(); Save(); }
}

public static class Application
{
    static string ver;

    // The informational version of the loaded Assembly-CSharp, without a "+..." suffix.
    public static string version
    {
        get
        {
            if (ver != null) return ver;
            var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp");
            if (asm == null) return "";
            var v = asm.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? asm.GetName().Version?.ToString() ?? "";
            int plus = v.IndexOf('+');
            return ver = plus < 0 ? v : v.Substring(0, plus);
        }
    }

    public static int targetFrameRate { get; set; } = -1;
    /// <summary>
    /// Only prints the URL in this stub; Unity opens it in the system's default browser.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("Opening URL: " + url);
}

public static class Screen
{
    public static int width { get; private set; } = 1920;
    public static int height { get; private set; } = 1080;
    public static bool fullScreen { get; set; } = true;

    /// <summary>
    /// Width and height change at once here; Unity applies a resolution change only when the
    /// current frame has finished.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen) => (Screen.width, Screen.height, fullScreen) = (width, height, fullscreen);
}

public enum CursorLockMode { None, Locked, Confined }

public static class Cursor
{
    public static CursorLockMode lockState { get; set; }
    public static bool visible { get; set; } = true;
}

public static class QualitySettings
{
    static int level;
    public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    public static int GetQualityLevel() => level;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
    public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
}

public static class Gizmos
{
    public static Color color { get; set; }
    public static void DrawWireSphere(Vector3 center, float radius) { }
}

// Loads blank placeholders for the files found in a Resources folder beside the program.
public static class Resources
{
    static readonly Dictionary<(string, Type), Object> cache = new();

    public static T Load<T>(string path) where T : Object
    {
        if (cache.TryGetValue((path, typeof(T)), out var hit) && hit) return (T)hit;
        var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
        var file = Path.GetFileName(path);
        if (!Directory.Exists(dir) || !Directory.EnumerateFiles(dir).Any(f => Path.GetFileNameWithoutExtension(f) == file)) return null;
        Object o = typeof(T) == typeof(Sprite) ? Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f))
            : typeof(T) == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(typeof(T), true);
        o.name = file;
        cache[(path, typeof(T))] = o;
        return (T)o;
    }
}

public sealed class Shader : Object
{
    /// <summary>
    /// Always returns a new shader with that name, even for a name that does not exist; Unity
    /// returns null when no shader of that name is found.
    /// </summary>
    public static Shader Find(string name) => new Shader { name = name };
    static readonly Dictionary<string, int> ids = new();
    public static int PropertyToID(string name)
    {
        if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
        return id;
    }
}
