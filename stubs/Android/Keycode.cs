// Stand-in for Android's Android.Views.Keycode: only the values that FNVoiceCommandReceiver uses, for the desktop build,
// with Android's numeric values (they are sent to the speech recognizer).
namespace Android.Views
{
    public enum Keycode
    {
        DpadUp = 19,
        DpadDown = 20,
        DpadLeft = 21,
        DpadRight = 22,
        Enter = 66
    }
}
