/*
 * Runs the Refix prebuild command on a solution from MSBuild, turning the optional string
 * parameters SuppressConfig and SuppressGraph into command options. By default the Graph and Plain
 * options are added. Output, including the splash, is captured through the static OutputWriter,
 * echoed to the console, and appended to the error logged on failure.
 */
using System;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Refix.Core;
using Refix.Core.Commands;
using Refix.Core.Options;

namespace Refix.MSBuild
{
    public class PrebuildTask : Task
    {
        private OutputVerbosity _verbosity = OutputVerbosity.Normal;

        public string SuppressConfig { get; set; }

        public string SuppressGraph { get; set; }

        public string Verbosity
        {
            get { return _verbosity.ToString(); }
            set { _verbosity = (OutputVerbosity)Enum.Parse(typeof(OutputVerbosity), value); }
        }

        [Required]
        public string SolutionFile { get; set; }

        public override bool Execute()
        {
            bool suppressConfig;
            // TryParse leaves false for null, missing or unrecognised text, so only a value such
            // as "true" or "True" turns suppression on.
            bool.TryParse(SuppressConfig, out suppressConfig);
            bool suppressGraph;
            bool.TryParse(SuppressGraph, out suppressGraph);

            var prebuild = new Prebuild
                {
                    FileName = SolutionFile, 
                };

            var commandWithOptions = new CommandWithOptions(prebuild);

            if (!suppressGraph)
            {
                // Graph and Plain go in as a pair; both are dropped when SuppressGraph parses as
                // true.
                commandWithOptions.Options.Add(new Graph());
                commandWithOptions.Options.Add(new Plain());
            }

            if (suppressConfig)
            {
                commandWithOptions.Options.Add(new Refix.Core.Options.SuppressConfig());
            }
            
            OutputWriter.Verbosity = _verbosity;

            var builder = new System.Text.StringBuilder();
            var writer = new System.IO.StringWriter(builder);
            // Redirected before ShowSplash so the splash is part of the captured text.
            OutputWriter.Writer = writer;
            commandWithOptions.Command.ShowSplash();
            
            var success = commandWithOptions.Command.Execute();

            Console.Write(builder.ToString());

            if (!success)
            {
                Log.LogError("Refix prebuild failed.\n" + builder);
            }

            return success;
        }
    }
}
