using System.Collections.Generic;

namespace PremiumPlugInTemplate.Services
{
    public static class ListExtensions
    {
        /// <summary>The list with the placeholder text first, as a combo box shows it when nothing is chosen.</summary>
        public static IList<string> AddDefault(this IList<string> values, string placeholder)
        {
            var result = new List<string> { placeholder };
            result.AddRange(values);
            return result;
        }
    }
}
