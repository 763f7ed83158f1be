using System;
using System.Collections.Generic;
using System.Linq;
using Refix.Core.Structure;

namespace Refix.Core
{
    public static class Extensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Framework assemblies are never looked up in the repository.
        /// </summary>
        public static bool IsSystemAssemblyName(this string assemblyName)
        {
            return string.Equals(assemblyName, "mscorlib", StringComparison.OrdinalIgnoreCase)
                || string.Equals(assemblyName, "System", StringComparison.OrdinalIgnoreCase)
                || assemblyName.StartsWith("System.", StringComparison.OrdinalIgnoreCase)
                || assemblyName.StartsWith("Microsoft.", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A * part of the pattern matches any part, and a pattern ending in * matches any further
        /// parts: 2.1.0.0 matches 2.*.
        /// </summary>
        public static bool IsMatchFor(this string version, string pattern)
        {
            var versionParts = version.Split('.');
            var patternParts = pattern.Split('.');
            for (var i = 0; i < Math.Max(versionParts.Length, patternParts.Length); i++)
            {
                if (i >= patternParts.Length)
                    return patternParts[patternParts.Length - 1] == "*";
                if (patternParts[i] == "*")
                    continue;
                if (i >= versionParts.Length || patternParts[i] != versionParts[i])
                    return false;
            }
            return true;
        }

        public static Position PositionOf<T>(this List<T> list, T item)
        {
            var index = list.IndexOf(item);
            if (index == list.Count - 1)
                return Position.Last;
            return index == 0 ? Position.First : Position.Normal;
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }

        /// <summary>
        /// A reference with that name (case ignored) and original version is in the list or anywhere
        /// below it.
        /// </summary>
        public static bool Contains(this List<BinaryReference> references, string assemblyName, string version)
        {
            return references.Any(r => (string.Equals(r.Name, assemblyName, StringComparison.OrdinalIgnoreCase) && r.OriginalVersion == version)
                                       || r.References.Contains(assemblyName, version));
        }
    }
}
