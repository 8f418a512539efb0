// Stand-in for Easy Save 2's ES2 class: each identifier is one file under Application.persistentDataPath
// (e.g. "es2/COIN" -> <persistentDataPath>/es2/COIN) holding the value as JSON text.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public sealed class ES2
{
    private static string PathOf(string identifier)
    {
        return Path.Combine(Application.persistentDataPath, identifier);
    }

    public static bool Exists(string identifier)
    {
        return File.Exists(PathOf(identifier));
    }

    public static T Load<T>(string identifier)
    {
        return JsonSerializer.Deserialize<T>(File.ReadAllText(PathOf(identifier)));
    }

    public static List<T> LoadList<T>(string identifier)
    {
        return Load<List<T>>(identifier);
    }

    public static void Save<T>(T param, string identifier)
    {
        string path = PathOf(identifier);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonSerializer.Serialize(param));
    }

    public static void Save<T>(List<T> param, string identifier)
    {
        Save<List<T>>(param, identifier);
    }

    public static void Delete(string identifier)
    {
        File.Delete(PathOf(identifier));
    }

    // The names of the files in the folder, relative to it.
    public static string[] GetFiles(string path)
    {
        string dir = PathOf(path);
        if (!Directory.Exists(dir)) return new string[0];
        var names = new List<string>();
        foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            names.Add(Path.GetRelativePath(dir, file));
        return names.ToArray();
    }
}
