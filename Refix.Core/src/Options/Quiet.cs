namespace Refix.Core.Options
{
    /// <summary>Shows errors only.</summary>
    public class Quiet : Option
    {
    }
}
