using System;
using System.Linq;
using Refix.Core.Properties;
using Refix.Core.Repository;

namespace Refix.Core.Commands
{
    /// <summary>
    /// A command is validated, then executed; both report through OutputWriter and return whether
    /// they succeeded.
    /// </summary>
    public abstract class Command
    {
        public CommandWithOptions Options { get; set; }

        /// <summary>
        /// The local repository folder that the command works on; unset, the configured one.
        /// </summary>
        public string RepositoryDirectory { get; set; }

        protected abstract string HelpText { get; }

        public virtual bool Validate()
        {
            ShowSplash();
            return true;
        }

        public abstract bool Execute();

        public void ShowHelp()
        {
            OutputWriter.WriteLine(OutputVerbosity.Quiet, HelpText);
        }

        public void ShowSplash()
        {
            OutputWriter.WriteLine(ResourceDispenser.GetString("SPLASH"), typeof(Command).Assembly.GetName().Version);
        }

        /// <summary>
        /// Finds a command by its class name, case ignored.
        /// </summary>
        public static bool TryParse(string name, out Command command)
        {
            var type = typeof(Command).Assembly.GetTypes()
                .FirstOrDefault(t => t.IsSubclassOf(typeof(Command)) && !t.IsAbstract && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            command = type == null ? null : (Command)Activator.CreateInstance(type);
            if (command != null)
                new CommandWithOptions(command);
            return command != null;
        }

        protected LocalRepository GetLocalRepository()
        {
            return RepositoryDirectory == null ? new LocalRepository() : new LocalRepository(RepositoryDirectory);
        }
    }
}
