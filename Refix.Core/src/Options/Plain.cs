namespace Refix.Core.Options
{
    /// <summary>Draws the tree in plain ASCII, without colours.</summary>
    public class Plain : Option
    {
    }
}
