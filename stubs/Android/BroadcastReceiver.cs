// Stand-in for Android's Android.Content.BroadcastReceiver: only the members that FNVoiceCommandReceiver calls, for the desktop build.
namespace Android.Content
{
    public abstract class BroadcastReceiver
    {
        /// <summary>
        /// Called by Context.SendBroadcast for each intent whose action the receiver's filter names.
        /// </summary>
        public abstract void OnReceive(Context context, Intent intent);
    }
}
