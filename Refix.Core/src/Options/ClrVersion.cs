namespace Refix.Core.Options
{
    /// <summary>The framework subfolder of a version folder whose files are taken, where it exists.</summary>
    public class ClrVersion : Option
    {
        public string Version { get; set; }
    }
}
