/*
 * Holds the arguments and options given to a command, in two lists that callers fill. Creating one
 * also attaches it to the command, so the command's Options property is set as soon as this object
 * exists.
 */
using System.Collections.Generic;
using Refix.Core.Options;

namespace Refix.Core.Commands
{
    /// <summary>
    /// A command with the arguments and options it was given.
    /// </summary>
    public class CommandWithOptions
    {
        private readonly List<string> _arguments = new List<string>();
        private readonly List<Option> _options = new List<Option>();

        public CommandWithOptions(Command command)
        {
            Command = command;
            // Command.TryParse relies on this back-link: it discards the new object, and the
            // command still reaches it through Options.
            command.Options = this;
        }

        public Command Command { get; private set; }

        public List<string> Arguments
        {
            get { return _arguments; }
        }

        public List<Option> Options
        {
            get { return _options; }
        }
    }
}
