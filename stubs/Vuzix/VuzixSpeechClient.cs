// Stand-in for the Vuzix speech SDK's Com.Vuzix.Sdk.Speechrecognitionservice.VuzixSpeechClient: only the members that
// FNVoiceCommandReceiver calls, for the desktop build, plus Hear and Current, which let a program or test speak to it.
// The device's recognizer service is a phrase table here; nothing listens to real speech.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Com.Vuzix.Sdk.Speechrecognitionservice
{
    public class VuzixSpeechClient : IDisposable
    {
        // The recognizer's own phrases that FNVoiceCommandReceiver deletes or overrides.
        private static readonly string[] builtinPhrases =
        {
            "cancel", "close", "command list", "confirm", "exit", "flashlight off", "flashlight on", "go back",
            "go down", "go forward", "go home", "go left", "go right", "go to sleep", "go up", "hello vuzix",
            "move down", "move left", "move right", "move up", "next", "okay", "open", "open notifications",
            "page down", "page up", "pick this", "please enter evaluation mode", "please exit evaluation mode",
            "previous", "quit", "scroll down", "scroll left", "scroll right", "scroll up", "select this",
            "show menu", "speech commands", "speech settings", "start recording", "stop", "take a picture",
            "torch off", "torch on", "view notifications", "voice off", "volume down", "volume up"
        };

        private class Entry
        {
            public int Id;
            public string Phrase;
            public string Value;    // "s:tag", "k:keycode" or "w:" (wake word), as Dump writes it
        }

        private readonly Android.App.Activity activity;
        private readonly List<Entry> entries = new List<Entry>();
        private int nextId = 1;
        private bool disposed;

        /// <summary>
        /// A client of the recognizer for the activity; its table starts with the recognizer's own phrases.
        /// </summary>
        public VuzixSpeechClient(Android.App.Activity activity)
        {
            this.activity = activity;
            foreach (string phrase in builtinPhrases)
                Add(phrase, "s:vuzix_" + phrase.Replace(' ', '_'));
            Current = this;
        }

        /// <summary>
        /// The client made last and not yet disposed, or null (the one a test speaks to).
        /// </summary>
        public static VuzixSpeechClient Current { get; private set; }

        /// <summary>
        /// The setting of the last EnableRecognizer call (true at start). A disabled recognizer hears nothing.
        /// </summary>
        public static bool RecognizerEnabled { get; private set; } = true;

        /// <summary>
        /// The keycode of the last keycode phrase heard, or 0.
        /// </summary>
        public int LastKeycode { get; private set; }

        /// <summary>
        /// Turns recognition on or off.
        /// </summary>
        public static void EnableRecognizer(Context context, bool enable)
        {
            RecognizerEnabled = enable;
        }

        /// <summary>
        /// Turns the tone on a recognized phrase on or off; no tone sounds here.
        /// </summary>
        public static void TriggerVoiceAudio(Context context, bool enable)
        {
        }

        /// <summary>
        /// Adds a phrase that broadcasts the tag, replacing one of the same words. False for an empty phrase or tag.
        /// </summary>
        public bool InsertPhrase(string phrase, string substitution)
        {
            return !string.IsNullOrEmpty(substitution) && Add(phrase, "s:" + substitution);
        }

        /// <summary>
        /// Adds a phrase that sends the key, replacing one of the same words. False for an empty phrase.
        /// </summary>
        public bool InsertKeycodePhrase(string phrase, int keycode)
        {
            return Add(phrase, "k:" + keycode);
        }

        /// <summary>
        /// Adds a wake word, replacing a phrase of the same words. False for an empty phrase.
        /// </summary>
        public bool InsertWakeWordPhrase(string phrase)
        {
            return Add(phrase, "w:");
        }

        /// <summary>
        /// Removes the phrase; false when it is not in the table.
        /// </summary>
        public bool DeletePhrase(string phrase)
        {
            int index = IndexOf(phrase);
            if (index < 0)
                return false;
            entries.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// The table as text: a heading line, then one line a phrase in id order, <c>"phrase" = id, "value"</c>,
        /// where value is "s:tag", "k:keycode" or "w:". Lines are joined with '\n', with none after the last.
        /// </summary>
        public string Dump()
        {
            List<string> lines = new List<string>();
            lines.Add(string.Format("Speech phrases: {0}", entries.Count));
            foreach (Entry entry in entries)
                lines.Add(string.Format("\"{0}\" = {1}, \"{2}\"", entry.Phrase, entry.Id, entry.Value));
            return string.Join("\n", lines);
        }

        /// <summary>
        /// Plays the user saying the phrase (matched ignoring case). A tag phrase broadcasts, through the activity,
        /// an intent with the extra "phrase" set to the tag; a keycode phrase only sets LastKeycode; a wake word
        /// makes active default to true. The boolean extra "active" is sent whenever active has a value, even
        /// alone when the phrase is unknown or a keycode. Returns whether the phrase is in the table; false, with
        /// nothing sent, once disposed or while the recognizer is disabled.
        /// </summary>
        public bool Hear(string phrase, bool? active = null)
        {
            if (disposed || !RecognizerEnabled)
                return false;
            int index = IndexOf(phrase);
            string value = index < 0 ? "" : entries[index].Value;
            string tag = value.StartsWith("s:") ? value.Substring(2) : null;
            if (value.StartsWith("k:"))
                LastKeycode = int.Parse(value.Substring(2));
            else if (value == "w:" && active == null)
                active = true;

            if (tag != null || active.HasValue)
            {
                Intent intent = new Intent("com.vuzix.action.VOICE_COMMAND");
                if (tag != null)
                    intent.PutExtra("phrase", tag);
                if (active.HasValue)
                    intent.PutExtra("active", active.Value);
                activity.SendBroadcast(intent);
            }
            return index >= 0;
        }

        /// <summary>
        /// Ends the client; it hears nothing afterwards.
        /// </summary>
        public void Dispose()
        {
            disposed = true;
            if (Current == this)
                Current = null;
        }

        private int IndexOf(string phrase)
        {
            return entries.FindIndex((e) => string.Equals(e.Phrase, phrase, StringComparison.OrdinalIgnoreCase));
        }

        private bool Add(string phrase, string value)
        {
            // A phrase that would break the dump's layout is refused.
            if (string.IsNullOrEmpty(phrase) || phrase.IndexOfAny(new[] { '"', '\n', '\r' }) >= 0)
                return false;
            DeletePhrase(phrase);
            entries.Add(new Entry { Id = nextId++, Phrase = phrase, Value = value });
            return true;
        }
    }
}
