/*
 * Gives each test its own copy of the sample files in a fresh temporary folder, makes that folder
 * current, and runs refix's Program.Main in the same process with its output captured. Path, Read
 * and Edit address files inside the copy. Dispose restores the former current folder before
 * deleting the copy, so a Sample has to be disposed, which the tests do with using.
 */
using System;
using System.IO;
using Refix.Core;

namespace Refix.Tests.Core
{
    /// <summary>
    /// A fresh copy of samples/ as the current folder, and refix run in it as from the command line.
    /// </summary>
    public class Sample : IDisposable
    {
        private readonly string _previous = Directory.GetCurrentDirectory();

        public Sample()
        {
            // The GUID in N format, 32 hex digits, gives every Sample a folder name of its own.
            Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "refix-test-" + Guid.NewGuid().ToString("N"));
            Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples"), Folder);
            Directory.SetCurrentDirectory(Folder);
        }

        public string Folder { get; private set; }

        public string Output { get; private set; }

        public int Run(params string[] args)
        {
            var output = new StringWriter();
            // OutputWriter is static, and Program.Main switches it to Verbose or Quiet when
            // /verbose or /quiet is given, so Verbosity is reset to Normal before every run or the
            // setting would carry over into later runs.
            OutputWriter.Writer = output;
            OutputWriter.Verbosity = OutputVerbosity.Normal;
            var exitCode = Program.Main(args);
            Output = output.ToString();
            return exitCode;
        }

        public string Path(params string[] parts)
        {
            // With no parts the inner Combine gives an empty string and the result is Folder
            // itself.
            return System.IO.Path.Combine(Folder, System.IO.Path.Combine(parts));
        }

        public string Read(params string[] parts)
        {
            return File.ReadAllText(Path(parts));
        }

        public void Edit(string relativePath, string oldText, string newText)
        {
            // The path is split on '/', so tests write paths the same way on every platform.
            var file = Path(relativePath.Split('/'));
            // Replace swaps every occurrence; when oldText is not found the file is rewritten
            // unchanged and no error is raised.
            File.WriteAllText(file, File.ReadAllText(file).Replace(oldText, newText));
        }

        public void Dispose()
        {
            // The process leaves the folder before deleting it, since a folder that is the current
            // directory cannot be removed on Windows.
            Directory.SetCurrentDirectory(_previous);
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Copies files and then recurses into each subfolder; File.Copy throws on an existing
        /// file, which cannot happen in a fresh target.
        /// </summary>
        internal static void Copy(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
                File.Copy(file, System.IO.Path.Combine(target, System.IO.Path.GetFileName(file)));
            foreach (var directory in Directory.GetDirectories(source))
                Copy(directory, System.IO.Path.Combine(target, System.IO.Path.GetFileName(directory)));
        }
    }
}
