/*
 * Prints help. If the first argument parses as a command, that command's own help is shown.
 * Otherwise the general text is shown, in its verbose form at Verbose level, and formatted with
 * the assembly version. Validate shows the splash and always passes, so any arguments reach
 * Execute.
 */
using System;
using System.Text;

namespace Refix.Core.Commands
{
    public class Help : Command
    {
        protected override string HelpText
        {
            get
            {
                return Properties.ResourceDispenser.GetString("HELP_HELP");
            }
        }

        public override bool Validate()
        {
            ShowSplash();
            return true;
        }

        public override bool Execute()
        {
            Command command;
            // A name that doesn't parse falls through to the general help instead of failing.
            if (Options.Arguments.Count > 0 && Command.TryParse(Options.Arguments[0], out command))
            {
                command.ShowHelp();
                return true;
            }

            var txt = OutputWriter.Verbosity == OutputVerbosity.Verbose ? Properties.ResourceDispenser.GetString("HELP_VERBOSE") : Properties.ResourceDispenser.GetString("HELP");
            // The version of the assembly that defines Command is passed as the format argument of
            // the help text.
            var version = typeof (Command).Assembly.GetName().Version;
            OutputWriter.WriteLine(OutputVerbosity.Quiet, txt, version);

            return true;
        }
    }
}
