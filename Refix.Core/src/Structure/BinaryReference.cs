using System.Collections.Generic;

namespace Refix.Core.Structure
{
    /// <summary>
    /// A referenced assembly version and, below it, the dependencies of the version it resolves to.
    /// </summary>
    public class BinaryReference
    {
        private readonly List<BinaryReference> _references = new List<BinaryReference>();

        public string Name { get; set; }

        public string OriginalVersion { get; set; }

        public string ResolvedVersion { get; set; }

        public bool IsProjectReference { get; set; }

        public List<BinaryReference> References
        {
            get { return _references; }
        }

        /// <summary>
        /// The reference is processed before its dependencies and AfterProcessBinaryReference runs
        /// after all of them, so a visitor can push state in one call and pop it in the other.
        /// </summary>
        public void AcceptVisitor(IStructureVisitor visitor)
        {
            visitor.ProcessBinaryReference(this);

            var positionAwareStructureVisitor = visitor as IPositionAwareStructureVisitor;
            foreach (var reference in References)
            {
                if (positionAwareStructureVisitor != null)
                {
                    // A dependency hangs under another binary reference, not under a project.
                    // Unlike in Project, positions here count every entry, system assemblies
                    // included.
                    positionAwareStructureVisitor.ProjectParent = false;
                    positionAwareStructureVisitor.NextPosition = References.PositionOf(reference);
                }
                visitor.Visit(reference);
                if (positionAwareStructureVisitor != null)
                {
                    // The position is reset so it does not leak into the next sibling's visit.
                    positionAwareStructureVisitor.NextPosition = Position.Normal;
                }
            }

            visitor.AfterProcessBinaryReference();
        }
    }
}
