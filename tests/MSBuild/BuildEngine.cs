/*
 * A minimal IBuildEngine for running MSBuild tasks outside MSBuild: it keeps each logged error
 * message in Errors for the tests to assert on and drops warnings, messages and custom events. The
 * task-node properties return fixed values, and BuildProjectFile always reports failure.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.Build.Framework;

namespace Refix.Tests.MSBuild
{
    /// <summary>
    /// The part of MSBuild that a task talks to: it keeps the errors that the task logs.
    /// </summary>
    public class BuildEngine : IBuildEngine
    {
        /// <summary>
        /// Errors grows for the life of the engine, so reusing one engine across Execute calls
        /// collects the errors of all of them.
        /// </summary>
        public readonly List<string> Errors = new List<string>();

        public bool ContinueOnError { get { return false; } }
        public int LineNumberOfTaskNode { get { return 0; } }
        public int ColumnNumberOfTaskNode { get { return 0; } }
        public string ProjectFileOfTaskNode { get { return "refix.proj"; } }

        public void LogErrorEvent(BuildErrorEventArgs e) { Errors.Add(e.Message); }
        public void LogWarningEvent(BuildWarningEventArgs e) { }
        public void LogMessageEvent(BuildMessageEventArgs e) { }
        public void LogCustomEvent(CustomBuildEventArgs e) { }

        public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs)
        {
            return false;
        }
    }
}
