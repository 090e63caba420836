// Stand-in for Android's Android.Content.IntentFilter: only the members that FNVoiceCommandReceiver calls, for the desktop build.
namespace Android.Content
{
    public class IntentFilter
    {
        private readonly string action;

        /// <summary>
        /// A filter that matches the intents with this action.
        /// </summary>
        public IntentFilter(string action)
        {
            this.action = action;
        }

        /// <summary>
        /// Whether the filter names the action (compared exactly, as Android does).
        /// </summary>
        public bool HasAction(string action)
        {
            return action != null && action == this.action;
        }
    }
}
