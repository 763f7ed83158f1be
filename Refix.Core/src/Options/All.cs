namespace Refix.Core.Options
{
    /// <summary>Draws every project that uses the version, not only those that reference it directly.</summary>
    public class All : Option
    {
    }
}
