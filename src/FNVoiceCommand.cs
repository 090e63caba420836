using System;
using System.Collections.Generic;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
    public delegate void FNVoiceCommandEventHandler(object sender, FNVoiceCommandEventArgs e);

    /// <summary>
    /// A phrase the recognizer listens for, with the tag it reports when the phrase is heard, and
    /// what it acts on: its Handler, or else its CommandControl, or else the receiver's own action.
    /// Two commands are equal when their phrase, tag, root and control are.
    /// </summary>
    public class FNVoiceCommand
    {
        public FNVoiceCommand(string command, FNVoiceCommandEventHandler handler, object data)
            : this(null, null, command, handler, data)
        {
        }

        public FNVoiceCommand(FNControl rootControl, FNControl commandControl, string command, FNVoiceCommandEventHandler handler, object data)
        {
            RootControl = rootControl;
            CommandControl = commandControl;
            Command = command;
            Tag = FNVoiceCommandReceiver.GetTag(command ?? "");
            Handler = handler;
            Data = data;
        }

        /// <summary>
        /// The phrase.
        /// </summary>
        public string Command { get; }

        /// <summary>
        /// What the recognizer reports when the phrase is heard.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// True while the phrase is registered with the recognizer.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// The control whose commands this one is part of.
        /// </summary>
        public FNControl RootControl { get; set; }

        /// <summary>
        /// The control the phrase taps, if any.
        /// </summary>
        public FNControl CommandControl { get; }

        public FNVoiceCommandEventHandler Handler { get; }

        /// <summary>
        /// Whatever the maker passed, handed back to the handler.
        /// </summary>
        public object Data { get; }

        public override bool Equals(object obj)
        {
            var other = obj as FNVoiceCommand;
            return other != null && other.Command == Command && other.Tag == Tag &&
                other.RootControl == RootControl && other.CommandControl == CommandControl;
        }

        public override int GetHashCode()
        {
            return (Command ?? "").GetHashCode() ^ (Tag ?? "").GetHashCode();
        }
    }

    /// <summary>
    /// Typed list of voice commands.
    /// </summary>
    public class FNVoiceCommandList : List<FNVoiceCommand>
    {
    }

    /// <summary>
    /// Hands a heard command to its handler.
    /// </summary>
    public class FNVoiceCommandEventArgs : EventArgs
    {
        public FNVoiceCommandEventArgs(FNVoiceCommand command)
        {
            Command = command;
        }

        public FNVoiceCommand Command { get; }
    }
}
