/*
 * Orders dotted version strings part by part. A part is compared as a number when both sides parse
 * as int, and with string CompareTo otherwise. So "1.10" sorts after "1.9", because 10 > 9. When
 * one string runs out of parts and all shared parts are equal, the shorter one is lower: "1.0" <
 * "1.0.1". The loop is bounded by x's length, and the check for y running out first covers a
 * shorter y.
 */
using System;
using System.Collections.Generic;

namespace Refix.Core.Repository
{
    public class VersionNumberComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            var xParts = x.Split('.');
            var yParts = y.Split('.');
            
            var index = 0;

            do
            {
                int xNumber;
                // A part such as "beta" fails to parse, and then the whole pair of parts is
                // compared as text.
                var xParsed = int.TryParse(xParts[index], out xNumber);
                int yNumber;
                var yParsed = int.TryParse(yParts[index], out yNumber);

                int comparison;
                if (xParsed && yParsed)
                    comparison = xNumber.CompareTo(yNumber);
                else
                    comparison = xParts[index].CompareTo(yParts[index]);
                
                if (comparison != 0) return comparison;

                index++;

                // A version that runs out of parts first, with the same leading parts, is the lower.
                if (index >= xParts.Length && index < yParts.Length)
                    return -1;
                if (index >= yParts.Length && index < xParts.Length)
                    return 1;

            } while (index < xParts.Length);

            // Reached only when both strings have the same number of parts and every part compared
            // equal.
            return 0;
        }
    }
}
