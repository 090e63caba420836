// Stand-in for Android's Android.Content.Intent: only the members that FNVoiceCommandReceiver calls, for the desktop build,
// plus the constructor and PutExtra that a sender needs.
using Android.OS;

namespace Android.Content
{
    public class Intent
    {
        /// <summary>
        /// An intent with the action.
        /// </summary>
        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>
        /// The action the intent was made with.
        /// </summary>
        public string Action { get; private set; }

        /// <summary>
        /// The extras put on the intent. Never null here (Android gives null when there are none).
        /// </summary>
        public Bundle Extras { get; } = new Bundle();

        /// <summary>
        /// Puts a string extra, replacing any extra of that name; returns the intent.
        /// </summary>
        public Intent PutExtra(string name, string value)
        {
            Extras.Put(name, value);
            return this;
        }

        /// <summary>
        /// Puts a boolean extra, replacing any extra of that name; returns the intent.
        /// </summary>
        public Intent PutExtra(string name, bool value)
        {
            Extras.Put(name, value);
            return this;
        }

        /// <summary>
        /// The boolean extra of that name, or defaultValue when there is none or it is not a boolean.
        /// </summary>
        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            object value = Extras.Get(name);
            return value is bool ? (bool)value : defaultValue;
        }

        /// <summary>
        /// The string extra of that name, or null when there is none or it is not a string.
        /// </summary>
        public string GetStringExtra(string name)
        {
            return Extras.Get(name) as string;
        }
    }
}
