// Stand-in for Android's Android.OS.Bundle: only the members that FNVoiceCommandReceiver calls, for the desktop build.
// It holds an Intent's extras.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Whether an extra of that name was put.
        /// </summary>
        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        internal void Put(string key, object value)
        {
            values[key] = value;
        }

        internal object Get(string key)
        {
            object value;
            return key != null && values.TryGetValue(key, out value) ? value : null;
        }
    }
}
