// Stand-in for Android's Android.OS.WakeLockFlags: only the values that FNVoiceCommandReceiver uses, for the desktop build,
// with Android's numeric values.
using System;

namespace Android.OS
{
    [Flags]
    public enum WakeLockFlags
    {
        ScreenBright = 0xa,
        AcquireCausesWakeup = 0x10000000,
        OnAfterRelease = 0x20000000
    }
}
