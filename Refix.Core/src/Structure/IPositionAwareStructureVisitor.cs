/*
 * Lets the tree walk tell a visitor each child's sibling position and whether a project is its
 * parent.
 */
namespace Refix.Core.Structure
{
    public interface IPositionAwareStructureVisitor : IStructureVisitor
    {
        Position NextPosition { get; set; }

        bool ProjectParent { get; set; }
    }
}
