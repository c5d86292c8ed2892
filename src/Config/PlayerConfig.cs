using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The player's saved values by key, kept in PlayerConfig.json under the persistent data path.
/// Every change is written at once, so nothing is lost when the app stops or Load re-reads.
/// </summary>
public static class PlayerConfig
{
    /// <summary>
    /// Raised each time Load has read the saved values.
    /// </summary>
    public static event Action LoadComplete;

    static JObject sValues;

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "PlayerConfig.json"); }
    }

    /// <summary>
    /// The values are loaded on first use when Load has not run yet.
    /// </summary>
    static JObject Values
    {
        get
        {
            if (sValues == null)
            {
                Load();
            }
            return sValues;
        }
    }

    public static void Load()
    {
        sValues = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        if (LoadComplete != null)
        {
            LoadComplete();
        }
    }

    public static void Save()
    {
        File.WriteAllText(FilePath, Values.ToString());
    }

    public static T Get<T>(string key, T defaultValue = default(T))
    {
        JToken value = Values[key];
        return value == null ? defaultValue : value.ToObject<T>();
    }

    public static void Set<T>(string key, T value)
    {
        Values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        Save();
    }

    public static void Unset(string key)
    {
        Values.Remove(key);
        Save();
    }
}
