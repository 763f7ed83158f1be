/*
 * A version string paired with a flag that marks it as a candidate.
 */
using System;

namespace Refix.Core.Structure
{
    public class ReferenceVersion
    {
        public string Version { get; set; }
        public bool IsCandidate { get; set; }
    }
}
