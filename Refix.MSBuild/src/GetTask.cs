/*
 * Runs the Refix get command from an MSBuild build. The Folder parameter and the Binaries items
 * are turned into one flat argument list for a Get command. The shared output verbosity is set,
 * the command is executed, and failure is reported through the MSBuild log. Each item contributes
 * its item spec and its Versions metadata as consecutive arguments.
 */
using System.Linq;
using System;
using Refix.Core;
using Refix.Core.Commands;
using Refix.Core.Options;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace Refix.MSBuild
{
    public class GetTask : Task
    {
        private OutputVerbosity _verbosity = OutputVerbosity.Normal;

        public string Verbosity
        {
            get { return _verbosity.ToString(); }
            // Enum.Parse here is case-sensitive and throws for any name that is not an
            // OutputVerbosity member, so a bad value fails as the parameter is set.
            set { _verbosity = (OutputVerbosity) Enum.Parse(typeof (OutputVerbosity), value); }
        }
        
        [Required]
        public string Folder { get; set; }

        [Required]
        public ITaskItem[] Binaries { get; set; }

        public override bool Execute()
        {
            var commandWithOptions = new CommandWithOptions(new Get());

            if (!string.IsNullOrEmpty(Folder))
            {
                // When given, Folder comes first in the argument list, ahead of the name/version
                // pairs; a null or empty Folder is left out.
                commandWithOptions.Arguments.Add(Folder);
            }

            foreach (var binary in ParseBinaries())
            {
                // Arguments alternate name then versions, e.g. an item Foo.dll with Versions 1.0
                // adds Foo.dll followed by 1.0.
                commandWithOptions.Arguments.Add(binary.AssemblyName);
                commandWithOptions.Arguments.Add(binary.Versions);
            }

            // OutputWriter is static, so this verbosity governs the output of the command executed
            // next.
            OutputWriter.Verbosity = _verbosity;
            var success = commandWithOptions.Command.Execute();

            if (!success)
            {
                Log.LogError("Refix get failed.");
            }

            return success;
        }

        private Binary[] ParseBinaries()
        {
            // GetMetadata returns an empty string when an item has no Versions metadata, so such
            // an item still adds an empty version argument.
            return Binaries.Select(binary => new Binary
            {
                AssemblyName = binary.ItemSpec,
                Versions = binary.GetMetadata("Versions"),
            }).ToArray();
        }
    }

    public class Binary
    {
        [Required]
        public string AssemblyName { get; set; }

        [Required]
        public string Versions { get; set; }
    }
}
