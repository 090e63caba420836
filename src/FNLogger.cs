/*
 * Debug, Info and Error each pass their level label to Write, which prints one line of the form
 * "LEVEL: message" to standard error.
 */
using System;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// Writes the library's log lines to the standard error stream.
    /// </summary>
    public static class FNLogger
    {
        public static void Debug(string format, params object[] args)
        {
            Write("DEBUG", format, args);
        }

        public static void Info(string format, params object[] args)
        {
            Write("INFO", format, args);
        }

        public static void Error(string format, params object[] args)
        {
            Write("ERROR", format, args);
        }

        private static void Write(string level, string format, object[] args)
        {
            // With no arguments the format string is written unchanged, so a plain message that
            // contains braces is not parsed by string.Format.
            Console.Error.WriteLine("{0}: {1}", level, args == null || args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
