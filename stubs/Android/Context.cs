// Stand-in for Android's Android.Content.Context: only the members that FNVoiceCommandReceiver calls, for the desktop build.
// Broadcasts go to the receivers registered on this same context, synchronously on the caller's thread.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public class Context
    {
        /// <summary>
        /// The name of the power service for GetSystemService (Android's value).
        /// </summary>
        public const string PowerService = "power";

        private readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
        private PowerManager powerManager;

        /// <summary>
        /// The application's context; here the context itself.
        /// </summary>
        public virtual Context ApplicationContext
        {
            get { return this; }
        }

        /// <summary>
        /// Returns the PowerManager for PowerService (always the same one) and null for any other name.
        /// </summary>
        public object GetSystemService(string name)
        {
            if (name != PowerService)
                return null;
            if (powerManager == null)
                powerManager = new PowerManager();
            return powerManager;
        }

        /// <summary>
        /// Registers the receiver for the intents whose action the filter names. Returns null (no sticky intents here).
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            return null;
        }

        /// <summary>
        /// Removes every registration of the receiver; throws ArgumentException when it is not registered, as Android does.
        /// </summary>
        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (receivers.RemoveAll((r) => r.Key == receiver) == 0)
                throw new ArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>
        /// Calls OnReceive(this, intent) of each receiver whose filter names the intent's action, at once on the caller's thread.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            // A snapshot, so a receiver may register or unregister while it handles the intent.
            foreach (KeyValuePair<BroadcastReceiver, IntentFilter> registration in receivers.ToArray())
            {
                if (registration.Value.HasAction(intent.Action))
                    registration.Key.OnReceive(this, intent);
            }
        }
    }
}
