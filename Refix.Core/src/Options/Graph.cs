namespace Refix.Core.Options
{
    /// <summary>Draws the resolved tree of the solution.</summary>
    public class Graph : Option
    {
    }
}
