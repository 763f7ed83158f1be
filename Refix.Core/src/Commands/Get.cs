/*
 * Copies components from the local repository into an output directory for one or more
 * name/version pairs. If the argument count is odd, the first argument names a subdirectory of the
 * current directory. A ClrVersion option, if given, is passed on to the repository. The first pair
 * missing from the repository ends the command with false. Pairs saved before it stay on disk.
 */
using System;
using System.Linq;
using System.IO;
using Refix.Core.Repository;

namespace Refix.Core.Commands
{
    public class Get : Command
    {
        protected override string HelpText
        {
            get
            {
                return Properties.ResourceDispenser.GetString("GET_HELP");
            }
        }

        public override bool Validate()
        {
            if (!base.Validate()) return false;

            // At least one pair is required. An odd count is allowed because of the optional
            // directory: "lib A 1.0 B 2.0" has five arguments.
            if (Options.Arguments.Count < 2)
            {
                OutputWriter.WriteLine(OutputVerbosity.Quiet, Properties.ResourceDispenser.GetString("WRONG_NUMBER_OF_ARGUMENTS"));
                ShowHelp();
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            var outputDirectory = Directory.GetCurrentDirectory();
            var i = 0;

            // After the optional directory is consumed, the remaining count is even, so the loop
            // below always reads whole pairs.
            if (Options.Arguments.Count % 2 == 1)
            {
                outputDirectory = Path.Combine(outputDirectory, Options.Arguments[i++]);
            }

            string clrVersion = null;
            // The cast can't fail, because FirstOrDefault only returns ClrVersion options. When
            // none is given, clrVersion stays null.
            var clrOption = (Options.ClrVersion)Options.Options.FirstOrDefault(o => o is Options.ClrVersion);

            if(clrOption != null)
                clrVersion = clrOption.Version;

            var localRepository = GetLocalRepository();

            while (i < Options.Arguments.Count)
            {
                var assemblyName = Options.Arguments[i++];
                var version = Options.Arguments[i++];
       
                if(localRepository.GetComponentVersion(assemblyName, version) == null)
                {
                    OutputWriter.WriteLine(OutputVerbosity.Quiet,Properties.ResourceDispenser.GetString("GET_NOT_FOUND"), version, assemblyName);
                    return false;
                }

                // Passes an empty reference array along with the pair, the CLR version and the
                // output directory.
                localRepository.SaveFiles(new Reference[0], assemblyName, version, clrVersion, outputDirectory);
                OutputWriter.WriteLine(OutputVerbosity.Verbose, Properties.ResourceDispenser.GetString("GET_SAVED"), version, assemblyName);

            }

            return true;
        }
    }
}
