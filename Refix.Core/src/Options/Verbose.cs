namespace Refix.Core.Options
{
    /// <summary>Shows per-file detail and the analysis.</summary>
    public class Verbose : Option
    {
    }
}
