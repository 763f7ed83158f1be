namespace Refix.Core.Options
{
    /// <summary>Makes no look-up in the remote repository.</summary>
    public class Offline : Option
    {
    }
}
