using System.Linq;
using Newtonsoft.Json.Linq;

/// <summary>
/// Read-only view of a JSON object. A dotted key ("Ads.AdMob.Settings") walks nested objects; an
/// object reads as Config, an array of objects as Config[], other values as T (e.g. string[]).
/// </summary>
public class Config
{
    JObject mData;

    public Config(JObject data)
    {
        mData = data;
    }

    /// <summary>
    /// A missing key or a JSON null gives defaultValue.
    /// </summary>
    public T Get<T>(string key, T defaultValue = default(T))
    {
        JToken token = mData;
        foreach (string part in key.Split('.'))
        {
            token = token is JObject ? token[part] : null;
            if (token == null || token.Type == JTokenType.Null)
            {
                return defaultValue;
            }
        }

        if (typeof(T) == typeof(Config))
        {
            return (T)(object)new Config((JObject)token);
        }
        if (typeof(T) == typeof(Config[]))
        {
            return (T)(object)token.Select(item => new Config((JObject)item)).ToArray();
        }
        return token.ToObject<T>();
    }
}
