/*
 * Reference versions are equal by version string alone, so IsCandidate is ignored; a null version
 * hashes like an empty one.
 */
using System;
using System.Collections.Generic;

namespace Refix.Core.Structure
{
    public class ReferenceVersionComparer : IEqualityComparer<ReferenceVersion>
    {
        public bool Equals(ReferenceVersion x, ReferenceVersion y)
        {
            return x.Version == y.Version;
        }

        public int GetHashCode(ReferenceVersion obj)
        {
            return (obj.Version ?? string.Empty).GetHashCode();
        }
    }
}
