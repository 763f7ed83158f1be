/*
 * Runs the Refix postbuild command for a solution and build configuration from MSBuild. Everything
 * the command writes, including its splash, is captured in memory by pointing the static
 * OutputWriter at a StringWriter. The captured text is then echoed to the console and, on failure,
 * appended to the logged error; the command's result is the task's return value.
 */
using System;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Refix.Core;
using Refix.Core.Commands;


namespace Refix.MSBuild
{
    public class PostbuildTask : Task
    {
        private OutputVerbosity _verbosity = OutputVerbosity.Normal;

        public string Verbosity
        {
            get { return _verbosity.ToString(); }
            set { _verbosity = (OutputVerbosity)Enum.Parse(typeof(OutputVerbosity), value); }
        }

        [Required]
        public string SolutionFile { get; set; }

        [Required]
        public string BuildConfiguration { get; set; }

        public override bool Execute()
        {
            var postbuild = new Postbuild
                {
                    FileName = SolutionFile, 
                    Configuration = BuildConfiguration
                };

            var commandWithOptions = new CommandWithOptions(postbuild);

            OutputWriter.Verbosity = _verbosity;

            var builder = new System.Text.StringBuilder();
            var writer = new System.IO.StringWriter(builder);
            // The writer is assigned before ShowSplash so the splash also lands in the captured
            // text.
            OutputWriter.Writer = writer;
            commandWithOptions.Command.ShowSplash();
            
            var success = commandWithOptions.Command.Execute();

            Console.Write(builder.ToString());

            if (!success)
            {
                Log.LogError("Refix postbuild failed.\n" + builder);
            }

            return success;
        }
    }
}
