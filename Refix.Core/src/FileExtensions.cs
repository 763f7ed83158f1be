namespace Refix.Core
{
    public static class FileExtensions
    {
        public const string Solution = ".sln";

        /// <summary>Appended to a project file's name for the file holding its resolved dependencies.</summary>
        public const string DependencyFile = ".refix";

        /// <summary>Appended to the name of a file that was backed up before it was rewritten.</summary>
        public const string BackupFile = ".refixbackup";
    }
}
