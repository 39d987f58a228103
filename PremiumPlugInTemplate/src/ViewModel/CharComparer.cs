/*
 * Orders strings by their first character only, under the current culture, so "Ball" and "Bird"
 * compare as equal.
 */
using System.Collections.Generic;

namespace PremiumPlugInTemplate.ViewModel
{
    public class CharComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // Compare only first character
            return string.Compare(x.Substring(0, 1), y.Substring(0, 1), System.StringComparison.CurrentCulture);
        }
    }
}
