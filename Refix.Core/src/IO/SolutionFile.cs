using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Refix.Core.IO
{
    /// <summary>
    /// A .sln file and the project files it lists, keyed by their full paths.
    /// </summary>
    public class SolutionFile
    {
        private static readonly Regex ProjectLine = new Regex("^Project\\(\"[^\"]*\"\\)\\s*=\\s*\"[^\"]*\"\\s*,\\s*\"([^\"]*)\"", RegexOptions.Multiline);

        private readonly Dictionary<string, ProjectFile> _cachedProjectFiles = new Dictionary<string, ProjectFile>();

        public SolutionFile(string fileName)
        {
            FileName = Path.GetFullPath(fileName);
            var directory = Path.GetDirectoryName(FileName);
            foreach (Match match in ProjectLine.Matches(File.ReadAllText(FileName)))
            {
                // Solution folders are listed as projects too; only real project files are read.
                var path = Path.GetFullPath(Path.Combine(directory, match.Groups[1].Value.Replace('\\', Path.DirectorySeparatorChar)));
                if (File.Exists(path) && !_cachedProjectFiles.ContainsKey(path))
                    _cachedProjectFiles.Add(path, new ProjectFile(path));
            }
        }

        public string FileName { get; private set; }

        public Dictionary<string, ProjectFile> CachedProjectFiles
        {
            get { return _cachedProjectFiles; }
        }
    }
}
