/*
 * Extends the tree printer to show how each binary reference's version was resolved, with a colour
 * for each outcome. At Verbose level, when not plain, it also prints a colour key.
 * ResolvedComponents must be set before visiting, with exactly one group per reference name
 * printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Refix.Core.Structure
{
    public class ConsoleResolutionVisualizationStructureVisitor : ConsoleVisualizationStructureVisitor
    {
        private const string KEY_BLOCK = "  ";
        /// <summary>
        /// Groups of resolved versions keyed by component name. WriteBinaryReferenceName uses
        /// Single, so a missing or duplicated key throws.
        /// </summary>
        public IEnumerable<IGrouping<string, ReferenceVersion>> ResolvedComponents { get; set; }
        
        protected override void  WriteBinaryReferenceName(BinaryReference binaryReference)
        {
            var grouping = ResolvedComponents.Where(g => g.Key == binaryReference.Name).Single();
            OutputWriter.Write("{0} (", binaryReference.Name);

            // A group with one entry and an unchanged version prints plainly. If every entry has
            // the same version, it prints green when unchanged. When changed, it prints "old =>
            // new", green if ProjectParent is true and yellow if not. Differing versions, such as
            // 1.0 and 2.0 in one group, print red with "????".
            if (grouping.Count() == 1 && binaryReference.OriginalVersion == binaryReference.ResolvedVersion)            
                OutputWriter.Write(binaryReference.OriginalVersion);                            
            else if (grouping.Select(r => r.Version).Distinct().Count() == 1)
            {
                var resolved = grouping.First();

                if (binaryReference.OriginalVersion == binaryReference.ResolvedVersion)
                    using (OutputWriter.Highlight(ConsoleColor.Green, !IsPlain))
                        OutputWriter.Write(binaryReference.OriginalVersion);
                else
                    using (OutputWriter.Highlight(ProjectParent ? ConsoleColor.Green : ConsoleColor.Yellow, !IsPlain))
                        OutputWriter.Write("{0} => {1}", binaryReference.OriginalVersion, resolved.Version);
            }
            else
                using (OutputWriter.Highlight(ConsoleColor.Red, !IsPlain))
                    OutputWriter.Write(binaryReference.OriginalVersion + " => ????");

            OutputWriter.WriteLine(")");

        }

        /// <summary>
        /// The base class calls this only at Verbose level. The extra !IsPlain check means plain
        /// output never gets a key. The heading is underlined with "=" to the heading's length.
        /// </summary>
        protected override void WriteKey()
        {
            if (OutputWriter.Verbosity == OutputVerbosity.Verbose && !IsPlain)
            {
                var key = Properties.ResourceDispenser.GetString("VISUALIZER_KEY_TO_COLORS");
                OutputWriter.WriteLine(key);
                OutputWriter.WriteLine("".PadRight(key.Length, '='));

                WriteKeyEntry(ConsoleColor.Gray, Properties.ResourceDispenser.GetString("VISUALIZER_SINGLE_VERSION"));
                WriteKeyEntry(ConsoleColor.Green, Properties.ResourceDispenser.GetString("VISUALIZER_MULTIPLE_VERSIONS_FIXED_PROJECT_FILE"));
                WriteKeyEntry(ConsoleColor.Yellow, Properties.ResourceDispenser.GetString("VISUALIZER_MULTIPLE_VERSIONS_FIXED_BINDING_REDIRECT"));
                WriteKeyEntry(ConsoleColor.Red, Properties.ResourceDispenser.GetString("VISUALIZER_MULTIPLE_VERSIONS_NOT_RESOLVED"));
                OutputWriter.WriteLine();
            }
        }

        /// <summary>
        /// Prints a two-space block on the given background colour, then the label in normal
        /// colours.
        /// </summary>
        private static void WriteKeyEntry(ConsoleColor backgroundColor, string label)
        {
            using (OutputWriter.BackgroundHighlight(backgroundColor))
                OutputWriter.Write(KEY_BLOCK);
            OutputWriter.WriteLine(" " + label);
        }
    }
}
