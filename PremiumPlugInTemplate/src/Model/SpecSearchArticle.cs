/*
 * Wraps an Article for tabular display, exposing flattened single-value columns that are computed
 * from the wrapped article on every read, plus displayed flux, article number and equipment id set
 * by the caller.
 */
using System.Linq;
using Dial.PlugInComponents.Model;

namespace PremiumPlugInTemplate.Model
{
    public class SpecSearchArticle
    {
        public Article BaseArticle { get; set; }
        /// <summary>
        /// Each DC getter takes the first entry of its list and returns its Value, or null when the
        /// list is empty; BaseArticle itself must be non-null.
        /// </summary>
        public string DCMountingPlaceString => BaseArticle.DCMountingPlace.FirstOrDefault()?.Value;
        public string DCMountingTypeString => BaseArticle.DCMountingType.FirstOrDefault()?.Value;
        public string DCAdjustabilityString => BaseArticle.DCAdjustability.FirstOrDefault()?.Value;
        public string DCShapeString => BaseArticle.DCShape.FirstOrDefault()?.Value;
        public string DCProtectionString => BaseArticle.DCProtection.FirstOrDefault()?.Value;
        public string DCControlableString => BaseArticle.DCControlable.FirstOrDefault()?.Value;

        public string DCLightDistributionString => BaseArticle.DCLightDistribution.FirstOrDefault()?.Value;

        /// <summary>
        /// Unlike the DC getters, this chain has no null-conditional steps, so it expects Groups to
        /// hold the key "Group1" with at least one element whose Value has a Name; Group2 to
        /// Group10 follow the same pattern.
        /// </summary>
        public string Group1Element => BaseArticle.Groups["Group1"].Elements.FirstOrDefault().Value.Name;
        public string Group2Element => BaseArticle.Groups["Group2"].Elements.FirstOrDefault().Value.Name;
        public string Group3Element => BaseArticle.Groups["Group3"].Elements.FirstOrDefault().Value.Name;
        public string Group4Element => BaseArticle.Groups["Group4"].Elements.FirstOrDefault().Value.Name;
        public string Group5Element => BaseArticle.Groups["Group5"].Elements.FirstOrDefault().Value.Name;
        public string Group6Element => BaseArticle.Groups["Group6"].Elements.FirstOrDefault().Value.Name;
        public string Group7Element => BaseArticle.Groups["Group7"].Elements.FirstOrDefault().Value.Name;
        public string Group8Element => BaseArticle.Groups["Group8"].Elements.FirstOrDefault().Value.Name;
        public string Group9Element => BaseArticle.Groups["Group9"].Elements.FirstOrDefault().Value.Name;
        public string Group10Element => BaseArticle.Groups["Group10"].Elements.FirstOrDefault().Value.Name;

        /// <summary>
        /// Not derived from BaseArticle; callers set these.
        /// </summary>
        public double DisplayedFlux { get; set; }
        public string DisplayedArticleNumber { get; set; }

        public int EquipmentId { get; set; }

        public SpecSearchArticle(Article baseArticle)
        {
            BaseArticle = baseArticle;
        }

    }
}
