// Stand-in for the ES2 save-file plug-in: values kept as JSON in one file under
// Application.persistentDataPath, so they survive a restart.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES2
{
    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "save.es2"); }
    }

    private static Dictionary<string, string> Read()
    {
        return File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();
    }

    public static bool Exists(string key)
    {
        return Read().ContainsKey(key);
    }

    public static void Save<T>(T value, string key)
    {
        Dictionary<string, string> saved = Read();
        saved[key] = JsonSerializer.Serialize(value);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(saved));
    }

    /// <summary>
    /// Throws KeyNotFoundException for a key that was never saved.
    /// </summary>
    public static T Load<T>(string key)
    {
        return JsonSerializer.Deserialize<T>(Read()[key]);
    }

    public static List<T> LoadList<T>(string key)
    {
        return Load<List<T>>(key);
    }
}
