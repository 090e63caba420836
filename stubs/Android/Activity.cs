// Stand-in for Android's Android.App.Activity: only the members that FNVoiceCommandReceiver calls, for the desktop build.
using Android.Content;

namespace Android.App
{
    public class Activity : Context
    {
        /// <summary>
        /// The activity's class name (Android gives it relative to the package; here the type's name).
        /// </summary>
        public string LocalClassName
        {
            get { return GetType().Name; }
        }
    }
}
