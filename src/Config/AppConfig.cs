using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The app's shipped settings, read once from the "AppConfig" text resource.
/// </summary>
public static class AppConfig
{
    static Config sConfig;

    public static T Get<T>(string key, T defaultValue = default(T))
    {
        if (sConfig == null)
        {
            sConfig = new Config(JObject.Parse(Resources.Load<TextAsset>("AppConfig").text));
        }
        return sConfig.Get<T>(key, defaultValue);
    }
}
