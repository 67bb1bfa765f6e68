// Stand-in for the Unity engine: PlayerPrefs as text lines "type key=value" in $UNITY_PLAYERPREFS (default ~/.config/cyrus/playerprefs.txt).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

public static class PlayerPrefs
{
    // key -> (type 'i' or 'f'; value as invariant text), loaded on first access.
    static Dictionary<string, (char type, string value)> data;
    static Dictionary<string, (char type, string value)> Data => data ??= Load();
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") is { Length: > 0 } path ? path
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "cyrus", "playerprefs.txt");

    static Dictionary<string, (char, string)> Load()
    {
        var d = new Dictionary<string, (char, string)>();
        if (!File.Exists(FilePath)) return d;
        foreach (var line in File.ReadAllLines(FilePath))
        {
            int eq = line.IndexOf('=');
            if (line.Length > 2 && line[1] == ' ' && eq > 2)
                d[Uri.UnescapeDataString(line.Substring(2, eq - 2))] = (line[0], Uri.UnescapeDataString(line.Substring(eq + 1)));
        }
        return d;
    }

    internal static void Forget() => data = null;

    public static void SetInt(string key, int value) => Data[key] = ('i', value.ToString(Inv));
    public static void SetFloat(string key, float value) => Data[key] = ('f', value.ToString("R", Inv));
    public static int GetInt(string key, int defaultValue = 0) =>
        Data.TryGetValue(key, out var e) && e.type == 'i' && int.TryParse(e.value, NumberStyles.Integer, Inv, out int v) ? v : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0f) =>
        Data.TryGetValue(key, out var e) && e.type == 'f' && float.TryParse(e.value, NumberStyles.Float, Inv, out float v) ? v : defaultValue;

    public static void Save()
    {
        if (data is null) return;
        string path = Path.GetFullPath(FilePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllLines(path, data.Select(kv => kv.Value.type + " " + Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value.value)));
    }
}
