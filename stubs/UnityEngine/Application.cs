// Stand-in for Unity's Application, Time, Screen, Cursor, PlayerPrefs (a file), JsonUtility and Debug (to standard output).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine;

public enum CursorLockMode { None, Locked, Confined }

public static class Application
{
    // GAME_DATA_DIR when set, else a folder under the user's local application data; created if missing.
    public static string persistentDataPath
    {
        get
        {
            var env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            var p = !string.IsNullOrEmpty(env) ? env : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DefaultCompany", "Game");
            Directory.CreateDirectory(p);
            return p;
        }
    }
    public static bool isPlaying => true;
    public static bool isEditor => false;
    /// <summary>
    /// Stored but never read. Frames always advance by 1/60 s of game time, whereas Unity's player
    /// tries to run at the set rate.
    /// </summary>
    public static int targetFrameRate { get; set; } = -1;
    // OnApplicationQuit on every behaviour once, then the host loop ends.
    public static void Quit() => World.Quit();
}

// Every frame is 1/60 s of game time.
public static class Time
{
    internal static int frame;
    public static int frameCount => frame;
    public static float deltaTime => 1f / 60f;
    public static float unscaledDeltaTime => deltaTime;
    public static float time => frame / 60f;
    public static float unscaledTime => time;
    /// <summary>
    /// Follows the frame count like time does, not the wall clock that Unity's realtimeSinceStartup
    /// measures.
    /// </summary>
    public static float realtimeSinceStartup => time;
}

public static class Screen
{
    public static int width => 1920;
    public static int height => 1080;
}

public static class Cursor
{
    public static bool visible { get; set; } = true;
    public static CursorLockMode lockState { get; set; }
}

public static class PlayerPrefs
{
    static Dictionary<string, string> _d;
    static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
    static Dictionary<string, string> D => _d ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new();
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public static void SetFloat(string key, float value) => D[key] = value.ToString("R", Inv);
    public static float GetFloat(string key, float defaultValue = 0f) => D.TryGetValue(key, out var s) && float.TryParse(s, NumberStyles.Float, Inv, out var v) ? v : defaultValue;
    public static bool HasKey(string key) => D.ContainsKey(key);
    public static void Save() { if (_d != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(_d)); }
    internal static void Forget() => _d = null;
}

// Public fields, arrays and nested [Serializable] classes, as Unity's JsonUtility writes them.
public static class JsonUtility
{
    /// <summary>
    /// Unlike JsonUtility, System.Text.Json also writes and reads public properties, and it skips
    /// private [SerializeField] fields.
    /// </summary>
    static readonly JsonSerializerOptions Compact = new() { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonSerializerOptions Pretty = new(Compact) { WriteIndented = true, IndentSize = 4 };
    public static string ToJson(object obj, bool prettyPrint = false) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Pretty : Compact);
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Compact);
}

public static class Debug
{
    static void Write(string prefix, object message) =>
        Console.Out.WriteLine(prefix + (message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message?.ToString() ?? "Null"));
    public static void Log(object message, Object context = null) => Write("", message);
    public static void LogWarning(object message, Object context = null) => Write("[warning] ", message);
    public static void LogError(object message, Object context = null) => Write("[error] ", message);
    public static void LogException(Exception exception, Object context = null) => Write("[error] ", exception);
}
