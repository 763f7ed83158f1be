/*
 * The root of the tree: an ordered list of projects plus the solution file name. Enumerating a
 * solution yields every binary reference in the tree. AcceptVisitor hands each project to the
 * visitor along with that project's position among the projects.
 */
using System.Collections.Generic;
using System.Linq;

namespace Refix.Core.Structure
{
    public class Solution : IEnumerable<BinaryReference>
    {
        private readonly List<Project> _projects = new List<Project>();

        public List<Project> Projects
        {
            get { return _projects; }
        }

        public string FileName { get; set; }

        /// <summary>
        /// Enumeration is lazy, depth first and pre-order. If a project references A, A depends on
        /// B and B depends on C, the order is A, B, C. A reference that appears in two projects is
        /// yielded once for each.
        /// </summary>
        public IEnumerator<BinaryReference> GetEnumerator()
        {
            return Projects.SelectMany(project => project.References)
                .SelectMany(RecurseReferences)
                .GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static IEnumerable<BinaryReference> RecurseReferences(BinaryReference reference)
        {
            yield return reference;
            foreach (BinaryReference subReference in reference.References)
            {
                foreach (BinaryReference subSubReference in RecurseReferences(subReference))
                {
                    yield return subSubReference;
                }
            }
        }

        public void AcceptVisitor(IStructureVisitor visitor)
        {
            visitor.ProcessSolution(this);

            var positionAwareStructureVisitor = visitor as IPositionAwareStructureVisitor;
            foreach (Project project in Projects)
            {
                if (positionAwareStructureVisitor != null)
                {
                    // The position comes from the full project list and is reset after the visit,
                    // so only the project being visited sees a non-Normal value.
                    positionAwareStructureVisitor.NextPosition = Projects.PositionOf(project);
                }
                visitor.Visit(project);
                if (positionAwareStructureVisitor != null)
                {
                    positionAwareStructureVisitor.NextPosition = Position.Normal;
                }
            }

            visitor.AfterProcessSolution();
        }
    }
}
