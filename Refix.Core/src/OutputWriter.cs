/*
 * Routes all program output through one writer and filters it by verbosity. Each line is written
 * at a level, and it appears only when the current Verbosity is at least that level. Writer can
 * redirect all output, for example to capture it. The Highlight methods return scopes that colour
 * the console until they are disposed, so they suit using blocks.
 */
using System;
using System.IO;

namespace Refix.Core
{
    /// <summary>
    /// The one place where commands write their output: a line is written only when Verbosity is at
    /// least the verbosity it is written at (Normal unless given).
    /// </summary>
    public static class OutputWriter
    {
        /// <summary>
        /// Console.Out until a Writer is set. ColorScope compares against it to tell whether output
        /// still goes to the console.
        /// </summary>
        private static TextWriter _writer = Console.Out;

        private static OutputVerbosity _verbosity = OutputVerbosity.Normal;

        public static OutputVerbosity Verbosity
        {
            get { return _verbosity; }
            set { _verbosity = value; }
        }

        public static TextWriter Writer
        {
            set { _writer = value; }
        }

        public static void Write(string format, params object[] args)
        {
            // Write has no level argument and is filtered like a Normal line, but it adds no line
            // ending.
            if (_verbosity >= OutputVerbosity.Normal)
                _writer.Write(Format(format, args));
        }

        public static void WriteLine()
        {
            WriteLine(OutputVerbosity.Normal, string.Empty);
        }

        public static void WriteLine(string format, params object[] args)
        {
            WriteLine(OutputVerbosity.Normal, format, args);
        }

        public static void WriteLine(OutputVerbosity verbosity, string format, params object[] args)
        {
            if (_verbosity >= verbosity)
                _writer.WriteLine(Format(format, args));
        }

        public static IDisposable Highlight(ConsoleColor color)
        {
            return Highlight(color, true);
        }

        public static IDisposable Highlight(ConsoleColor color, bool enabled)
        {
            // The colour is set through a delegate, so one scope type serves both foreground and
            // background.
            return new ColorScope(enabled, () => Console.ForegroundColor = color);
        }

        public static IDisposable BackgroundHighlight(ConsoleColor color)
        {
            return new ColorScope(true, () => Console.BackgroundColor = color);
        }

        private static string Format(string format, object[] args)
        {
            // Without arguments the text is written as it is, so braces in a plain message are not
            // read as format items.
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        /// <summary>
        /// Colours only a console that output really goes to; a captured or redirected writer gets
        /// plain text.
        /// </summary>
        private class ColorScope : IDisposable
        {
            private readonly bool _active;

            public ColorScope(bool enabled, Action setColor)
            {
                // Decided once, when the scope is created, so Dispose resets the colours only if
                // this scope set one.
                _active = enabled && _writer == Console.Out && !Console.IsOutputRedirected;
                if (_active)
                    setColor();
            }

            public void Dispose()
            {
                if (_active)
                    Console.ResetColor();
            }
        }
    }
}
