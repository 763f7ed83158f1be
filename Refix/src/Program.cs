using System;
using System.Linq;
using Refix.Core;
using Refix.Core.Commands;
using Refix.Core.Options;

namespace Refix
{
    /// <summary>
    /// refix &lt;command&gt; [arguments] [/option[:value]]: runs the command of that name (help when there is
    /// none or it is unknown); exits with 0 when it succeeds, else 1.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Command command;
            if (args.Length == 0 || !Command.TryParse(args[0], out command))
            {
                command = new Help();
                new CommandWithOptions(command);
            }

            foreach (var argument in args.Skip(1))
            {
                var option = ParseOption(argument);
                if (option == null)
                    command.Options.Arguments.Add(argument);
                else
                    command.Options.Options.Add(option);
            }

            if (command.Options.Options.Any(o => o is Verbose))
                OutputWriter.Verbosity = OutputVerbosity.Verbose;
            if (command.Options.Options.Any(o => o is Quiet))
                OutputWriter.Verbosity = OutputVerbosity.Quiet;

            return command.Validate() && command.Execute() ? 0 : 1;
        }

        /// <summary>
        /// /name or /name:value, where name is an option's class name (case ignored) and value fills
        /// its text property; anything else is an argument, such as a path.
        /// </summary>
        private static Option ParseOption(string argument)
        {
            if (!argument.StartsWith("/")) return null;
            var separator = argument.IndexOf(':');
            var name = separator < 0 ? argument.Substring(1) : argument.Substring(1, separator - 1);
            var type = typeof(Option).Assembly.GetTypes()
                .FirstOrDefault(t => t.IsSubclassOf(typeof(Option)) && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            if (type == null) return null;

            var option = (Option)Activator.CreateInstance(type);
            var property = type.GetProperties().FirstOrDefault(p => p.PropertyType == typeof(string));
            if (property != null && separator >= 0)
                property.SetValue(option, argument.Substring(separator + 1), null);
            return option;
        }
    }
}
