/*
 * A project node that holds its binary references and the projects it references, and walks them
 * for a visitor. Project references are visited before binary references. Around each child the
 * walk sets the position-aware visitor's NextPosition, and for binary references also
 * ProjectParent, then resets them afterwards so a stale value never carries over to the next
 * sibling.
 */
using System.Collections.Generic;
using System.Linq;

namespace Refix.Core.Structure
{
    public class Project
    {
        private readonly List<Project> _projectReferences = new List<Project>();
        private readonly List<BinaryReference> _references = new List<BinaryReference>();

        public List<BinaryReference> References
        {
            get { return _references; }
        }

        public List<Project> ProjectReferences
        {
            get { return _projectReferences; }
        }

        public string Name { get; set; }

        /// <summary>
        /// Searches this project's own binary references first, then each referenced project
        /// recursively, and stops at the first match.
        /// </summary>
        public bool Contains(string assemblyName, string version)
        {
            return References.Contains(assemblyName, version) || ProjectReferences.Any(p => p.Contains(assemblyName, version));
        }

        public void AcceptVisitor(IStructureVisitor visitor)
        {
            visitor.ProcessProject(this);

            var positionAwareStructureVisitor = visitor as IPositionAwareStructureVisitor;
            foreach (Project projectReference in ProjectReferences)
            {
                if (positionAwareStructureVisitor != null)
                {
                    // If this project has any binary references (counted before system ones are
                    // dropped), they are visited after the project references, so each project
                    // reference is reported as Normal; otherwise it gets its position in the
                    // project-reference list.
                    positionAwareStructureVisitor.NextPosition = References.Count == 0
                                                                     ? ProjectReferences.PositionOf(projectReference)
                                                                     : Position.Normal;
                }
                visitor.Visit(projectReference);
                if (positionAwareStructureVisitor != null)
                {
                    positionAwareStructureVisitor.NextPosition = Position.Normal;
                }
            }

            // Example: for references [A, System.Xml, B], B takes its position from [A, B] and not
            // from the full list.
            var drawnReferences = References.Where(r => !r.Name.IsSystemAssemblyName()).ToList();
            foreach (var reference in References)
            {
                // System assemblies are skipped, and their positions do not count in the list.
                if (reference.Name.IsSystemAssemblyName()) continue;
                if (positionAwareStructureVisitor != null)
                {
                    // ProjectParent is true only while a binary reference that sits directly under
                    // this project is being visited.
                    positionAwareStructureVisitor.ProjectParent = true;
                    positionAwareStructureVisitor.NextPosition = drawnReferences.PositionOf(reference);
                }
                visitor.Visit(reference);
                if (positionAwareStructureVisitor != null)
                {
                    positionAwareStructureVisitor.ProjectParent = false;
                    positionAwareStructureVisitor.NextPosition = Position.Normal;
                }
            }

            visitor.AfterProcessProject();
        }
    }
}
