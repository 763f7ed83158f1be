/*
 * Levels of output detail, ordered Quiet, Normal and Verbose, that messages are tagged with.
 */
namespace Refix.Core
{
    public enum OutputVerbosity
    {
        Quiet,
        Normal,
        Verbose
    }
}
