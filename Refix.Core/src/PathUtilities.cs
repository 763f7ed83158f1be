using System.IO;
using System.Linq;

namespace Refix.Core
{
    public static class PathUtilities
    {
        private static readonly char[] Separators = { '/', '\\' };

        /// <summary>
        /// A component lives in nested folders named after the dotted parts of its name.
        /// </summary>
        public static string GetComponentPath(string baseDirectory, string assemblyName)
        {
            return Path.Combine(baseDirectory, Path.Combine(assemblyName.Split('.')));
        }

        /// <summary>
        /// The path of toPath relative to the folder that holds fromPath, with \ between folders.
        /// </summary>
        public static string MakeRelativePath(string fromPath, string toPath)
        {
            var from = Path.GetDirectoryName(Path.GetFullPath(fromPath)).Split(Separators, System.StringSplitOptions.RemoveEmptyEntries);
            var to = Path.GetFullPath(toPath).Split(Separators, System.StringSplitOptions.RemoveEmptyEntries);
            var common = 0;
            while (common < from.Length && common < to.Length && from[common] == to[common])
                common++;
            return string.Join("\\", Enumerable.Repeat("..", from.Length - common).Concat(to.Skip(common)).ToArray());
        }
    }
}
