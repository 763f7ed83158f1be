namespace Refix.Core.Options
{
    /// <summary>
    /// A command-line option, given as /name or /name:value where name is the class name.
    /// </summary>
    public abstract class Option
    {
    }
}
