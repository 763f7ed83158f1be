/*
 * A visitor over the solution tree. Solution and Project call the Process and After hooks around
 * their children and call Visit for each child.
 */
namespace Refix.Core.Structure
{
    public interface IStructureVisitor
    {
        void ProcessSolution(Solution solution);

        void ProcessProject(Project project);

        void ProcessBinaryReference(BinaryReference binaryReference);

        void AfterProcessSolution();

        void AfterProcessProject();

        void AfterProcessBinaryReference();

        void Visit(Solution solution);

        void Visit(Project project);

        void Visit(BinaryReference binaryReference);
    }
}
