/*
 * Binary references are equal when both name and original version match, and resolved version is
 * ignored; a null version hashes like an empty one.
 */
using System.Collections.Generic;

namespace Refix.Core.Structure
{
    public class BinaryReferenceComparer : IEqualityComparer<BinaryReference>
    {
        public bool Equals(BinaryReference x, BinaryReference y)
        {
            return x.Name == y.Name && x.OriginalVersion == y.OriginalVersion;
        }

        public int GetHashCode(BinaryReference obj)
        {
            return obj.Name.GetHashCode() ^ 7*(obj.OriginalVersion ?? string.Empty).GetHashCode();
        }
    }
}
