// Stand-in for Android's Android.OS.PowerManager: only the members that FNVoiceCommandReceiver calls, for the desktop build.
// There is no screen to wake here; the wake locks only record what was done with them.
using System;

namespace Android.OS
{
    public class PowerManager
    {
        /// <summary>
        /// Makes a new, released wake lock.
        /// </summary>
        public WakeLock NewWakeLock(WakeLockFlags flags, string tag)
        {
            return new WakeLock();
        }

        public class WakeLock : IDisposable
        {
            /// <summary>
            /// Whether the lock is acquired and not yet released.
            /// </summary>
            public bool IsHeld { get; private set; }

            /// <summary>
            /// Holds the lock.
            /// </summary>
            public void Acquire()
            {
                IsHeld = true;
            }

            /// <summary>
            /// Releases the lock.
            /// </summary>
            public void Release()
            {
                IsHeld = false;
            }

            /// <summary>
            /// Releases the lock.
            /// </summary>
            public void Dispose()
            {
                IsHeld = false;
            }
        }
    }
}
