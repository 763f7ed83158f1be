namespace Refix.Core.Options
{
    /// <summary>Leaves the project's app.config without the binding redirects.</summary>
    public class SuppressConfig : Option
    {
    }
}
