// Stand-in for Android's Android.OS.PowerManager: only the members that FNVoiceCommandReceiver calls, for the desktop build.
// There is no screen to wake here; the wake locks do nothing.
using System;

namespace Android.OS
{
    public class PowerManager
    {
        /// <summary>
        /// Makes a new wake lock.
        /// </summary>
        public WakeLock NewWakeLock(WakeLockFlags flags, string tag)
        {
            return new WakeLock();
        }

        public class WakeLock : IDisposable
        {
            /// <summary>
            /// Holds the lock.
            /// </summary>
            public void Acquire()
            {
            }

            /// <summary>
            /// Releases the lock.
            /// </summary>
            public void Release()
            {
            }

            /// <summary>
            /// Releases the lock.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
