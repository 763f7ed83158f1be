namespace Refix.Core.Options
{
    /// <summary>Moves the named component to the newest compatible version.</summary>
    public class Upgrade : Option
    {
        public string AssemblyName { get; set; }
    }
}
