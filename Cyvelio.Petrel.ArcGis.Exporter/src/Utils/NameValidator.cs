/*
 * Checks a proposed feature class name: it may be at most ten characters, must start with an ASCII
 * letter and may contain only letters, digits and underscores.
 */
using System.Text.RegularExpressions;

namespace Cyvelio.Petrel.ArcGis.Exporter.Utils
{
    public static class NameValidator
    {
        private const int MaxLength = 10;
        private static readonly RegexOptions RegexOptions = RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.CultureInvariant;
        private static readonly Regex FeatureClassRegex = new Regex("^[A-Za-z][A-Za-z0-9_]*$", RegexOptions);

        public static bool ValidateFeatureClassName(string tableName)
        {
            if (string.IsNullOrWhiteSpace(tableName))
            {
                // Null, empty or whitespace-only input is accepted rather than rejected.
                return true;
            }

            // For example, "Wells_2020" has ten characters and passes, while "Wells_20201" fails.
            if (tableName.Length > MaxLength)
            {
                return false;
            }

            if (!FeatureClassRegex.IsMatch(tableName))
            {
                return false;
            }

            return true;
        }
    }
}
