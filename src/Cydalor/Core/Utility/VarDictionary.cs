using System.Collections.Generic;

namespace Cydalor.Core.Utility
{
    /// <summary>
    /// Values of any type by name. A missing name reads as default(T).
    /// </summary>
    public class VarDictionary
    {
        Dictionary<string, object> mVars = new Dictionary<string, object>();

        public T GetVar<T>(string key)
        {
            object value;
            if (mVars.TryGetValue(key, out value))
            {
                return (T)value;
            }
            return default(T);
        }

        public void SetVar<T>(string key, T value)
        {
            mVars[key] = value;
        }
    }
}
