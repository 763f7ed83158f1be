/*
 * Prints a solution as a text tree. AcceptVisitor drives the walk: a Process method runs on
 * entering each node, and the matching After method on leaving it. NextPosition is read to decide
 * whether a node is the last sibling; the visitor itself never sets it. A stack of prefix strings
 * holds one entry per open ancestor. Each Process call on a project or reference pushes one entry
 * and each After call pops one, so the calls must pair. IsPlain chooses ASCII or box-drawing
 * connectors, and subclasses change node text through the protected virtual writers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Refix.Core.Structure
{
    public class ConsoleVisualizationStructureVisitor: IPositionAwareStructureVisitor
    {

        /// <summary>
        /// The innermost level is on top. Reverse lists the levels root-first, which is the order
        /// they are printed.
        /// </summary>
        private Stack<string> _prefixes;
        public bool IsPlain { get; set; }
        public bool ProjectParent { get; set; }

        public void ProcessSolution(Solution solution)
        {
            using (OutputWriter.Highlight(ConsoleColor.White, !IsPlain))
                OutputWriter.WriteLine(Properties.ResourceDispenser.GetString("VISUALIZE_SOLUTION"),
                                       Path.GetFileName(solution.FileName));
        }

        public void ProcessProject(Project project)
        {
            // For the last sibling the connector is "└──", and its children get blank indentation
            // because no vertical line continues below it. Example: a last child under a non-last
            // parent prints "│  └──".
            var isLast = NextPosition == Position.Last;
            var prefix = IsPlain
                       ? (isLast ? "\\--" : "+--")
                       : (isLast ? "└──" : "├──");

            var loopPrefix = IsPlain
                           ? (isLast ? "   " : ("|" + "  "))
                           : (isLast ? "   " : ("│" + "  "));

            OutputWriter.Write(string.Join("", _prefixes.Reverse().ToArray()) + prefix);
                using (OutputWriter.Highlight(ConsoleColor.White, !IsPlain))
                    WriteProjectName(project);
            // Pushed after writing so this node's own line uses the parent's indentation and its
            // children indent one level deeper.
            _prefixes.Push(loopPrefix);
        }

        public void ProcessBinaryReference(BinaryReference binaryReference)
        {            
            var isLast = NextPosition == Position.Last;
            var prefix = IsPlain
                       ? (isLast ? "\\--" : "+--")
                       : (isLast ? "└──" : "├──");

            var loopPrefix = IsPlain
                           ? (isLast ? "   " : ("|" + "  "))
                           : (isLast ? "   " : ("│" + "  "));
            
            OutputWriter.Write(string.Join("", _prefixes.Reverse().ToArray()) + prefix);
            WriteBinaryReferenceName(binaryReference);
           
            _prefixes.Push(loopPrefix);
        }

        public void AfterProcessSolution()
        {
            OutputWriter.WriteLine();
            // The key is written only at Verbose level. The base WriteKey prints nothing.
            if (OutputWriter.Verbosity == OutputVerbosity.Verbose)            
                WriteKey();
        }

        protected virtual void WriteKey()
        {            
        }

        public void AfterProcessProject()
        {
            _prefixes.Pop();
        }

        public void AfterProcessBinaryReference()
        {
            _prefixes.Pop();
        }

        /// <summary>
        /// A fresh stack on each Visit lets one visitor instance print several solutions.
        /// </summary>
        public void Visit(Solution solution)
        {
            _prefixes = new Stack<string>();
            solution.AcceptVisitor(this);
            
        }

        public virtual void Visit(Project project)
        {
            project.AcceptVisitor(this);
        }

        public virtual void Visit(BinaryReference binaryReference)
        {
            binaryReference.AcceptVisitor(this);
        }

        public Position NextPosition { get; set; }

        protected virtual void WriteProjectName(Project project)
        {
            // Path.GetFileName strips any directory part of the project's Name.
            OutputWriter.WriteLine(Path.GetFileName(project.Name));
        }

        protected virtual void WriteBinaryReferenceName(BinaryReference binaryReference)
        {
            OutputWriter.WriteLine(
                "{0} ({1})", binaryReference.Name, binaryReference.OriginalVersion);
        }

    }
}
