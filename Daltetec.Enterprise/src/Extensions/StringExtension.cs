/*
 * Two string helpers: one lower-cases only the first character, the other inserts a space before
 * each capital letter after the first.
 */
namespace Daltetec.Enterprise.Extensions
{
    public static class StringExtension
    {
        public static string ToCamelCase(this string input)
        {
            if (string.IsNullOrEmpty(input)) return input;
            return input.Substring(0, 1).ToLower() + input.Substring(1, input.Length - 1);
        }

        public static string ToHumanReadable(this string input)
        {
            var output = string.Empty;
            for (var i = 0; i < input.Length; i++)
            {
                // Index 0 is skipped, so "TaxRate" gives "Tax Rate" with no leading space.
                if (i > 0 && char.IsUpper(input[i]))
                    output += " ";
                output += input[i];
            }
            return output;
        }
    }
}
